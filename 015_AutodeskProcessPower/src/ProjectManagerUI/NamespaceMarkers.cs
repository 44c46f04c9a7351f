// Namespaces of the project manager UI that 015's files name only in using lines (no class of theirs is called).
namespace Autodesk.ProcessPower.ProjectManagerUI.ExcelReportGenerator { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManagerUI.PartsList { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManagerUI.PlantProjectSetup { internal static class NamespaceMarker { } }
