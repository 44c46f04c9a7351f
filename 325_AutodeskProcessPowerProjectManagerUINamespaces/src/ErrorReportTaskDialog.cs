namespace Autodesk.ProcessPower.PartErrorReport.ErrorReport
{
    /// <summary>The part error report's task dialog. The project manager UI names it in an alias only (Commands.cs).</summary>
    public class ErrorReportTaskDialog
    {
    }
}
