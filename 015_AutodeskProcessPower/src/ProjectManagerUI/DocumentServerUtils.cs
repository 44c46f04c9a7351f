using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The project manager's helpers over a project's document service (a vault or a cloud service): what kind of
    /// service a project has, whether its local copy differs from the server, and the messages of service errors.
    /// </summary>
    public static partial class DocumentServerUtils
    {
        /// <summary>True when the project is kept on a document service of any kind (a vault or a cloud service).</summary>
        public static bool IsVaultBasedProject(PlantProject project)
        {
            return project != null && project.DocumentService != null;
        }

        /// <summary>True when the project is kept on a cloud document service.</summary>
        public static bool IsP360Project(PlantProject project)
        {
            return project != null && project.DocumentService != null && Commands.IsCloudService(project.DocumentService.Name);
        }

        /// <summary>True when the service is signed in (a service without sign-in needs none).</summary>
        public static bool LogInRequired(DocumentServer ds)
        {
            if (ds == null)
                return false;
            return !ds.SupportCapability(Capabilities.Sign_In_Out) || ds.SignedIn;
        }

        /// <summary>The differences between the server's copy of the project part and the local one.</summary>
        public static ProjectDifferences GetToLocalDiffs(Project project)
        {
            DocumentServer ds = project == null || project.OwnerPlantProject == null ? null : project.OwnerPlantProject.DocumentService;
            return ds == null ? new ProjectDifferences() : ds.GetToLocalDiffs(project);
        }

        /// <summary>True when the differences hold any folder or file added, removed or updated on the server.</summary>
        public static bool HasUnSynchedProjectData(ProjectDifferences diff)
        {
            return diff != null && (diff.AddedFolders.Count > 0 || diff.RemovedFolders.Count > 0 || diff.UpdatedFolders.Count > 0 ||
                                    diff.AddedFiles.Count > 0 || diff.RemovedFiles.Count > 0 || diff.UpdatedFiles.Count > 0);
        }

        /// <summary>True when any part of the plant project differs from its copy on the service.</summary>
        public static bool IsLocalPlantProjectOutOfSyncWithCIP(DocumentServer ds, PlantProject project)
        {
            if (ds == null || project == null)
                return false;
            return project.ProjectParts.Cast<Project>().Any(part => HasUnSynchedProjectData(ds.GetToLocalDiffs(part)));
        }

        /// <summary>The message to show for a document service error (bDetail: with the inner errors' messages).</summary>
        public static string DocumentExceptionMessage(Exception ex, bool bDetail)
        {
            if (ex == null)
                return string.Empty;
            if (!bDetail || ex.InnerException == null)
                return ex.Message;
            return ex.Message + Environment.NewLine + DocumentExceptionMessage(ex.InnerException, true);
        }
        /// <summary>Checks the project file out of the service (bDownload: fetching the server's copy first).</summary>
        public static void CheckOutWithCIP(DocumentServer ds, PnPProjectFile file, string comments, bool bDownload, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
        {
            ds.CheckOut(file, comments, bDownload, syncHandler, out conflicts);
        }

        /// <summary>
        /// Checks the items in, one by one, each file with the associations found for it; the conflicts of all of them
        /// are handed back together.
        /// </summary>
        public static void CheckInWithCIP(DocumentServer ds, PnPProjectItem[] items, string comments, bool bKeepCheckedOut, SyncHandler syncHandler,
            Dictionary<PnPProjectFile, List<ProjectFileAssociation>> associations, out PnPSyncConflicts conflicts)
        {
            conflicts = new PnPSyncConflicts();
            foreach (PnPProjectItem item in items)
            {
                PnPSyncConflicts itemConflicts;
                List<ProjectFileAssociation> itemAssociations = null;
                PnPProjectFile file = item as PnPProjectFile;
                if (associations != null && file != null)
                    associations.TryGetValue(file, out itemAssociations);
                ds.CheckIn(item, comments, bKeepCheckedOut, syncHandler, itemAssociations, out itemConflicts);
                if (itemConflicts != null)
                {
                    foreach (PnPSyncConflict conflict in itemConflicts)
                        conflicts.Add(conflict);
                }
            }
        }

        /// <summary>Fetches the server's latest version of the part's drawings named by guid.</summary>
        public static void DownloadHeadRevisionWithCIP(DocumentServer ds, Project project, StringCollection guids, bool bForce, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
        {
            conflicts = null;
            ds.DownloadHeadRevision(project, guids, bForce, syncHandler, ref conflicts);
        }

        /// <summary>Removes the project item from the service.</summary>
        public static void RemoveProjectItemWithCIP(DocumentServer ds, PnPProjectItem item)
        {
            ds.RemoveProjectItem(item);
        }
        /// <summary>
        /// The heading and the instruction to show for an error of the cloud service: the error's message, and what to
        /// do (the inner errors' messages with bWithInner). bLogged: the error is written to the debug trace too.
        /// </summary>
        public static string CalgaryDocumentExceptionMessage(Exception ex, out string instruction, bool bWithInner, bool bLogged)
        {
            if (bLogged && ex != null)
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            instruction = ex == null || ex.InnerException == null ? string.Empty
                : DocumentExceptionMessage(ex.InnerException, bWithInner);
            return ex == null ? string.Empty : ex.Message;
        }

        /// <summary>The detail view of the same error: its kind as heading, and the whole chain of messages (bWithStack: and where it happened).</summary>
        public static string CalgaryDocumentExceptionDetailMessage(Exception ex, out string instruction, bool bWithStack)
        {
            if (ex == null)
            {
                instruction = string.Empty;
                return string.Empty;
            }
            instruction = DocumentExceptionMessage(ex, true) + (bWithStack && ex.StackTrace != null ? Environment.NewLine + ex.StackTrace : string.Empty);
            DocumentServiceException dse = ex as DocumentServiceException;
            return dse != null ? dse.Error.ToString() : ex.GetType().Name;
        }
    }
}
