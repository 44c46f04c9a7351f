/*
 * Converts a local folder layout held by a DirectoryNavigator into the ProjectTree structures of a
 * CreateProjectRequest, and maps the CreateProjectResponse back onto local paths.
 * IndexProjectResponse flattens the returned folders and files into a dictionary keyed by
 * backslash-joined relative path. GetProjectFiles then uses that index to give each local file the
 * URN of its containing folder. The class also builds and splits storage URN strings.
 */
using Autodesk.Plant.Common.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.ProcessPower.CloudService
{
    internal class ProjectServiceHelpers
    {
        /// <summary>
        /// Each immediate subfolder of parentFolder becomes a top-level tree; parentFolder itself
        /// is not added, and no files are listed here.
        /// </summary>
        internal static void GetProjectFolders(DirectoryNavigator nav, string parentFolder, CreateProjectRequest request)
        {
            string[] directories = nav.GetDirectories(parentFolder);
            var result = new List<ProjectTree>();
            foreach (string directory in directories)
            {
                GetProjectFoldersRecursive(nav, directory, result);
            }
            request.Folders = result;
        }

        /// <summary>
        /// Subfolders are built before their parent entry, so a parent is appended only once its
        /// whole subtree is complete; FolderName holds only the last path segment.
        /// </summary>
        internal static void GetProjectFoldersRecursive(DirectoryNavigator nav, string parentFolder, List<ProjectTree> projectFolders)
        {
            string[] directories = nav.GetDirectories(parentFolder);
            List<ProjectTree> subFolders = new List<ProjectTree>();
            foreach (string dir in directories)
                GetProjectFoldersRecursive(nav, dir, subFolders);

            var projTree = new ProjectTree()
            {
                Files = new List<ProjectFile>(), // initialize with empty file list -- files are added separately
                Folder = new ProjectFolder() { FolderName = Path.GetFileName(parentFolder), FolderHidden = false },
                Folders = subFolders
            };
            projectFolders.Add(projTree);
        }

        /// <summary>
        /// rootFolder must prefix every path and have no trailing separator. The +1 skips the
        /// separator, so "C:\P\A\B" under root "C:\P" gives the key "A\B", the same form
        /// IndexProjectResponse produces. A folder that is missing from the index, or indexed as
        /// something other than ProjectFolderDetail, is skipped along with all its descendants.
        /// </summary>
        internal static void GetProjectFiles(DirectoryNavigator nav, string rootFolder, string parentFolder, string parentFolderUrn, Dictionary<string, object> indexedFolders, Dictionary<string,string> indexedFiles)
        {
            var files = nav.GetFiles(parentFolder);
            foreach (var file in files)
            {
                // A file listed again overwrites its earlier folder URN.
                indexedFiles[file] = parentFolderUrn;
            }
            foreach (var dir in nav.GetDirectories(parentFolder))
            {
                var subpath = dir.Substring(rootFolder.Length + 1);
                object d;
                if (indexedFolders.TryGetValue(subpath, out d) && d is ProjectFolderDetail)
                {
                    GetProjectFiles(nav, rootFolder, dir, (d as ProjectFolderDetail).FolderUrn, indexedFolders, indexedFiles);
                }
            }
        }

        [Obsolete("Only for legacy service")]
        internal static string MakeStorageUrn(string bucket, string storageId)
        {
            // A string already starting with "urn:" is returned unchanged.
            if (storageId.StartsWith("urn:", StringComparison.Ordinal))
                return storageId;

            // format is urn:adsk.objects:os.object:<bucket>/<storageId>
            return $"urn:adsk.objects:os.object:{bucket}/{storageId}";
        }

        // Split storage URN for CloudDocumentService format
        // Use URN to get "folder-name"/"file-name" portion
        internal static Tuple<string, string> SplitStorageUrn(string urn)
        {
            string foldername = string.Empty;
            string filename = string.Empty;
            // For example, "urn:adsk.objects:os.object:bucket/file.dwg" gives ("bucket",
            // "file.dwg"). A URN with no slash or with more than one slash, and any non-URN
            // string, give empty strings.
            if (urn.StartsWith("urn:", StringComparison.Ordinal)) // Use URN for forge file.
            {
                string[] partsFilename = urn.Split(new Char[] { '/' });
                if (partsFilename.Count() == 2)
                {
                    filename = partsFilename[1];
                    string[] partsFoldername = partsFilename[0].Split(new Char[] { ':' });
                    if (partsFoldername.Count() > 1)
                    {
                        foldername = partsFoldername[partsFoldername.Count() - 1];
                    }
                }
            }
            return new Tuple<string, string>(foldername, filename);
        }

        internal static Dictionary<string, object> IndexProjectResponse(CreateProjectResponse response)
        {
            Dictionary<string, object> indexedResults = new Dictionary<string, object>();
            // Root files are keyed by bare name; at each level folders are written after files, so
            // on a name clash the folder entry wins.
            IndexFiles(response.Files, string.Empty, indexedResults);
            IndexFolders(response.ProjectFolders, string.Empty, indexedResults);
            return indexedResults;
        }

        private static void IndexFiles(IEnumerable<ProjectFileDetail> files, string root, Dictionary<string, object> filesandfolders)
        {
            foreach (var f in files)
            {
                // Root "A" with file "x.dwg" gives "A\x.dwg"; an empty root gives just "x.dwg".
                var path = root + (string.IsNullOrEmpty(root) ? string.Empty : @"\") + f.FileName;
                filesandfolders[path] = f;
            }
        }

        private static void IndexFolders(IEnumerable<ProjectTreeDetail> folders, string root, Dictionary<string, object> filesandfolders)
        {
            foreach (var f in folders)
            {
                var path = root + (string.IsNullOrEmpty(root) ? string.Empty : @"\") + f.Folder.FolderName;
                // Stores f.Folder rather than the tree node; GetProjectFiles takes URNs only from
                // entries that are ProjectFolderDetail.
                filesandfolders[path] = f.Folder;
                IndexFiles(f.Files, path, filesandfolders);
                IndexFolders(f.Folders, path, filesandfolders);
            }
        }
    }
}
