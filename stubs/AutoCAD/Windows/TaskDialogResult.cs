// Stand-in for the host UI layer's task dialog common button results (Autodesk.Windows.AcTaskDialogCommonButtonResult):
// the numbers TaskDialog.Show returns for the common buttons.
namespace Autodesk.Windows
{
    public enum AcTaskDialogCommonButtonResult
    {
        Ok = 1,
        Cancel = 2,
        Retry = 4,
        Yes = 6,
        No = 7,
        Close = 8,
    }
}
