using System.Threading;

namespace CoreUtil
{
	/// <summary>
	/// Recursive, so a caller holding a lock shared by several containers can use each of them.
	/// </summary>
	public class ShardsReaderWriterLock
	{
		private readonly ReaderWriterLockSlim rwl = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

		public object timeOut {
			get; set;
		}
		
		public virtual void EnterWriteLock() {
			rwl.EnterWriteLock();
		}
		
		public virtual void ExitWriteLock() {
			rwl.ExitWriteLock();
		}
		
		public virtual void EnterReadLock() {
			rwl.EnterReadLock();
		}
		
		public virtual void ExitReadLock() {
			rwl.ExitReadLock();
		}
	}
}
