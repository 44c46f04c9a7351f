/*
 * Registers the commands that drive the conversion. Both conversion commands require a current
 * plant project with a "PnID" part whose data-links manager knows the active drawing. They then
 * take the source root and mapping file from InputDialog, check the expected folders below that
 * root and load the mapping. Finally they run PnIDImport in a fixed order: set Mapping,
 * CreateValidateSchema, convert, Finish. The save-map command writes the default mapping to an XML
 * file chosen by the user.
 */
using System;
using System.IO;
using System.ComponentModel.Design;
using CommandFlags = Autodesk.AutoCAD.Runtime.CommandFlags;
using PnPPrjMgd = Autodesk.ProcessPower.PnPProjectManager;
using PrjMgdEx = Autodesk.ProcessPower.ProjectManager;
using PlantInstance = Autodesk.ProcessPower.PlantInstance;

#region Autodesk.AutoCAD using directives
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnIDObjects;


#endregion using directives

namespace PnID_AutoPLANT
{
    public class Commands
    {

        /// <summary>
        /// Session runs this command in the application context rather than in a single document's
        /// context; the single-drawing command below is Modal.
        /// </summary>
        [CommandMethod("PnID_AutoPLANTImport", CommandFlags.Session)]
        static public void PnID_AutoPLANTImport()
        {
            PrjMgdEx.PlantProject plantProject = PlantInstance.PlantApplication.CurrentProject;
            if (plantProject == null)
            {
                System.Windows.Forms.MessageBox.Show(Resource.IDS_ERR_NEED_PLANT_PRJ, Resource.DLG_ERR_TITLE);
                return;
            }
            PrjMgdEx.Project projectPart = plantProject.ProjectParts["PnID"];
            if (!IsPnIDDrawing(projectPart))
                return;

            InputDialog dlg = new InputDialog();
            // ShowDialog returns a nullable bool, so both false and null cancel.
            if (true != (dlg.ShowDialog()))
                return;

            // Expected layout below the chosen root: PROJDATA\PROJDATA for data, PROJDATA\SCHEMA
            // for the schema and PID_DWG for drawings. For example, root C:\Src gives
            // C:\Src\PROJDATA\PROJDATA.
            string dataFolder = Path.Combine(dlg.InputFolderPath, "PROJDATA\\PROJDATA");
            if (!Directory.Exists(dataFolder))
            {
                System.Windows.Forms.MessageBox.Show(String.Format(Resource.IDS_ERR_DIR_NOT_EXIST, dataFolder), Resource.DLG_ERR_TITLE);
                return;
            }

            // The schema path is passed on as built, with no existence check here.
            string schemaFolder = Path.Combine(dlg.InputFolderPath, "PROJDATA\\SCHEMA");
            string pidFolder = Path.Combine(dlg.InputFolderPath, "PID_DWG");
            if (!Directory.Exists(pidFolder))
            {
                System.Windows.Forms.MessageBox.Show(String.Format(Resource.IDS_ERR_DIR_NOT_EXIST, pidFolder), Resource.DLG_ERR_TITLE);
                return;
            }

            ClassPropertiesMapping mapping = ClassPropertiesMapping.Deserialize(dlg.MappingFileName);
            // A null mapping ends the command without any message from this method.
            if (mapping == null)
                return;

            // The mapping must be assigned before CreateValidateSchema and the conversion run, and
            // Finish comes last.
            PnIDImport pidImport = new PnIDImport(projectPart, dataFolder, schemaFolder, pidFolder);
            pidImport.Mapping = mapping;
            pidImport.CreateValidateSchema();
            pidImport.ConvertPIDDrawings();
            pidImport.Finish();

        }

        /// <summary>
        /// Uses the same checks as the import, except that no drawing folder is needed: an empty
        /// drawing path is passed and ConvertPIDDwg runs instead of ConvertPIDDrawings.
        /// </summary>
        [CommandMethod("PnID_AutoPLANTConvertDwg", CommandFlags.Modal)]
        static public void PnID_AutoPLANTConvertDwg()
        {
            PrjMgdEx.PlantProject plantProject = PlantInstance.PlantApplication.CurrentProject;
            if (plantProject == null)
            {
                System.Windows.Forms.MessageBox.Show(Resource.IDS_ERR_NEED_PLANT_PRJ, Resource.DLG_ERR_TITLE);
                return;
            }
            PrjMgdEx.Project projectPart = plantProject.ProjectParts["PnID"];
            if (!IsPnIDDrawing(projectPart))
                return;

            string dataFolder = String.Empty;
            string schemaFolder = String.Empty;

            InputDialog dlg = new InputDialog();
            if (true != (dlg.ShowDialog()))
                return;

            dataFolder = Path.Combine(dlg.InputFolderPath, "PROJDATA\\PROJDATA");
            if (!Directory.Exists(dataFolder))
            {
                System.Windows.Forms.MessageBox.Show(String.Format(Resource.IDS_ERR_DIR_NOT_EXIST, dataFolder), Resource.DLG_ERR_TITLE);
                return;
            }

            schemaFolder = Path.Combine(dlg.InputFolderPath, "PROJDATA\\SCHEMA");

            ClassPropertiesMapping mapping = ClassPropertiesMapping.Deserialize(dlg.MappingFileName);
            if (mapping == null)
                return;

            PnIDImport pidImport = new PnIDImport(projectPart, dataFolder, schemaFolder, string.Empty);
            pidImport.Mapping = mapping;
            pidImport.CreateValidateSchema();
            pidImport.ConvertPIDDwg();
            pidImport.Finish();
        }

        [CommandMethod("PnID_AutoPLANTSaveMap", CommandFlags.Modal)]
        static public void PnID_AutoPLANTSaveMap()
        {
            // DefaultExt adds ".xml" when the user types a name without an extension.
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.DefaultExt = "xml";

            if (System.Windows.Forms.DialogResult.OK == sfd.ShowDialog())
            {
                // The file written here can be edited and later chosen as the mapping file in
                // InputDialog.
                ClassPropertiesMapping.DefaultMapping().Serialize(sfd.FileName);

                ClassPropertiesMapping dummy = ClassPropertiesMapping.Deserialize(sfd.FileName);
            }
        }

        #region helper functions

        /// <summary>
        /// A negative drawing id means the PnID data-links manager does not know the active
        /// drawing's database. Each failed check shows its own message box and returns false.
        /// </summary>
        protected static bool IsPnIDDrawing(PrjMgdEx.Project pidProject)
        {
            Document doc = AcApplication.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                System.Windows.Forms.MessageBox.Show(Resource.IDS_ERR_NEED_CURRENT_DWG, Resource.DLG_ERR_TITLE);
                return false;
            }
            int nDrawingId = pidProject.DataLinksManager.GetDrawingId(doc.Database);
            if (nDrawingId < 0)
            {
                System.Windows.Forms.MessageBox.Show(Resource.IDS_ERR_NEED_PNID_DWG, Resource.DLG_ERR_TITLE);
                return false;
            }

            return true;
        }

        #endregion helper functions

    }

}
