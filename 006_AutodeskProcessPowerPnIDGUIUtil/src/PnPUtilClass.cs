using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.AttributeExtraction;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;
using Autodesk.ProcessPower.PnIDLineStyle;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnIDServices;
using Autodesk.ProcessPower.PnIDSymbolStyle;
using Autodesk.ProcessPower.PnIDUi;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnPDataEditor;
using Autodesk.ProcessPower.PnPDataLink;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.Windows;
using System.Drawing;
using Autodesk.AutoCAD.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Linq;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Media;
using Autodesk.AutoCAD.Colors;
using Color = Autodesk.AutoCAD.Colors.Color;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;
using TaskDialog = Autodesk.Windows.TaskDialog;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public static class PnPUtilClass
        {
            /// <summary>
            /// Delete Object
            /// </summary>
            /// <param name="o">data object</param>
            /// <returns>integer</returns>
            [DllImport("gdi32")]
            private static extern int DeleteObject(IntPtr o);

            /// <summary>
            /// ACPP Class Browser Dialog
            /// </summary>
            /// <param name="sTitle">title name</param>
            /// <param name="sClassName">class name</param>
            /// <param name="sClassNameInHierarchy">class name in hierarchy</param>
            /// <param name="bOnlyConcreteClass">only concrete class</param>
            /// <param name="bExpandAll">expand all</param>
            /// <returns>string</returns>
            public static string acppClassBrowserDlg(string sTitle, string sClassName, string sClassNameInHierarchy, bool bOnlyConcreteClass,
                bool bExpandAll)
            {
                var item = string.Empty;
                var dlg = new ClassBrowserDlg(sTitle, sClassName, sClassNameInHierarchy, bOnlyConcreteClass, bExpandAll);
                var result = Application.ShowModalWindow(dlg);

                if (result == true)
                {
                    item = dlg.SelectedClassName;
                }

                return item;
            }

            /// <summary>
            /// ACPP Contrl Valve Browser Dlg
            /// </summary>
            /// <param name="sBodyName">body name</param>
            /// <param name="sActuatorName">actuator name</param>
            /// <param name="bIsForSubstitution">is for substitution</param>
            public static void acppControlValveBrowserDlg(ref string sBodyName, ref string sActuatorName,
                bool bIsForSubstitution = false)
            {
                var dlg = new ControlValveBrowserDlg(sBodyName, sActuatorName, bIsForSubstitution);
                var result = Application.ShowModalWindow(dlg);
                if (result == true)
                {
                    sBodyName = dlg.SelectedBody;
                    sActuatorName = dlg.SelectedActuator;
                }
            }
            /// <summary>
            /// Shows a modal dialog box to provide some help info on how to use the drag and drop and mouse hover feature in PnID. 
            /// </summary>
            public static void acppDragandDropInfoDlg()
            {
                var userConfigManager = Application.UserConfigurationManager;
                // The dialog is suppressed only when ProcessPower/PnIDDragInfoDlgShow exists and
                // its Value is false. A missing setting defaults to showing it.
                if (userConfigManager.OpenGlobalSection().ContainsSubsection("ProcessPower"))
                {

                    var PpwrSubSection = userConfigManager.OpenGlobalSection().OpenSubsection("ProcessPower");
                    if (PpwrSubSection.ContainsSubsection("PnIDDragInfoDlgShow") &&
                        (bool)PpwrSubSection.OpenSubsection("PnIDDragInfoDlgShow").ReadProperty("Value", true) == false)
                    {
                        return;
                    }
                }
                Application.ShowModalDialog(new DragandDropInfoDlg());
            }

            /// <summary>
            /// ACPP TaggingEditDlg
            /// </summary>
            /// <param name="isAssignDlg">if is assign dialog</param>
            /// <param name="rowId">row id</param>
            /// <param name="bAutoGenerate">if auto generate</param>
            public static void acppTaggingEditDlg(bool isAssignDlg, int rowId, bool bAutoGenerate)
            {
                try
                {
                    var prj = PlantInstance.PlantApplication.ProjectPart("PnId");
                    if (prj == null || !prj.Isloaded())
                    {
                        return;
                    }

                    var dataLinksManager = prj.DataLinksManager;
                    if (dataLinksManager == null)
                    {
                        return;
                    }
                    try
                    {
                        var ppObjectIdArray = dataLinksManager.FindAcPpObjectIds(rowId);
                        if (ppObjectIdArray != null)
                        {
                            if (ppObjectIdArray.Count > 0)
                            {
                                // When the row is linked to drawing objects, the ObjectId overload
                                // handles the first one. Lookup failures fall through to a dialog
                                // built from the row id alone.
                                var dbObjectId = dataLinksManager.MakeAcDbObjectId(ppObjectIdArray.First.Value);
                                // Call the function in acppTaggingEditDlg(bool isAssignDlg, ObjectId idLine, bool bAutoGenerate)
                                acppTaggingEditDlg(isAssignDlg, dbObjectId, bAutoGenerate);
                                return;
                            }
                        }
                    }
                    catch
                    {
                    }
                    var result = true;
                    TaggingDlg dlg = null;
                    try
                    {
                        dlg = new TaggingDlg(dataLinksManager, rowId);
                        var taggingGuiUtil = new PnIDTagGUIUtil(dlg);
                        dlg.InitTaggingDlg("PnId", taggingGuiUtil);
                    }
                    catch
                    {
                        result = false;
                    }
                    if (result)
                    {
                        // The dialog is shown only when construction and InitTaggingDlg both
                        // succeeded, so a half-built dialog is never shown.
                        Application.ShowModalDialog(dlg.Parent, dlg, true);
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// ACPP Tagging Edit Dialog
            /// </summary>
            /// <param name="isAssignDlg">if is assign dialog</param>
            /// <param name="idLine">id line</param>
            /// <param name="bAutoGenerate">if auto generate</param>
            public static void acppTaggingEditDlg(bool isAssignDlg, ObjectId idLine, bool bAutoGenerate)
            {
                try
                {
                    var prj = PlantInstance.PlantApplication.ProjectPart("PnId");
                    if (prj == null || !prj.Isloaded())
                    {
                        return;
                    }

                    var dataLinksManager = prj.DataLinksManager;
                    if (dataLinksManager == null)
                    {
                        return;
                    }

                    ObjectId idobj;
                    if (idLine.IsNull || !idLine.IsValid)
                    {
                        // the object id is empty
                        // It is possible that the user elected to use the item from the menu option
                        // in this case we need to perform an implied select on the object cursor is over
                        var ss = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied().Value;
                        if (ss == null)
                        {
                            return;
                        }
                        var va = new List<ObjectId>();
                        foreach (var id in ss.GetObjectIds())
                        {
                            va.Add(id);
                        }

                        // ReSharper disable once PossibleNullReferenceException
                        idobj = va[0];

                        // Get the class name from the given table
                        var sCurrTable = dataLinksManager.GetObjectClassname(idobj);

                        StringCollection sCol;
                        TagUtil.GetClassHierarchy(out sCol, dataLinksManager, sCurrTable);
                        // For actuators, the related asset reached through the non-engineering
                        // relationship is tagged instead, when one exists.
                        if (sCol.Contains("Actuators"))
                        {
                            var sAssetNonEngineeringRelationshipStr = "AssetNonEngineeringRelationship";
                            var sNonEngineeringStr = "NonEngineering";
                            var sAssetStr = "Asset";
                            var idArray = dataLinksManager.GetRelatedAcPpObjectIds(sAssetNonEngineeringRelationshipStr,
                                sNonEngineeringStr, dataLinksManager.MakeAcPpObjectId(idobj), sAssetStr);
                            if (idArray.Count > 0)
                            {
                                idobj = dataLinksManager.MakeAcDbObjectId(idArray.First.Value);
                            }
                        }
                    }
                    else
                    {
                        // the object id is a valid id
                        idobj = idLine;
                    }

                    // get the data link object

                    var result = true;
                    TaggingDlg dlg = null;
                    try
                    {
                        dlg = new TaggingDlg(dataLinksManager, idobj);
                        var taggingGuiUtil = new PnIDTagGUIUtil(dlg);
                        dlg.InitTaggingDlg("PnId", taggingGuiUtil);
                    }
                    catch
                    {
                        result = false;
                    }
                    if (result)
                    {
                        var result2 = true;
                        // Auto-generation skips the dialog. The dialog is shown only when
                        // auto-generation was not requested or failed.
                        if (bAutoGenerate)
                        {
                            result2 = dlg.autoGenerateTag();
                        }
                        if (!bAutoGenerate || !result2)
                        {
                            var result1 = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dlg.Parent, dlg, true);
                            if (result1 == DialogResult.OK)
                            {
                                if (TaggingDlg.AnnotationCheckStatus)
                                {
                                    StyleUtil.placeAnnotation(idobj, dlg.AnnotationSelection, dataLinksManager);
                                }

                                // Spec part values are updated only after the user confirms with
                                // OK.
                                SpecUtils.UpdateSpecPartValue(idobj); // Update Spec Part Values
                                SpecUtils.UpdateAssetSpecPartValues(idobj); // Update Spec Part Values for Asset instance (we need to udatae the asset specpart when tag update due to asset field change.) 
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// get nozzle tag unique
            /// </summary>
            /// <param name="idNozzle">id nozzle</param>
            /// <returns>True or False</returns>
            public static bool isNozzleTagUnique(ObjectId idNozzle)
            {
                var status = true;
                var digPrj = PlantInstance.PlantApplication.ProjectPart("PnId");
                if (digPrj == null || !digPrj.Isloaded())
                {
                    return status;
                }
                var dataLinksManager = digPrj.DataLinksManager;
                if (dataLinksManager == null)
                {
                    return status;
                }
                UniqueStatus us;
                var sNewTag = TagUtil.GetTagValue(dataLinksManager, idNozzle);
                var results = -1;
                // Uniqueness is judged from the nozzle's current tag value. If the project or
                // manager is unavailable, the tag counts as unique.
                status = TagUtil.isUnique(sNewTag, out results, out us, dataLinksManager, idNozzle);
                return status;
            }

            /// <summary>
            /// ACPP Tagging Edit Dialog
            /// </summary>
            /// <param name="annotationID">annotation id</param>
            /// <param name="targetID">target id</param>
            public static void acppAnnotationEditDlg(ObjectId annotationID, ObjectId targetID)
            {
                try
                {
                    var prj = PlantInstance.PlantApplication.ProjectPart("PnId");

                    if (prj == null || !prj.Isloaded())
                    {
                        return;
                    }

                    var dataLinksManager = prj.DataLinksManager;

                    ObjectId idobj;
                    // Same implied-selection fallback as the tagging dialog. The class name lookup
                    // result is not used.
                    if (annotationID.IsNull || !annotationID.IsValid)
                    {
                        // the object id is empty
                        // It is possible that the user elected to use the item from the menu option
                        // in this case we need to perform an implied select on the object cursor is over
                        var ss = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied().Value;
                        if (ss == null)
                        {
                            return;
                        }
                        var va = new List<ObjectId>();
                        foreach (var id in ss.GetObjectIds())
                        {
                            va.Add(id);
                        }
                        idobj = va[0];

                        // Get the class name from the given table

                        // ReSharper disable once UnusedVariable
                        var sCurrTable = dataLinksManager.GetObjectClassname(idobj);
                    }
                    else
                    {
                        // the object id is a valid id
                        idobj = annotationID;
                    }

                    using (var dlg = new AnnotationDlg(dataLinksManager, idobj, targetID))
                    {
                        if (dlg.AnnotationDlgInitialize())
                        {
                            Application.ShowModalDialog(dlg.Parent, dlg, true);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Shows the DWF Project settings dialog box.
            /// </summary>
            /// <param name="bDefaultSettings">if true,doesn't reload user dwf settings, default user settings will be used.</param>
            /// <param name="sProjectPart">The project part this dwf open command is run against</param>
            public static void acppDWFOutputSettingsDlg(bool bDefaultSettings, string sProjectPart)
            {

                var IsProjectLoaded = false;
                var projectPart = PlantInstance.PlantApplication.ProjectPart(sProjectPart);
                // A project counts as loaded only if its ProjectXmlFile is set. Otherwise an error
                // dialog is shown instead of the settings.
                if (projectPart != null)
                    IsProjectLoaded = !string.IsNullOrEmpty(projectPart.ProjectXmlFile);

                if (!IsProjectLoaded)
                {
                    using (var dlg = new DWFProjectErrorDlg())
                    {
                        Application.ShowModalDialog(null, dlg, true);
                    }
                    return;
                }

                using (var dlg = new DWFOutputSettingsDlg(bDefaultSettings, sProjectPart))
                {
                    Application.ShowModalDialog(null, dlg, true);
                }
            }

            /// <summary>
            /// ACPP Initialize DWF
            /// </summary>
            public static void acppDWFInitialize()
            {
                DWFXMLUtils.InitializeDWFStatus();
            }

            /// <summary>
            /// ACPP UnInitialize DWF
            /// </summary>
            public static void acppDWFUnInitialize()
            {
                DWFXMLUtils.UnInitializeDWFStatus();
            }

            /// <summary>
            /// ACPP DWF Get Property Status
            /// </summary>
            /// <param name="strClassName">class name</param>
            /// <param name="strPropertyName">property name</param>
            /// <param name="strDWFValue">DWF value</param>
            public static void acppDWFGetObjectPropertyStatus(string strClassName, string strPropertyName,
                out string strDWFValue)
            {
                DWFXMLUtils.GetObjectPropertyDWFStatus(strClassName, strPropertyName, out strDWFValue);
            }

            /// <summary>
            /// ACPP DWF Get Project Property Status
            /// </summary>
            /// <param name="strClassName">class name</param>
            /// <param name="strPropertyName">property name</param>
            /// <param name="strDWFValue">DWF value</param>
            public static void acppDWFGetProjectPropertyStatus(string strClassName, string strPropertyName,
                out string strDWFValue)
            {
                DWFXMLUtils.GetProjectPropertyDWFStatus(strClassName, strPropertyName, out strDWFValue);
            }

            /// <summary>
            /// ACPP DWF Get Drawing Property Status
            /// </summary>
            /// <param name="strClassName">class name</param>
            /// <param name="strPropertyName">property name</param>
            /// <param name="strDWFValue">DWF value</param>
            public static void acppDWFGetDrawingPropertyStatus(string strClassName, string strPropertyName,
                out string strDWFValue)
            {
                DWFXMLUtils.GetDrawingPropertyDWFStatus(strClassName, strPropertyName, out strDWFValue);
            }

            private static bool s_bDisableDWFClearSettings;

            public static bool DisableDWFClearSettings
            {
                get { return s_bDisableDWFClearSettings; }
                set { s_bDisableDWFClearSettings = value; }
            }

            /// <summary>
            /// This function will reset the user settings for the dwf checker dialog.
            /// It will restore the DWF settings from the xml file
            /// </summary>
            public static void acppDWFClearUserSettings()
            {
                // DisableDWFClearSettings lets callers stop the reset to the XML settings.
                if (!DisableDWFClearSettings)
                {
                    DWFXMLUtils.resetUserDWFSettings();
                }
            }
            /// <summary>
            /// Manage the popup dialog shown when user selects a single segment and results in broken collection.
            /// </summary>
            /// <param name="PipeProp1">PipeProp1- Pipe Line Property</param>
            /// <param name="PipeProp2">PipeProp2- Break Component Property</param>
            /// <param name="bIsSpecBreak">bIsSpecBreak</param>
            /// <param name="bIsSegGroupBreaker">bIsSegGroupBreaker</param>
            public static int acppSelectSegment(string PipeProp1, string PipeProp2, bool bIsSpecBreak,
                bool bIsSegGroupBreaker)
            {
                // Returns 1 when either property is null or the two match ignoring case, and no
                // prompt is shown. The dialogs give 1 or 2, and the join task dialog gives 3 when
                // cancelled.
                var result = 1;
                if (PipeProp1 == null || PipeProp2 == null)
                {
                    return result;
                }
                if (string.Compare(PipeProp1, PipeProp2, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return result;
                }
                if (!bIsSegGroupBreaker)
                {
                    var dlg = new PropertyMismatchDlg(PipeProp1, PipeProp2, bIsSpecBreak);
                    if (Application.ShowModalDialog(dlg) == DialogResult.OK)
                    {
                        result = dlg.SelectResult;
                    }
                }
                else
                {
                    result = 3; //user canceled
                    var inputUAndR = new Dictionary<string, string>();
                    inputUAndR.Add("TAG1", PipeProp1);
                    inputUAndR.Add("TAG2", PipeProp2);

                    //This is done only if the tag numbers are different
                    var uAndRTD =
                        TaskDialog.CreateFromFile(
                            new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resource/PnPGUIUtilTaskDialog.xaml", UriKind.Relative),
                            "PnPGUIUtil.JoinLineSegments", inputUAndR);
                    uAndRTD.WindowIcon = Application.MainWindow.GetIcon();
                    int retValUAndR = uAndRTD.Show(Application.MainWindow.Handle);

                    switch (retValUAndR)
                    {
                        case (int)TaskDialogResult.Option1:
                            {
                                result = 1;
                                break;
                            }
                        case (int)TaskDialogResult.Option2:
                            {
                                result = 2;
                                break;
                            }
                        default:
                            result = 3;
                            break;
                    }
                }

                return result;
            }

            /// <summary>
            /// Manages the popup dialog asking user whether to create new nozzle and connect to pipe or 
            /// preserve the connection between the old nozzle and pipe
            /// </summary>
            /// <param name="PipeSize">Connected Pipe size</param>
            /// <param name="NozzleSize">Nozzle connected to pipe size</param>
            /// <param name="PipeSpec">Connected Pipe spec</param>
            /// <param name="NozzleSpec">Nozzle connected part spec</param>
            /// <returns>1 if user selects YES or 2 if user selects NO or 3 if user selects cancel</returns>
            public static int acppNozzlePipeConnection(string PipeSize, string NozzleSize, string PipeSpec, string NozzleSpec)
            {
                // If the dialog is not confirmed with OK, 1 is returned.
                var result = 1; //successful

                var dlg = new NozzlePipeConnectionDlg(PipeSize, NozzleSize, PipeSpec, NozzleSpec);
                if (Application.ShowModalDialog(dlg) == DialogResult.OK)
                {
                    result = dlg.SelectResult;
                }
                return result;
            }
            /// <summary>
            /// Create OPC Connection dialog
            /// </summary>
            /// <param name="iRowIdOPC">ProcessPower Validator OPC id</param>
            /// <returns>true if user install connection, otherwise false</returns>
            public static bool acppCreateConnectionDlg(int iRowIdOPC)
            {
                return showOPCModalDialog(
                    (dlm, lgm, ocm) => new CreateConnectionDlg(iRowIdOPC, dlm, lgm, ocm)
                );
            }

            /// <summary>
            /// OPC connection: Mismatch property dialog
            /// </summary>
            /// <param name="iOPCSourceRowId">ProcessPower Validator OPC source id</param>
            /// <param name="iOPCTargetRowId">ProcessPower Validator OPC target id</param>
            /// <returns></returns>
            public static bool acppOPCMismatchUI(int iOPCSourceRowId, int iOPCTargetRowId)
            {
                return showOPCModalDialog((dlm, lgm, ocm) => new OPCPropertyMismatch(iOPCSourceRowId, iOPCTargetRowId, dlm, lgm, ocm));
            }

            /// <summary>
            /// Shows OPC dialog/ Create OPC connections. If user wants to open other drawing open the
            /// target.
            /// </summary>
            /// <param name="creator">creates modal dialog</param>
            /// <returns>True if new connections are created. Otherwise false.</returns>
            private static bool showOPCModalDialog(Func<DataLinksManager, LineGroupManager, OffpageConnectionManager, Form> creator)
            {
                var result = false;

                Project prj = PlantInstance.PlantApplication.ProjectPart("PnId");
                if (prj != null)
                {
                    var dlm = prj.DataLinksManager;
                    if (dlm != null)
                    {
                        using (var lgm = new LineGroupManager())
                        {
                            using (var ocm = new OffpageConnectionManager())
                            {
                                using (var dlg = creator(dlm, lgm, ocm))
                                {
                                    DialogResult dr = Application.ShowModalDialog(null, dlg);
                                    result = dr == DialogResult.OK;

                                    // For a create dialog, the chosen drawing is opened first and
                                    // Connect decides the result. For a mismatch dialog, OK
                                    // disconnects the source, and the result stays true.
                                    if (dr == DialogResult.OK)
                                    {
                                        CreateConnectionDlg connDlg = dlg as CreateConnectionDlg;
                                        if (connDlg != null)
                                        {
                                            if (connDlg.OpenDwg > 0)
                                            {
                                                OpenDrawing(prj, connDlg.OpenDwg);
                                            }

                                            result = connDlg.Connect();
                                        }
                                        else
                                        {
                                            OPCPropertyMismatch diffDlg = dlg as OPCPropertyMismatch;
                                            if (diffDlg != null && diffDlg.Source > 0)
                                            {
                                                acppOPCDisconnect(diffDlg.Source);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return result;
            }

            private static Document OpenDrawing(Project prj, int dwgId)
            {
                Document doc = null;
                try
                {
                    var drw = prj.GetProjectItem(dwgId) as PnPProjectDrawing;
                    if (drw == null)
                        return doc;

                    var path = prj.GetLocalResolvedFilePath(drw);
                    var isFileOpen = false;

                    var docMgr = Application.DocumentManager;
                    foreach (Document openDoc in docMgr)
                    {
                        // Open documents are matched by full path, ignoring case, to avoid opening
                        // the drawing twice.
                        if (string.Compare(openDoc.Name, path, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            isFileOpen = true;
                            break;
                        }
                    }

                    // Fetches the workspace copy only when the drawing is not open already. The
                    // file is then awaited with FileExistsChecker for up to 3000 before opening.
                    prj.GetResolvedWorkspaceFilePath(drw, !isFileOpen, !isFileOpen, true, true);
                    if (!isFileOpen && FileExistsChecker.FileExists(path, 3000))
                    {
                        var currDoc = docMgr.MdiActiveDocument;
                        doc = docMgr.Open(path, false);
                        // Opening a drawing activates it, so the previously active document is
                        // restored.
                        if (docMgr.MdiActiveDocument != currDoc)
                        {
                            docMgr.MdiActiveDocument = currDoc;
                        }
                    }
                }
                catch
                {
                }

                return doc;
            }

            /// <summary>
            /// Shows DWG checker task dialog
            /// </summary>
            /// <returns>User answer: 1 Yes or 2 No.</returns>
            public static int acppDWGCheckerTaskDialog()
            {
                var retVal = -1;

                var dwg2dTD = TaskDialog.CreateFromFile(new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resource/PnPGUIUtilTaskDialog.xaml", UriKind.Relative),
                         "PnPGUIUtil.DWGChecker");
                dwg2dTD.WindowIcon = Properties.Resources.Warning;
                var Result = dwg2dTD.Show(Application.MainWindow.Handle);
                switch (Result)
                {
                    case (int)TaskDialogResult.Option1:
                        retVal = 1;
                        break;
                    case (int)TaskDialogResult.Option2:
                        retVal = 2;
                        break;
                    default:
                        retVal = -1;
                        break;
                }
                return retVal;
            }

            /// <summary>
            /// Shows OPC property mismatch task dialog
            /// </summary>
            /// <returns>User answer: 1 Yes or 2 No.</returns>
            public static int acppOPCPropertyMismatchTaskDialog()
            {
                return acppOPCPropertyMismatchTaskDialogImp(null);
            }

            /// <summary>
            /// Shows OPC property mismatch task dialog
            /// </summary> 
            /// <param name="parent">parent control. null if main AutoCAD window is parent.</param>
            /// <returns>User answer: 1 Yes or 2 No.</returns>
            public static int acppOPCPropertyMismatchTaskDialogImp(Control parent)
            {
                var retVal = -1;

                var taskDlg = TaskDialog.CreateFromFile(new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resource/PnPGUIUtilTaskDialog.xaml", UriKind.Relative),
                         "PnPGUIUtil.OPCPropertyMismatch");
                var Result = -1;
                if (parent == null)
                {
                    Result = taskDlg.Show(Application.MainWindow.Handle);
                }
                else
                {
                    Result = taskDlg.Show(parent);
                }

                switch (Result)
                {
                    case (int)TaskDialogResult.Option1:
                        retVal = 1;
                        break;
                    case (int)TaskDialogResult.Option2:
                        retVal = 2;
                        break;
                    default:
                        retVal = -1;
                        break;
                }


                return retVal;

            }

            /// <summary>
            /// Disconnects givven id from it's offpage connection.
            /// </summary>
            /// <param name="iOPCSourceRowId">offpage connector id</param>
            public static void acppOPCDisconnect(int iOPCSourceRowId)
            {
                // Ids of zero or below mean no connector, and nothing happens.
                if (iOPCSourceRowId <= 0)
                    return;

                try
                {
                    using (var opcMgr = new OffpageConnectionManager())
                    {
                        try
                        {
                            var connId = opcMgr.GetConnectedPpId(iOPCSourceRowId);
                            // If the connected end has a Line whose To or From is set, its drawing
                            // is opened before disconnecting. Failures in this step are ignored,
                            // and Disconnect still runs.
                            if (!connId.IsNull && connId.DwgId > 0)
                            {
                                var prj = PlantInstance.PlantApplication.ProjectPart("PnId");
                                if (prj != null)
                                {
                                    var dlm = prj.DataLinksManager;
                                    if (dlm != null)
                                    {
                                        var rels = dlm.GetRelatedAcPpObjectIds("LineOffPageConnector", "OffPageConnector",
                                                                               connId, "Line");
                                        if (rels.Count > 0)
                                        {
                                            var propNames = new StringCollection();
                                            propNames.Add("To");
                                            propNames.Add("From");

                                            var props = dlm.GetProperties(rels.First.Value, propNames, true);
                                            var hasValue = false;
                                            foreach (var val in props)
                                            {
                                                if (!string.IsNullOrEmpty(val))
                                                {
                                                    hasValue = true;
                                                    break;
                                                }
                                            }

                                            if (hasValue)
                                            {
                                                OpenDrawing(prj, connId.DwgId);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }

                        opcMgr.Disconnect(iOPCSourceRowId);
                    }
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Shows file open task dialog
            /// </summary>
            /// <param name="filePath"></param>
            public static void acppFileOpenTaskDialog(string filePath)
            {
                Dictionary<string, string> inputFileO = new Dictionary<string, string>()
                {
					{ "filePath", filePath.ToString() },
                };

                var fileOTD = TaskDialog.CreateFromFile(new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resource/PnPGUIUtilTaskDialog.xaml", UriKind.Relative),
                          "PnPGUIUtil.ExistingFileOpen", inputFileO);
                fileOTD.WindowIcon = Application.MainWindow.GetIcon();
                fileOTD.Show(Application.MainWindow.Handle);
            }

            /// <summary>
            /// Shows PnID Project file open task dialog
            /// </summary>
            /// <param name="projName">Project name</param>
            /// <param name="filePath">Project file path</param>
            public static void acppPnIDProjectFileOpenTaskDialog(string projName, string filePath)
            {
                Dictionary<string, string> inputFileO = new Dictionary<string, string>()
                {
                    { "ProjectFilePath", filePath.ToString() },
                    { "ProjectName", projName.ToString() },
                };

                var fileOTD = TaskDialog.CreateFromFile(new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resource/PnPGUIUtilTaskDialog.xaml", UriKind.Relative),
                          "PnPGUIUtil.OverwriteExistingProjectDrawing", inputFileO);
                fileOTD.WindowIcon = Application.MainWindow.GetIcon();
                fileOTD.Show(Application.MainWindow.Handle);
            }

            /// <summary>
            /// Shows file exists task dialog
            /// </summary>
            /// <param name="filePath">File path</param>
            /// <returns>User answer: 1 Replace or 2 Cancel.</returns>
            public static int acppFileExistsTaskDialog(string filePath)
            {
                Dictionary<string, string> inputRF = new Dictionary<string, string>()
                {
					{ "filePath", filePath.ToString() },
                };

                var fileExistsTD = TaskDialog.CreateFromFile(new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resource/PnPGUIUtilTaskDialog.xaml", UriKind.Relative),
                          "PnPGUIUtil.OverwriteExistingFile", inputRF);
                fileExistsTD.WindowIcon = Application.MainWindow.GetIcon();
                return fileExistsTD.Show(Application.MainWindow.Handle);
                
            }

            /// <summary>
            /// Shows save drawing to continue task dialog
            /// </summary>
            /// <returns>User answer: 1 Yes or 2 No.</returns>
            public static int acppSaveDwgToContTaskDialog()
            {        
                var saveDwgToContTD = TaskDialog.CreateFromFile(new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resource/PnPGUIUtilTaskDialog.xaml", UriKind.Relative),
                          "PnPGUIUtil.SaveDrawingToContinue");
                saveDwgToContTD.WindowIcon = Application.MainWindow.GetIcon();
                return saveDwgToContTD.Show(Application.MainWindow.Handle);
            }

            /// <summary>
            /// Shows drawing not in curr project task dialog
            /// </summary>
            public static void acppDwgNotInCurrProjTaskDialog()
            {
                var DwgNotinProjTD = TaskDialog.CreateFromFile(new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resource/PnPGUIUtilTaskDialog.xaml", UriKind.Relative),
                          "PnPGUIUtil.DrawingNotPartOfCurrProj");
                DwgNotinProjTD.WindowIcon = Application.MainWindow.GetIcon();
                DwgNotinProjTD.Show(Application.MainWindow.Handle);
            }

            /// <summary>
            /// Shows drawings to merge task dialog
            /// </summary>
            /// <param name="sDwgTitles"></param>
            public static void acppDrawingsToMergeTaskDialog(StringCollection sDwgTitles)
            {
                Dictionary<string, string> inputProjectMismatch = new Dictionary<string, string>();
                var Dwgs_List = string.Empty;
                foreach (string sDwgTitle in sDwgTitles)
                {
                    // Each title is wrapped in angle brackets on its own line of the dialog text.
                    Dwgs_List = Dwgs_List + '<' + sDwgTitle + ">\n";
                }
                inputProjectMismatch["Dwgs_List"] = Dwgs_List;

                var projectMismatchTD = TaskDialog.CreateFromFile(new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resource/PnPGUIUtilTaskDialog.xaml", UriKind.Relative),
                          "PnPGUIUtil.ProjectMismatch2", inputProjectMismatch);
                projectMismatchTD.EnableVerificationHandler = false;
                projectMismatchTD.WindowIcon = Application.MainWindow.GetIcon();
                projectMismatchTD.Show(Application.MainWindow.Handle);
            }
            /// <summary>
            /// This method determines if a file is read only by opening a database
            /// with the default read setting.
            /// </summary>
            /// <param name="sFileName">the name of the file to check</param>
            /// <returns>bool</returns>
            public static bool acppIsFileReadOnly(string sFileName)
            {
                var bReadOnly = false;

                // A file that does not exist is reported as not read-only.
                if (File.Exists(sFileName))
                {
                    Document doc;

                    bReadOnly = PnPProjectUtils.IsDrawingReadOnly(sFileName, out doc);
                }
                return bReadOnly;
            }
            
            static PnPRowIdArray tagUpdatingList = new PnPRowIdArray();
            /// <summary>
            /// Update AutoTag value of the given object
            /// </summary>
            public static void UpdateTagValue(int rowId)
            {
                // Re-entry guard: while a row's tag is being written, nested calls for that same
                // row do nothing.
                if (tagUpdatingList.Contains(rowId))
                    return;

                try
                {
                    var prj = PlantInstance.PlantApplication.ProjectPart("PnId");
                    if (prj == null || !prj.Isloaded())
                        return;
                    var dataLinksManager = prj.DataLinksManager;
                    if (dataLinksManager == null)
                        return;

                    var sTagValue = string.Empty;
                    var sFormatValue = string.Empty;
                    var sFormatString = string.Empty;

                    var ppObjIdArray = dataLinksManager.FindAcPpObjectIds(rowId);
                    if (ppObjIdArray.Count == 0)
                        return;
                    var idobj = dataLinksManager.MakeAcDbObjectId(ppObjIdArray.First.Value);
                    sTagValue = TagUtil.GetTagValue(dataLinksManager, idobj);
                    sFormatValue = TagUtil.GetTagFormat(dataLinksManager, idobj);

                    if (string.IsNullOrEmpty(sFormatValue))
                        return;
                    sFormatString = StyleUtil.getFormatString(sFormatValue, false);

                    if (string.IsNullOrEmpty(sFormatString))
                        return;

				    StringCollection colFindFieldTokens = new StringCollection();
				    StringCollection colFoundFields = new StringCollection();
				    StringCollection colFoundFieldOccurrence = new StringCollection();
				    StringCollection colFieldDelimiters = new StringCollection();
				    StringCollection colUniqueFlag = new StringCollection();

                    TagUtil.ParseFormatString(sFormatString, idobj, dataLinksManager, ref colFindFieldTokens, ref colFoundFields, ref colFoundFieldOccurrence, ref colFieldDelimiters, ref colUniqueFlag);

                    TagUtil.PopulateTagFields(idobj, colFindFieldTokens, colFieldDelimiters, colUniqueFlag, ref colFoundFields);
                    // Tokenize sTagValue and populate colFoundFields
                    try
                    {
                        if (!String.IsNullOrEmpty(sTagValue))
                            TagUtil.TokenizeTagValue(sTagValue, sFormatValue, colFoundFieldOccurrence, colFindFieldTokens, colFieldDelimiters, ref colFoundFields);
                    }
                    catch
                    { }

                    // Get the full tag value from the fields
                    sTagValue = TagUtil.GetTagValueFromFields(colFoundFields, colFoundFieldOccurrence);

                    var colProps = new StringCollection();
                    var colValues = new StringCollection();
                    colProps.Add("Tag");
                    colValues.Add(sTagValue);
                    // The row is marked as updating only just before SetProperties. That write can
                    // lead back into UpdateTagValue for the same row, and the Contains check at
                    // the top then returns early instead of recursing. The finally block removes
                    // the mark on every exit path.
                    tagUpdatingList.AddLast(rowId);
                    dataLinksManager.SetProperties(idobj, colProps, colValues);
                }
                catch
                {
                }
                finally
                {
                    // Runs even when an early return or exception happened before the row was
                    // added, so the row is removed only when it is present.
                    if(tagUpdatingList.Contains(rowId))
                        tagUpdatingList.Remove(rowId);
                }
            }

            private static bool GetDocDataBase(out Database db, bool bUseCurrentDoc)
            {
                db = null;
                if (bUseCurrentDoc)
                {
                    var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    if (doc == null)
                        return false;
                    db = doc.Database;
                }
                else
                {
                    // When the current document is not used, the symbol and style cache file
                    // database is taken from Services.
                    var services = Services.GetServices();
                    if (services != null)
                    {
                        db = services.GetSymbolAndStyleCacheFile();
                    }
                    if (db == null)
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Gets table display name 
            /// </summary>
            /// <param name="prj">Project </param>
            /// <param name="tableName">Table name</param>
            /// <returns>Display name for the given table from the XML</returns>
            public static string GetTableDisplayName(Project prj, string tableName)
            {
                if (prj == null) return tableName;

                // Check the localized table name in StringTable first.
                var displayName = string.Empty;
                // The string table is checked first, with the P2P configuration type for
                // PnIdProject and P3P otherwise. The database DisplayName attribute is the
                // fallback, and the bare table name is used when both are empty.
                var tblFile = prj?.OwnerPlantProject?.GetStringTableReader();
                if (tblFile != null)
                {
                    if (prj is PnIdProject)
                        tblFile.FindLocalizedString(AppStringTableReader.StringTableType.P2PConfiguration, tableName,
                            ref displayName);
                    else
                        tblFile.FindLocalizedString(AppStringTableReader.StringTableType.P3PConfiguration, tableName,
                            ref displayName);
                }

                if (string.IsNullOrEmpty(displayName))
                {
                    var pnpDb = prj.DataLinksManager.GetPnPDatabase();
                    if (pnpDb != null && pnpDb.Tables != null && pnpDb.Tables.Contains(tableName))
                    {
                        var pnpTable = pnpDb.Tables[tableName];
                        if (pnpTable != null)
                            displayName = pnpTable.GetTableAttributeValue("DisplayName");
                    }
                }

                 if (!string.IsNullOrEmpty(displayName))
                    return displayName;

                return tableName;
            }

            /// <summary>
            /// Creates a 32 x 32 preview image that duplicates the display in the Cache Manager.
            /// </summary>
            /// <param name="styleName">The name of the style.</param>
            /// <param name="nSize">The size of the preview image.</param>
            /// <returns>The preview image.</returns>
            public static BitmapImage CreatePreviewImage(string styleName, int nSize)
            {
                byte[] previewImage = null;
                BitmapImage image = null;
                if (Util.CreatePreviewImageForStyle(styleName, ref previewImage, nSize))
                    image = CreateImageFromData(previewImage);
                return image;
            }

            /// <summary>
            /// Convert image data to BitmapImage format.
            /// </summary>
            /// <param name="imgData">Byte array containing the image data.</param>
            /// <returns>The BitmapImage.</returns>
            public static BitmapImage CreateImageFromData(byte[] imgData)
            {
                if (imgData == null)
                    return null;

                BitmapImage bitmapImage = null;
                // Note: This implementation is memory intensive (I assume returning
                // BitmapImage requires that a bitmap be allocated). For the time
                // being, we don't have a choice if we want to use Bitmap type that
                // is expected by DataGridView and TreeView.ImageList. If it turns
                // out we have problems with it, we can do multi-threaded picture
                // cache that is driven off QueueWorkItem and load in pictures on
                // a different thread other than the UI thread.
                using (var ms = new MemoryStream(imgData))
                {
                    bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // OnLoad reads the whole stream during EndInit, so the image stays usable
                    // after the MemoryStream is disposed at the end of the using block.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = ms;
                    bitmapImage.EndInit();
                }
                return bitmapImage;
            }

            public static BitmapSource CreateImage(System.Drawing.Bitmap bmp)
            {
                IntPtr hBitmap = IntPtr.Zero;

                try
                {
                    hBitmap = bmp.GetHbitmap();

                    BitmapSource bSource =
                        Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                        IntPtr.Zero,
                        Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());

                    return bSource;
                }
                catch { }
                finally
                {
                    // GetHbitmap creates a GDI bitmap that the garbage collector does not free. It
                    // is deleted here on every path once WPF has made its own copy.
                    if (hBitmap != IntPtr.Zero)
                    {
                        DeleteObject(hBitmap);
                    }
                }
                return null;
            }

            /// <summary>
            /// Gets all the available classes from the PnP database
            /// </summary>
            /// <param name="b2d">2D</param>
            /// <param name="bUseImage">Use image in Preview column</param>
            /// <param name="bExpandAll">True to expand all if sub classes exist</param>
            /// <returns>ClassTreeItem</returns>
            public static List<ClassTreeItem> GetAllClassTreeItems(bool b2d = true, bool bUseImage = false, bool bExpandAll = false)
            {
                var prj = PlantInstance.PlantApplication.ProjectPart(b2d ? "PnId" : "Piping");
                if (prj == null) return null;

                var dlm = prj.DataLinksManager;
                if (dlm == null) return null;

                var pnpDB = dlm.GetPnPDatabase();
                if (pnpDB == null || pnpDB.Tables == null) return null;
                var items = new List<ClassTreeItem>();
                foreach (PnPTable tbl in pnpDB.Tables)
                {
                    // Skip if the table is a system table.
                    if (dlm.IsSystemTable(tbl.Name) || tbl.Name.StartsWith("PnP", StringComparison.InvariantCultureIgnoreCase))
                        continue;
                    // Skip if the table is derived from another table.
                    // We will use this derived table's base in that case.
                    if ((tbl.BaseTable != null)  && !tbl.BaseTable.IsPrincipalBase)
                    {
                        continue;
                    }

                    var item = new ClassTreeItem { Table = tbl, Name = tbl.Name, DisplayName = GetTableDisplayName(prj, tbl.Name) };
                    if (tbl.HasDerivedTables)
                        GetDerivedTreeItems(item, pnpDB, prj, bUseImage, bExpandAll);
                    items.Add(item);
                }
                return items;
            }


            /// <summary>
            /// Gets Class tree item for the givn class names
            /// </summary>
            /// <param name="classNames">Table names</param>
            /// <param name="b2d">True for 2d</param>
            /// <param name="bUseImage">Use image in Preview column</param>
            /// <returns>ClassTreeItem</returns>
            public static List<ClassTreeItem> GetClassTreeItems(List<string> classNames, bool b2d = false, bool bUseImage = false)
            {
                if (classNames == null || classNames.Count <= 0)
                    return null;

                var prj = PlantInstance.PlantApplication.ProjectPart(b2d ? "PnId" : "Piping");
                if (prj == null) return null;

                var dlm = prj.DataLinksManager;
                if (dlm == null) return null;

                var pnpDB = dlm.GetPnPDatabase();
                if (pnpDB == null || pnpDB.Tables == null) return null;
                var items = new List<ClassTreeItem>();

                classNames.ForEach(c =>
                {
                    if (!pnpDB.Tables.Contains(c)) return;
                    PnPTable tbl = pnpDB.Tables[c];
                    var item = new ClassTreeItem { Table = tbl, Name = c, DisplayName = GetTableDisplayName(prj, c) };
                    if (bUseImage) item.SetImage(PnidStandard.PnId, 32, true);
                    // Walks up the base chain, skipping system and "PnP" bases. Each missing
                    // ancestor wraps the current item. When an ancestor already exists in items,
                    // the chain is attached under it and item is set to null so that no duplicate
                    // root is added.
                    while (tbl.BaseTable != null)
                    {
                        if (dlm.IsSystemTable(tbl.BaseTable.Name) ||
                            tbl.BaseTable.Name.StartsWith("PnP", StringComparison.InvariantCultureIgnoreCase))
                        {
                            tbl = tbl.BaseTable;
                            continue;
                        }
                        // The lookup only searches top-level items, so an ancestor that is nested
                        // deeper gets a second copy created.
                        var baseItem = items.Find(i => i.Table == tbl.BaseTable);
                        if (baseItem == null)
                        {
                            var newItem = new ClassTreeItem { Table = tbl.BaseTable, Name = tbl.BaseTable.Name, DisplayName = GetTableDisplayName(prj, tbl.BaseTable.Name) };
                            if (bUseImage) newItem.SetImage(PnidStandard.PnId, 32, true);
                            newItem.SubClassTreeItems.Add(item);
                            item = newItem;
                        }
                        else
                        {
                            baseItem.SubClassTreeItems.Add(item);
                            item = null;
                            break;
                        }
                        tbl = tbl.BaseTable;
                    }

                    if (item != null)
                        items.Add(item);
                });
                return items;
            }

            /// <summary>
            /// Get derived items for the given treeitem.
            /// </summary>
            /// <param name="baseItem">Base item</param>
            /// <param name="db">PnPDatabase</param>
            /// <param name="prj">Project</param>
            /// <param name="bUseImage">Use image in Preview column</param>
            /// <param name="bExpand">Expand treeview</param>
            public static void GetDerivedTreeItems(ClassTreeItem baseItem, PnPDatabase db, Project prj, bool bUseImage = false, bool bExpand = true)
            {
                if (db == null || prj == null || prj.DataLinksManager == null || baseItem == null
                    || baseItem.Table == null || !baseItem.Table.HasDerivedTables) return;

                foreach (string derivedName in baseItem.Table.DerivedTables)
                {
                    // Skip if the table is system table or will be handled in another P&ID UI Command.
                    if (prj.DataLinksManager.IsSystemTable(derivedName) || derivedName.StartsWith("PnP", StringComparison.InvariantCultureIgnoreCase))
                        continue;

                    // Derived items are given Parent and IsExpanded, and recursion builds the
                    // whole subtree.
                    var pnpDerived = db.Tables[derivedName];
                    var item = new ClassTreeItem{ Table = pnpDerived, Name = pnpDerived.Name, DisplayName = GetTableDisplayName(prj, derivedName), IsExpanded = bExpand, Parent = baseItem};
                    if(bUseImage) item.SetImage(PnidStandard.PnId, 32, true);
                    baseItem.SubClassTreeItems.Add(item);
                    GetDerivedTreeItems(item, db, prj, bUseImage, bExpand);
                }
            }

            /// <summary>
            /// Get derived class tree items for the given table name.
            /// </summary>
            /// <param name="tableName">Table Name</param>
            /// <param name="b2d">2D</param>
            /// <param name="bUseImage">Use image in Preview column</param>
            /// <param name="bExpand">Expand treeview</param>
            /// <returns>ClassTreeItem list</returns>
            public static List<ClassTreeItem> GetDerivedTreeItems(string tableName, bool b2d = false, bool bUseImage = false, bool bExpand = true)
            {
                if (string.IsNullOrEmpty(tableName)) return null;
                var prj = PlantInstance.PlantApplication.ProjectPart(b2d ? "PnId" : "Piping");
                if (prj == null) return null;

                var dlm = prj.DataLinksManager;
                if (dlm == null) return null;
                var pnpDB = dlm.GetPnPDatabase();
                if (pnpDB == null || pnpDB.Tables == null) return null;
                var items = new List<ClassTreeItem>();
                if (pnpDB.Tables.Contains(tableName))
                {
                    var pnpBase = pnpDB.Tables[tableName];
                    if (pnpBase != null)
                    {
                        var baseItem = new ClassTreeItem { Table = pnpBase, Name = tableName, DisplayName = GetTableDisplayName(prj, tableName), IsExpanded = bExpand };
                        GetDerivedTreeItems(baseItem, pnpDB, prj, bUseImage, bExpand);
                        // Returns the derived items without the base item, or an empty list if the
                        // table is not found.
                        items = baseItem.SubClassTreeItems;
                    }
                }
                return items;
            }

            /// <summary>
            /// Sorts the display names by ascending order
            /// </summary>
            /// <param name="items">List of ClassTreeItems</param>
            public static void SortTreeItems(List<ClassTreeItem> items)
            {
                // Sorts by DisplayName using ordinal comparison, so the order is case-sensitive
                // and not culture-aware, and recurses into the children.
                if (items == null || items.Count <= 0) return;
                items.Sort((x, y) => string.Compare(x.DisplayName, y.DisplayName, StringComparison.Ordinal));
                items.ForEach(i => { SortTreeItems(i.SubClassTreeItems); });
            }

            /// <summary>
            /// Sets the image
            /// </summary>
            /// <param name="item">ClassTreeItem</param>
            /// <param name="standard">PnidStandard</param>
            public static void SetImage(ClassTreeItem item, PnidStandard standard = PnidStandard.PnId)
            {
                if (item == null) return;
                item.SetImage(standard, 32, true);
                item.SubClassTreeItems?.ForEach(si => { SetImage(si, standard); });
            }

            /// <summary>
            /// Gets all the available styles in PnID drawing
            /// </summary>
            /// <param name="prj">Project</param>
            /// <returns>List of property names</returns>
            public static System.Collections.Generic.List<string> GetAllStyles(Project prj)
            {
                System.Collections.Generic.List<string> styles = new System.Collections.Generic.List<string>();
                StringCollection sDictPNPStyles = new StringCollection();
                GetStylesArray(out sDictPNPStyles, true);
                if (sDictPNPStyles != null && sDictPNPStyles.Count > 0)
                {
                    foreach (string s in sDictPNPStyles)
                    {
                        styles.Add(s);
                    }                        
                }

                Database symCacheDb = (prj as PnIdProject)?.SymbolAndStyleDwg;
                if (null != symCacheDb)
                {
                    StyleUtil.GetAllAssetStyleNames(symCacheDb)?.ForEach(s =>
                    {
                        // Asset style names are merged without duplicates, compared
                        // case-insensitively.
                        if (styles.Any(es=>string.Compare(es,s, StringComparison.OrdinalIgnoreCase) == 0)) return;
                        styles.Add(s);
                    });
                }

                return styles;
            }

            /// <summary>
            /// Removes the class tree items that are not taggable in the current drawing
            /// </summary>
            /// <param name="items">Class tree items</param>
            /// <param name="styles">List style names</param>
            /// <returns>Sanitized tree items list</returns>
            public static List<ClassTreeItem> SanitizeClassTreeItems(List<ClassTreeItem> items, List<string> styles)
            {
                // Null or empty styles return null rather than an empty list. Items are filtered
                // by style first and then by standard.
                if (styles == null || styles.Count==0) return null;
                var items1 = items?.Where(vi => IsStyleValid(vi, styles)).ToList();

                var prj = PlantInstance.PlantApplication.ProjectPart("PnId") as PnIdProject;
                if (prj == null || !prj.Isloaded())
                    return null;

                var standard = prj.PnidStandard;

                var items2 = items1?.Where(vi => IsTableValid(vi, standard)).ToList();

                return items2;
            }

            private static bool IsStyleValid(ClassTreeItem item, List<string> styles)
            {
                if (item == null || styles == null || styles.Count <= 0) return false;

                if (!string.IsNullOrEmpty(item.StyleName) && styles.Any(s => (string.Compare(s, item.StyleName, StringComparison.OrdinalIgnoreCase) == 0)))
                    return true;

                if (item.SubClassTreeItems != null && item.SubClassTreeItems.Count > 0)
                {
                    // Prunes SubClassTreeItems in place, so the passed-in tree is changed. An item
                    // with a matching style is kept with all of its children unpruned.
                    var list = item.SubClassTreeItems.Where(si => IsStyleValid(si, styles)).ToList();
                    var res = list != null && list.Count > 0;
                    item.SubClassTreeItems = list;
                    return res;
                }

                return false;
            }

            private static bool IsTableValid(ClassTreeItem item, PnidStandard standard)
            {
                if (item == null || standard == PnidStandard.Undefined) return false;

                if (IsTableValid(item.Table, standard))
                    return true;

                if (item.SubClassTreeItems != null && item.SubClassTreeItems.Count > 0)
                {
                    // Prunes in place the same way as IsStyleValid. An item whose own table is
                    // valid keeps all of its children.
                    var list = item.SubClassTreeItems.Where(si => IsTableValid(si, standard)).ToList();
                    var res = list != null && list.Count > 0;
                    item.SubClassTreeItems = list;
                    return res;
                }

                return false;
            }

            #region Tables Utils

            /// <summary>
            /// Checks if the given table is valid
            /// </summary>
            /// <param name="tbl">PnP table</param>
            /// <param name="standard">PnID standard</param>
            /// <returns>True if valid</returns>
            public static bool IsTableValid(PnPTable tbl, PnidStandard standard)
            {
                if (tbl == null) return false;
                var str = tbl.GetTableAttributeValue("BitwiseFlagValue");
                uint iValue = 0;
                if (!uint.TryParse(str, out iValue)) return false;
                // The standard is checked against bits of the table's BitwiseFlagValue: PnId needs
                // 0x2, Iso 0x4, Jis 0x8, and UScs passes if either 0x8 or 0x10 is set (mask 0x18).
                // For example, a value of 10 (0x2 | 0x8) is valid for PnId and Jis but not for
                // Iso. A missing or non-numeric value makes the table invalid for every standard,
                // and any other standard passes every parsed value.
                if ((standard == PnidStandard.PnId && (iValue & 0x2) == 0)
                    || (standard == PnidStandard.Iso && (iValue & 0x4) == 0)
                    || (standard == PnidStandard.Jis && (iValue & 0x8) == 0)
                    || (standard == PnidStandard.UScs && (iValue & 0x18) == 0))
                    return false;

                return true;
            }

            /// <summary>
            /// Populate the tree view.
            /// </summary>
            /// <param name="treeView"></param>
            public static void PopulateTreeView(System.Windows.Forms.TreeView treeView)
            {
                try
                {
                    treeView.Nodes.Clear();
                    var prj = PlantInstance.PlantApplication.ProjectPart("PnId");
                    var b2d = prj as PnIdProject != null;
                    if (prj == null || !prj.Isloaded())
                        return;

                    StringCollection currdictPNPStyles = new StringCollection();
                    StringCollection symdictPNPStyles = new StringCollection();

                    // Both style sets are required. A failure, or an empty symbol and style cache
                    // set, is thrown and swallowed by the outer catch, which leaves the tree
                    // cleared and empty.
                    if (!GetStylesArray(out currdictPNPStyles, true))
                        throw new Exception();

                    if (!GetStylesArray(out symdictPNPStyles, false) || symdictPNPStyles.Count == 0)
                        throw new Exception();

                    var dataLinksManager = prj.DataLinksManager;
                    if (dataLinksManager == null)
                        return;

                    // The PNP Database.
                    PnPDatabase database = null;
                    // Use the functionality defined in the Database to get the PNP Database.
                    database = dataLinksManager.GetPnPDatabase();
                    if (database == null) { return; }
                    var displayName = string.Empty;
                    // Get the list of tables from the PNP Database.
                    foreach (PnPTable table in database.Tables)
                    {
                        // Always have to check for these attributes and make sure they are valid.
                        if (table.BaseTable != null) continue;
                        foreach (string d in table.DerivedTables)
                        {
                            // Skips derived names starting with "PnP" case-insensitively. A name
                            // of length 3 or less is never skipped by this test.
                            if (d.Length > 2 && String.Compare(d, 0, "PnP", 0, 3, StringComparison.OrdinalIgnoreCase) == 0)
                                continue;

                            if (dataLinksManager.IsSystemTable(d)) continue;
                            var oDerivedTable = database.Tables[d];

                            var str = string.Empty;

                            var tblFile = prj.OwnerPlantProject.GetStringTableReader();
                            // -- Check the localized class name in StringTable first.
                            if (tblFile.FindLocalizedString(AppStringTableReader.StringTableType.P2PConfiguration, oDerivedTable.Name, ref str))
                            {
                                displayName = str;
                            }
                            else
                            {
                                // -- read the class name defined in @PnPDatabase.xml.
                                displayName = oDerivedTable.GetTableAttributeValue(PnPDatabase.DisplayNameAttribute);
                            }

                            var strToTrim = displayName.Trim();

                            displayName = string.IsNullOrEmpty(strToTrim) ? oDerivedTable.Name : strToTrim;

                            var tableNode = treeView.Nodes.Add(displayName);
                            tableNode.Name = displayName;
                            tableNode.Tag = oDerivedTable.Name;
                            tableNode.ToolTipText = displayName;
                            AddDerivedTables(tableNode, oDerivedTable, database, prj, b2d, currdictPNPStyles, symdictPNPStyles);
                        }
                    }
                }
                catch (Exception)
                {

                }
            }

            /// <summary>
            /// Adds the derived tables.
            /// </summary>
            /// <param name="node">The node.</param>
            /// <param name="tab">The tab.</param>
            /// <param name="database">The database.</param>
            /// <param name="prj"></param>
            /// <param name="b2d"></param>
            /// <param name="currdictPNPStyles">Dictironary containing styles in current database.</param>
            /// <param name="symdictPNPStyles">Dictironary containing styles in symbol and style database.</param>
            public static void AddDerivedTables(System.Windows.Forms.TreeNode node, PnPTable tab, PnPDatabase database, Project prj, bool b2d,
                StringCollection currdictPNPStyles, StringCollection symdictPNPStyles)
            {
                //For some tables , only few tables are valid for the Styles and others not valid,
                //now the validation is based on the GraphicalStyle name. so for some table we don't have any tables derived
                StringCollection colDerivedTableNames = tab.DerivedTables;
                var stTableType = b2d ? AppStringTableReader.StringTableType.P2PConfiguration : AppStringTableReader.StringTableType.P3PConfiguration;
                foreach (String sDerivedName in colDerivedTableNames)
                {
                    PnPTable tDerived = database.Tables[sDerivedName];
                    // Only leaf tables are filtered by style: a leaf is kept when its
                    // GraphicalStyleName is in either style set. Tables that have derived tables
                    // are always added first and are pruned below if nothing under them survives.
                    if (!tDerived.HasDerivedTables)
                    {
                        var styleName = tDerived.GetTableAttributeValue("GraphicalStyleName");
                        if (!currdictPNPStyles.Contains(styleName) && !symdictPNPStyles.Contains(styleName))
                            continue;
                    }
                    var sDisplayName = string.Empty;
                    var displayName = string.Empty;
                    var str = string.Empty;

                    var tblFile = prj.OwnerPlantProject.GetStringTableReader();
                    // -- Check the localized class name in StringTable first.
                    if (tblFile.FindLocalizedString(stTableType, tDerived.Name, ref str))
                    {
                        sDisplayName = str;
                    }
                    else
                    {

                        // -- read the class name defined in @PnPDatabase.xml.
                        sDisplayName = tDerived.GetTableAttributeValue(PnPDatabase.DisplayNameAttribute);
                    }

                    var strToTrim = sDisplayName.Trim();

                    displayName = string.IsNullOrEmpty(strToTrim) ? tDerived.Name : strToTrim;

                    System.Windows.Forms.TreeNode n2 = node.Nodes.Add(displayName);
                    n2.Name = displayName;
                    n2.Tag = tDerived.Name;
                    n2.ToolTipText = displayName;
                    if (tDerived.HasDerivedTables)
                    {
                        AddDerivedTables(n2, tDerived, database, prj, b2d,
                            currdictPNPStyles, symdictPNPStyles);

                        // those tables will be never used, so remove them
                        if (n2.GetNodeCount(true) == 0)
                        {
                            node.Nodes.Remove(n2);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns dictionary containing other information such as the count of all PNP styles.
            /// </summary>
            /// <param name="sDictPNPStyles"></param>
            /// <param name="bCurrentDb"></param>
            public static bool GetStylesArray(out StringCollection sDictPNPStyles, bool bCurrentDb)
            {
                var colDictPNPStyles = new StringCollection();
                Database db = null;
                // If no database can be found, this throws rather than returning false, so callers
                // must be ready to catch as well as to check the result.
                if (!GetDocDataBase(out db, bCurrentDb) || db == null)
                {
                    throw new Exception();
                }

                // Add the code to get all PNP styles.
                try
                {

                    // Start a transaction.
                    using (var acTrans = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        // Check to see if Named Objects Dictionary is written to the drawing. See if PNP subdictionary  is there &
                        // so on and show all the styles in the tree view.
                        var NGOdictionary = acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                        if (NGOdictionary == null)
                        {
                            throw (new Exception());
                        }
                        // Get the PNP Object.
                        var pnpDict = acTrans.GetObject(NGOdictionary.GetAt("Autodesk_PNP"), OpenMode.ForRead) as DBDictionary;
                        // Get the PNP Styles dictionary to initialize the tree view.
                        var pnpStyleDict = acTrans.GetObject(pnpDict.GetAt("PNP_STYLES"), OpenMode.ForRead) as DBDictionary;

                        // Make sure the pnpStyleDict was opened.
                        if (pnpStyleDict != null)
                        {
                            DbDictionaryEnumerator newd = pnpStyleDict.GetEnumerator();
                            while (newd.MoveNext())
                            {
                                // Gets the key.
                                colDictPNPStyles.Add(newd.Key);
                            }
                            //clean 
                            newd.Dispose();
                        }
                        // Close the transaction.
                        acTrans.Commit();
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // The current document's database is disposed here while the symbol and style
                    // cache database is not. The list assigned below reaches the caller even when
                    // false is returned, and then it holds whatever keys were gathered before the
                    // failure.
                    if (bCurrentDb)
                        db.Dispose();
                    sDictPNPStyles = colDictPNPStyles;
                }
            }

            /// <summary>
            /// Finds node in tree view based on tag name. It looks through child nodes as well
            /// </summary>
            /// <param name="oNodes">nodes</param>
            /// <param name="sClassName">tag name</param>
            /// <returns>name node (if any)</returns>
            public static System.Windows.Forms.TreeNode FindNodeByTag(System.Windows.Forms.TreeNodeCollection oNodes, string sClassName)
            {
                for (var i = 0; i < oNodes.Count; i++)
                {
                    var oNode = oNodes[i];
                    if (string.Compare((string)oNode.Tag, sClassName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return oNode;
                    }
                    if (oNode.Nodes.Count > 0)
                    {
                        var n = FindNodeByTag(oNode.Nodes, sClassName);
                        if (n != null)
                            return n;
                    }
                }
                return null;
            }

            /// <summary>
            /// Makes tree view display part of class hierarchy. Removes nodes that are not valid (e.g. ocassional/concrete classes, classes not valid for
            /// selected P&ID template)
            /// </summary>
            /// <param name="treeView">tree view</param>
            /// <param name="sCurrentClassName">current class name (shows whole hierarchy if empty)</param>
            /// <param name="sClassNameInHierarchy">class hierarchy particular class (part up to that class in hierarchy is shown)</param>
            public static void TrimTreeView(System.Windows.Forms.TreeView treeView, string sCurrentClassName, string sClassNameInHierarchy)
            {
                var prj = PlantInstance.PlantApplication.ProjectPart("PnId");
                if (prj == null || !prj.Isloaded()) return;
                var dataLinksManager = prj.DataLinksManager;
                if (dataLinksManager == null) return;
                // The PNP Database.
                PnPDatabase database = null;
                // Use the functionality defined in the Database to get the PNP Database.
                database = dataLinksManager.GetPnPDatabase();

                // An empty or unknown class name finds no node, and the selection is then left
                // unchanged.
                var currNode = FindNodeByTag(treeView.Nodes, sCurrentClassName);
                if (currNode != null)
                    treeView.SelectedNode = currNode;

                if (!string.IsNullOrEmpty(sClassNameInHierarchy))
                {
                    System.Windows.Forms.TreeNode node2Remove = null;
                    System.Windows.Forms.TreeNode parentNode = null;

                    var origItem = FindNodeByTag(treeView.Nodes, sClassNameInHierarchy);
                    if (origItem != null)
                    {
                        node2Remove = origItem;
                    }
                    if (node2Remove != null)
                    {
                        parentNode = node2Remove.Parent;
                    }
                    // Walking up from the hierarchy class to the root, every sibling along the
                    // path is removed. Only the chain of ancestors leading to
                    // sClassNameInHierarchy is left, together with that class's own subtree.
                    while (parentNode != null)
                    {
                        var remList = new List<System.Windows.Forms.TreeNode>();
                        foreach (System.Windows.Forms.TreeNode n in parentNode.Nodes)
                        {
                            if (n != node2Remove)
                                remList.Add(n);
                        }                        
                        // Removals are collected first and done afterwards because removing nodes
                        // while enumerating parentNode.Nodes would break the enumeration.
                        remList.ForEach(n => { try { n.Remove(); } catch { } });
                        node2Remove = parentNode;
                        if (node2Remove != null)
                        {
                            parentNode = node2Remove.Parent;
                        }
                    }
                    // node2Remove is now the root of the kept chain, so its root-level siblings
                    // are dropped as well. Removing PrevNode or NextNode changes the links, so
                    // each loop re-reads the sibling from node2Remove.
                    if (node2Remove != null && parentNode == null)
                    {
                        var sibling = node2Remove.PrevNode;
                        while (sibling != null)
                        {
                            sibling.Remove();
                            sibling = node2Remove.PrevNode;
                        }
                        sibling = node2Remove.NextNode;
                        while (sibling != null)
                        {
                            sibling.Remove();
                            sibling = node2Remove.NextNode;
                        }
                    }

                    var currStandard = PnidStandard.Undefined;

                    if (prj is PnIdProject project)
                    {
                        currStandard = project.PnidStandard;
                    }

                    if (currStandard != PnidStandard.Undefined && origItem != null)
                    {
                        for (var i = 0; i < origItem.Nodes.Count; i++)
                        {
                            var child = origItem.Nodes[i];
                            if (child == null) continue;

                            var childTableName = (string)child.Tag;
                            if (string.IsNullOrEmpty(childTableName)) continue;

                            var tbl = database.Tables[childTableName];

                            if (tbl == null)
                                continue;
                            var str = tbl.GetTableAttributeValue("BitwiseFlagValue");
                            uint iValue = 0;
                            if (uint.TryParse(str, out iValue))
                            {
                                // The same bit tests as IsTableValid, applied only to direct
                                // children of origItem. A child whose flag value does not parse is
                                // kept.
                                if (currStandard == PnidStandard.PnId)
                                {
                                    if ((iValue & 0x2) == 0)
                                    {
                                        origItem.Nodes[i].Remove();
                                        i--;
                                    }
                                }
                                else if (currStandard == PnidStandard.Jis)
                                {
                                    if ((iValue & 0x8) == 0)
                                    {
                                        origItem.Nodes[i].Remove();
                                        i--;
                                    }
                                }
                                else if (currStandard == PnidStandard.Iso)
                                {
                                    if ((iValue & 0x4) == 0)
                                    {
                                        origItem.Nodes[i].Remove();
                                        i--;
                                    }
                                }
                                else if (currStandard == PnidStandard.UScs)
                                {
                                    if ((iValue & 0x18) == 0)
                                    {
                                        origItem.Nodes[i].Remove();
                                        i--;
                                    }
                                }
                            }
                        }
                    }
                }

                // Remove System tables e.g. GroupTypes
                foreach (var sTag in System.Enum.GetNames(typeof(GroupType)))
                {
                    var node = FindNodeByTag(treeView.Nodes, sTag);
                    if (node != null)
                        node.Remove();

                }
            }
            #endregion
            /// <summary>
            /// Check the Validity of PnPTag of the Given LineGroup
            /// </summary>
            /// <param name="LineGroupId">LineGroupID </param>
            /// <param name="bSuppressError">Supress error </param>
            /// <param name="sPropertyName">Array of Property Names for compositetag</param>
            /// <param name="sPropertyValue">Array of Property values fro compositetag</param>
            /// <returns></returns>
            public static bool acppIsLineGroupTagUnique(int LineGroupId, bool bSuppressError, string sPropertyName, string sPropertyValue, out bool bSelfAssign)
            {
                bSelfAssign = false;
                var status = true;
                var prj = PlantInstance.PlantApplication.ProjectPart("PnId");
                if (prj == null || !prj.Isloaded())
                    return status;
                var dataLinksManager = prj.DataLinksManager;

                if (dataLinksManager == null)
                    return status;
                var colPropNameArray = new StringCollection();
                var colPropValueArray = new StringCollection();
                colPropNameArray.Add(sPropertyName);
                colPropValueArray.Add(sPropertyValue);

                var Result = -1;
                var bTagExist = false;
                // The single name and value are wrapped in collections for the composite-tag
                // check. bSelfAssign reports self-assignment from that check.
                status = TagUtil.checkLineGroupTagUniqueness(LineGroupId, colPropNameArray,
                                            colPropValueArray, dataLinksManager, out Result, out bTagExist, bSuppressError, out bSelfAssign);
                return status;
            }

        }
}
