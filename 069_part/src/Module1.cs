using System;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPUtilMgd;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.Windows;

internal unsafe class Module1
{
    /// <summary>
    /// Returns false when no project is open; otherwise true only when the current project has a
    /// part named "Piping".
    /// </summary>
    internal static bool has3dProjectPart()
    {
        PlantProject project = PlantApplication.CurrentProject;
        if (project == null)
        {
            return false;
        }
        ProjectPartCollection parts = project.ProjectParts;
        return parts.Contains("Piping");
    }

    /// <summary>
    /// Returns false only for a null pointer; any other document yields true, whether or not a
    /// command was queued.
    /// </summary>
    internal static bool OpenDocumentProject(AcApDocument* pDoc)
    {
        if (pDoc == null)
        {
            return false;
        }
        string projectPath = string.Empty;
        string projectName = string.Empty;
        // Wraps the native document pointer in a managed Document so the project utilities and
        // command queue can use it.
        Document doc = Document.Create(new IntPtr((void*)pDoc));
        // A non-default DwgProject result takes the open-project path; the default result only
        // shows the project manager.
        if (PnPProjectUtils.DoesDocumentBelongToCurrentProject(doc, ref projectName, ref projectPath) != default(DwgProject))
        {
            // The path filled in by the membership check may be empty, so the document's own
            // project path is read instead.
            if (string.IsNullOrEmpty(projectPath))
            {
                projectPath = PnPProjectUtils.GetDwgProjectPath(doc);
            }
            // Commands are queued only for a path that exists on disk; otherwise nothing is sent
            // and true is still returned.
            if (!string.IsNullOrEmpty(projectPath) && File.Exists(projectPath))
            {
                string command = string.Concat(string.Concat("-OPENPROJECT ", projectPath), "\n");
                // The project is opened before the project manager is shown, since queued strings
                // run in order.
                doc.SendStringToExecute(command, false, false, false);
                doc.SendStringToExecute("PROJECTMANAGER\n", false, false, false);
            }
        }
        else
        {
            doc.SendStringToExecute("PROJECTMANAGER\n", false, false, false);
        }
        return true;
    }

    internal static bool documentBelongToCurrent3dProject(AcApDocument* pDoc)
    {
        if (pDoc == null)
        {
            return false;
        }
        string projectPath = string.Empty;
        string projectName = string.Empty;
        Document doc = Document.Create(new IntPtr((void*)pDoc));
        // True only when the membership check returns the default DwgProject value.
        return PnPProjectUtils.DoesDocumentBelongToCurrentProject(doc, ref projectName, ref projectPath) == default(DwgProject);
    }

    internal static bool migrationInProgress()
    {
        return PnPProjectUtils.MigrationInProgress;
    }

    internal static bool acppCommandCheckWarning(char* cmdName)
    {
        // The command name must be a null-terminated character buffer, since new string reads up
        // to the first null.
        return CommandChecking.CommandCheckWarning(new string(cmdName));
    }

    internal static void ShowPipeSpecificationNotLoadedAlertDialog(char* spec)
    {
        // A null owner shows the dialog without a parent control.
        TaskDialogs.ShowPipeSpecificationNotLoadedAlertDialog((Control)null, new string(spec));
    }

    internal static void ShowSpecRequiresMigrationDialog(char* spec)
    {
        TaskDialogs.ShowSpecRequiresMigrationDialog((Control)null, new string(spec));
    }

    internal static void InvalidateModelessTracking()
    {
        ModelessDialogManager.InvalidateTracking();
    }
}
