// Stands in for DevExpress.XtraReports.UserDesigner.ICommandHandler (DevExpress is not served): an
// application's handler of designer commands.
namespace DevExpress.XtraReports.UserDesigner
{
    public interface ICommandHandler
    {
        void HandleCommand(ReportCommand command, object[] args);
        bool CanHandleCommand(ReportCommand command, ref bool useNextHandler);
    }
}
