// The project manager UI's own namespaces that the top folder's files name in usings and aliases without using a
// class of them (Commands.cs: ProjectControls).
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectControls { internal static class NamespaceMarker { } }
