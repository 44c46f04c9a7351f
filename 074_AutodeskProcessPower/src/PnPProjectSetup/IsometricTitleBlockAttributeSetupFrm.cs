/*
 * Lets the user pick a property from drawing data, a P&ID project category, the P3dLineGroup table
 * or the columns of an .xlsx line designation table (LDT), and drag it into model space as an
 * attribute definition; a second tab chooses the LDT file, worksheet, header row and line-number
 * column. Static fields hold the project parts, category list, line-group table, workbook and LDT
 * choices, so the public static item builders can produce the same lists without a dialog
 * instance. The constructor loads saved LDT settings, Load fills the format grid and category
 * combo, and combo and list events refill the names list. The place button runs a jig and appends
 * the definition; the close button makes FormClosing save the LDT choices.
 */
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.ProcessPower.Common;
    using Autodesk.ProcessPower.DataObjects;
    using Autodesk.ProcessPower.PlantInstance;
    using Autodesk.ProcessPower.ProjectManager;
    using Autodesk.ProcessPower.ProjectManagerUI;
    using Autodesk.ProcessPower.PnP3dIsoDbx;
    using Autodesk.ProcessPower.PnP3dIsoUI;
    using Autodesk.ProjectManagement.Framework;
    using Autodesk.ProjectManagement.Framework.Administration;
    using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
    using Autodesk.ProcessPower.P3dProjectParts;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using ClosedXML.Excel;
    using DwgCore = Autodesk.ProcessPower.Dwg2dDbx;
    using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    public partial class IsometricTitleBlockAttributeSetupFrm : Form
    {
        #region Attributes

        const int ATTRIBUTEBASEID = 600;

        /// <summary>
        /// Object ids of the attribute definitions that AddAttributeToCanvas appends;
        /// ClearAttribute and ClearAttributes erase those entities and take the ids back out of
        /// this list.
        /// </summary>
        ArrayList m_previewDBTextIds = new ArrayList();
        /// <summary>
        /// Static, so one value is shared by every dialog instance and by the static item builders;
        /// the constructor and ExtraIniliaize set it, and it stays as it was when the current
        /// project has no "PnId" part.
        /// </summary>
        private static PnIdProject m_oPnIDPrj = null;
        /// <summary>
        /// Shared the same way; it is the "Piping" project part, and the line-group table and
        /// localized column names are read through it.
        /// </summary>
        private static Project m_oPipingPrj = null;
        /// <summary>
        /// Used to compare the category combo's text with the localized strings of its four
        /// designer-defined entries, and to put the default text back into the LDT file box.
        /// </summary>
        ComponentResourceManager m_dialogResources;
        /// <summary>
        /// Maps "Category.PropertyName" keys, spaces removed, to display names. Hashtable.Add
        /// throws on a duplicate key, so initializePropertyNameDisplayNameTable can fill it only
        /// once per instance.
        /// </summary>
        Hashtable m_propertyNameDisplayNameTable = new Hashtable();
        /// <summary>
        /// Shows a list item's full text when it is wider than the list; see
        /// m_namesListBox_MouseMove.
        /// </summary>
        ToolTip m_toolTip;
        #endregion

        /// <summary>
        /// P&amp;ID category metadata. Its Count is the boundary in the category combo: entries
        /// below it are project categories in the same order, entries at or above it are the four
        /// designer-defined ones.
        /// </summary>
        private static List<ProjectCategory> m_categoryList = null;
        /// <summary>
        /// The P3dLineGroup table of the piping data-links database, or null when that database or
        /// table is missing.
        /// </summary>
        private static PnPTable m_linegroupTable = null;
        /// <summary>
        /// Whether the LDT is in use; it is static so GetLDTItems can check it, and its value
        /// carries over from one dialog instance to the next.
        /// </summary>
        private static bool m_bIsUsingLDT = false;
        /// <summary>
        /// Worksheet whose header row supplies the LDT column names.
        /// </summary>
        private static string m_workSheetName = string.Empty;
        /// <summary>
        /// One-based header row number, kept in step with the header combo's selected item.
        /// </summary>
        private static int m_nHeaderIndex = 1;
        /// <summary>
        /// Path of the LDT workbook; AddLDTAttributes validates this path, not the text box.
        /// </summary>
        private static string m_LDTPath = string.Empty;
        /// <summary>
        /// Set only by the close button. FormClosing writes the LDT settings only when it is true,
        /// so any other way of closing discards the tab's changes.
        /// </summary>
        private bool m_bSaveSettings;
        /// <summary>
        /// Client iso settings for the current iso type; their IsoLDTable gives the starting LDT
        /// values and SetLDT receives the new ones on save.
        /// </summary>
        private PnPClientIsoSettings m_pnpIsoSettings;
        /// <summary>
        /// Line-number column chosen on the LDT tab and written back through SetLDT.
        /// </summary>
        private string m_lineColumn = string.Empty;
        /// <summary>
        /// Iso type whose settings are loaded by SetConfigIterators and saved in FormClosing.
        /// </summary>
        private string m_strIsoType = string.Empty;
        /// <summary>
        /// The LDT tab is filled lazily, the first time it is selected.
        /// </summary>
        private bool m_bIsLDTTabInitialized;
        /// <summary>
        /// Items added under the "All Items" entry, each paired with its category, so
        /// FindCategoryName can recover the category of the selected list item.
        /// </summary>
        private static List<ItemForAll> AllItems = new List<ItemForAll>();
        /// <summary>
        /// True from Load until FormClosed; public so other code can test whether this dialog is
        /// open.
        /// </summary>
        public static bool ATRDialogExist = false;
        /// <summary>
        /// Workbook opened by UpdateWorkSheets; the previous one is disposed before it is replaced.
        /// </summary>
        private static XLWorkbook m_wb = null;
        /// <summary>
        /// Table read from the chosen worksheet; the header-row and line-number combos are built
        /// from it.
        /// </summary>
        private DataTable m_ldtTable;
        /// <summary>
        /// True while InitializeLDTSetupTab runs, so combo events return early and
        /// UpdateLineNumberCombo restores the saved line column instead of picking the first.
        /// </summary>
        private bool m_bIsLDTInitializing;
        private string m_previousLineColumn = string.Empty;
        /// <summary>
        /// Fallback text height for a zero or unparsable height entry; GetTextHeightString replaces
        /// it with the value for the project's units.
        /// </summary>
        private double m_defaultTextHeight = 3.0;

        #region Constructor
        public IsometricTitleBlockAttributeSetupFrm()
        {
            // The iso type must be read before InitializeLDTData below, because SetConfigIterators
            // loads the iso settings only when m_strIsoType is non-empty.
            InitializeComponent();
            m_dialogResources = new ComponentResourceManager(typeof(IsometricTitleBlockAttributeSetupFrm));
            PlantProject currentProject = PlantApplication.CurrentProject;
            // Without a "PnId" part the static field keeps whatever an earlier instance or
            // ExtraIniliaize stored.
            if (currentProject != null && currentProject.ProjectParts.Contains("PnId"))
            {
                m_oPnIDPrj = (PnIdProject)currentProject.ProjectParts["PnId"];
            }

            if (currentProject != null && currentProject.ProjectParts.Contains("Piping"))
            {
                m_oPipingPrj = currentProject.ProjectParts["Piping"];
            }

            if (m_oPipingPrj != null)
            {
                DataLinks.DataLinksManager dlm = m_oPipingPrj.DataLinksManager;
                if (dlm != null)
                {
                    PnPDatabase dataLinksDb = dlm.GetPnPDatabase();
                    // m_linegroupTable is assigned only when the table exists, so an older value
                    // can survive here as well.
                    if (dataLinksDb != null && dataLinksDb.Tables.Contains("P3dLineGroup"))
                    {
                        m_linegroupTable = dataLinksDb.Tables["P3dLineGroup"];
                    }
                }
            }

            m_strIsoType = IsometricConfigureTitleBlockUserControl.GetCurrentIsotype();
            // The tooltip for long list items is wired here in code, not in the designer.
            this.m_namesListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.m_namesListBox_MouseMove);
            m_toolTip = new ToolTip();
            this.m_tabControl.SelectedIndexChanged += new EventHandler(m_tabControl_SelectedIndexChanged);
            this.m_headerCombo.SelectedIndexChanged += new EventHandler(m_headerCombo_SelectedIndexChanged);
            // Reads the saved LDT path, worksheet, header row and line column into the fields
            // before any LDT control is filled.
            InitializeLDTData();
            // The LDT table is loaded later, when the LDT tab is first shown or a worksheet is
            // picked.
            m_ldtTable = null;

            // Watches the BLOCKEDITOR system variable; when it drops below 1 the dialog closes
            // itself.
            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["BLOCKEDITOR"].PropertyChanged += new PropertyChangedEventHandler(IsometricTitleBlockAttributeSetupFrm_PropertyChanged);
            this.FormClosed += new FormClosedEventHandler(IsometricTitleBlockAttributeSetupFrm_FormClosed);
            // The Idle handler keeps the place button in step with the selection and with running
            // commands; FormClosed removes it again.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new EventHandler(this.AcadApp_Idle);
        }
        private void AcadApp_Idle(object sender, EventArgs e)
        {
            // Idle can fire while no drawing is open, so there is nothing to check without an
            // active document.
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return;

            // On the LDT tab UpdateEnableStatusOfPlaceButton has already disabled the place
            // button, so it is left alone.
            if (m_tabControl.SelectedIndex == 1)
                return;

            // While any command is running, such as the placement jig, the button stays disabled;
            // otherwise it follows the list selection.
            if (string.IsNullOrEmpty(doc.CommandInProgress))
            {
                if (m_namesListBox != null &&
                    m_namesListBox.Items != null &&
                    m_namesListBox.Items.Count > 0 &&
                    m_namesListBox.SelectedItem != null)
                    m_OKButton.Enabled = m_namesListBox.SelectedItems.Count > 0;
                else
                    m_OKButton.Enabled = false;
            }
            else
                m_OKButton.Enabled = false;
        }
        private void m_mapATRBtn_Click(object sender, EventArgs e)
        {
            // The mapping dialog is shown modally over the AutoCAD main window; its FormClosed
            // handler re-enables this form if it was disabled meanwhile.
            IsometricMapTBAttributesDlg dlg = new IsometricMapTBAttributesDlg();
            dlg.FormClosed += new FormClosedEventHandler(dlg_FormClosed);
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dlg);
        }
        void dlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (!this.Enabled)
                this.Enabled = true;
        }

        private void IsometricTitleBlockAttributeSetupFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clearing the flag and removing the Idle handler stop the handler from touching this
            // form's controls after they are disposed.
            ATRDialogExist = false;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= new EventHandler(this.AcadApp_Idle);
        }

        /// <summary>
        /// Initialize LDT data
        /// </summary>
        private void InitializeLDTData()
        {
            // Loads the settings for the iso type first, then reads the LDT parameters. When
            // UseLDT is false the path, worksheet, line column and header row keep their earlier
            // static values. A HeaderRow that is not an integer, such as an empty string, leaves
            // m_nHeaderIndex as it was, initially 1.
            SetConfigIterators();
            m_pnpIsoSettings = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoClientSettings;
            if (m_pnpIsoSettings != null)
            {
                PnPIsoLDTableParameters ldtParams = m_pnpIsoSettings.IsoLDTable;
                if (ldtParams == null)
                    return;

                m_bIsUsingLDT = ldtParams.UseLDT;
                if (m_bIsUsingLDT)
                {
                    m_LDTPath = PnPIsoSettingsAccess.ClientIsoSettingsInteractor.LDTFilePath;
                    m_workSheetName = ldtParams.WorksheetName;
                    // m_previousLineColumn keeps the loaded value while m_lineColumn may be
                    // changed on the LDT tab.
                    m_previousLineColumn = m_lineColumn = ldtParams.LineColumn;
                    try
                    {
                        m_nHeaderIndex = int.Parse(ldtParams.HeaderRow);
                    }
                    catch 
                    {
                    }
                }
            }
        }
        
        private void IsometricTitleBlockAttributeSetupFrm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The system variable's value is boxed as a short, so it is cast before the
            // comparison; any exception from Close is swallowed.
            if ((short)Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["BLOCKEDITOR"].Value < 1)
            {
                try
                {
                    Close();
                }
                catch
                {
                }
            }
        }

        private void m_tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switching tabs recomputes the place button and, on the first visit to the LDT tab,
            // fills that tab.
            UpdateEnableStatusOfPlaceButton();
        }
        
        /// <summary>
        /// The file-select button is not part of this group, so it stays usable and can switch the
        /// LDT on again.
        /// </summary>
        private void SetLDTEnableStatus(bool status)
        {
            m_LDTFileTextBox.Enabled = status;
            m_workSheetCombo.Enabled = status;
            m_headerCombo.Enabled = status;
            m_lineNumberCombo.Enabled = status;
            m_viewLDTBtn.Enabled = status;
        }
        #endregion

        #region Helper methods

        private ObjectId AddAttributeToCanvas(ATRData data, Document doc, string category, InsertionPointType type)
        {
            // Stays ObjectId.Null when the database is missing or the transaction fails before
            // AppendEntity; otherwise it holds the new definition's id.
            ObjectId id = ObjectId.Null;
            // The document is locked because this code runs from a modeless dialog, outside any
            // command context.
            using (doc.LockDocument())
            {
                Database db = doc.Database;
                if (db == null)
                {
                    return id;
                }

                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                        BlockTableRecord curSpace = (BlockTableRecord)trans.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                        // Tags of every attribute definition already in model space, used to make
                        // the new tag unique.
                        StringCollection attributeNameList = new StringCollection();
                        BlockTableRecordEnumerator itr = curSpace.GetEnumerator();
                        while (itr.MoveNext())
                        {
                            DBObject obj = trans.GetObject(itr.Current, OpenMode.ForRead, false);
                            if (obj != null && obj is Autodesk.AutoCAD.DatabaseServices.AttributeDefinition)
                            {
                                string tag = (obj as Autodesk.AutoCAD.DatabaseServices.AttributeDefinition).Tag;
                                attributeNameList.Add(tag);
                            }
                            if (obj != null)
                            {
                                obj.Dispose();
                            }
                        }
                        itr.Dispose();

                        string tagName = data.DisplayName;
                        int index = 1;
                        // StringCollection.Contains compares case-sensitively. Example: with
                        // "Unit" and "Unit1" already present, "Unit" becomes "Unit1" and then
                        // "Unit2", which is free and is used.
                        while (attributeNameList.Contains(tagName))
                        {
                            tagName = data.DisplayName + (index++).ToString();
                        }
                        // Writing the tag back means the caller's ATRData carries the tag actually
                        // used.
                        data.DisplayName = tagName;

                        AttributeDefinition atr = new AttributeDefinition();
                        atr.Tag = data.DisplayName;
                        atr.Justify = data.Justify;
                        if (data.TextStyleId != ObjectId.Null)
                        {
                            atr.TextStyleId = data.TextStyleId;
                        }
                        atr.Height = data.Height;

                        // The definition goes on layer "0" when that layer exists; otherwise it
                        // keeps its default layer.
                        string layername = "0";
                        LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);
                        ObjectId layerId = ObjectId.Null;
                        if (lt.Has(layername))
                        {
                            layerId = lt[layername];
                        }
                        if (layerId != ObjectId.Null)
                        {
                            atr.LayerId = layerId;
                        }

                        // The jig reports which point it set; for the alignment-point case the
                        // position is stored as AlignmentPoint, otherwise as Position.
                        if (type == InsertionPointType.AlignmentPoint)
                        {
                            atr.AlignmentPoint = data.Position;
                        }
                        else
                        {
                            atr.Position = data.Position;
                        }
                        atr.RecordGraphicsModified(true);
                        id = curSpace.AppendEntity(atr);
                        // The new entity must be added to the transaction before its extension
                        // dictionary can be created.
                        trans.AddNewlyCreatedDBObject(atr, true);

                        // The check uses the de-duplicated tag, so in the "Drawing" category a
                        // second unit attribute tagged "Unit1" gets no extension dictionary.
                        if (DoesNeedExtDic(data.DisplayName, category))
                        {
                            CreateExtensionDictionary(atr, data.Property, trans);
                        }

                        // The id is recorded before Commit; if Commit throws, the catch aborts the
                        // transaction and the id stays in the list.
                        m_previewDBTextIds.Add(id);
                        trans.Commit();
                    }
                    catch
                    {
                        // Any failure rolls back the transaction, so nothing partial is left in
                        // the drawing.
                        trans.Abort();
                    }
                }
            }
            return id;
        }

        private bool DoesNeedExtDic(string tag, string category)
        {
            // Only "Drawing" category attributes skip the extension dictionary, except the one
            // tagged "Unit" (any case); every other category always gets one.
            bool bResult = true;
            if (string.Compare(category, "Drawing", StringComparison.OrdinalIgnoreCase) == 0 &&
                string.Compare(tag, "Unit", StringComparison.OrdinalIgnoreCase) != 0)
            {
                bResult = false;
            }
            return bResult;
        }
        public static void CreateExtensionDictionary(Autodesk.AutoCAD.DatabaseServices.AttributeDefinition atrDef, string atrProp, Autodesk.AutoCAD.DatabaseServices.Transaction trans)
        {
            // Makes sure the definition has an extension dictionary, then stores a new Xrecord
            // under "IsoAtrDef", replacing any entry already there. Both branches do the same once
            // the dictionary exists.
            ObjectId extId = atrDef.ExtensionDictionary;
            Autodesk.AutoCAD.DatabaseServices.Xrecord xrecord = new Autodesk.AutoCAD.DatabaseServices.Xrecord();
            if (extId == ObjectId.Null)
            {
                atrDef.CreateExtensionDictionary();
                Autodesk.AutoCAD.DatabaseServices.DBDictionary extDic = (Autodesk.AutoCAD.DatabaseServices.DBDictionary)trans.GetObject(atrDef.ExtensionDictionary, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                extDic.SetAt("IsoAtrDef", xrecord);
                trans.AddNewlyCreatedDBObject(xrecord, true);
            }
            else
            {
                Autodesk.AutoCAD.DatabaseServices.DBDictionary extDic = (Autodesk.AutoCAD.DatabaseServices.DBDictionary)trans.GetObject(atrDef.ExtensionDictionary, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                extDic.SetAt("IsoAtrDef", xrecord);
                trans.AddNewlyCreatedDBObject(xrecord, true);
            }

            // The Xrecord holds a single value with DXF code AttributeTag whose text is the
            // "Category.Property" key, such as "P3dLineGroup.Tag".
            short code = Convert.ToInt16(DxfCode.AttributeTag);
            xrecord.Data = new ResultBuffer(new TypedValue(code, atrProp));
        }

        private void ClearAttribute(ObjectId id)
        {
            // This uses the working database, not a particular document's database.
            using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                // Ids that are null, invalid or already erased are skipped, but the id is still
                // removed from the preview list below.
                if (!id.IsErased && !id.IsNull && id.IsValid)
                {
                    Entity ent = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                    if (ent != null)
                    {
                        ent.Erase();
                        ent.RecordGraphicsModified(true);
                        ent.Dispose();
                    }
                }
                tr.Commit();
            }

            m_previewDBTextIds.Remove(id);
        }
        private void ClearAttributes()
        {
            // All preview definitions are erased in one transaction, after which the list is
            // emptied whatever happened to each id.
            using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in m_previewDBTextIds)
                {
                    if (!id.IsErased && !id.IsNull && id.IsValid)
                    {
                        Entity ent = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                        if (ent != null)
                        {
                            ent.Erase();
                            ent.RecordGraphicsModified(true);
                            ent.Dispose();
                        }
                    }
                }

                tr.Commit();
            }

            m_previewDBTextIds.Clear();
        }
        private void initializeDataGridView(DataGridView formatGridView, Boolean bAddCategoryRow)
        {
            // Rows are added in a fixed order, and HandleAddAttributePlacement and
            // m_formatGridView_EditingControlShowing read them by index: style 0, justify 1,
            // height 2. That holds only for bAddCategoryRow false, as Load passes; the category
            // row would shift every index by one.
            DataGridViewRow row = null;
            DataGridViewTextBoxCell textCell = null;
            DataGridViewTextBoxCell valueCell = null;
            DataGridViewComboBoxCell comboxCell = null;
            if (bAddCategoryRow)
            {
                row = new DataGridViewRow();

                textCell = new DataGridViewTextBoxCell();
                textCell.Value = "Category:";

                valueCell = new DataGridViewTextBoxCell();
                valueCell.Style = new DataGridViewCellStyle();
                valueCell.Style.BackColor = Color.LightGray;
                valueCell.Value = "";

                row.Cells.Add(textCell);
                row.Cells.Add(valueCell);

                formatGridView.Rows.Add(row);

                row.Frozen = true;
                valueCell.ReadOnly = true;
            }

            row = new DataGridViewRow();

            textCell = new DataGridViewTextBoxCell();
            textCell.Value = "Style";

            comboxCell = new DataGridViewComboBoxCell();

            // The first text style is the default; with no styles the cell value stays null and
            // GetTextStyleId receives null.
            StringCollection strCol = ISOUIUtils.GetAllTextStyles();
            if (strCol != null && strCol.Count > 0)
            {
                foreach (string str in strCol)
                {
                    comboxCell.Items.Add(str);
                }
                comboxCell.Value = comboxCell.Items[0];
            }
            comboxCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;

            row.Cells.Add(textCell);
            row.Cells.Add(comboxCell);

            formatGridView.Rows.Add(row);

            row.Frozen = true;
            comboxCell.ReadOnly = false;

            // add text justify option
            row = new DataGridViewRow();

            textCell = new DataGridViewTextBoxCell();
            textCell.Value = "Justify";

            comboxCell = new DataGridViewComboBoxCell();
            // Justification names come from ISOUIUtils and are converted back by
            // GetAttachmentPoint when an attribute is placed.
            StringCollection alignmentList = ISOUIUtils.GetAllAttributeJustifies();
            if (alignmentList != null && alignmentList.Count > 0)
            {
                foreach (string att in alignmentList)
                {
                    comboxCell.Items.Add(att);
                }
                comboxCell.Value = comboxCell.Items[0];
            }
            comboxCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;

            row.Cells.Add(textCell);
            row.Cells.Add(comboxCell);

            formatGridView.Rows.Add(row);

            row.Frozen = true;
            comboxCell.ReadOnly = false;

            // add text height option
            row = new DataGridViewRow();

            textCell = new DataGridViewTextBoxCell();
            textCell.Value = "Text height";

            valueCell = new DataGridViewTextBoxCell();
            // GetTextHeightString also updates m_defaultTextHeight, so the shown default and the
            // fallback match.
            valueCell.Value = GetTextHeightString();

            row.Cells.Add(textCell);
            row.Cells.Add(valueCell);

            formatGridView.Rows.Add(row);

            row.Frozen = true;
            valueCell.ReadOnly = false;
        }
        private string GetTextHeightString()
        {
            // Returns "0.125" for English units and "3.0" for Metric and MetricImperial. Any other
            // unit type, a project without a piping part, or an exception gives an empty string
            // and leaves m_defaultTextHeight unchanged.
            string strResult = string.Empty;
            try
            {
                PipingProject piping = PlantApplication.CurrentProject.ProjectParts["Piping"] as PipingProject;
                if (piping != null)
                {
                    switch (piping.ProjectUnitsType)
                    {
                        case ProjectUnitsType.English:
                            {
                                strResult = "0.125";
                                m_defaultTextHeight = 0.125;
                                break;
                            }

                        case ProjectUnitsType.Metric:
                            {
                                strResult = "3.0";
                                m_defaultTextHeight = 3.0;
                                break;
                            }

                        case ProjectUnitsType.MetricImperial:
                            {
                                strResult = "3.0";
                                m_defaultTextHeight = 3.0;
                                break;
                            }

                        default:
                            break;
                    }
                } 
            }
            catch
            {
            }

            return strResult;
        }
        private void m_formatGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Only the height cell gets a key filter; the style and justify cells edit through
            // combo boxes.
            DataGridViewCell cell = this.m_formatGridView.CurrentCell;
            if (cell == null)
                return;

            // 'Text height' row, value column
            if (cell.ColumnIndex == 1 && cell.RowIndex == 2)
            {
                TextBox txtEdit = e.Control as TextBox;
                if (txtEdit == null)
                    return;
                
                // The editing TextBox can be reused across edits, so the handler is removed before
                // it is added; otherwise every edit would attach one more copy.
                txtEdit.KeyPress -= new KeyPressEventHandler(txtEdit_KeyPress);
                txtEdit.KeyPress += new KeyPressEventHandler(txtEdit_KeyPress);
            }
        }

        private void txtEdit_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Allows a digit, one decimal point and backspace (char 8), and swallows every other
            // key. Example: with "3.0" in the cell a second "." is rejected, and "-" or "e" is
            // always rejected.
            TextBox txtEdit = sender as TextBox;
            if (txtEdit == null)
                return;

            string strExisting = txtEdit.Text;
            double newValue = 0;
            string strKey = e.KeyChar.ToString();
            if (double.TryParse(strKey, out newValue) || (string.Compare(strKey, ".", StringComparison.OrdinalIgnoreCase) == 0 && !strExisting.Contains(".")) || (e.KeyChar == (char)8))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Events

        #region Dialog
        private void IsometricTitleBlockAttributeSetupFrm_Load(object sender, EventArgs e)
        {
            // Order matters: the grid is built first, then the category combo, whose SelectedIndex
            // = 0 fires SelectedIndexChanged and fills the names list; then the display-name
            // table; then a regen.
            initializeDataGridView(this.m_formatGridView, false);
            initializeAttributeCategoryCombo();
            initializePropertyNameDisplayNameTable();
            RefreshGraphics();

            ATRDialogExist = true;
        }

        void UpdateEnableStatusOfPlaceButton()
        {
            // On the attributes tab the button follows the list selection, but stays disabled
            // while the list is disabled because it only shows the LDT message lines.
            if (m_tabControl.SelectedIndex == 0)
            {
                if (!this.m_namesListBox.Enabled)
                {
                    m_OKButton.Enabled = false;
                }
                else
                    m_OKButton.Enabled = m_namesListBox.SelectedItems.Count > 0;
            }
            else if (m_tabControl.SelectedIndex == 1)
            {
                // The LDT tab is filled only on its first visit; later visits keep the user's
                // choices.
                if (!m_bIsLDTTabInitialized)
                {
                    InitializeLDTSetupTab();
                    m_bIsLDTTabInitialized = true;
                }
                // There is nothing to place from the LDT tab.
                m_OKButton.Enabled = false;
            }
        }

        void InitializeLDTSetupTab()
        {
            // The flag suppresses the combo events raised by the selections made below.
            m_bIsLDTInitializing = true;
            m_selectLDTFileBtn.Enabled = true;
            SetLDTEnableStatus(m_bIsUsingLDT);
            // Controls are filled only when the saved path is both in use and valid; otherwise the
            // tab opens empty.
            if (m_bIsUsingLDT && ValidateLDTFileText(m_LDTPath))
            {
                m_LDTFileTextBox.Text = m_LDTPath;

                ClearAllComboData();
                if (UpdateWorkSheets(m_LDTPath))
                {
                    // A saved worksheet that no longer exists falls back to the first sheet, and
                    // that name becomes the stored choice.
                    if (!string.IsNullOrEmpty(m_workSheetName) && m_workSheetCombo.Items.Contains(m_workSheetName))
                    {
                        m_workSheetCombo.SelectedItem = m_workSheetName;
                    }
                    else
                    {
                        m_workSheetCombo.SelectedIndex = 0;
                        m_workSheetName = m_workSheetCombo.Items[0].ToString();
                    }
                    // Passing the saved header row reselects it when it still exists; the header
                    // combo's event is suppressed here, so the line-number combo is filled
                    // explicitly next.
                    UpdateDataWhenWorkSheetChanges(m_workSheetName, m_nHeaderIndex);
                    UpdateLineNumberCombo(m_nHeaderIndex);
                }
            }
            m_bIsLDTInitializing = false;
        }
        #endregion

        private void initializePropertyNameDisplayNameTable()
        {
            // Fills m_propertyNameDisplayNameTable from the P&ID categories and the line-group
            // columns, then appends the LDT column headers straight into the names list box.
            String categoryName = string.Empty;
            for (int i = 0; i < m_categoryList.Count; i++)
            {
                categoryName = m_categoryList[i].Name;
                // m_categoryList must already be set, which initializeAttributeCategoryCombo does
                // earlier in Load.
                List<Autodesk.ProcessPower.ProjectManager.ProjectProperty> projectProperties = m_oPnIDPrj.GetProjectPropertyMetadata(categoryName);
                string propertyDisplayName = null;
                foreach (ProjectProperty atr in projectProperties)
                {
                    propertyDisplayName = atr.DisplayName;
                    if (atr.Name.ToLower().Contains("toolpalettegroupname"))
                        continue;

                    // When another property of the same category has the same display name,
                    // ignoring case, the internal name is used instead so the two stay apart.
                    if (!string.IsNullOrEmpty(propertyDisplayName))
                    {
                        foreach (ProjectProperty proj in projectProperties)
                        {
                            if (proj.Name.ToLower() == atr.Name.ToLower())
                                continue;
                            if (!string.IsNullOrEmpty(proj.DisplayName) && proj.DisplayName.ToLower() == propertyDisplayName.ToLower())
                            {
                                propertyDisplayName = atr.Name;
                                break;
                            }
                        }
                    }
                    else
                        propertyDisplayName = atr.Name;

                    // Example: category "Pump" and property "Design Flow" give the key
                    // "Pump.DesignFlow".
                    string keyString = categoryName + "." + atr.Name;
                    keyString = keyString.Replace(" ", "");
                    m_propertyNameDisplayNameTable.Add(keyString, propertyDisplayName);
                }
            }
            categoryName = "P3dLineGroup";
            if (m_linegroupTable != null)
            {
                PnPColumns columns = m_linegroupTable.Columns;
                foreach (PnPColumn column in columns)
                {
                    string name = column.Name;
                    // The PnID column, columns starting with "PnP" (any case) and
                    // AcquisitionProperties are left out of the table.
                    if (0 == PnPDatabase.CompareIdentifiers(name, "PnID"))
                        continue;

                    if (name.Length > 2 && 0 == string.Compare(name, 0, "PnP", 0, 3, StringComparison.OrdinalIgnoreCase))
                        continue;

                    if (string.Compare(column.Name, "AcquisitionProperties", StringComparison.OrdinalIgnoreCase) == 0)
                        continue;

                    string value = string.Empty;
                    string displayName2 = string.Empty;


                    // Display names come from the localized string table first, then the column's
                    // display-name attribute, and finally the raw column name.
                    if (m_oPipingPrj != null && m_oPipingPrj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.TableFields, m_linegroupTable.Name, column.Name, ref value))
                    {
                        displayName2 = value;
                    }
                    else
                    {
                        displayName2 = m_linegroupTable.GetColumnAttribute(column.Name, PnPDatabase.DisplayNameAttribute);
                    }

                    if (string.IsNullOrEmpty(displayName2))
                    {
                        displayName2 = column.Name;
                    }
                    
                    string keyName = categoryName + "." + column.Name;
                    keyName = keyName.Replace(" ", "");
                    m_propertyNameDisplayNameTable.Add(keyName, displayName2);
                }
            }

            categoryName = "LDT";
            string filePath = this.m_LDTFileTextBox.Text;
            // Reads the text box's path, not m_LDTPath; at Load the box still holds its resource
            // text, so nothing is added unless that text is a valid path.
            if (ValidateLDTFileText(filePath))
            {
                String sheet = m_workSheetCombo.SelectedItem as string;
                int headerRowNumber = 1;
                if (m_headerCombo.SelectedItem != null)
                {
                    // Header combo items are boxed ints, so the cast is valid whenever something
                    // is selected.
                    headerRowNumber = (int)m_headerCombo.SelectedItem;
                }
                List<string> varStrings = ISOUIUtils.GetLineTableColumns(m_wb, sheet, headerRowNumber);
                if (varStrings != null && varStrings.Count > 0)
                    varStrings.ForEach(c => m_namesListBox.Items.Add(new listboxItem(c, c)));
            }
        }
        private void RefreshGraphics()
        {
            AcadApp.DocumentManager.MdiActiveDocument.Editor.Regen();
        }

        private void m_namesListBox_MouseMove(object sender, MouseEventArgs e)
        {
            // The tooltip appears only when the item's rendered width reaches the list width;
            // otherwise any visible tooltip is hidden.
            if (sender is System.Windows.Forms.ListBox)
            {
                ListBox listBox = (ListBox)sender;
                Point p = new Point(e.X, e.Y);
                int index = listBox.IndexFromPoint(p);
                if (index >= 0 && index < listBox.Items.Count)
                {
                    string strItem = listBox.Items[index].ToString();

                    // TextRenderer.MeasureText measures in pixels with the list's own font, so the
                    // result compares directly with Width.
                    int itemLength = (int)TextRenderer.MeasureText(strItem, listBox.Font).Width;
                    if (itemLength >= listBox.Width)
                    {
                        m_toolTip.SetToolTip(listBox, strItem);
                    }
                    else
                    {
                        m_toolTip.Hide(listBox);
                    }

                }
            }
        }

        private void m_OKButton_Click(object sender, EventArgs e)
        {
            // The dialog is hidden so the user can pick a point in the drawing during the jig,
            // then shown again.
            this.Hide();
            HandleAddAttributePlacement();
            this.Show();
        }

        private string FindCategoryName(listboxItem selectedItem)
        {
            // Returns null when the cache is empty and an empty string when no cached item matches
            // the selection.
            if (AllItems == null || AllItems.Count <= 0)
            {
                return null;
            }

            string categoryName = string.Empty;
            foreach (ItemForAll item in AllItems)
            {
                // The selected item is compared with the cached items using ==.
                if (item.Item == selectedItem)
                {
                    categoryName = item.CategoryName;
                    break;
                }
            }

            return categoryName;
        }

        private void HandleAddAttributePlacement()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            // The category is found in one of two ways: a combo index below m_categoryList.Count
            // is a project category taken by position, and higher indexes are matched by their
            // localized text.
            int categoryIndex = this.m_attributeCategoryComboBox.SelectedIndex;
            if (categoryIndex < 0)
                return;
            listboxItem item = (listboxItem)m_namesListBox.SelectedItem;
            if (item == null)
                return;

            // 获取Category
            string CategoryName = string.Empty;
            if (categoryIndex < m_categoryList.Count)
            {
                ProjectCategory project = m_categoryList[categoryIndex];
                if (project == null)
                    return;
                CategoryName = project.Name;
            }
            else
            {
                if (m_dialogResources == null)
                    return;

                string categoryString = this.m_attributeCategoryComboBox.Text;
                // All Items
                if (categoryString == m_dialogResources.GetString("m_attributeCategoryComboBox.Items"))
                {
                    // FindCategoryName can return null or an empty string, and the key then starts
                    // with that value.
                    CategoryName = FindCategoryName(item);
                }
                if (categoryString == m_dialogResources.GetString("m_attributeCategoryComboBox.Items1"))
                {
                    CategoryName = "Drawing";
                }
                else if (categoryString == m_dialogResources.GetString("m_attributeCategoryComboBox.Items2"))
                {
                    CategoryName = "P3dLineGroup";
                }
                else if (categoryString == m_dialogResources.GetString("m_attributeCategoryComboBox.Items3"))
                {
                    CategoryName = "LDT";
                }
            }

            string propName = item.m_internalName;
            string displayName = item.m_displayName;
            // Example: category "P3dLineGroup" and property "Tag" give "P3dLineGroup.Tag"; spaces
            // are removed so the key matches m_propertyNameDisplayNameTable.
            string keyString = CategoryName + "." + propName;
            keyString = keyString.Replace(" ", "");

            if (string.Compare(keyString, "P3dLineGroup.Tag", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // For the line-group tag the attribute's tag text becomes "LineNumber" instead of
                // the list label "Line Number Tag".
                displayName = "LineNumber";
                keyString = CategoryName + "." + propName;
                keyString = keyString.Replace(" ", "");
            }
            ATRData atrData = new ATRData(-1);
            atrData.Property = keyString;
            atrData.DisplayName = displayName;

            // Get text style
            string styleStr = this.m_formatGridView.Rows[0].Cells[1].Value as string;
            // Rows 0 and 1 are style and justify because Load builds the grid without the category
            // row.
            string alignmentStr = this.m_formatGridView.Rows[1].Cells[1].Value as string;
            atrData.Justify = ISOUIUtils.GetAttachmentPoint(alignmentStr);
            atrData.TextStyleId = ISOUIUtils.GetTextStyleId(styleStr);
            // Get text height
            string heightStr = (string)m_formatGridView.Rows[2].Cells[1].Value;
            double height = m_defaultTextHeight;
            try
            {
                // Height is parsed with the invariant culture, so "3.0" works whatever the locale.
                // A zero value falls back to the default and resets the cell; unparsable or null
                // text goes to the catch and also keeps the default.
                height = double.Parse(heightStr, System.Globalization.CultureInfo.InvariantCulture);
                if (height == 0)
                {
                    height = m_defaultTextHeight;
                    m_formatGridView.Rows[2].Cells[1].Value = m_defaultTextHeight.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                IsometricConfigureTitleBlockUserControl.ConvertToHundredthMM(HostApplicationServices.WorkingDatabase, height);
            }
            catch
            {
            }
            atrData.Height = height;

            // Set Jig Parameters
            AttributeJig attributeJig = new AttributeJig(atrData);
            // The jig runs on the active document's editor; a cancelled or otherwise unsuccessful
            // drag returns before anything is written.
            PromptResult pr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(attributeJig);
            if (pr.Status != PromptStatus.OK)
            {
                return;
            }

            atrData.Position = attributeJig.Position;
            // The jig reports which insertion point it used, and AddAttributeToCanvas stores the
            // position accordingly.
            InsertionPointType type = attributeJig.InsertPtType;

            AddAttributeToCanvas(atrData, doc, CategoryName, type);

            RefreshGraphics();
        }

        [DllImport("acad.exe", EntryPoint = "?acedPostCommand@@YAHPB_W@Z", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int acedPostCommand(string strCommand);

        private void m_closeButton_Click(object sender, EventArgs e)
        {
            // Only this path saves the LDT settings; the designer also gives this button
            // DialogResult.OK.
            m_bSaveSettings = true;
            this.Close();
        }

        private void IsometricTitleBlockAttributeSetupFrm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // The help topic follows the current tab. The event argument is never read, which lets
            // both help buttons pass null.
            if (m_tabControl.SelectedIndex == 0)
            {
                ProjectManagerUI.HelpHookup.InvokeHelp("InsertTitleBlockAttributesAddAttributesDialog");
            }
            else
            {
                ProjectManagerUI.HelpHookup.InvokeHelp("InsertTitleBlockAttributesLdtSetupDialog");
            }
        }

        private void IsometricTitleBlockAttributeSetupFrm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IsometricTitleBlockAttributeSetupFrm_HelpRequested(sender, null);
        }

        private void m_helpButton_Click(object sender, EventArgs e)
        {
            IsometricTitleBlockAttributeSetupFrm_HelpRequested(sender, null);
        }

        private void IsometricTitleBlockAttributeSetupFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // ModifyClientSettings updates the settings in memory, then SaveIsoSettings writes
            // them for the iso type; without a settings manager nothing is saved, and any
            // exception is swallowed so closing is never blocked.
            if (m_bSaveSettings)
            {
                try
                {
                    if (PnPIsoSettingsAccess.IsoSettingsManager == null)
                        return;

                    ModifyClientSettings();
                    PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings(m_strIsoType);
                }
                catch
                {
                }
            }
         }

        #endregion

        #region
        public void initializeAttributeCategoryCombo()
        {
            // Without a P&ID part the combo keeps only its designer entries and nothing is
            // selected.
            if (m_oPnIDPrj == null)
                return;

            m_categoryList = m_oPnIDPrj.GetProjectCategoryMetadata();
            int index = 0;
            // Categories are inserted at indexes 0 to n-1, ahead of the four designer entries.
            // Example: with three categories, indexes 0-2 are categories and 3-6 are All Items,
            // drawing, line group and LDT.
            foreach (ProjectCategory category in m_categoryList)
            {
                string displayName = category.DisplayName;
                if (string.IsNullOrEmpty(displayName))
                {
                    displayName = category.Name;
                }
                m_attributeCategoryComboBox.Items.Insert(index++, displayName);
            }

            // Selecting index 0 raises SelectedIndexChanged, which fills the names list for the
            // first entry.
            m_attributeCategoryComboBox.SelectedIndex = 0;
        }

        private void m_attributeCategoryComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each category change starts with the place button off and the list enabled;
            // AddLDTAttributes may disable the list again.
            m_OKButton.Enabled = false;
            this.m_namesListBox.Enabled = true;

            if (m_dialogResources == null)
                return;

            int index = this.m_attributeCategoryComboBox.SelectedIndex;
            // Invalid selection
            if (index < 0)
                return;

            if (index >= m_categoryList.Count)
            {
                string categoryString = this.m_attributeCategoryComboBox.Text;
                if (categoryString == m_dialogResources.GetString("m_attributeCategoryComboBox.Items"))
                {
                    // All items
                    AddAllCategoryItemsToListBox();
                }
                else
                {
                    AddOtherItemsToListBox(categoryString);
                }
            }
            else
            {
                AddProjectCategoryItemsToListBox(index);
            }
        }

        private void AddOtherItemsToListBox(string strCategory)
        {
            // The combo text picks the source; only the LDT source shows a message when its file
            // is invalid.
            m_namesListBox.Items.Clear();
            if (strCategory == m_dialogResources.GetString("m_attributeCategoryComboBox.Items1"))
            {
                // drawing
                AddDrawingAttributes(false);
            }
            else if (strCategory == m_dialogResources.GetString("m_attributeCategoryComboBox.Items2"))
            {
                // line group
                AddLineGroupAttributes(false);
            }
            else if (strCategory == m_dialogResources.GetString("m_attributeCategoryComboBox.Items3"))
            {
                // LDT
                AddLDTAttributes(true, false);
            }

            // When the list is disabled it only holds message lines, so it is neither sorted nor
            // given a selection.
            if (m_namesListBox.Items.Count > 0 && m_namesListBox.Enabled)
            {
                m_namesListBox.Sorted = true;
                m_namesListBox.SelectedIndex = 0;
            }
        }
        private void AddProjectCategoryItemsToListBox(int selectedIndex)
        {
            m_namesListBox.Items.Clear();

            ProjectCategory category = m_categoryList[selectedIndex];
            AddProjectAttribute(category);
            if (m_namesListBox.Items.Count > 0)
            {
                m_namesListBox.Sorted = true;
                m_namesListBox.SelectedIndex = 0;
            }
        }
        private void AddAllCategoryItemsToListBox()
        {
            m_namesListBox.Items.Clear();
            // AllItems is rebuilt so FindCategoryName sees only the items currently listed.
            if (AllItems.Count > 0)
            {
                AllItems.Clear();
            }
            AddDrawingAttributes(true);
            AddProjectAttributes(true);
            AddLineGroupAttributes(true);
            // Under "All Items" an invalid LDT file is skipped without a message.
            AddLDTAttributes(false, true);

            if (m_namesListBox.Items.Count > 0)
            {
                m_namesListBox.Sorted = true;
                m_namesListBox.SelectedIndex = 0;
            }
        }
        private void AddProjectAttributes(bool forAllCategory)
        {
            List<ItemForAll> resItems = GetProjectItems();
            // Without the forAllCategory flag the items are listed but not cached for category
            // lookup.
            AddItemToListView(resItems);

            if (forAllCategory)
                AddItemToAllItemCache(resItems);
        }

        private void AddProjectAttribute(ProjectCategory category)
        {
            List<ItemForAll> resItems = GetProjectItems(category);
            AddItemToListView(resItems);
        }
        private void AddLineGroupAttributes(bool forAllCategory)
        {
            List<ItemForAll> resItems = GetLineGroupItems();
            AddItemToListView(resItems);
            if (forAllCategory)
                AddItemToAllItemCache(resItems);
        }

        private void AddLDTAttributes(bool showMessage, bool forAllCategory)
        {
            // Validity is checked on m_LDTPath, but the items come from the loaded workbook and
            // worksheet, and GetLDTItems returns null while the LDT is turned off.
            if (ValidateLDTFileText(m_LDTPath))
            {
                List<ItemForAll> resItems = GetLDTItems();
                AddItemToListView(resItems);
                if (forAllCategory)
                    AddItemToAllItemCache(resItems);
            }
            else if (showMessage)
            {
                // The three message lines are added unsorted to a disabled list so they read in
                // order and cannot be placed.
                m_namesListBox.Enabled = false;
                m_OKButton.Enabled = false;
                m_namesListBox.Sorted = false;

                string msg1 = LocalResources.IDS_ISO_LDT_MESSAGE1;
                string msg2 = LocalResources.IDS_ISO_LDT_MESSAGE2;
                string msg3 = LocalResources.IDS_ISO_LDT_MESSAGE3;
                m_namesListBox.Items.Add(msg1);
                m_namesListBox.Items.Add(msg2);
                m_namesListBox.Items.Add(msg3);
            }
        }
        private void AddDrawingAttributes(bool forAllCategory)
        {
            List<ItemForAll> resItems = GetDrawingItems();
            AddItemToListView(resItems);
            if (forAllCategory)
                AddItemToAllItemCache(resItems);
        }

        private void AddItemToListView(List<ItemForAll> items)
        {
            // Null or empty lists are ignored, and items whose listboxItem is null are never
            // shown.
            if (items == null || items.Count <= 0)
                return;

            foreach (ItemForAll item in items)
            {
                if (item.Item != null)
                {
                    m_namesListBox.Items.Add(item.Item);
                }
            }
        }
        private void AddItemToAllItemCache(List<ItemForAll> items)
        {
            if (items == null || items.Count <= 0)
                return;

            foreach (ItemForAll item in items)
            {
                if (item.Item != null)
                {
                    AllItems.Add(item);
                }
            }
        }

        // Drawing
        static List<ItemForAll> GetDrawingItems()
        {
            // Seven localized labels, each mapped to a fixed internal property name with the first
            // branch whose label matches, ignoring case. Every item is filed under category
            // "Drawing".
            List<ItemForAll> resItems = new List<ItemForAll>();

            string[] strArray = { LocalResources.IDS_ISO_PROPERTIES_DRAWING_NAME,
                                  LocalResources.IDS_ISO_PROPERTIES_FILE_NAME,
                                  LocalResources.IDS_ISO_PROPERTIES_REVISION_NUMBER,
                                  LocalResources.IDS_ISO_PROPERTIES_UNIT,
                                  LocalResources.IDS_ISO_PROPERTIES_SHEET,
                                  LocalResources.IDS_ISO_PROPERTIES_TOTAL_COUNT,
                                  LocalResources.IDS_ISO_PROPERTIES_DATE
                                };

            listboxItem item = null;
            string strPropName = string.Empty;
            foreach (string varStr in strArray)
            {
                if (string.Compare(varStr, LocalResources.IDS_ISO_PROPERTIES_DRAWING_NAME, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strPropName = "DRAWINGNAME";
                }
                else if (string.Compare(varStr, LocalResources.IDS_ISO_PROPERTIES_REVISION_NUMBER, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strPropName = "REVISION";
                }
                else if (string.Compare(varStr, LocalResources.IDS_ISO_PROPERTIES_SHEET, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strPropName = "Index";
                }
                else if (string.Compare(varStr, LocalResources.IDS_ISO_PROPERTIES_TOTAL_COUNT, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strPropName = "Count";
                }
                else if (string.Compare(varStr, LocalResources.IDS_ISO_PROPERTIES_FILE_NAME, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strPropName = "FileName";
                }
                else if (string.Compare(varStr, LocalResources.IDS_ISO_PROPERTIES_UNIT, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strPropName = "Unit";
                }
                else if (string.Compare(varStr, LocalResources.IDS_ISO_PROPERTIES_DATE, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strPropName = "Date-DMY";
                }

                item = new listboxItem(varStr, strPropName);
                ItemForAll all = new ItemForAll();
                all.CategoryName = "Drawing";
                all.Item = item;
                resItems.Add(all);
            }

            return resItems;
        }

        // Project, P&ID properties
        static List<ItemForAll> GetProjectItems()
        {
            // Returns null when the P&ID part or the category list is missing, otherwise the items
            // of every category in order.
            if (m_oPnIDPrj == null || m_categoryList == null)
                return null;

            List<ItemForAll> items = new List<ItemForAll>();
            foreach (ProjectCategory category in m_categoryList)
            {
                AddItems(GetProjectItems(category), items);
            }

            return items;
        }

        static List<ItemForAll> GetProjectItems(ProjectCategory category) 
        {
            // Returns null for a null category or one without properties. Example: if "Size" and
            // "NominalSize" both have the display name "Size", each is listed under its internal
            // name.
            if (category == null)
                return null;
            List<ProjectProperty> projectProperties = m_oPnIDPrj.GetProjectPropertyMetadata(category.Name);
            if (projectProperties == null || projectProperties.Count <= 0)
                return null;

            List<ItemForAll> items = new List<ItemForAll>();

            string propertyDisplayName = null;
            listboxItem item = null;
            foreach (ProjectProperty atr in projectProperties)
            {
                propertyDisplayName = atr.DisplayName;
                if (atr.Name.ToLower().Contains("toolpalettegroupname"))
                    continue;

                if (!string.IsNullOrEmpty(propertyDisplayName))
                {
                    foreach (ProjectProperty proj in projectProperties)
                    {
                        if (proj.Name.ToLower() == atr.Name.ToLower())
                            continue;
                        if (!string.IsNullOrEmpty(proj.DisplayName) && proj.DisplayName.ToLower() == propertyDisplayName.ToLower())
                        {
                            propertyDisplayName = atr.Name;
                            break;
                        }
                    }
                }
                else
                    propertyDisplayName = atr.Name;

                item = new listboxItem(propertyDisplayName, atr.Name);

                ItemForAll all = new ItemForAll();
                all.CategoryName = category.Name;
                all.Item = item;

                items.Add(all);
            }
            return items;
        }
        static List<ItemForAll> GetLineGroupItems()
        {
            // Returns null when the line-group table is missing; the columns are filtered the same
            // way as in initializePropertyNameDisplayNameTable.
            if (m_linegroupTable == null)
                return null;
            List<ItemForAll> items = new List<ItemForAll>();

            PnPColumns columns = m_linegroupTable.Columns;
            listboxItem item = null;
            foreach (PnPColumn column in columns)
            {
                string name = column.Name;
                if (0 == PnPDatabase.CompareIdentifiers(name, "PnID"))
                    continue;

                if (name.Length > 2 && 0 == string.Compare(name, 0, "PnP", 0, 3, StringComparison.OrdinalIgnoreCase))
                    continue;

                if (string.Compare(column.Name, "AcquisitionProperties", StringComparison.OrdinalIgnoreCase) == 0)
                    continue;

                string value = string.Empty;
                string displayName = string.Empty;
                if (m_oPipingPrj != null && m_oPipingPrj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.TableFields, m_linegroupTable.Name, column.Name, ref value))
                {
                    displayName = value;
                }
                else
                {
                    displayName = m_linegroupTable.GetColumnAttribute(column.Name, PnPDatabase.DisplayNameAttribute);
                }
                if (string.IsNullOrEmpty(displayName))
                {
                    displayName = column.Name;
                }
                // A display name of "Tag" is shown as "Line Number Tag" in the list.
                if (string.Compare(displayName, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    displayName = "Line Number Tag";
                }
                item = new listboxItem(displayName, column.Name);

                ItemForAll all = new ItemForAll();
                all.CategoryName = "P3dLineGroup";
                all.Item = item;

                items.Add(all);
            }
            return items;
        }

        static List<ItemForAll> GetLDTItems()
        {
            // Null while the LDT is off, so callers treat a disabled LDT like an empty one.
            if (!m_bIsUsingLDT)
                return null;
            List<ItemForAll> resItems = new List<ItemForAll>();
            try
            {
               List<string> itemsList = ISOUIUtils.GetLineTableColumns(m_wb, m_workSheetName, m_nHeaderIndex);
               if (itemsList == null || itemsList.Count <= 0)
                   return null;

               itemsList.ForEach(c =>
               {
                   // The internal name is the header without spaces: "Line Number" becomes
                   // "LineNumber". The label keeps the original text.
                   string str = c.Replace(" ", "");
                   listboxItem item = new listboxItem(c, str);
                   ItemForAll all = new ItemForAll();
                   all.CategoryName = "LDT";
                   all.Item = item;
                   resItems.Add(all);
               });
            }
            catch
            {
            }

            return resItems;
        }

        static void AddItems(List<ItemForAll> sourceItems, List<ItemForAll> targetItems)
        {
            // A null or empty source adds nothing.
            if (sourceItems == null || sourceItems.Count <= 0)
                return;

            if (targetItems == null)
                targetItems = new List<ItemForAll>();

            foreach (ItemForAll item in sourceItems)
            {
                targetItems.Add(item);
            }
        }
        public static List<ItemForAll> GetAllPropertyItems()
        {
            // Reads the static fields as they stand, so the project and line-group items appear
            // only after a constructor or ExtraIniliaize has set them; LDT items need the LDT on
            // and a workbook loaded.
            List<ItemForAll> items = new List<ItemForAll>();

            AddItems(GetDrawingItems(), items);
            AddItems(GetProjectItems(), items);
            AddItems(GetLineGroupItems(), items);
            AddItems(GetLDTItems(), items);
            return items;
        }

        static void ExtraIniliaize()
        {
            // Refreshes the static project fields without a dialog. A missing part leaves the old
            // value in place instead of clearing it.
            PlantProject currentProject = PlantApplication.CurrentProject;
            if (currentProject != null && currentProject.ProjectParts.Contains("PnId"))
            {
                m_oPnIDPrj = (PnIdProject)currentProject.ProjectParts["PnId"];
                if (m_oPnIDPrj != null)
                {
                    m_categoryList = m_oPnIDPrj.GetProjectCategoryMetadata();
                }
            }

            if (currentProject != null && currentProject.ProjectParts.Contains("Piping"))
            {
                m_oPipingPrj = currentProject.ProjectParts["Piping"];
            }

            if (m_oPipingPrj != null)
            {
                DataLinks.DataLinksManager dlm = m_oPipingPrj.DataLinksManager;
                if (dlm != null)
                {
                    PnPDatabase dataLinksDb = dlm.GetPnPDatabase();
                    if (dataLinksDb != null && dataLinksDb.Tables.Contains("P3dLineGroup"))
                    {
                        m_linegroupTable = dataLinksDb.Tables["P3dLineGroup"];
                    }
                }
            }
        }

        public static List<ItemForAll> GetAllModelPropertyItems()
        {
            // Refreshes the static fields first and leaves out the LDT, so it works without a
            // loaded workbook.
            ExtraIniliaize();
            List<ItemForAll> items = new List<ItemForAll>();

            AddItems(GetDrawingItems(), items);
            AddItems(GetProjectItems(), items);
            AddItems(GetLineGroupItems(), items);
            return items;
        }
        #endregion

        private void m_namesListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_OKButton.Enabled = m_namesListBox.SelectedItems.Count > 0;
        }

        private void m_selectLDTFileBtn_Click(object sender, EventArgs e)
        {
            string strSelectedFile;
            // The chosen file must also pass ValidateLDTFileText; turning the LDT on here reloads
            // the workbook and the combos from its first worksheet.
            if (IsometricPaths.selectFile(out strSelectedFile, LocalResources.IDS_ISOPATH_LDT, "XLSX") &&
                ValidateLDTFileText(strSelectedFile))
            {
                m_bIsUsingLDT = true;
                m_LDTFileTextBox.Text = strSelectedFile;
                SetLDTEnableStatus(m_bIsUsingLDT);
                m_LDTPath = strSelectedFile;
                UpdateLDTData(strSelectedFile);
            }
            // The form is re-enabled here in case it was disabled while the file dialog was open.
            if (!this.Enabled)
                this.Enabled = true;
        }

        void UpdateLDTData(string path)
        {
            ClearAllComboData();
            if (UpdateWorkSheets(path))
            {
                // Setting SelectedIndex from code does not raise SelectionChangeCommitted, so the
                // header rows are filled by the explicit call below.
                m_workSheetCombo.SelectedIndex = 0;
                string strWS = m_workSheetCombo.Items[0] as string;
                if (string.IsNullOrEmpty(strWS))
                    return;

                m_workSheetName = strWS;
                // Selecting a header row inside that call raises the header combo's event, which
                // fills the line-number combo when not initializing.
                UpdateDataWhenWorkSheetChanges(m_workSheetName);
            }
        }

        void ClearAllComboData()
        {
            // All three combos are emptied before a new workbook fills the worksheet list.
            if (this.m_workSheetCombo.Items != null && m_workSheetCombo.Items.Count > 0)
            {
                m_workSheetCombo.Items.Clear();
                m_workSheetCombo.SelectedItem = null;
            }
            if (this.m_headerCombo.Items != null && m_headerCombo.Items.Count > 0)
            {
                m_headerCombo.Items.Clear();
                m_headerCombo.SelectedItem = null;
            }
            if (this.m_lineNumberCombo.Items != null && m_lineNumberCombo.Items.Count > 0)
            {
                m_lineNumberCombo.Items.Clear();
                m_lineNumberCombo.SelectedItem = null;
            }
        }

        void ClearHeaderAndLineNumberComboData()
        {
            // Used when only the worksheet changes, so the sheet list stays.
            if (this.m_headerCombo.Items != null && m_headerCombo.Items.Count > 0)
            {
                m_headerCombo.Items.Clear();
                m_headerCombo.SelectedItem = null;
            }
            if (this.m_lineNumberCombo.Items != null && m_lineNumberCombo.Items.Count > 0)
            {
                m_lineNumberCombo.Items.Clear();
                m_lineNumberCombo.SelectedItem = null;
            }
        }

        bool UpdateWorkSheets(string filePath)
        {
            // Returns true only when the workbook opens and has at least one sheet. Sheet names
            // are appended, so callers clear the combo first; any exception gives false.
            if (string.IsNullOrEmpty(filePath))
                return false;

            try
            {
                if (m_wb != null)
                {
                    // The previous workbook is disposed before the next one is opened.
                    m_wb.Dispose();
                }
                m_wb = ExcelUtils.GetWorkbook(filePath, false);
                List<String> sheets = ExcelUtils.GetSheets(m_wb);
                if (sheets != null && sheets.Count > 0)
                {
                    sheets.ForEach(s => m_workSheetCombo.Items.Add(s));
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }
        void UpdateDataWhenWorkSheetChanges(string wsName, int iSelectedHeaderComboRow = 1)
        {
            // Header choices are 1 for the column-name row, when there are columns, and then one
            // number per data row. Example: columns and four rows give items 1 to 5; a request of
            // 3 selects index 2 (item 3); a request of 1 or one above 5 selects index 0.
            m_ldtTable = ISOUIUtils.getLDTDataTable(m_wb, wsName);
            if (m_ldtTable != null)
            {
                DataColumnCollection columnCollection = m_ldtTable.Columns;
                int index = 1;
                if (columnCollection != null && columnCollection.Count > 0)
                {
                    m_headerCombo.Items.Add(index);
                    index++;
                }
                int iSelected = 0;
                DataRowCollection rowCollection = m_ldtTable.Rows;
                if (rowCollection != null && rowCollection.Count > 0)
                {
                    foreach (DataRow row in rowCollection)
                    {
                        m_headerCombo.Items.Add(index);
                        if (index == iSelectedHeaderComboRow)
                        {
                            iSelected = index - 1;
                        }
                        index++;
                    }
                }
                if (m_headerCombo.Items != null && m_headerCombo.Items.Count > 0)
                {
                    m_headerCombo.SelectedIndex = iSelected;
                    // m_nHeaderIndex follows the item actually selected, so an out-of-range
                    // request resets it to 1.
                    m_nHeaderIndex = iSelected + 1;
                }
            }
        }

        void UpdateLineNumberCombo(int headerRowNumber)
        {
            // Column names are read from m_ldtTable using the chosen header row.
            m_lineNumberCombo.Items.Clear();
            List<string> stringList = ISOUIUtils.GetLineTableColumns(m_ldtTable, headerRowNumber);
            if (stringList != null && stringList.Count > 0)
            {
                stringList.ForEach(i => m_lineNumberCombo.Items.Add(i));
            }
            if (m_lineNumberCombo.Items.Count > 0)
            {
                // Only during initialization is the saved line column restored; any other rebuild
                // selects the first column and stores it in m_lineColumn.
                if (m_bIsLDTInitializing && !string.IsNullOrEmpty(m_lineColumn) && m_lineNumberCombo.Items.Contains(m_lineColumn))
                {
                    m_lineNumberCombo.SelectedItem = m_lineColumn;
                }
                else
                {
                    m_lineNumberCombo.SelectedIndex = 0;
                    m_lineColumn = m_lineNumberCombo.SelectedItem.ToString();
                }
            }
        }

        private void m_headerCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // During initialization InitializeLDTSetupTab fills the line-number combo itself.
            if (m_bIsLDTInitializing)
                return;

            // The selected item is the boxed int header row number.
            m_nHeaderIndex = Convert.ToInt32(m_headerCombo.SelectedItem);
            
            UpdateLineNumberCombo(m_nHeaderIndex);
        }

        private void m_viewLDTBtn_Click(object sender, EventArgs e)
        {
            string wsName = m_workSheetCombo.SelectedItem as string;
            if (string.IsNullOrEmpty(wsName))
                return;

            // Casting a null selection throws, and the catch keeps the default header row 1.
            int hderRow = 1;
            try
            {
                hderRow = (int)m_headerCombo.SelectedItem;
            }
            catch
            {
            }
            LineDesignationTable dlg = new LineDesignationTable();
            dlg.setupLDTable(m_wb, wsName, hderRow);
            // The preview is modal and shares this dialog's workbook.
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dlg);
        }

        private void m_workSheetCombo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIsLDTInitializing)
                return;

            // Records the sheet, then rebuilds the header rows; selecting one fires the header
            // event, which rebuilds the line columns.
            string wsName = m_workSheetCombo.SelectedItem as string;
            m_workSheetName = wsName;
            ClearHeaderAndLineNumberComboData();
            UpdateDataWhenWorkSheetChanges(wsName);

            // The view button is enabled only when both a header row and a line column are
            // selected.
            if (m_headerCombo.SelectedItem == null || m_lineNumberCombo.SelectedItem == null)
            {
                m_viewLDTBtn.Enabled = false;
            }
            else
            {
                m_viewLDTBtn.Enabled = true;
            }
        }

        private void m_lineNumberCombo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bIsLDTInitializing)
                return;

            // The column is reset first, so a missing selection saves an empty line column.
            m_lineColumn = string.Empty;
            try
            {
                string strLC = m_lineNumberCombo.SelectedItem as string;
                if (!string.IsNullOrEmpty(strLC))
                {
                    m_lineColumn = strLC;
                }
            }
            catch
            {
            }
        }

        private void m_LDTFileTextBox_Leave(object sender, EventArgs e)
        {
            // A valid typed path turns the LDT on and reloads the workbook, even when the path is
            // unchanged. An invalid one restores the resource text, turns the LDT off and clears
            // m_LDTPath.
            string path = m_LDTFileTextBox.Text;
            if (ValidateLDTFileText(path))
            {
                m_bIsUsingLDT = true;
            }
            else
            {
                m_LDTFileTextBox.Text = m_dialogResources.GetString("m_LDTFileTextBox.Text");
                m_bIsUsingLDT = false;
            }

            SetLDTEnableStatus(m_bIsUsingLDT);
            if (m_bIsUsingLDT)
            {
                m_LDTPath = path;
                UpdateLDTData(path);
            }
            else
            {
                m_LDTPath = string.Empty;
            }
        }

        bool ValidateLDTFileText(string path)
        {
            bool rtn = false;

            // A valid path is non-empty, ends in "XLSX" in any case, and names an existing file.
            if (!string.IsNullOrEmpty(path) &&
                path.EndsWith("XLSX", StringComparison.CurrentCultureIgnoreCase) &&
                File.Exists(path))
            {
                // In vault-enabled projects the file's folder must start with the P&ID project
                // directory (ordinal, case-sensitive); otherwise a warning is shown and validation
                // fails, which can happen from any caller of this method.
                if(EditProjectSettingsDlg.VaultEnabledProject && !Path.GetDirectoryName(path).StartsWith(m_oPnIDPrj.ProjectDirectory, StringComparison.Ordinal))
                {
                    System.Windows.Forms.MessageBox.Show(LocalResources.IDS_WRN_LDT_FILE_PATH,
                                                         LocalResources.IDS_ISOPATH_LDT,
                                                         MessageBoxButtons.OK,
                                                         MessageBoxIcon.Warning);
                    rtn = false;
                    return rtn;
                }
                
                rtn = true;
            }

            return rtn;
        }

        private void UpdateLDTPathInMemory(string path)
        {
            ClientIsoSettingsInteractor isoSettingsInteractor = PnPIsoSettingsAccess.ClientIsoSettingsInteractor;
            // An empty path never overwrites the stored LDT file path.
            if (isoSettingsInteractor != null && !string.IsNullOrEmpty(path))
            {
                isoSettingsInteractor.LDTFilePath = path;
            }
        }

        private void UpdateLDTSettingsInMemory()
        {
            if (m_pnpIsoSettings != null)
            {
                // The header row is stored as text, matching the HeaderRow that InitializeLDTData
                // parses.
                m_pnpIsoSettings.SetLDT(m_bIsUsingLDT, m_workSheetName, m_nHeaderIndex.ToString(), m_lineColumn);
            }
        }

        private void SetConfigIterators()
        {
            // With an empty iso type nothing is loaded, and CurrentIsoTypeSettings keeps whatever
            // it already holds.
            if (!string.IsNullOrEmpty(m_strIsoType))
            {
                PnPIsoSettingsAccess.Load(m_strIsoType);
            }
        }

        void ModifyClientSettings()
        {
            // The path is written only while the LDT is in use, so turning it off keeps the stored
            // path while SetLDT records the LDT as unused.
            if (m_bIsUsingLDT)
            {
                UpdateLDTPathInMemory(m_LDTPath);
            }
            UpdateLDTSettingsInMemory();
        }
    }
}
