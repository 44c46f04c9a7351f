// Stand-in for the host's internal command entry points (Autodesk.AutoCAD.Internal.Utils.Do_Cmd, SetFocusToDwgView) and
// its usage-data logger (CipUtils): a macro runs as input queued on the active document (after the running command);
// the drawing window has the focus already (there is no other); logged ribbon and menu commands are kept in memory.
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Internal
{
    public static partial class Utils
    {
        public static void Do_Cmd(string macro, bool restoreSelection, bool menuMacro, bool noEcho, bool synchronous)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                throw new Runtime.Exception(Runtime.ErrorStatus.NoDatabase);
            doc.SendStringToExecute(macro, true, false, !noEcho);
        }

        public static void SetFocusToDwgView() { }
    }

    public class CipUtils
    {
        private static readonly CipUtils s_instance = new CipUtils();

        public static CipUtils Instance() => s_instance;

        /// <summary>The commands logged, one line each: source, macro and where it came from.</summary>
        public List<string> Logged { get; } = new List<string>();

        public void LogRibbonItemCommandExecute(string macro, string tabName, string panelName, bool menuMacro, int dockPosition, object extra) =>
            Logged.Add($"ribbon {macro} tab={tabName} panel={panelName} dock={dockPosition}");

        public void LogApplicationMenuCommandExecute(string id, string macro, object extra) => Logged.Add($"menu {macro} id={id}");
    }
}
