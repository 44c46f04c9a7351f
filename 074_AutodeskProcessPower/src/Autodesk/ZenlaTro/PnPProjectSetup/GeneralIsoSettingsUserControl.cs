/*
 * Edits the reference dimension settings of a piping project: for each reference object category,
 * a message, an enclosure shape and a centerline type, with a rendered preview of the enclosed
 * message. The constructor reads one RefDimSettings per category into refdimArray, fills the list
 * and combos, and shows the first category. Picking another category writes the controls back into
 * the slot being left and loads the new one. SaveGeneralIsoSettings writes the shown slot and then
 * pushes every slot to the project. Each enclosure or text change rebuilds a preview block through
 * IsoMessagePreviewUtil and draws it in a GSPreviewCtrl placed over a placeholder label.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.PnP3dIsoUI;

using GSG = Autodesk.AutoCAD.GraphicsSystem;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class GeneralIsoSettingsUserControl : UserControl
    {
        /// <summary>
        /// Project part name passed to PlantApplication.ProjectPart to get the PipingProject whose
        /// reference dimension settings are edited.
        /// </summary>
        private const string PIPING_PROJECT_NAME = "Piping";
        /// <summary>
        /// Resource name of the bitmap shown on the class property button.
        /// </summary>
        private const string BUTTON_IMAGE_NAME = "RCDATA_ICO_LIGHT_CLASS_FIELD";

        private PipingProject m_PipingProject;
        /// <summary>
        /// Stays true until the constructor has loaded the first category. While it is true,
        /// SaveGeneralIsoSettings does nothing and the list handler only updates the class property
        /// button. If the constructor returns early it stays true, so nothing is ever saved.
        /// </summary>
        private bool m_bInit = true;
        /// <summary>
        /// Slot in refdimArray whose values the controls currently show. The list handler writes
        /// the controls back into this slot before it moves to the new selection.
        /// </summary>
        private int m_LastIndex = 0;
        /// <summary>
        /// Set while the list handler loads a category into the three controls, so their change
        /// handlers do not rebuild the preview once per assignment.
        /// </summary>
        private bool m_bCalledFromListboxSelection = false;

        /// <summary>
        /// Created once by InitializePreview and placed over the m_MessagePreview label.
        /// ShowPreview toggles between the two.
        /// </summary>
        private GSPreviewCtrl m_previewCtrl = null;

        /// <summary>
        /// Block definition the preview control draws. preparePreviewBlockReference resets it to
        /// Null, and GeneratePreview does nothing while it is Null.
        /// </summary>
        private ObjectId m_staticBlockId = ObjectId.Null;
        /// <summary>
        /// Working database at construction time. The preview blocks are looked up, copied or
        /// updated in it.
        /// </summary>
        private Database m_db = null;

        /// <summary>
        /// Last enclosure value returned by MsgEnclosure for a real combo selection.
        /// </summary>
        private PnPIsoMessageEnclosure m_currentEnclosure;
        /// <summary>
        /// Class offered by the class property button. UpdateBtnClassProperty sets it from the
        /// selected category.
        /// </summary>
        string m_selectedClass = String.Empty;
        /// <summary>
        /// Raised by the edit symbol button with an EditFileBlockEventArgs that names the symbol
        /// style drawing.
        /// </summary>
        public event System.EventHandler EditBlockClick;

        /// <summary>
        /// In-memory settings, one slot per category, indexed by the category's integer value.
        /// Edits live only here until SaveGeneralIsoSettings pushes them to the project.
        /// </summary>
        RefDimSettings[] refdimArray = new RefDimSettings[9];

        private System.ComponentModel.ComponentResourceManager m_resources = new
            System.ComponentModel.ComponentResourceManager(typeof(IsoMessageDlg));

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox m_groupBoxGeneralIsoSettings;
        private System.Windows.Forms.GroupBox m_groupBoxIsometricSymbology;
        private System.Windows.Forms.Button m_btnEditIsoSymbol;
        private System.Windows.Forms.Label m_labelEditIsoSymbol;
        private System.Windows.Forms.GroupBox m_groupBoxRefDim;
        private System.Windows.Forms.Label m_lableRefObjectType;
        private System.Windows.Forms.ListBox m_listRefObjectType;
        private System.Windows.Forms.Label m_MessagePreview;
        private System.Windows.Forms.Label m_labelMessagePreview;
        private System.Windows.Forms.ComboBox m_comboCenterlineType;
        private System.Windows.Forms.Label m_labelCenterlineType;
        private System.Windows.Forms.TextBox m_textMessage;
        private System.Windows.Forms.Label m_labelMessage;
        private System.Windows.Forms.ComboBox m_comboEnclosure;
        private System.Windows.Forms.Label m_lableEncloseMessage;
        private System.Windows.Forms.Button m_btnClassProperty;
        private System.Windows.Forms.PictureBox m_pictureBox_IsoSymbology;
        private System.Windows.Forms.ToolTip m_toolTip;

        #region Initialisation

        /// <summary>
        /// Setup order matters. Assigning the combos and the text below fires their change
        /// handlers, which build a preview from m_db, so m_db and the preview control are set
        /// first. m_bInit is cleared before the list selection is made, so the list handler runs
        /// its full path: it saves slot 0 from the controls just loaded from slot 0, reloads that
        /// slot and shows one preview.
        /// </summary>
        public GeneralIsoSettingsUserControl()
        {
            InitializeComponent();
            m_bInit = true;

            // Create pipingProject object
            m_PipingProject = PlantApplication.ProjectPart(PIPING_PROJECT_NAME) as PipingProject;
            // Without a piping project the control is left empty and m_bInit stays true.
            if (m_PipingProject == null)
                return;

            // Reads each category's settings into the slot matching its value. A single failed
            // read stops construction with m_bInit still true.
            for (int i = 0; i < (int)RefCategory.Max; i++)
            {
                if (!m_PipingProject.GetRefDimSettings((RefCategory)i, ref refdimArray[i]))
                    return;
            }

            m_pictureBox_IsoSymbology.Image = LocalResources.Iso_symbology;
            m_btnClassProperty.Image = HiPPiUtils.GetBitmap(BUTTON_IMAGE_NAME);
            m_toolTip.SetToolTip(m_btnClassProperty, LocalResources.IDS_ISO_ADD_PROPERTY_SELECT_CLASS);

            PopulateCategoryList();
            PopulateCenterlineCombo();
            PopulateEnclosureCombo();

            m_db = HostApplicationServices.WorkingDatabase;

            InitializePreview();

            m_comboEnclosure.SelectedIndex = (int)refdimArray[0].m_enclosure;
            m_comboCenterlineType.SelectedIndex = (int)refdimArray[0].m_centerline;
            m_textMessage.Text = ConvertFromIsoMsg
                (refdimArray[0].m_message);

            m_bInit = false;

            m_listRefObjectType.SelectedIndex = 0;
        }

        /// <summary>
        /// Adds the category names in order of category value, so a list index is used directly as
        /// a RefCategory and as an index into refdimArray.
        /// </summary>
        private void PopulateCategoryList()
        {
            m_listRefObjectType.Items.Clear();
            for (int i = 0; i < (int)RefCategory.Max; i++)
            {
                switch ((RefCategory)i)
                {
                    case RefCategory.Building: m_listRefObjectType.Items.Add(LocalResources.IDS_REFCATEGORY_BUILDING); break;
                    case RefCategory.EquipmentItem: m_listRefObjectType.Items.Add(LocalResources.IDS_REFCATEGORY_EQUIPMENTITEM); break;
                    case RefCategory.FloorLevel: m_listRefObjectType.Items.Add(LocalResources.IDS_REFCATEGORY_FLOORLEVEL); break;
                    case RefCategory.Gridlines: m_listRefObjectType.Items.Add(LocalResources.IDS_REFCATEGORY_GRIDLINE); break;
                    case RefCategory.Horsteel: m_listRefObjectType.Items.Add(LocalResources.IDS_REFCATEGORY_HORSTEEL); break;
                    case RefCategory.Versteel: m_listRefObjectType.Items.Add(LocalResources.IDS_REFCATEGORY_VERSTEEL); break;
                    case RefCategory.Pipeline: m_listRefObjectType.Items.Add(LocalResources.IDS_REFCATEGORY_PIPELINE); break;
                    case RefCategory.Wall: m_listRefObjectType.Items.Add(LocalResources.IDS_REFCATEGORY_WALL); break;
                    case RefCategory.Miscellaneous: m_listRefObjectType.Items.Add(LocalResources.IDS_REFCATEGORY_MISC); break;
                }
            }
        }

        /// <summary>
        /// Item order must match the RefCenterline values, because SelectedIndex is cast to and
        /// from that enum when saving and loading.
        /// </summary>
        private void PopulateCenterlineCombo()
        {
            m_comboCenterlineType.Items.Clear();

            m_comboCenterlineType.Items.Add(LocalResources.IDS_REFCENTERLINE_DEFAULT);
            m_comboCenterlineType.Items.Add(LocalResources.IDS_REFCENTERLINE_DASHEDEXISTING);
            m_comboCenterlineType.Items.Add(LocalResources.IDS_REFCENTERLINE_CENTERLINE);
            m_comboCenterlineType.Items.Add(LocalResources.IDS_REFCENTERLINE_PHANTOM);
            m_comboCenterlineType.Items.Add(LocalResources.IDS_REFCENTERLINE_HIDDENDOTTED);
            m_comboCenterlineType.Items.Add(LocalResources.IDS_REFCENTERLINE_SHORTCENTERLINE);
        }

        /// <summary>
        /// Item order must match MessageEnclosure, and PnPIsoMessageEnclosure through MsgEnclosure,
        /// because the combo index is cast straight to those enums.
        /// </summary>
        private void PopulateEnclosureCombo()
        {
            m_comboEnclosure.Items.Clear();
            m_comboEnclosure.Items.Add(LocalResources.IDS_REFENCLOSURE_NO);
            m_comboEnclosure.Items.Add(LocalResources.IDS_REFENCLOSURE_DIAMONDENDEDBOX);
            m_comboEnclosure.Items.Add(LocalResources.IDS_REFENCLOSURE_ROUNDENDEDBOX);
            m_comboEnclosure.Items.Add(LocalResources.IDS_REFENCLOSURE_RECTANGULARBOX);
            m_comboEnclosure.Items.Add(LocalResources.IDS_REFENCLOSURE_CIRCULAR);
            m_comboEnclosure.Items.Add(LocalResources.IDS_REFENCLOSURE_TRIANGULAR);
            m_comboEnclosure.Items.Add(LocalResources.IDS_REFENCLOSURE_DIAMONDSHAPED);
            m_comboEnclosure.Items.Add(LocalResources.IDS_REFENCLOSURE_DOUBLECIRCLE);
            m_comboEnclosure.Items.Add(LocalResources.IDS_REFENCLOSURE_ELLIPSE);
        }

        /// <summary>
        /// Turns the stored form into text box text: each '$' becomes a line break. For example,
        /// "EL$TOS" shows as "EL" on one line and "TOS" on the next. An empty message splits into
        /// one empty word and returns an empty string.
        /// </summary>
        private string ConvertFromIsoMsg(string msg)
        {
            string[] words = msg.Split('$');
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < words.Length; i++)
            {
                sb.Append(words[i]);
                if (i < words.Length - 1) sb.Append(System.Environment.NewLine);
            }
            return sb.ToString();
        }

        //iso message newline need be replaced by dollar sign
        private string ConvertToIsoMsg(string msg)
        {
            // "\r\n" is replaced before the lone '\n'. In the reverse order a Windows line break
            // would leave "\r$". For example, "A\r\nB" becomes "A$B". A '$' typed by the user is
            // stored unchanged and comes back as a line break on the next load.
            string result = msg.Replace("\r\n", "$");
            result = result.Replace('\n', '$');
            return result;
        }

        //
        // Preview Control support (PID)
        //

        public PnPIsoMessageEnclosure MsgEnclosure
        { 
            get
            {
                // SelectedIndex is -1 when nothing is selected; that case reports NoEnclosure
                // without touching m_currentEnclosure.
                if (m_comboEnclosure.SelectedIndex != -1)
                {
                    m_currentEnclosure = (PnPIsoMessageEnclosure)m_comboEnclosure.SelectedIndex;
                    return m_currentEnclosure;
                }
                else
                    return PnPIsoMessageEnclosure.NoEnclosure;
            }
        }

        /// <summary>
        /// Returns the message in its stored, '$' separated form, which is the text the preview
        /// blocks are given.
        /// </summary>
        public string PreviewText()
        {
            string input = m_textMessage.Text;
            return ConvertToIsoMsg(input);
        }

        /// <summary>
        /// Copying the placeholder label's location and size, and adding the control to the same
        /// group box, puts the preview exactly where the label sits. The null check keeps repeated
        /// calls from adding a second control.
        /// </summary>
        private void InitializePreview()
        {
            if (m_previewCtrl == null)
            {
                m_previewCtrl = new GSPreviewCtrl();
                m_previewCtrl.Location = m_MessagePreview.Location;
                m_previewCtrl.Size = m_MessagePreview.Size;
                m_previewCtrl.TabStop = false;
                m_previewCtrl.Visible = true;

                m_previewCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                m_previewCtrl.CausesValidation = true;

                this.m_groupBoxRefDim.Controls.Add(m_previewCtrl);
            }
        }

        /// <summary>
        /// Invalidate marks the view dirty and Update repaints it at once. The method does nothing
        /// before the preview control has a view.
        /// </summary>
        public void RefreshPreview()
        {
            if (m_previewCtrl == null || m_previewCtrl.m_View == null)
                return;
            m_previewCtrl.m_View.Invalidate();
            m_previewCtrl.m_View.Update();
        }

        /// <summary>
        /// With false, the plain label replaces the preview. With true, the block is rendered first
        /// and then the view is repainted.
        /// </summary>
        public void ShowPreview(bool bShow)
        {
            if (!bShow)
            {
                m_MessagePreview.Visible = true;
                m_previewCtrl.Visible = false;
            }
            else
            {
                m_MessagePreview.Visible = false;
                m_previewCtrl.Visible = true;
                GeneratePreview();
                RefreshPreview();
            }
        }

        // pass in a static block that should be already be in database
        private void GeneratePreview()
        {
            // Both the preview control and a prepared block are needed; without either there is
            // nothing to draw.
            if (m_previewCtrl == null) return;
            if (m_staticBlockId.IsNull) return;

            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            try
            {
                // PushDbmod and PopDbmod are paired through finally, so the pop also runs when
                // rendering throws.
                acDoc.PushDbmod();

                // The transaction is disposed without a commit, so it only gives the preview a
                // transaction context.
                using (acCurDb.TransactionManager.StartTransaction())
                {
                    // must be transaction-enabled
                    m_previewCtrl.Init(acDoc, acCurDb, true);
                    m_previewCtrl.ShowPreview(m_staticBlockId, true, false, false);
                }
            }
            catch
            {
                // Any failure while rendering falls back to the plain label.
                ShowPreview(false);
            }
            finally
            {
                acDoc.PopDbmod();
            }
        }

        /// <summary>
        /// Prepare the Preview Block Reference ready for showing; Note: current Iso enclosure type and the active Document should be set correctly before this call;
        ///   set m_staticBlockId to point to the corresponding Block Definition according to current Iso Enclosure settings;
        ///   if custom Iso Enclosure types are in use, their block definitions are expected in the database already;
        /// </summary>
        private bool preparePreviewBlockReference(PnPIsoMessageEnclosure enclosure)
        {
            // Cleared first so that every failing path below leaves no block for GeneratePreview
            // to draw.
            m_staticBlockId = ObjectId.Null;
            
            string blkDefName = IsoMessagePreviewUtil.EnclosureType_BlkName_Maps[enclosure] as string;
            bool bCustomEnclosureType = true;
            // Triangular, DiamondShaped and BIPIdentifier take the custom path below; every other
            // enclosure is built by conversion.
            if((enclosure == PnPIsoMessageEnclosure.Triangular) 
                || (enclosure == PnPIsoMessageEnclosure.DiamondShaped)
                || (enclosure == PnPIsoMessageEnclosure.BIPIdentifier)
                )
                bCustomEnclosureType = true;
            else
                bCustomEnclosureType = false;

            // An enclosure with no block name in the map cannot be previewed.
            if (string.IsNullOrEmpty(blkDefName))
                return false;

            // For normal static Iso Enclosure types, we get the BlockDefinition (copying from resource when needed), and convert it to iso message enclosure block:
            if (!bCustomEnclosureType)
            {
                return IsoMessagePreviewUtil.GetConvertedPreviewStaticBlock(m_db, out m_staticBlockId, blkDefName, PreviewText());
            }
            else // For custom Iso Enclosure types, Block Definitions and the bock references are in sdf drawing already; just go ahead build references for the Preview; 
            {
                // The three checks short-circuit: the definition must be found, must give a
                // non-null id, and must accept the new text, in that order.
                return IsoMessagePreviewUtil.GetPreviewBlkDef(m_db, ref m_staticBlockId, blkDefName)
                    && !m_staticBlockId.IsNull
                    && IsoMessagePreviewUtil.UpdatePreviewBlockDef(m_db, m_staticBlockId, PreviewText());
            }
        }

        /// <summary>
        /// validate current enclosure settings and generate the preview
        /// </summary>
        private void ValidateAndPreview()
        {
            // While the list handler is loading the controls the preview is skipped, and the
            // handler calls this once at the end.
            if (m_bCalledFromListboxSelection)
                return;
            // If preparation fails the current display is left as it is, so an older preview or
            // the label stays visible.
            if (preparePreviewBlockReference(MsgEnclosure))
            {
                ShowPreview(true);
            }
        }

        #endregion

        #region Change Display for Reference Dimension settings based on category selected

        /// <summary>
        /// The slot written is m_LastIndex, the category the controls currently show. Every slot is
        /// then pushed to the project, including slots edited earlier and held only in memory. For
        /// example, edit Building, switch to Wall, edit it, then save: both are written.
        /// </summary>
        public void SaveGeneralIsoSettings()
        {
            if (m_PipingProject == null || m_bInit)
                return;

            int index = m_listRefObjectType.SelectedIndex;
            index = m_LastIndex;
            string msg = ConvertToIsoMsg(m_textMessage.Text);

            refdimArray[index].m_message = msg;
            refdimArray[index].m_enclosure =
                    (Autodesk.ProcessPower.P3dProjectParts.MessageEnclosure)m_comboEnclosure.SelectedIndex;
            refdimArray[index].m_centerline =
                    (Autodesk.ProcessPower.P3dProjectParts.RefCenterline)m_comboCenterlineType.SelectedIndex;
            refdimArray[index].m_category = (Autodesk.ProcessPower.P3dProjectParts.RefCategory)index;

            for (int i = 0; i < (int)RefCategory.Max; i++)
            {
                m_PipingProject.SetRefDimSettings(refdimArray[i].m_category,
                    refdimArray[i]);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Does nothing when no one has subscribed. The drawing path is the iso path with
        /// "IsoSymbolStyles.dwg" appended, and the block name is left empty.
        /// </summary>
        private void m_btnEditIsoSymbol_Click(object sender, EventArgs e)
        {
            if (EditBlockClick != null)
            {
                string filePath = PnPIsoFilePathsManager.GetIsoPath() + "IsoSymbolStyles.dwg";
                string blockName = String.Empty;
                EditFileBlockEventArgs ebEventArgs = new EditFileBlockEventArgs(filePath, blockName);
                EditBlockClick(this, ebEventArgs);
            }
        }

        /// <summary>
        /// Inserts a "#(Class.Property)" token chosen in a modal dialog. The dialog offers only
        /// m_selectedClass, plus StructureGrating when that class is StructurePlate.
        /// </summary>
        private void m_btnClassProperty_Click(object sender, EventArgs e)
        {
            StringCollection availClasses = new StringCollection();
            availClasses.Add(m_selectedClass);
            if (string.Compare(m_selectedClass, "StructurePlate", StringComparison.Ordinal) == 0)
                availClasses.Add("StructureGrating");
            SelectClassPropertyDlg dlg = new SelectClassPropertyDlg(availClasses, false);
            if (dlg != null)
            {
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.DisableCheckBox(true);
                DialogResult result = DialogResult.None;
                result = AutoCAD.ApplicationServices.Application.ShowModalDialog(null, dlg, false);
                if (DialogResult.OK == result)
                {
                    string propertyClass = dlg.getSelectedClass();
                    string propertyName = dlg.getSelectedProperty();
                    //we skip property display name here
                    dlg.getSelectedPropertyDisplayName();
                    if (!string.IsNullOrEmpty(propertyName))
                    {
                        // For example, class Equipment with property Tag gives "#(Equipment.Tag)".
                        string newPropValStr = string.Format("#({0}.{1})", propertyClass, propertyName);
                        //check whether the first instance of property/component exists or not, if so, we need to replace the first instance, otherwise, just append new string
                        //to the end of the edit message.
                        int firstPropInstStartIdx = m_textMessage.Text.IndexOf("#(", 0, StringComparison.Ordinal);
                        int firstPropInstEndIdx = -1;
                        if (firstPropInstStartIdx >= 0)
                        {
                            firstPropInstEndIdx = m_textMessage.Text.IndexOf(")", firstPropInstStartIdx, StringComparison.Ordinal);
                        }
                        // A token is replaced only when a ")" follows the first "#(". For example,
                        // "EL #(Equipment.Tag)" becomes "EL #(Equipment.Description)", while "EL
                        // #(Equip" has no ")" after it and gets the token appended. Changing the
                        // text fires TextChanged, which rebuilds the preview.
                        if (firstPropInstEndIdx > 0 && firstPropInstEndIdx > firstPropInstStartIdx)
                        {
                            string firstPropInstStr = m_textMessage.Text.Substring(firstPropInstStartIdx, firstPropInstEndIdx - firstPropInstStartIdx + 1);
                            m_textMessage.Text = m_textMessage.Text.Replace(firstPropInstStr, newPropValStr);
                        }
                        else
                        {
                            m_textMessage.Text += newPropValStr;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares the selected item's display text with the localized category names to choose
        /// the class. Building, Gridlines, Wall and Miscellaneous disable the button, and
        /// m_selectedClass keeps its old value.
        /// </summary>
        private void UpdateBtnClassProperty()
        {
            string currentCat = m_listRefObjectType.SelectedItem.ToString();
            if (string.Compare(currentCat, LocalResources.IDS_REFCATEGORY_EQUIPMENTITEM, StringComparison.Ordinal) == 0)
            {
                m_selectedClass = "Equipment";
                m_btnClassProperty.Enabled = true;
            }
            else if (string.Compare(currentCat, LocalResources.IDS_REFCATEGORY_HORSTEEL, StringComparison.Ordinal) == 0 ||
                     string.Compare(currentCat, LocalResources.IDS_REFCATEGORY_VERSTEEL, StringComparison.Ordinal) == 0)
            {
                m_selectedClass = "StructureMember";
                m_btnClassProperty.Enabled = true;
            }
            else if (string.Compare(currentCat, LocalResources.IDS_REFCATEGORY_PIPELINE, StringComparison.Ordinal) == 0)
            {
                m_selectedClass = "PipeRunComponent";
                m_btnClassProperty.Enabled = true;
            }
            else if (string.Compare(currentCat, LocalResources.IDS_REFCATEGORY_FLOORLEVEL, StringComparison.Ordinal) == 0)
            {
                //Structure Plate & Structure Grating for the System Property Code List
                m_selectedClass = "StructurePlate";
                m_btnClassProperty.Enabled = true;
            }
            else
            {
                m_btnClassProperty.Enabled = false;
            }
        }

        private void m_listRefObjectType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs before the init check, so the button state is right even for the selection made
            // during construction.
            UpdateBtnClassProperty();

            if (m_bInit == true)
                return;

            //save settings in memory from previous index
            refdimArray[m_LastIndex].m_message = ConvertToIsoMsg(
                m_textMessage.Text);
            refdimArray[m_LastIndex].m_enclosure =
                (Autodesk.ProcessPower.P3dProjectParts.MessageEnclosure)m_comboEnclosure.SelectedIndex;
            refdimArray[m_LastIndex].m_centerline =
            (Autodesk.ProcessPower.P3dProjectParts.RefCenterline)m_comboCenterlineType.SelectedIndex;
            refdimArray[m_LastIndex].m_category = (Autodesk.ProcessPower.P3dProjectParts.RefCategory)m_LastIndex;

            //populate new run time settings - get settings from memory
            m_LastIndex = m_listRefObjectType.SelectedIndex;
            int newIndex = m_LastIndex;
            // The flag covers the three assignments below so that their change handlers do not
            // each rebuild the preview.
            m_bCalledFromListboxSelection = true;

            m_comboCenterlineType.SelectedIndex = (int)refdimArray[newIndex].m_centerline;
            m_textMessage.Text = ConvertFromIsoMsg
                (refdimArray[newIndex].m_message);
            m_comboEnclosure.SelectedIndex = (int)refdimArray[newIndex].m_enclosure;

            m_bCalledFromListboxSelection = false;

            // One preview for the newly loaded category, after the flag is cleared.
            ValidateAndPreview();
        }

        /// <summary>
        /// A new enclosure needs a different block definition, so the preview is rebuilt.
        /// </summary>
        private void m_comboEnclosure_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateAndPreview();
        }

        private void m_comboCenterlineType_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs on every edit, so each keystroke regenerates the preview block with the new text.
        /// </summary>
        private void m_textMessage_TextChanged(object sender, EventArgs e)
        {
            ValidateAndPreview();
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposes the designer's component container, which holds the tooltip, and then the base
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer layout and wires the change handlers of the list, both combos and
        /// the text box, plus the click handlers of both buttons. The handler wiring is what drives
        /// the save, load and preview flow above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralIsoSettingsUserControl));
            this.m_groupBoxGeneralIsoSettings = new System.Windows.Forms.GroupBox();
            this.m_groupBoxRefDim = new System.Windows.Forms.GroupBox();
            this.m_btnClassProperty = new System.Windows.Forms.Button();
            this.m_MessagePreview = new System.Windows.Forms.Label();
            this.m_labelMessagePreview = new System.Windows.Forms.Label();
            this.m_comboCenterlineType = new System.Windows.Forms.ComboBox();
            this.m_labelCenterlineType = new System.Windows.Forms.Label();
            this.m_textMessage = new System.Windows.Forms.TextBox();
            this.m_labelMessage = new System.Windows.Forms.Label();
            this.m_comboEnclosure = new System.Windows.Forms.ComboBox();
            this.m_lableEncloseMessage = new System.Windows.Forms.Label();
            this.m_lableRefObjectType = new System.Windows.Forms.Label();
            this.m_listRefObjectType = new System.Windows.Forms.ListBox();
            this.m_groupBoxIsometricSymbology = new System.Windows.Forms.GroupBox();
            this.m_pictureBox_IsoSymbology = new System.Windows.Forms.PictureBox();
            this.m_btnEditIsoSymbol = new System.Windows.Forms.Button();
            this.m_labelEditIsoSymbol = new System.Windows.Forms.Label();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_groupBoxGeneralIsoSettings.SuspendLayout();
            this.m_groupBoxRefDim.SuspendLayout();
            this.m_groupBoxIsometricSymbology.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox_IsoSymbology)).BeginInit();
            this.SuspendLayout();
            // 
            // m_groupBoxGeneralIsoSettings
            // 
            this.m_groupBoxGeneralIsoSettings.Controls.Add(this.m_groupBoxRefDim);
            this.m_groupBoxGeneralIsoSettings.Controls.Add(this.m_groupBoxIsometricSymbology);
            resources.ApplyResources(this.m_groupBoxGeneralIsoSettings, "m_groupBoxGeneralIsoSettings");
            this.m_groupBoxGeneralIsoSettings.Name = "m_groupBoxGeneralIsoSettings";
            this.m_groupBoxGeneralIsoSettings.TabStop = false;
            // 
            // m_groupBoxRefDim
            // 
            resources.ApplyResources(this.m_groupBoxRefDim, "m_groupBoxRefDim");
            this.m_groupBoxRefDim.Controls.Add(this.m_btnClassProperty);
            this.m_groupBoxRefDim.Controls.Add(this.m_MessagePreview);
            this.m_groupBoxRefDim.Controls.Add(this.m_labelMessagePreview);
            this.m_groupBoxRefDim.Controls.Add(this.m_comboCenterlineType);
            this.m_groupBoxRefDim.Controls.Add(this.m_labelCenterlineType);
            this.m_groupBoxRefDim.Controls.Add(this.m_textMessage);
            this.m_groupBoxRefDim.Controls.Add(this.m_labelMessage);
            this.m_groupBoxRefDim.Controls.Add(this.m_comboEnclosure);
            this.m_groupBoxRefDim.Controls.Add(this.m_lableEncloseMessage);
            this.m_groupBoxRefDim.Controls.Add(this.m_lableRefObjectType);
            this.m_groupBoxRefDim.Controls.Add(this.m_listRefObjectType);
            this.m_groupBoxRefDim.Name = "m_groupBoxRefDim";
            this.m_groupBoxRefDim.TabStop = false;
            // 
            // m_btnClassProperty
            // 
            resources.ApplyResources(this.m_btnClassProperty, "m_btnClassProperty");
            this.m_btnClassProperty.Name = "m_btnClassProperty";
            this.m_btnClassProperty.UseVisualStyleBackColor = true;
            this.m_btnClassProperty.Click += new System.EventHandler(this.m_btnClassProperty_Click);
            // 
            // m_MessagePreview
            // 
            this.m_MessagePreview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.m_MessagePreview, "m_MessagePreview");
            this.m_MessagePreview.Name = "m_MessagePreview";
            // 
            // m_labelMessagePreview
            // 
            resources.ApplyResources(this.m_labelMessagePreview, "m_labelMessagePreview");
            this.m_labelMessagePreview.Name = "m_labelMessagePreview";
            // 
            // m_comboCenterlineType
            // 
            this.m_comboCenterlineType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboCenterlineType.FormattingEnabled = true;
            resources.ApplyResources(this.m_comboCenterlineType, "m_comboCenterlineType");
            this.m_comboCenterlineType.Name = "m_comboCenterlineType";
            this.m_comboCenterlineType.SelectedIndexChanged += new System.EventHandler(this.m_comboCenterlineType_SelectedIndexChanged);
            // 
            // m_labelCenterlineType
            // 
            resources.ApplyResources(this.m_labelCenterlineType, "m_labelCenterlineType");
            this.m_labelCenterlineType.Name = "m_labelCenterlineType";
            // 
            // m_textMessage
            // 
            this.m_textMessage.AcceptsReturn = true;
            resources.ApplyResources(this.m_textMessage, "m_textMessage");
            this.m_textMessage.Name = "m_textMessage";
            this.m_textMessage.TextChanged += new System.EventHandler(this.m_textMessage_TextChanged);
            // 
            // m_labelMessage
            // 
            resources.ApplyResources(this.m_labelMessage, "m_labelMessage");
            this.m_labelMessage.Name = "m_labelMessage";
            // 
            // m_comboEnclosure
            // 
            this.m_comboEnclosure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboEnclosure.FormattingEnabled = true;
            resources.ApplyResources(this.m_comboEnclosure, "m_comboEnclosure");
            this.m_comboEnclosure.Name = "m_comboEnclosure";
            this.m_comboEnclosure.SelectedIndexChanged += new System.EventHandler(this.m_comboEnclosure_SelectedIndexChanged);
            // 
            // m_lableEncloseMessage
            // 
            resources.ApplyResources(this.m_lableEncloseMessage, "m_lableEncloseMessage");
            this.m_lableEncloseMessage.Name = "m_lableEncloseMessage";
            // 
            // m_lableRefObjectType
            // 
            resources.ApplyResources(this.m_lableRefObjectType, "m_lableRefObjectType");
            this.m_lableRefObjectType.Name = "m_lableRefObjectType";
            // 
            // m_listRefObjectType
            // 
            this.m_listRefObjectType.FormattingEnabled = true;
            resources.ApplyResources(this.m_listRefObjectType, "m_listRefObjectType");
            this.m_listRefObjectType.Name = "m_listRefObjectType";
            this.m_listRefObjectType.SelectedIndexChanged += new System.EventHandler(this.m_listRefObjectType_SelectedIndexChanged);
            // 
            // m_groupBoxIsometricSymbology
            // 
            resources.ApplyResources(this.m_groupBoxIsometricSymbology, "m_groupBoxIsometricSymbology");
            this.m_groupBoxIsometricSymbology.Controls.Add(this.m_pictureBox_IsoSymbology);
            this.m_groupBoxIsometricSymbology.Controls.Add(this.m_btnEditIsoSymbol);
            this.m_groupBoxIsometricSymbology.Controls.Add(this.m_labelEditIsoSymbol);
            this.m_groupBoxIsometricSymbology.Name = "m_groupBoxIsometricSymbology";
            this.m_groupBoxIsometricSymbology.TabStop = false;
            // 
            // m_pictureBox_IsoSymbology
            // 
            resources.ApplyResources(this.m_pictureBox_IsoSymbology, "m_pictureBox_IsoSymbology");
            this.m_pictureBox_IsoSymbology.Name = "m_pictureBox_IsoSymbology";
            this.m_pictureBox_IsoSymbology.TabStop = false;
            // 
            // m_btnEditIsoSymbol
            // 
            resources.ApplyResources(this.m_btnEditIsoSymbol, "m_btnEditIsoSymbol");
            this.m_btnEditIsoSymbol.Name = "m_btnEditIsoSymbol";
            this.m_btnEditIsoSymbol.UseVisualStyleBackColor = true;
            this.m_btnEditIsoSymbol.Click += new System.EventHandler(this.m_btnEditIsoSymbol_Click);
            // 
            // m_labelEditIsoSymbol
            // 
            resources.ApplyResources(this.m_labelEditIsoSymbol, "m_labelEditIsoSymbol");
            this.m_labelEditIsoSymbol.Name = "m_labelEditIsoSymbol";
            // 
            // GeneralIsoSettingsUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_groupBoxGeneralIsoSettings);
            this.Name = "GeneralIsoSettingsUserControl";
            this.m_groupBoxGeneralIsoSettings.ResumeLayout(false);
            this.m_groupBoxRefDim.ResumeLayout(false);
            this.m_groupBoxRefDim.PerformLayout();
            this.m_groupBoxIsometricSymbology.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox_IsoSymbology)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
