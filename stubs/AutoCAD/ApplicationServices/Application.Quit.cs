// Stand-in for the host's quit notice (Application.QuitWillStart): raised once when the session ends, before the
// plug-ins' Terminate (the host runner raises it after the last command); BeginQuit just before it.
namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        public static event EventHandler QuitWillStart;

        /// <summary>Raised as the session begins to quit, before QuitWillStart.</summary>
        public static event BeginQuitEventHandler BeginQuit;

        internal static void OnQuitWillStart()
        {
            BeginQuit?.Invoke(null, new BeginQuitEventArgs());
            QuitWillStart?.Invoke(null, EventArgs.Empty);
        }
    }
}
