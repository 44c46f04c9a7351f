/*
 * Disposable scope object: disposing it calls IPnIDSilentReactorManager.Dispose. Its attributes
 * hide it from property grids and IntelliSense.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using System.ComponentModel;

namespace Autodesk.ProcessPower.PnIDObjects
{
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SilencePnIDReactors : IDisposable
	{
		protected virtual void Dispose(bool disposing)
		{
		   unsafe
            {
                // Only the public Dispose passes true, so the native manager is disposed only on
                // an explicit Dispose or at the end of a using block.
                if( disposing )
                    IPnIDSilentReactorManager.Dispose();
            }
		}
        #region IDisposable Member

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);     // Do not re-dispose of (clean up) this instance in the future 
        }

        #endregion
    }
}
