// Stand-in for the host application's modal WPF window call owned by a window handle, under the non-core Application
// class (the core one has it): hands on to the core.
using System;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static bool? ShowModalWindow(IntPtr owner, global::System.Windows.Window window) =>
            Core.Application.ShowModalWindow(owner, window);
    }
}
