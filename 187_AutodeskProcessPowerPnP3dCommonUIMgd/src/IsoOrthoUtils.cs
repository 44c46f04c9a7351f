using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Autodesk.ProcessPower.PnP3dCommonUIMgd
{
    /// <summary>Helpers the iso and ortho UIs share.</summary>
    public static class IsoOrthoUtils
    {
        /// <summary>Sets a 0/1 host system variable.</summary>
        public static void SetBooleanSystemVar(string name, short value)
        {
            Application.SetSystemVariable(name, value);
        }
    }
}
