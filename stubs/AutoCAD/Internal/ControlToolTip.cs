// Stands in for the host's themed control tooltip (Autodesk.Internal.Windows.ControlToolTip): a WinForms tooltip.
namespace Autodesk.Internal.Windows
{
    public class ControlToolTip : System.Windows.Forms.ToolTip
    {
    }
}

// The host's info center namespace (Autodesk.Internal.InfoCenter); its members come with their callers.
namespace Autodesk.Internal.InfoCenter { internal static class NamespaceMarker { } }
