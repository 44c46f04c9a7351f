// The projects client's namespaces .Api, .Client, .Common, .Dm and .Model that 044 names in usings, and the personal
// info type (.Model.PersonalInfo) it names in an alias; it calls none of their members.
namespace Autodesk.Plant.Projects.Client.Api { internal static class NamespaceMarker { } }
namespace Autodesk.Plant.Projects.Client.Client { internal static class NamespaceMarker { } }
namespace Autodesk.Plant.Projects.Client.Common { internal static class NamespaceMarker { } }
namespace Autodesk.Plant.Projects.Client.Dm { internal static class NamespaceMarker { } }
namespace Autodesk.Plant.Projects.Client.Model { public class PersonalInfo { } }
