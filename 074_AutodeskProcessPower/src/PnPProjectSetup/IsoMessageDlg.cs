namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>The iso message dialog; the general iso settings page reads its resources (typeof) only.</summary>
    public class IsoMessageDlg : System.Windows.Forms.Form
    {
    }
}
