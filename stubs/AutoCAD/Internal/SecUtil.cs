// Stand-in for the host's security options (Autodesk.AutoCAD.Internal.SecUtil): whether the host may reach the internet
// and whether it runs in download-only mode, as the host's options set them (internet allowed, not download-only, until set).
namespace Autodesk.AutoCAD.Internal
{
    public static class SecUtil
    {
        public static bool InternetConnectionAllowed { get; set; } = true;
        public static bool DownloadOnlyEnabled { get; set; }

        public static bool IsInternetConnectionAllowed() => InternetConnectionAllowed;
        public static bool IsDownloadOnlyEnabled() => DownloadOnlyEnabled;

        /// <summary>Whether the CAD manager has limited the host to a subset of commands (the project manager then hides cloud features).</summary>
        public static bool CADManagerSubsetCmds { get; set; }
        public static bool HasCADManagerSubsetCmds() => CADManagerSubsetCmds;
    }
}
