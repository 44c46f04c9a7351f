using System.Linq;
using System.Threading;

using Autodesk.ProcessPower.Iso.Core;

namespace Autodesk.ProcessPower.Iso.Common
{
    /// <summary>
    /// Represents an abstract controlled service that is hosted by the active process environment.
    /// </summary>
    public abstract class HostedService : IService
    {
        /// <summary>
        /// Represents an execution level synchronization primative for stopping the 
        /// active process.
        /// </summary>
        AutoResetEvent _shutdownSignal;

        /// <summary>
        /// Represents the initialization state of the service instance.
        /// </summary>
        protected volatile bool _isInitialized = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="HostedService"/> class.
        /// </summary>
        public HostedService()
        {
            // create a syncronization signal in the unsignaled state
            //
            _shutdownSignal = new AutoResetEvent(false);
        }

        /// <summary>
        /// Stops the active process.
        /// </summary>
        public void Shutdown()
        {
            // An AutoResetEvent stays set until one waiter passes, so a Shutdown before
            // WaitForShutdown still releases it, and each Set releases only one waiter.
            _shutdownSignal.Set();
        }

        /// <summary>
        /// Blocks on a syncronization signal indefinitely.
        /// </summary>
        public void WaitForShutdown()
        {
            // This WaitOne waits indefinitely for execution until Shutdown. To stop the
            // execution you can also call Shutdown via the service control manager from another thread.
            //
            _shutdownSignal.WaitOne();
        }

        public virtual bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
        }

        /// <summary>
        /// Overrides call this after their own setup, so the flag turns true only once that setup
        /// has finished.
        /// </summary>
        public virtual void Init()
        {
            _isInitialized = true;
        }

        public virtual void Terminate()
        {
            _isInitialized = false;
        }
    }
}
