/*
 * Places and refreshes bill-of-materials tables on the paper-space layouts of a Plant 3D
 * orthographic drawing. PlaceBOM resolves a view, either from the stored project-manager view name
 * or from a picked viewport. It then loads the BOM configuration from the drawing, or else from
 * the project or machine config file. Existing table templates are regenerated through
 * UpdateTemplates; when there are none, the user picks a type in SelectBOMType and two corners in
 * PlaceBOMTemplateCore. The config is then written into the drawing and the view builds the BOM.
 * UpdateBOM refreshes every BOM-bearing view on the current layout, and CreateWaypoint builds
 * per-table usage waypoints that each path logs with 1 or 0 for its outcome.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.Iso;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Generator;
using Autodesk.ProcessPower.Iso.Factory;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using PnPLog = Autodesk.ProcessPower.PnP3dDataLinkManager.PnPLogUtils;
using System.IO;
using Autodesk.Windows;
using System.Windows.Forms.VisualStyles;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    /// <summary>
    /// The class keeps no fields, so its instance commands work only from the active document and
    /// the current Plant project, and its static helpers can be called without an instance.
    /// </summary>
    public class PlantOrthoBOM
    {
        public PlantOrthoBOM()
        { }

        #region BoM Type
        /// <summary>
        /// Returns false when there is no active document, when no enabled table type has a scheme
        /// of a handled kind, or when the user cancels the prompt. tableType defaults to
        /// PipePackage so the out parameter is assigned on every path, including the false ones.
        /// </summary>
        public static bool SelectBOMType(global::Autodesk.ProcessPower.Iso.Config.IsoConfigDefinition config, out TableType tableType)
        {
            tableType = TableType.PipePackage;
            Autodesk.AutoCAD.ApplicationServices.Document currentDoc = AcadApp.DocumentManager.MdiActiveDocument;
            if (currentDoc == null)
                return false;
            // Maps each keyword's global name to its table type so the prompt's StringResult can
            // be turned back into a TableType. A second scheme of the same table type rewrites the
            // same key rather than adding one.
            Dictionary<string, Autodesk.ProcessPower.Iso.Data.TableType> keyToTableType = new Dictionary<string, TableType>();

            PromptKeywordOptions keywOptions = new PromptKeywordOptions("\n" + LocalResources.IDS_SELECT_TABLE_PROMPT);
            foreach (IsoTableType tt in config.Table.TableTypes)
            {
                // Disabled table types never reach the keyword prompt or the candidate count.
                if (!tt.Enabled)
                    continue;
                // Scheme names are matched to the table type's SchemeName ignoring case, and the
                // break at the end of the body means only the first match counts.
                foreach (TableScheme scheme in config.Table.TableSchemes)
                {
                    if (string.Compare(scheme.Name, tt.SchemeName, StringComparison.OrdinalIgnoreCase) != 0)
                        continue;
                    string keyName = null;
                    string keyword = null, displayName = null;
                    switch (scheme.TableType)
                    {
                        // Valid values are:
                        // Reserved menu keywords: CU, LT, IN, ST, FL
                        case TableType.Bom: keyName = "Bom"; keyword = LocalResources.IDS_SELECT_TABLE_BOM_KWD; displayName = LocalResources.IDS_SELECT_TABLE_BOM_DISPLAY; break;
                        case TableType.Equipment: keyName = "Equipment"; keyword = LocalResources.IDS_SELECT_TABLE_EQUIPMENT_KWD; displayName = LocalResources.IDS_SELECT_TABLE_EQUIPMENT_DISPLAY; break;
                        case TableType.Nozzles: keyName = "Nozzles"; keyword = LocalResources.IDS_SELECT_TABLE_NOZZLES_KWD; displayName = LocalResources.IDS_SELECT_TABLE_NOZZLES_DISPLAY; break;
                        case TableType.Steel: keyName = "sTeel"; keyword = LocalResources.IDS_SELECT_TABLE_STEEL_KWD; displayName = LocalResources.IDS_SELECT_TABLE_STEEL_DISPLAY; break;
                        case TableType.Spool: keyName = "Spool"; keyword = LocalResources.IDS_SELECT_TABLE_SPOOL_KWD; displayName = LocalResources.IDS_SELECT_TABLE_SPOOL_DISPLAY; break;
                        default: break;
                    }
                    // Table types other than the five handled cases leave keyName null, and this
                    // break skips that table type without adding a keyword.
                    if (keyName == null)
                        break;

                    keywOptions.Keywords.Add(keyName, keyword, displayName);
                    // Only the first keyword added becomes the default, so pressing Enter at the
                    // prompt selects it.
                    if (keyToTableType.Count == 0)
                        keywOptions.Keywords.Default = keyName; // avoid message box for default single BOM table
                    keyToTableType[keyName] = scheme.TableType;
                    break;
                }
            }
            // With no candidates a warning box is shown. With exactly one, no prompt appears; for
            // example, only Bom enabled gives tableType = Bom at once. With two or more, the
            // editor's keyword prompt decides.
            switch (keyToTableType.Count)
            {
                case 0:
                    MessageBox.Show(LocalResources.IDS_NO_BOM_TABLES_ENABLED, LocalResources.IDS_NO_BOM_TABLES_ENABLED_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                case 1:               
                    tableType = keyToTableType.Values.First();
                    return true;
                default:
                    PromptResult res = currentDoc.Editor.GetKeywords(keywOptions);
                    if (res.Status != PromptStatus.OK)
                        return false;
                    // StringResult carries the global keyword name, which is exactly the
                    // dictionary key stored above, so the lookup cannot miss for an accepted
                    // keyword.
                    tableType = keyToTableType[res.StringResult];                   
                    return true;
            }

        }
        #endregion

        #region Place BOM
        /// <summary>
        /// place the BOM table
        /// </summary>
        public void PlaceBOM()
        {
            // Recorded before switching to paper space so the finally block can switch model space
            // back on every exit, including early returns and caught exceptions.
            bool MspaceIsActive = UIUtils.IsMSpaceActive();
            Autodesk.AutoCAD.ApplicationServices.Document currentDoc = AcadApp.DocumentManager.MdiActiveDocument;
            if (currentDoc == null)
                return;
            try
            {
                Database currentDwg = currentDoc.Database;
                // A null sheet means the drawing has no ortho sheet, so there is no view to attach
                // a BOM to.
                IDwgSheet sheet = Dwg2dDbx.GetSheet(currentDwg);  //get current sheet
                if (sheet == null)
                {
                    currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_No_Views);
                    return;
                }

                Autodesk.ProcessPower.ProjectManager.PlantProject plantProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject;
                // The command ends silently unless the current project's Ortho part is an
                // OrthoProject.
                if (!(plantProject.ProjectParts["Ortho"] is Autodesk.ProcessPower.P3dProjectParts.OrthoProject))
                    return;

                // Switches to paper space because viewport picking and table placement happen on
                // the layout.
                if (MspaceIsActive)
                    CommonUIUtils.acedPspace();

                IDwgView view = null;
                // When launched from the project manager, the view is found by the view name saved
                // in Commands.Settings; otherwise the user picks an existing viewport and its id
                // resolves the view.
                if (Commands.Invoker == Commands.InvokerSource.PM)
                {
                    view = sheet.GetView(Commands.Settings.dwgViewName);
                }
                else
                {
                    double currScale, width, height;
                    Point3d center;
                    ObjectId viewportId = ObjectId.Null;
                    // A failed or cancelled pick, or a null viewport id, ends the command without
                    // a message.
                    if (!UIUtils.GetExistingViewport(out viewportId, out currScale, out width, out height, out center, UIUtils.EditType.Edit)
                        || viewportId.IsNull)
                        return;

                    view = sheet.GetView(viewportId);
                }
                if (view == null)
                {
                    currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_InvalidViewPort_Selection);
                    return;
                }

                PlantOrthoBOMConfig currentConfigDefinition = null;
                // A config stored in the drawing takes precedence. If it reads as null or lacks
                // its ortho definition, the flag is cleared so the project or machine config is
                // used instead and later written into the drawing.
                bool bHasConfigInDwg = Dwg2dDbx.HasConfigInDwg(currentDwg);
                if (bHasConfigInDwg)
                {
                    currentConfigDefinition = ReadConfigFromDwg(currentDwg);
                    if (currentConfigDefinition == null
                        || currentConfigDefinition.orthoConfigDefinition == null)
                        bHasConfigInDwg = false;
                }
                if (!bHasConfigInDwg)
                {
                    currentConfigDefinition = GetProjectConfig();
                    if (currentConfigDefinition == null
                        || currentConfigDefinition.orthoConfigDefinition == null)
                    {
                        currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Error_BOM_Missing_Config);
                        return;
                    }
                }

                bool bPlaceTable = true;
                // Regenerates table templates already on paper space and returns their ids per
                // table type. Null or empty means none existed, so a table is placed interactively
                // instead. A template on a locked layer throws here and ends up in the AutoCAD
                // exception handler below.
                Dictionary<TableType, List<ObjectId>> dictTableToAdd = UpdateTemplates(SymbolUtilityServices.GetBlockPaperSpaceId(currentDwg), currentConfigDefinition, false);
                if (dictTableToAdd == null || dictTableToAdd.Count == 0)
                {
                    TableType tableType;
                    if (!SelectBOMType(currentConfigDefinition.orthoConfigDefinition, out tableType))
                        return;

                    // If the view already has a table of the chosen type, the user is asked
                    // whether to update it. Any answer but Yes ends the command; Yes updates that
                    // table in place and returns without placing a new one.
                    if (view.HasBOMTableType((int)tableType))
                    {
                        TaskDialog dialog = new TaskDialog();
                        dialog.WindowTitle = LocalResources.IDS_UPDATE_BOM_WARNING_TITLE;
                        dialog.MainIcon = TaskDialogIcon.Warning;
                        dialog.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No;
                        dialog.MainInstruction = LocalResources.IDS_UPDATE_BOM_WARNING_INSTRUCTION;
                        if (dialog.Show(AcadApp.MainWindow.Handle) != (int)System.Windows.Forms.DialogResult.Yes)
                            return;

                        using (new CursorSetter(Cursors.WaitCursor))
                        {
                            // The view's last used BOM id seeds the counter handed to UpdateBOM by
                            // reference.
                            int nLastBOMId = view.BOMLastUsedId;
                            if (!view.UpdateBOM((int)tableType, ref nLastBOMId))
                                currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Error_BOM_Update_BOM);
                        }
                        return;
                    }

                    // A freshly placed template is handed to CreateBOM with bPlaceTable false,
                    // while templates from UpdateTemplates keep it true.
                    bPlaceTable = false;
                    // Prompts for two corners and creates the template. A cancelled prompt or
                    // failed creation yields null or empty, and the command ends before any config
                    // is written.
                    List<ObjectId> ids = PlaceBOMTemplateCore(tableType, currentDoc, currentConfigDefinition, false);
                    if (ids == null || ids.Count == 0)
                        return;

                    dictTableToAdd = new Dictionary<TableType, List<ObjectId>>();
                    dictTableToAdd[tableType] = ids;
                }

                // Only a config that came from the project or machine file is written, so later
                // runs find it through HasConfigInDwg.
                if (!bHasConfigInDwg)
                {
                    WriteConfigToDwg(currentConfigDefinition, currentDwg);
                }

                using (new CursorSetter(Cursors.WaitCursor))
                {
                    // Creates one BOM per table type. The first failure reports an error and
                    // returns, leaving later table types uncreated.
                    foreach (var kvp in dictTableToAdd)
                    {
                        int nLastBOMId = view.BOMLastUsedId;
                        if (!view.CreateBOM((int)kvp.Key, kvp.Value, currentConfigDefinition, bPlaceTable, ref nLastBOMId))
                        {
                            currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Error_BOM_Create_BOM);
                            return;
                        }

                        // check if any rows in BOM exixts
                        List<ObjectId> ids = view.GetBOMTableIds((int)kvp.Key);
                        // Only a view that ends up with exactly one table of this type is checked
                        // for content. The check looks for any row whose style is _DATA, compared
                        // ignoring case.
                        if (ids != null && ids.Count == 1)
                        {
                            using (Autodesk.AutoCAD.DatabaseServices.OpenCloseTransaction tr = ids[0].Database.TransactionManager.StartOpenCloseTransaction())
                            {
                                // Read failures are swallowed so the empty-table check can never
                                // abort a BOM that was already created.
                                try
                                {
                                    Autodesk.AutoCAD.DatabaseServices.Table br = tr.GetObject(ids[0], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Table;
                                    if (br != null)
                                    {
                                        bool bHasData = false;
                                        foreach (Row row in br.Rows)
                                        {
                                            if (string.Compare(row.Style, "_DATA", StringComparison.OrdinalIgnoreCase) == 0)
                                            {
                                                bHasData = true;
                                                break;
                                            }
                                        }
                                        // A table with no _DATA row gets a warning only; the table
                                        // is kept.
                                        if (bHasData == false)
                                            currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_WARNING_EMPTY_BOM);
                                    }
                                }
                                catch { }
                                tr.Commit();
                            }
                        }
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception oEx)
            {
                // The localized format string receives the AutoCAD exception's message; any other
                // exception type ends the command silently.
                currentDoc.Editor.WriteMessage(string.Format("\n" + LocalResources.IDS_PLANTORTHOBOM_PLACEBOM_DRAWINGERROROCCURRED, oEx.Message));
                return;
            }
            catch (Exception)
            { return; }
            finally
            {
                // Restores model space whenever it was active on entry, whatever path left the try
                // block.
                if (MspaceIsActive)
                    CommonUIUtils.acedMspace();
            }
        }
        #endregion

        #region Update BOM
        /// <summary>
        /// Update the BOM tables of the views on the current layout.
        /// </summary>
        public void UpdateBOM()
        {
            Autodesk.AutoCAD.ApplicationServices.Document currentDoc = AcadApp.DocumentManager.MdiActiveDocument;
            if (currentDoc == null)
                return;
            try
            {
                // numViews stays 0 when there is no sheet, so both a missing sheet and an empty
                // sheet produce the same no-views warning.
                uint numViews = 0;
                Database currentDwg = currentDoc.Database;
                IDwgSheet sheet = Dwg2dDbx.GetSheet(currentDwg);  //get current sheet
                if (sheet != null)
                    numViews = sheet.NumViews;
                if (numViews == 0)
                {
                    currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_No_Views);
                    return;
                }

                List<IDwgView> lstViews = new List<IDwgView>();
                LayoutManager lmgr = LayoutManager.Current;
                // The current layout's id is used below to keep only views whose viewport sits on
                // this layout.
                ObjectId currLayoutId = lmgr.GetLayoutId(lmgr.CurrentLayout);
                using (OpenCloseTransaction tr = currentDwg.TransactionManager.StartOpenCloseTransaction())
                {
                    for (uint idx = 0; idx < numViews; ++idx)
                    {
                        IDwgView dwgView = sheet.GetView(idx);
                        if (dwgView == null)
                            continue;
                        ObjectId viewportId = dwgView.ViewportId;
                        // The viewport's owner is the layout's block table record, whose LayoutId
                        // is compared with the current layout.
                        ObjectId idView = tr.GetObject(viewportId, OpenMode.ForRead).OwnerId;
                        if (idView.IsNull)
                            continue;
                        //filter out the view on other layout
                        BlockTableRecord acBlkTblRec = tr.GetObject(idView, OpenMode.ForRead) as BlockTableRecord;
                        if (acBlkTblRec == null || acBlkTblRec.LayoutId != currLayoutId)
                            continue;
                        //filter out the view do not have bom type
                        if (dwgView.HasBOMTable == false)
                            continue;

                        // Only views that are on the current layout and already hold a BOM table
                        // are collected.
                        lstViews.Add(dwgView);                        
                    }
                    tr.Commit();
                }

                PlantOrthoBOMConfig currentConfigDefinition = null;
                // The config is read from the drawing only when some view qualifies. Without a
                // stored config it stays null, so no waypoints are logged, but the views are still
                // updated.
                if (lstViews.Count > 0)
                    currentConfigDefinition = ReadConfigFromDwg(currentDoc.Database);

                int nViewsUpdated = 0;
                using (new CursorSetter(Cursors.WaitCursor))
                {
                    foreach (IDwgView dwgView in lstViews)
                    {
                        List<PnPCIPWayPoint> lstWayPoints = new List<PnPCIPWayPoint>();
                        if (currentConfigDefinition != null)
                        {
                            List<ObjectId> tableIds = dwgView.BOMTableIds;
                            if (tableIds != null)
                            {
                                // The set collapses repeated table types, so a view with several
                                // tables of one type logs one batch of waypoints for that type.
                                // Negative results from GetBOMTableType are dropped.
                                HashSet<int> setTableType = new HashSet<int>();
                                foreach (ObjectId id in tableIds)
                                {
                                    int tableType = dwgView.GetBOMTableType(id);
                                    if (tableType >= 0)
                                        setTableType.Add(tableType);
                                }
                                foreach (int tableType in setTableType)
                                {
                                    List<PnPCIPWayPoint> lstWP = CreateWaypoint(true, false, (TableType)tableType, currentConfigDefinition);
                                    if (lstWP != null)
                                        lstWayPoints.AddRange(lstWP);
                                }
                            }
                        }
                        // Each view is updated as a whole. Its result both counts toward the final
                        // message and is logged on every waypoint of that view as 1 or 0.
                        bool bSuccess = dwgView.UpdateBOM();
                        if (bSuccess)
                            ++nViewsUpdated;
                        lstWayPoints.ForEach(x => x.LogCIP(bSuccess ? 1 : 0));                        
                    }
                }
                // Reports how many views updated successfully; failed views are only reflected in
                // the lower count.
                currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Msg_BOM_Updated, nViewsUpdated);
            }
            catch (Exception)
            { return; }
        }
        #endregion
        #region DwgUtils
        /// <summary>
        /// Find the objectId of the given TableStyle
        /// </summary>
        public static ObjectId FindTableStyle(Database db, string styleName)
        {
            // Looks the style up in the ACAD_TABLESTYLE dictionary under the named objects
            // dictionary. It returns ObjectId.Null when the name is absent, and callers treat that
            // as a cue to create the style.
            ObjectId style = ObjectId.Null;
            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                DBDictionary tableStyles = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                ObjectId tableStylesId = tableStyles.GetAt("ACAD_TABLESTYLE");
                DBDictionary isoStyles = (DBDictionary)tr.GetObject(tableStylesId, OpenMode.ForRead);
                if (isoStyles.Contains(styleName))
                    style = isoStyles.GetAt(styleName);
                
                tr.Commit();
            }

            return style;
        }

        /// <summary>
        /// Create BOM template object
        /// </summary>
        public static List<ObjectId> CreateTemplate(ObjectId btrId, IsoConfigDefinition config, TableType tableType, Extents3d extents)
        {
            // The template is built in the given block record inside the given extents, with the
            // table type passed as its integer value.
            return Dwg2dDbx.CreateBOMTemplate(btrId, extents,(int)tableType, config);
        }

        /// <summary>
        /// Create tables that could be input into the template
        /// </summary>
        public static List<ObjectId> CreateTemplates(ObjectId btrId, IsoConfigDefinition config, Extents3d extents)
        {
            // Creates a table for every type the config defines, then stacks them so they do not
            // overlap.
            List<ObjectId> lstIds = Dwg2dDbx.CreateBOMTemplates(btrId, extents, config);
            AlignTables(lstIds);

            return lstIds;
        }

        /// <summary>
        /// Fills tableDict with the template tables found in the block record, then flattens them
        /// into one list ordered by the config's schemes. Types without a scheme stay in tableDict
        /// but are left out of the list, and a type named by two schemes is added twice.
        /// </summary>
        public static List<ObjectId> GetExistingTables(ObjectId btrId, Dictionary<TableType, List<ObjectId>> tableDict,
            IsoConfigDefinition config)
        {
            Dictionary<ObjectId, IEnumerable<TableType>> ids = new Dictionary<ObjectId, IEnumerable<TableType>>();
            TableEntityFactory.GetTableTemplateDictsInBTR(btrId, ids, tableDict, null, false, null);
            List<ObjectId> lstIds = new List<ObjectId>();
            foreach (TableScheme scheme in config.Table.TableSchemes)
            {
                List<ObjectId> table;
                if (tableDict.TryGetValue(scheme.TableType, out table)
                    && table != null)
                {
                    lstIds.AddRange(table);
                }
            }
            return lstIds;
        }

        /// <summary>
        /// Update Existing BOM Template objects
        /// </summary>
        public static Dictionary<TableType, List<ObjectId>> UpdateTemplates(ObjectId btrId, PlantOrthoBOMConfig orthoConfig, bool bTemplate)
        {
            // Returns null when the block holds no template tables. Otherwise it returns table
            // type to new ids for every table refreshed in place or recreated; tables of disabled
            // or unconfigured types are erased and get no entry.
            IsoConfigDefinition config = orthoConfig.orthoConfigDefinition;
            Dictionary<TableType, List<ObjectId>> tableDict = new Dictionary<TableType, List<ObjectId>>();
            List<ObjectId> lstIds = GetExistingTables(btrId, tableDict, config);
            if (lstIds == null || lstIds.Count == 0)
                return null;

            //never delete entities on locked layer, it's too dangerous. 
            if (HasEntityOnLockedLayer(lstIds))
            {
                // Throws before anything is changed, so a single template on a locked layer aborts
                // the whole update with no partial edits.
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.WasNotErased, LocalResources.IDS_PLANTORTHOBOM_UPDATETEMPLATE_EXISTINGONLOCKEDLAYER);
            }

            // A generator in template mode is built from this config so it can judge and refresh
            // the existing templates against it.
            DefaultController ctrl = new DefaultController();
            ctrl.Config.Settings = config;
            Autodesk.ProcessPower.Iso.Generator.TableGenerator generator = new Autodesk.ProcessPower.Iso.Generator.TableGenerator(ctrl);
            generator.Init();
            generator.TableTemplate = true;

            Database db = btrId.Database;
            
            List<ObjectId> lstToErase = new List<ObjectId>();
            Dictionary<TableType, List<ObjectId>> dictUpdated = new Dictionary<TableType, List<ObjectId>>();
            foreach (TableScheme scheme in config.Table.TableSchemes)
            {
                List<ObjectId> table;
                if (!tableDict.TryGetValue(scheme.TableType, out table))
                    table = null;

                // A scheme with no matching table type, or whose type is disabled, has all its
                // existing tables queued for erasing.
                IsoTableType type = config.Table.TableTypes.FirstOrDefault(x => string.Compare(x.SchemeName, scheme.Name, StringComparison.OrdinalIgnoreCase) == 0);
                if (type == null || !type.Enabled)
                {
                    if (table != null)
                        lstToErase.AddRange(table);
                    continue;
                }

                // Schemes with no existing tables are skipped; this method only refreshes tables
                // that already exist and never adds new ones.
                if (table != null && table.Count > 0)
                {
                    try
                    {
                        var tuple = generator.GetIsoTableTemplatesByTableType(db, scheme.TableType, tableDict);
                        // In-place refresh is tried only when the generator reports that no
                        // regeneration is needed, and its outcome is logged on the waypoints.
                        // Success records the new ids and moves on; failure, a needed regeneration
                        // or any exception falls through to recreating the table.
                        if (!generator.IsRegenNeeded(tuple))
                        {
                            List<ObjectId> tableIds = null;

                            List<PnPCIPWayPoint> lstRegen = CreateWaypoint(true, bTemplate, scheme.TableType, orthoConfig);
                            bool bSuccess = generator.UpdateTableTemplates(db, scheme.TableType, tableDict, tuple.Value, out tableIds);
                            if (lstRegen != null)
                                lstRegen.ForEach(x => x.LogCIP(bSuccess ? 1 : 0));
                            if (bSuccess)
                            {
                                dictUpdated[scheme.TableType] = tableIds;
                                continue;
                            }
                        }
                    }
                    catch
                    { }

                    
                    // The union of the old tables' geometric extents becomes the area for the
                    // replacement, so it lands where the old one was. Tables that fail to open are
                    // left out of the union.
                    Extents3d extents = new Extents3d();
                    using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        foreach (ObjectId elId in table)
                        {
                            try
                            {
                                Autodesk.AutoCAD.DatabaseServices.Table el = tr.GetObject(elId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Table;
                                if (el != null)
                                {
                                    extents.AddExtents(el.GeometricExtents);
                                }
                            }
                            catch
                            { }
                        }
                        tr.Commit();
                    }
                
                    // Old tables are only queued here and erased after every scheme has been
                    // handled.
                    lstToErase.AddRange(table);

                    // A null result leaves this type out of the returned dictionary, although its
                    // old tables are still erased.
                    List<ObjectId> nextIds = CreateTemplate(btrId, config, scheme.TableType, extents);
                    if (nextIds != null)
                        dictUpdated[scheme.TableType] = nextIds;
                }
            }

            // All queued tables are erased in one transaction. An id that fails to open or erase
            // is skipped and the rest still go.
            if (lstToErase.Count > 0)
            {
                using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    foreach (ObjectId el in lstToErase)
                    {
                        try
                        {
                            Entity currEntity = tr.GetObject(el, OpenMode.ForWrite) as Entity;
                            currEntity.Erase();
                        }
                        catch { }
                    }
                    tr.Commit();
                }
            }

            return dictUpdated;
        }

        /// <summary>
        /// Alignment for BOM templates
        /// </summary>
        public static void AlignTables(List<ObjectId> tableIds)
        {
            // Only lists with two or more ids are moved. The first table that opens stays in place
            // and anchors the stack.
            if (tableIds.Count > 1)
            {
                OpenCloseTransaction tr = tableIds[0].Database.TransactionManager.StartOpenCloseTransaction();
                using (tr)
                {
                    double additionalGap = 0.0;
                    Vector3d vNextPosition = new Vector3d();
                    bool bFirstTime = true;
                    Autodesk.AutoCAD.Geometry.Point3d pos = new Autodesk.AutoCAD.Geometry.Point3d();
                    double lastHeight = 0;

                    foreach (ObjectId id in tableIds)
                    {
                        if (id.IsErased)
                            continue;
                        // An id that fails to open or is not a table is skipped by the empty
                        // catch. If the anchor is the one that fails, the next table that opens
                        // becomes the anchor.
                        try
                        {
                            Autodesk.AutoCAD.DatabaseServices.Table table = tr.GetObject(id, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Table;
                            if (bFirstTime)
                            {
                                pos = table.Position;
                                lastHeight = table.Height;
                                bFirstTime = false;
                                // The direction comes from the anchor: unless it flows bottom to
                                // top, later tables go downward along -Y; otherwise they go
                                // upward.
                                bool bTitleOnDown = table.FlowDirection != Autodesk.AutoCAD.DatabaseServices.FlowDirection.BottomToTop;
                                // Add Next Table below this table
                                vNextPosition = new Vector3d(0, bTitleOnDown ? -1 : 1, 0);
                            }
                            else
                            {
                                // Each table is set lastHeight plus the gap from the previous
                                // position, and the gap stays 0 so tables touch. For example, an
                                // anchor at (0,10) of height 4 flowing down puts the next table at
                                // (0,6); if that one is 3 tall, the third goes to (0,3).
                                pos = pos + ((lastHeight + additionalGap) * vNextPosition);
                                table.Position = pos;
                                lastHeight = table.Height;
                            }
                        }
                        catch { }
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Default Table color
        /// </summary>
        public static Autodesk.AutoCAD.Colors.Color BOMColor
        {
            get
            {
                // Delegates to Dwg2dDbx on each read; nothing is cached here.
                return Dwg2dDbx.DefaultBOMColor();                
            }
        }

        /// <summary>
        /// default table layer
        /// </summary>
        public static string BOMLayer
        {
            get
            {
                // Delegates to Dwg2dDbx on each read; nothing is cached here.
                return Dwg2dDbx.DefaultBOMLayer();                
            }
        }

        /// <summary>
        /// Create a BOM table style
        /// </summary>
        public static ObjectId CreateBOMTableStyle(string tableStyleName)
        {
            // These defaults apply to imperial projects. A project whose piping part is metric
            // uses text height 3 and margins of 1.5 instead.
            double textHeight = 0.10;
            double hrMarg = 0.0591;
            double vrMarg = 0.0591;

            Autodesk.ProcessPower.ProjectManager.PlantProject plantProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject;
            // With no current project, or no metric piping part, the imperial defaults above
            // remain.
            if (plantProject != null)
            {
                Autodesk.ProcessPower.P3dProjectParts.PipingProject refPipingPrj = plantProject.ProjectParts["Piping"] as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
                if (refPipingPrj != null && refPipingPrj.ProjectUnitsType == Autodesk.ProcessPower.ProjectManager.ProjectUnitsType.Metric)
                {
                    textHeight = 3;
                    hrMarg = 1.5;
                    vrMarg = 1.5;
                }
            }

            ObjectId style = ObjectId.Null;
            Database db = AcadApp.DocumentManager.MdiActiveDocument.Database;
            // The undo recording state is saved so recording can be turned off around the COM
            // calls below and restored afterwards.
            bool bUndoRecording = db.UndoRecording;
            Autodesk.AutoCAD.Interop.Common.IAcadTableStyle acadStyle = null;
            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                DBDictionary tableStyles = (DBDictionary)tr.GetObject(db.TableStyleDictionaryId, OpenMode.ForRead);
                // An existing style of that name is returned as is, without applying the margins
                // or text height computed above.
                if (tableStyles.Contains(tableStyleName))
                    return tableStyles.GetAt(tableStyleName);
                TableStyle TS1 = new TableStyle();
                TS1.HorizontalCellMargin = hrMarg;
                TS1.VerticalCellMargin = vrMarg;
                TS1.SetTextHeight(textHeight, 7);
                tableStyles = tr.GetObject(db.TableStyleDictionaryId, OpenMode.ForWrite) as DBDictionary;
                style = tableStyles.SetAt(tableStyleName, TS1);
                tr.AddNewlyCreatedDBObject(TS1, true);
                // The COM interface of the new style is kept because alignment and cell styles are
                // set after the transaction commits.
                acadStyle = TS1.AcadObject as Autodesk.AutoCAD.Interop.Common.IAcadTableStyle;
                tr.Commit();
            }
            try
            {
                if (bUndoRecording)
                    db.DisableUndoRecording(true);
                string sDataCellType = LocalResources.IDS_ACAD_TABLE_CELL_TYPE_DATA;
                // Data cells are aligned middle-left, and the following calls derive the blank and
                // group-title cell styles from the title style.
                acadStyle.SetAlignment2(sDataCellType, Autodesk.AutoCAD.Interop.Common.AcCellAlignment.acMiddleLeft);
                string sSourceCellType = LocalResources.IDS_ACAD_TABLE_CELL_TYPE_TITLE;

                sDataCellType = LocalResources.IDS_ACAD_TABLE_CELL_TYPE_BLANK;
                acadStyle.CreateCellStyleFromStyle(sDataCellType, sSourceCellType);
                sDataCellType = LocalResources.IDS_ACAD_TABLE_CELL_TYPE_GROUPTITLE;
                acadStyle.CreateCellStyleFromStyle(sDataCellType, sSourceCellType);

            }
            catch
            { }
            finally
            {
                if( bUndoRecording)
                    db.DisableUndoRecording(false);
            }

            // Registers the TABLETEMPLATE application name in the drawing every time a style is
            // created.
            Autodesk.ProcessPower.Iso.Util.AddRegAppId(db, "TABLETEMPLATE");

            return style;
        }

        public static bool HasConfigInDwg(Database dwg)
        {
            // A null drawing is reported as having no config.
            if (dwg == null)
                return false;
            return Dwg2dDbx.HasConfigInDwg(dwg);
        }
        public static void WriteConfigToDwg(PlantOrthoBOMConfig currentConfigDefinition, Database dwg)
        {
            if (dwg == null)
                return;
            // A null drawing is ignored; otherwise the config is saved into the drawing through
            // Dwg2dDbx.
            Dwg2dDbx.SaveConfigInDWG(dwg, currentConfigDefinition);
        }
        public static PlantOrthoBOMConfig ReadConfigFromDwg(Database dwg)
        {
            // Null is returned both when the drawing has no config and when the stored object is
            // not a PlantOrthoBOMConfig.
            if (dwg != null && Dwg2dDbx.HasConfigInDwg(dwg))
            {
                return Dwg2dDbx.ReadConfigFromDwg(dwg) as PlantOrthoBOMConfig;
            }
            return null;
        }
        public static PlantOrthoBOMConfig GetProjectConfig()
        {
            // The project file wins when it exists and loads. A version-0 project config is
            // upgraded in memory from a machine config whose version is above 0, and it is not
            // saved here. A missing or unreadable project file falls back to the machine config.
            string orthoConfigFile = GetProjectConfigFile();
            if (!string.IsNullOrEmpty(orthoConfigFile) && File.Exists(orthoConfigFile))
            {
                PlantOrthoBOMConfig prjConfig = PlantOrthoBOMConfig.ReadConfigFromFile(orthoConfigFile) as PlantOrthoBOMConfig;
                if (prjConfig != null)
                {
                    if (prjConfig.OrthoConfigVersion == 0)
                    {
                        PlantOrthoBOMConfig prjMachineConfig = GetMachineConfig();
                        if (prjMachineConfig != null && prjMachineConfig.OrthoConfigVersion > 0)
                        {
                            prjConfig.UpgradeToVersion1(prjMachineConfig);
                        }
                    }
                    return prjConfig;
                }
            }
            return GetMachineConfig();
        }
        public static PlantOrthoBOMConfig GetMachineConfig()
        {
            // Returns null when there is no machine file path or the file does not exist.
            string machineConfigFile = GetMachineConfigFile();
            if (!string.IsNullOrEmpty(machineConfigFile) && File.Exists(machineConfigFile))
            {
                return PlantOrthoBOMConfig.ReadConfigFromFile(machineConfigFile) as PlantOrthoBOMConfig;
            }
            return null;
        }

        public static string GetProjectConfigFile()
        {
            // Returns an empty string when the project has no Ortho part, and callers treat an
            // empty path as no project file.
            Autodesk.ProcessPower.P3dProjectParts.OrthoProject refProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("Ortho")
               as Autodesk.ProcessPower.P3dProjectParts.OrthoProject;
            if (refProject != null)
            {
                return refProject.GetOrthoBOMConfigFile(Autodesk.ProcessPower.P3dProjectParts.OrthoProject.DefaultStyleName);
            }
            return string.Empty;
        }
        public static string GetMachineConfigFile()
        {
            Autodesk.ProcessPower.P3dProjectParts.PipingProject refProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("Piping")
                as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
            if (refProject != null)
            {
                // The machine file is chosen by the piping project's units type, so metric and
                // imperial projects read different files.
                return Autodesk.ProcessPower.P3dProjectParts.OrthoProject.GetMachineOrthoBOMConfigFile(refProject.ProjectUnitsType);
            }
            return string.Empty;
        }
        /// <summary>
        /// Save the ortho config into the project config file.
        /// </summary>      
        public static void SaveConfigInProject(PlantOrthoBOMConfig currentConfigDefinition)
        {
            // Nothing is written when no project config path can be found.
            string orthoConfigFile = GetProjectConfigFile();
            if (!string.IsNullOrEmpty(orthoConfigFile))
            {
                PlantOrthoBOMConfig.WriteConfigToFile(orthoConfigFile, currentConfigDefinition);
            }
        }
        public static void RemoveConfigFromDwg(Database dwg)
        {
            // Removal runs only when the drawing is non-null and actually holds a config.
            if (dwg != null && Dwg2dDbx.HasConfigInDwg(dwg))
            {
                Dwg2dDbx.RemoveConfigFromDwg(dwg);
            }
        }

        public static bool HasEntityOnLockedLayer(IList<ObjectId> entities)
        {
            // Expects a non-empty list because entities[0] supplies the database; UpdateTemplates
            // checks for an empty list before calling. The scan stops at the first locked layer,
            // and setProcessed ensures each layer is opened only once.
            bool isLocked = false;
            ObjectId id = entities[0];
            Database db = id.Database;//assume all entities are in the same DB.
            HashSet<ObjectId> setProcessed = new HashSet<ObjectId>();

            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                foreach (ObjectId entId in entities)
                {
                    Entity ent = tr.GetObject(entId, OpenMode.ForRead, false) as Entity;
                    ObjectId layerId = ent.LayerId;
                    if (!setProcessed.Contains(layerId))
                    {
                        LayerTableRecord ltr = tr.GetObject(layerId, OpenMode.ForRead) as LayerTableRecord;
                        if (ltr.IsLocked)
                        {
                            isLocked = true;
                            break;
                        }
                        else
                        {
                            setProcessed.Add(layerId);
                        }
                    }
                }
            }

            return isLocked;

        }

        /// <summary>
        /// Place BOM template object
        /// </summary>
        public static List<ObjectId> PlaceBOMTemplateCore(TableType tableType, Autodesk.AutoCAD.ApplicationServices.Document currentDoc, PlantOrthoBOMConfig orthoConfig, bool bTemplate)
        {
            // The table layout whose name matches the config name, ignoring case, supplies the
            // style name. If there is none, the config is reported invalid and null is returned.
            IsoConfigDefinition config = orthoConfig.orthoConfigDefinition;
            Autodesk.AutoCAD.DatabaseServices.Database database = currentDoc.Database;
            IsoTableLayout layout = config.Table.TableLayouts.FirstOrDefault(tl => string.Compare(tl.Name, config.Name, StringComparison.InvariantCultureIgnoreCase) == 0);
            if (layout == null)
            {
                currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Error_BOM_Invalid_Config);
                return null;
            }

            //check if the table style is already defined, create one if not
            ObjectId style = FindTableStyle(database, layout.StyleName);
            if (style.IsNull)
            {
                // A null id from style creation aborts placement with an error naming the style.
                style = CreateBOMTableStyle(layout.StyleName);
                if (style.IsNull)
                {
                    currentDoc.Editor.WriteMessage("\n" + string.Format(LocalResources.IDS_Error_BOM_Create_Table_Style, layout.StyleName));
                    return null;
                }
            }

            //prompt user to specify a insertion point
            Editor ed = currentDoc.Editor;
            // Cancelling either corner prompt returns null before any waypoint is built or logged.
            PromptPointResult pr = ed.GetPoint(new PromptPointOptions("\n" + LocalResources.IDS_Prompt_BOM_First_Corner));
            if (pr.Status != PromptStatus.OK)
                return null;

            //place the table at that point
            Point3d point = pr.Value;
            // GetCorner draws a rubber-band rectangle from the first point to show the table area.
            pr = ed.GetCorner(new PromptCornerOptions("\n" + LocalResources.IDS_Prompt_BOM_Second_Corner, point));
            if (pr.Status != PromptStatus.OK)
                return null;

            Point3d point2 = pr.Value;
            
            // Waypoints are built before the template exists so they can be logged with its
            // outcome.
            List<PnPCIPWayPoint> lstWayPoints = CreateWaypoint(false, bTemplate, tableType, orthoConfig);

            // The box grows to cover both corners in either pick order. For example, (10,5) then
            // (2,8) give a minimum of (2,5) and a maximum of (10,8).
            Extents3d extents = new Extents3d();
            extents.AddPoint(point);
            extents.AddPoint(point2);
            List<ObjectId> lstIds = CreateTemplate(SymbolUtilityServices.GetBlockPaperSpaceId(database), config, tableType, extents);
            // Creation counts as successful only when at least one table id came back, and that
            // result is what the waypoints log.
            bool bSuccess = lstIds.Count > 0;
            if (!bSuccess)
                currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Error_BOM_Create_Template);

            if (lstWayPoints != null)
                lstWayPoints.ForEach(x => x.LogCIP(bSuccess ? 1 : 0));

            if (!bSuccess)
                return null;
           
            return lstIds;
        }
        private static List<PnPCIPWayPoint> CreateWaypoint(bool bUpdate, bool bTemplate, global::Autodesk.ProcessPower.Iso.Data.TableType tableType, PlantOrthoBOMConfig orthoConfig)
        {
            // Returns an empty list, never null, when the type has no scheme, the scheme no table
            // type, the table no data link, or the link no aggregated list. An exception at any
            // point yields the waypoints built so far.
            List<PnPCIPWayPoint> lstWayPoints = new List<PnPCIPWayPoint>();
            try
            {
                IsoConfigDefinition config = orthoConfig.orthoConfigDefinition;
                List<PlantOrthoBOMConfig.PlantOrthoClientConfig> clientConfigs = orthoConfig.orthoClientDefinitions;
                // Only the first scheme of this table type is used, unlike SelectBOMType, which
                // matches by scheme name.
                TableScheme scheme = config.Table.TableSchemes.FirstOrDefault(x=> x.TableType == tableType);
                if (scheme != null)
                {
                    IsoTableType table = config.Table.TableTypes.FirstOrDefault(x => x.SchemeName == scheme.Name);
                    if (table != null)
                    {
                        bool bIsoDWG = false;                        
                        // CUSTOMDESC comes from the client config named like the table. A missing
                        // client config or IsoLDS leaves it False.
                        PlantOrthoBOMConfig.PlantOrthoClientConfig clientConfig = clientConfigs.FirstOrDefault(x => x.Name == table.Name);
                        if (clientConfig != null && clientConfig.IsoLDS != null)
                        {
                            bIsoDWG = clientConfig.IsoLDS.UseLDS;
                        }
                        IsoTableDataLink link = config.Table.DataLinks.FirstOrDefault(x => x.TableName == table.Name);
                        if (link != null)
                        {
                            IsoDataListConfig data = config.Data.AggregatedLists.FirstOrDefault(x => x.Name == link.DataListName);
                            if (data != null)
                            {
                                // One waypoint is created for each data table of the aggregated
                                // list, so a list with three groups logs three waypoints per
                                // operation.
                                foreach (IsoGeneralDataListConfig tblData in data.Tables)
                                {
                                    // The action is Update or Place according to bUpdate, and
                                    // TARGET records whether a template or a drawing was affected.
                                    PnPCIPWayPoint wp = new PnPCIPWayPoint(PnPCIPWayPoint.s_OrthoBOM, bUpdate ? "Update" : "Place", false/*not used*/);
                                    wp.AddAttribute(PnPCIPWayPoint.s_OperationState, "TARGET", bTemplate ? "Template" : "Drawing");
                                    wp.AddAttribute("TABLE", "TYPE", tableType.ToString());
                                    wp.AddAttribute("TABLE", "TEMPLATE", scheme.TemplateName);
                                    wp.AddAttribute("TABLE", "CUSTOMDESC", bIsoDWG ? "True" : "False");
                                    wp.AddAttribute("GROUP", "NAME", tblData.Name);
                                    wp.AddAttribute("GROUP", "GROUPBY", tblData.GroupBy == null ? string.Empty : tblData.GroupBy);
                                    wp.AddAttribute("GROUP", "SORTBY", tblData.Sort == null || tblData.Sort.SortBy == null ? string.Empty : tblData.Sort.SortBy);

                                    StringBuilder sb = new StringBuilder();
                                    IsoTableTemplate template = scheme.Templates.FirstOrDefault(x => string.Compare(x.Name, scheme.TemplateName, StringComparison.OrdinalIgnoreCase) == 0);
                                    if (template != null)
                                    {
                                        // The template named by the scheme supplies its default
                                        // column scheme as the column source.
                                        IsoColumnScheme cols = template.ColumnSchemes.FirstOrDefault(x => x.Default);

                                        // For the Complex template, the column scheme whose groups
                                        // include the first label's name, ignoring case, replaces
                                        // the default.
                                        if (string.Compare(scheme.TemplateName, "Complex", StringComparison.OrdinalIgnoreCase) == 0 && tblData.Labels != null && tblData.Labels.Count > 0)
                                        {
                                            string label = tblData.Labels[0].Name;
                                            foreach(IsoColumnScheme col in template.ColumnSchemes)
                                            {
                                                if (col.Groups != null)
                                                {
                                                    if (col.Groups.Any(x=> string.Compare(x.Name, label, StringComparison.OrdinalIgnoreCase) == 0))
                                                    {
                                                        cols = col;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        if (cols != null)
                                        {
                                            foreach (IsoTableColumn col in cols.Columns)
                                            {
                                                // Column labels are replaced by their mapped header
                                                // names where a non-empty mapping exists, and then
                                                // joined with commas, for example
                                                // Item,Qty,Description.
                                                string colName = col.Label;
                                                if (scheme.ColumnMappings != null)
                                                {
                                                    Autodesk.ProcessPower.Iso.Config.IsoColumnMapping mapping = scheme.ColumnMappings.FirstOrDefault(x => string.Compare(x.Label, colName, StringComparison.OrdinalIgnoreCase) == 0);
                                                    if (mapping != null && !string.IsNullOrEmpty(mapping.HeaderName))
                                                    {
                                                        colName = mapping.HeaderName;
                                                    }
                                                }
                                                if (sb.Length > 0)
                                                    sb.Append(",");
                                                sb.Append(colName);
                                            }
                                        }
                                    }
                                    // COLUMNS is empty when no template or column scheme was
                                    // found, but the waypoint is still added.
                                    wp.AddAttribute("GROUP", "COLUMNS", sb.ToString());
                                    lstWayPoints.Add(wp);
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }

            return lstWayPoints;
        }   
        #endregion
    }
}
