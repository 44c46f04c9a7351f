// The product's namespace PnP.Application.Interfaces; 053 names it in a using; its classes come with their callers.
namespace PnP.Application.Interfaces { internal static class NamespaceMarker { } }
