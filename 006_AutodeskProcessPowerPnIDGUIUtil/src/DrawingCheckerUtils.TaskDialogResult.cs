namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public partial class DrawingCheckerUtils
    {
        /// <summary>The drawing checker task dialog's answers, as acppDWGCheckerTaskDialog returns them.</summary>
        public enum TaskDialogResult
        {
            UPDATE = 1,
            IGNORE = 2
        }
    }
}
