namespace CoreUtil.ShardEngineMath
{
    /// <summary>
    /// A box given by its corners.
    /// </summary>
    public class Rect3
    {
        private readonly Vec3[] points;

        public Vec3[] Points { get { return points; } }

        public Rect3(Vec3[] _points)
        {
            points = _points;
        }
    }
}
