// Stand-in for the host's ShowModalWindow(owner window, window): shows the WPF window modal, owned by the given window.
namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        public static bool? ShowModalWindow(global::System.Windows.Window owner, global::System.Windows.Window window) =>
            ShowModalWindow(owner, window, true);
    }
}
