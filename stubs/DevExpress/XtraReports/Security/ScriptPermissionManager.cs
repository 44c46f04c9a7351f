// Stands in for DevExpress.XtraReports.Security.ScriptPermissionManager (DevExpress is not
// served): whether report scripts may run. The stand-in runs no scripts; it keeps the setting.
namespace DevExpress.XtraReports.Security
{
    public class ScriptPermissionManager
    {
        public ScriptPermissionManager(ExecutionMode executionMode)
        {
            ExecutionMode = executionMode;
        }

        public static ScriptPermissionManager GlobalInstance { get; set; } = new ScriptPermissionManager(ExecutionMode.Deny);

        public ExecutionMode ExecutionMode { get; }
    }
}
