namespace CoreUtil
{
	/// <summary>
	/// The base methods do nothing; locking happens only where a subclass overrides them.
	/// </summary>
	public class ShardsReaderWriterLock
	{
		public object timeOut {
			get; set;
		}
		
		public virtual void EnterWriteLock() {
			
		}
		
		public virtual void ExitWriteLock() {
			
		}
		
		public virtual void EnterReadLock() {
			
		}
		
		public virtual void ExitReadLock() {
			
		}
	}
}
