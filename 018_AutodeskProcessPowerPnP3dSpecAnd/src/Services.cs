/*
 * Creates one shared Jot tracker that stores data as JSON under the spec editor's local
 * application path and saves each window's placement when the window closes.
 */
using Jot;
using Jot.Configuration;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using System.Windows;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    internal static class Services
    {
        public static Tracker Tracker;

        static Services()
        {
            //json serialization
            Tracker = new Tracker(new Jot.Storage.JsonFileStore(HelperUtils.GetSpecEditorLocalAppPath()));
            
            // Windows are identified by Name together with the virtual screen size, so the same
            // window keeps separate saved placements for different screen layouts.
            Tracker.Configure<Window>().
                Id(w => w.Name, SystemInformation.VirtualScreen.Size, true).
                Properties(w => new { w.Top, w.Width, w.Height, w.Left, w.WindowState }).
                PersistOn("Closing").
                StopTrackingOn("Closing");
        }
    }
}
