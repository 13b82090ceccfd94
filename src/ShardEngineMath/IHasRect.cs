/*
 * Lets any type expose its world bounds as a read-only AARect2.
 */
namespace CoreUtil.ShardEngineMath {
  public interface IHasRect {
    AARect2 WorldBounds { get; }
  }
}
