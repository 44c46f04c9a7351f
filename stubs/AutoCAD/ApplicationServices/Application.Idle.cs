// Stand-in for the host's idle state (Application.Idle, Application.IsQuiescent), the document's window and the
// document-creation start event: the host is quiescent when the active document runs no command; Idle is raised
// when a command has ended. A document's window is the host's main window (no MDI child windows here).
namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        public static event EventHandler Idle;

        public static bool IsQuiescent => DocumentManager.MdiActiveDocument == null || DocumentManager.MdiActiveDocument.Editor.IsQuiescent;

        internal static void OnIdle() => Idle?.Invoke(null, EventArgs.Empty);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document
    {
        public Windows.Window Window => Core.Application.MainWindow;
    }

    public sealed partial class DocumentCollection
    {
        public event DocumentCollectionEventHandler DocumentCreateStarted;
    }
}
