using System.Threading;
using Autodesk.ProcessPower.Iso.Core;

namespace Autodesk.ProcessPower.Iso.Service.Runtime
{
    /// <summary>
    ///  If PnPIso is loading this, it will invoke the
    /// Init, and never call Terminate on it
    /// </summary>
    public abstract class HostedService : IService
    {
        /// <summary>
        /// Auto-reset means one Set releases one waiting thread; a Shutdown before any wait is kept
        /// and lets the next WaitForShutdown return at once.
        /// </summary>
        readonly AutoResetEvent _shutdownSignal;
        /// <summary>
        /// Volatile so a flag written by Init or Terminate on one thread is seen by IsInitialized
        /// on another.
        /// </summary>
        protected volatile bool _isInitialized;
        public HostedService()
        {
            _shutdownSignal = new AutoResetEvent(false);
        }
        public void Shutdown ()
        {
            _shutdownSignal.Set();
        }
        public void WaitForShutdown()
        {
            // Blocks until Shutdown is called. With more than one waiter, each Shutdown call
            // releases only one of them.
            _shutdownSignal.WaitOne();
        }

        /// <summary>
        /// Whether or not this service has been initialized.
        /// </summary>
        public virtual bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
        }

        /// <summary>
        /// Inits the service
        /// </summary>
        public virtual void Init()
        {
            _isInitialized = true;
        }

        /// <summary>
        /// Terminates the service
        /// </summary>
        public virtual void Terminate()
        {
            _isInitialized = false;
        }
    }
}
