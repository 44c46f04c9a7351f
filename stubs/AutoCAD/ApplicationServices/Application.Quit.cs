// Stand-in for the host's quit notice (Application.QuitWillStart): raised once when the session ends, before the
// plug-ins' Terminate (the host runner raises it after the last command).
namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        public static event EventHandler QuitWillStart;

        internal static void OnQuitWillStart() => QuitWillStart?.Invoke(null, EventArgs.Empty);
    }
}
