using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public static partial class DocumentServerUtils
    {
        /// <summary>
        /// The links (xrefs ...) each drawing of the files holds to other project files, read from the open document or
        /// from the drawing file; checkin hands them to the service and SetAssociations writes them after it.
        /// </summary>
        public static Dictionary<PnPProjectFile, List<ProjectFileAssociation>> GetAssociations(List<PnPProjectFile> files, frmProgressDialog dlg)
        {
            Dictionary<PnPProjectFile, List<ProjectFileAssociation>> associations = new Dictionary<PnPProjectFile, List<ProjectFileAssociation>>();
            foreach (PnPProjectFile file in files)
            {
                PnPProjectDrawing dwg = file as PnPProjectDrawing;
                string path = file.ResolvedFilePath;
                if (dwg == null || !File.Exists(path))
                    continue;
                if (dlg != null)
                    dlg.UpdateProgress(string.Format(LocalResources.IDS_PROGRESS_GET_ASSOC_FORMAT_STRING, path));
                Document doc = Utils.FindDoc(path);
                if (doc != null)
                {
                    associations[file] = file.OwnerProject.GetAssociations(dwg, doc.Database);
                    continue;
                }
                using (Database db = new Database(false, true))
                {
                    db.ReadDwgFile(path, FileShare.Read, true, null);
                    associations[file] = file.OwnerProject.GetAssociations(dwg, db);
                }
            }
            return associations;
        }

        /// <summary>Writes each file's links on the service (bShowProgress: each file's name on the dialog).</summary>
        public static void SetAssociations(DocumentServer ds, Dictionary<PnPProjectFile, List<ProjectFileAssociation>> associations, string comments, frmProgressDialog dlg, bool bShowProgress)
        {
            foreach (KeyValuePair<PnPProjectFile, List<ProjectFileAssociation>> entry in associations)
            {
                if (bShowProgress && dlg != null)
                    dlg.UpdateProgress(string.Format(LocalResources.IDS_PROGRESS_SET_ASSOC_FORMAT_STRING, entry.Key.ResolvedFilePath));
                ds.SetAssociations(entry.Key, entry.Value.ToArray(), comments);
            }
        }

        /// <summary>Whether the signed-in user manages the cloud project (its structure and audits).</summary>
        public static bool IsA360ProjectAdmin(DocumentServer ds)
        {
            return ds != null && ds.SignedIn && ds.HasPermissionTo(AccessPermission.ManageProjectStructure);
        }

        public static bool IsA360ProjectAdmin(PlantProject project)
        {
            return project != null && IsA360ProjectAdmin(project.DocumentService);
        }
    }
}
