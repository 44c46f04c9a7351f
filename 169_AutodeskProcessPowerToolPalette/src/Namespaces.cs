// The product's Autodesk.ProcessPower.ToolPalette namespace; its members come with their callers.
namespace Autodesk.ProcessPower.ToolPalette { internal static class NamespaceMarker { } }
