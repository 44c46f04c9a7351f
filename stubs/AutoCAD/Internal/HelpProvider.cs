// Stand-in for the host's help provider for dialogs (Autodesk.AutoCAD.Internal.Forms.HelpProvider): the framework's
// WinForms help provider.
namespace Autodesk.AutoCAD.Internal.Forms
{
    public class HelpProvider : System.Windows.Forms.HelpProvider
    {
    }
}
