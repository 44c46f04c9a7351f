// The product's namespace Autodesk.ProcessPower.ProjectManager.DynamicUI; 006 names it in a using (members come with their callers).
namespace Autodesk.ProcessPower.ProjectManager.DynamicUI { internal static class NamespaceMarker { } }
