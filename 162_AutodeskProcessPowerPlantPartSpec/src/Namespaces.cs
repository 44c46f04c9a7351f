// The product's Autodesk.ProcessPower.PlantPartSpec namespace; its members come with their callers.
namespace Autodesk.ProcessPower.PlantPartSpec { internal static class NamespaceMarker { } }
