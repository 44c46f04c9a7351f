using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: ExtensionApplication(typeof(Autodesk.ProcessPower.PnIDUi.PnIDUiApplication))]

namespace Autodesk.ProcessPower.PnIDUi
{
    /// <summary>
    /// The start of the P&amp;ID UI module: registers the painter mode system variable PIDPAINTERMODE (0, off), which the
    /// project manager's PIDPAINTER sets; when it turns on the active P&amp;ID drawing is painted by the project's current
    /// painter style (006's X-ray painter), when it turns off the painting is taken away.
    /// </summary>
    public class PnIDUiApplication : IExtensionApplication
    {
        private const string PainterMode = "PIDPAINTERMODE";

        public void Initialize()
        {
            Application.SetSystemVariable(PainterMode, (short)0);
            Application.SystemVariableChanged += SystemVariableChanged;
        }

        public void Terminate()
        {
            Application.SystemVariableChanged -= SystemVariableChanged;
        }

        private static void SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            if (!string.Equals(e.Name, PainterMode, StringComparison.OrdinalIgnoreCase))
                return;
            if (XRayUtils.IsPainterModeOn())
                XRayUtils.XRayEntities();
            else
                XRayUtils.DeXRayEntities();
        }
    }
}
