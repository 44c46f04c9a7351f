// The product's namespace Autodesk.ProcessPower.PnP3dPlantProject.PartDataManager; 017 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.PnP3dPlantProject.PartDataManager { internal static class NamespaceMarker { } }
