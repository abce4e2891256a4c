/*
 * Binds a new thread to the overridable Run at construction; subclasses override Run, then call
 * Start.
 */
using System.Threading;

namespace InterSystems.Data.CacheClient.Gateway
{
	public class ThreadSupport
	{
		private Thread threadField;
		public ThreadSupport() 
		{
			threadField = new Thread(new ThreadStart(this.Run));
		}
		public virtual void Run() 
		{
		}
		public virtual void Start() 
		{
			threadField.Start();
        }
	}
}
