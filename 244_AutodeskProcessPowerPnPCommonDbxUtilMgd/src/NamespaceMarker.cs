// The product's namespace Autodesk.ProcessPower.PnPCommonDbxUtilMgd; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.PnPCommonDbxUtilMgd { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnPCommonUiUtil; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.PnPCommonUiUtil { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnPID; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.PnPID { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.PnPCommonArxUtil; 036's tagging dialog names it in a using.
namespace Autodesk.ProcessPower.PnPCommonArxUtil { internal static class NamespaceMarker { } }
// The product's namespace Autodesk.ProcessPower.ProjectManager.Database; 036's tag combo control names it in a using
// (kept out of 070, whose own code names the host's Database inside Autodesk.ProcessPower.ProjectManager).
namespace Autodesk.ProcessPower.ProjectManager.Database { internal static class NamespaceMarker { } }

namespace Autodesk.ProcessPower.ProjectManager.Database
{
    /// <summary>
    /// Kinds of tag field items, as 036's tag combo control passes them for the autogen press count of a field: a spec
    /// chosen from a list is no automatically numbered field, so it counts no presses.
    /// </summary>
    public static class ItemType
    {
        public const int ITEMTYPE_SPEC = 0;
    }
}
