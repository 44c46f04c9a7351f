// Stand-in for the desktop connector's interop library (namespace DesktopConnectorInterop). The project manager UI (015)
// names it in a using only; members come with their callers.
namespace DesktopConnectorInterop { internal static class NamespaceMarker { } }
