using System;

namespace Autodesk.ProcessPower.Iso.Core.Service
{
    /// <summary>
    /// A service of a controller.
    /// </summary>
    public abstract class ControlledService : IService
    {
        protected ControlledService(Controller controller)
        {
            Controller = controller ?? throw new ArgumentNullException(nameof(controller));
            _log = controller.Log?.GetLogger(GetType());
        }

        /// <summary>
        /// The service's log; null for the services the controller makes before its log.
        /// </summary>
        protected ILogger _log;

        public Controller Controller { get; }

        public virtual bool IsInitialized { get; protected set; }

        public virtual void Init()
        {
            IsInitialized = true;
        }

        public virtual void Terminate()
        {
            IsInitialized = false;
        }

        protected void VerifyInitialized()
        {
            if (!IsInitialized)
                throw new ServiceNotInitializedException(GetType().Name);
        }
    }

}
