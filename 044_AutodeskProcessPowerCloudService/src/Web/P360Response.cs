/*
 * Abstract base for responses, with an empty Dispose that subclasses may override.
 */
using System;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public abstract class P360Response : IDisposable
    {
        protected P360Response()
        {
        }
        #region Public Methods
        virtual public void Dispose()
        {
        }

        #endregion
   }
}
