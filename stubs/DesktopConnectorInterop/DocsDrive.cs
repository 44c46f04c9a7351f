// Stand-in for the desktop connector's interop library (DesktopConnectorInterop: DocsDrive, DesktopConnectorDrive,
// LocalState, CollaborationUtils.ReturnCode). A connected drive is a local folder named in the environment variable
// DESKTOP_CONNECTOR_DRIVES (folders separated by ';'); the cloud's copy of each file is kept beside it under the
// drive's ".cloud" folder at the same relative path. Downloading copies the cloud's copy over the local file.
using System;
using System.IO;
using System.Linq;

namespace DesktopConnectorInterop
{
    public static class CollaborationUtils
    {
        public enum ReturnCode
        {
            SUCCESS,
            NOT_AVAILABLE,
            NOT_FOUND,
            FAILED
        }
    }

    /// <summary>The state of a drive file on this machine against the cloud's copy.</summary>
    public enum LocalState
    {
        None,
        OnDemand,
        Latest,
        Consumed,
        Outdated,
        CheckedOut,
        NonExistent
    }

    public static class DesktopConnectorDrive
    {
        /// <summary>The connected drives' folders.</summary>
        public static string[] Roots =>
            (Environment.GetEnvironmentVariable("DESKTOP_CONNECTOR_DRIVES") ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(Path.GetFullPath).ToArray();

        public static bool IsFileInDrives(string path) => RootOf(path) != null;

        internal static string RootOf(string path)
        {
            string full = Path.GetFullPath(path);
            return Roots.FirstOrDefault(root => full.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Where the cloud's copy of a drive file is kept.</summary>
        internal static string CloudCopyOf(string path)
        {
            string root = RootOf(path);
            return root == null ? null : Path.Combine(root, ".cloud", Path.GetFullPath(path).Substring(root.TrimEnd(Path.DirectorySeparatorChar).Length + 1));
        }
    }

    public class DocsDrive
    {
        public CollaborationUtils.ReturnCode GetAvailability() =>
            DesktopConnectorDrive.Roots.Any(Directory.Exists) ? CollaborationUtils.ReturnCode.SUCCESS : CollaborationUtils.ReturnCode.NOT_AVAILABLE;

        public LocalState GetLocalState(string path)
        {
            string cloud = DesktopConnectorDrive.CloudCopyOf(path);
            bool local = File.Exists(path), remote = cloud != null && File.Exists(cloud);
            if (!remote)
                return local ? LocalState.Latest : LocalState.NonExistent;
            if (!local)
                return LocalState.None;
            return File.GetLastWriteTimeUtc(cloud) > File.GetLastWriteTimeUtc(path) ? LocalState.Outdated : LocalState.Latest;
        }

        public CollaborationUtils.ReturnCode DownloadItem(string path)
        {
            string cloud = DesktopConnectorDrive.CloudCopyOf(path);
            if (cloud == null || !File.Exists(cloud))
                return CollaborationUtils.ReturnCode.NOT_FOUND;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(cloud, path, true);
            return CollaborationUtils.ReturnCode.SUCCESS;
        }
    }
}
