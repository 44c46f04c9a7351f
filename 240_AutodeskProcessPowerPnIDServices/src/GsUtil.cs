using System;
using Autodesk.AutoCAD.GraphicsSystem;

namespace Autodesk.ProcessPower.PnIDServices
{
    /// <summary>The graphics objects of a preview control: a device on the control's window, a view and a model.</summary>
    public static partial class GsUtil
    {
        public static Device acppCreateGsDevice(Manager manager, IntPtr windowHandle, bool bGS1) => manager == null ? null : new Device();

        public static View acppCreateGsView(bool bGS1) => new View();

        public static Model acppCreateGsModel(Manager manager, bool bGS1) => manager == null ? null : new Model();

        public static void acppDeleteGsView(View view) => view.EraseAll();

        public static void acppDeleteGsModel(Model model) { }

        public static void acppDeleteGsDevice(Device device)
        {
            foreach (View view in new System.Collections.Generic.List<View>(device.Views))
                device.Erase(view);
        }
    }
}
