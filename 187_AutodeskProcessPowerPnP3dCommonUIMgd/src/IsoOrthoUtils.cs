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

        /// <summary>
        /// Whether a title block editor command of the kind ("Iso", "Ortho") may run: while that kind's title block
        /// editor is open (system variable ISOTBEDITOR / ORTHOTBEDITOR is 1).
        /// </summary>
        public static bool CommandCanBeExecuted(string kind)
        {
            object value;
            try { value = Application.GetSystemVariable(kind.ToUpperInvariant() + "TBEDITOR"); }
            catch (System.Exception) { return false; }
            return value != null && System.Convert.ToInt32(value) == 1;
        }
    }
}
