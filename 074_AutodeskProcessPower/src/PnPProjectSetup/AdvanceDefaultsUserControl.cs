/*
 * Hosts the advanced defaults page for isometric drawing styles: a combo box of available styles,
 * plus controls for table export, offsets, revision, splitting, break attributes, and number and
 * date formats. Picking a style loads it through PnPIsoSettingsAccess. InitializeDisplay then
 * copies its values into the controls while m_bIsReadingSetting is set, so the change handlers,
 * which write each edit back to PnPIsoSettingsAccess.IsoSettingsInteractor, skip those
 * programmatic updates. Break attributes live in three places: the stored setting keys, the rows
 * of checkedListBox_PropertyNames, and m_listDisplayedBreakAttributes, whose entry i names row i;
 * a static list shared by every instance remembers keys added through the property picker. The
 * owner must call Initialize once the control sits on its form, the Load event fills the format
 * lists, and SaveAdvanceDefaultSetting asks the settings manager to save.
 */
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    using System;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
    using Autodesk.ProcessPower.ProjectManagerUI;
    using Autodesk.ProcessPower.PnP3dIsoUI;
    using Autodesk.AutoCAD.DatabaseServices;
    using System.Collections.ObjectModel;
    using Autodesk.ProcessPower.ProjectManager;
    using Autodesk.ProcessPower.PnP3dIsoDbx;
    using Autodesk.ProcessPower.Iso.Data;
    using System.Drawing;

    /// <summary>
    /// Each instance owns its controls, its per-style cache and its displayed key list, while
    /// BreakAttributes, LastExportDataTablesStatus and the two replacement strings are static and
    /// therefore shared by every instance.
    /// </summary>
    public class AdvanceDefaultsUserControl : UserControl
    {

        /// <summary>
        /// True while InitializeDisplay copies stored settings into the controls; most change
        /// handlers return early when it is set, so filling a control does not write the same value
        /// back. It must be cleared at the end of InitializeDisplay, otherwise every later user
        /// edit would be ignored.
        /// </summary>
        private bool m_bIsReadingSetting;
        /// <summary>
        /// Replaced in ExtraInitializeComponent by PnP3dUtils.IsImperialProject(), so this
        /// initializer only matters before that call; the value picks the measurement list and the
        /// system for styles that have no cache entry.
        /// </summary>
        private bool m_bIsImperialProject = true;    // by default, it is an Imperial project

        
        /// <summary>
        /// all advance settings
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ToolTip toolTip_IsoOptions;
        private ToolTip toolTip_XMLEditor;
        private ComboBox comboBox_IsoType;
        private Button button_NewIsoStyle;
        private Panel panel_IsoStyleAdvancedDefaultOptions;
        private GroupBox groupBox_StandardOptions;
        private TextBox textBox_RevisionNumber;
        private Label label_RevisionNumber;
        private CheckBox checkBox_OverwriteExisting;
        private Label label_Deg;
        private Label label_Y;
        private TextBox textBox_Y;
        private Label label_X;
        private Label label_OffsetDistance;
        private Label label_OffsetRotation;
        private TextBox textBox_Deg;
        private TextBox textBox_X;
        private GroupBox groupBox_Congestion;
        private CheckBox checkBox_CreateSplitAutomatically;
        private GroupBox groupBox_DataFormats;
        private CheckBox checkBox_IgnoreAnnotations;
        private CheckBox checkBox_IgnoreBreakPoints;
        private CheckBox checkBox_SplitIso;
        /// <summary>
        /// Row i of this list corresponds to entry i of m_listDisplayedBreakAttributes; any code
        /// that adds or removes a row must change that list at the same index.
        /// </summary>
        private CheckedListBox checkedListBox_PropertyNames;
        private CheckBox checkBox_ExportSpool;
        private CheckBox checkBox_ExportWeld;
        private CheckBox checkBox_ExportCutPiece;
        private CheckBox checkBox_ExportBOM;
        private ComboBox comboBox_ExportFormat;
        private Label label_fomats;
        private Button button_SelectProperty;
        private Panel congestionLevelPanel;
        private TrackBar trackBar_CongestionSplitting;
        private Label label_offsetLoc;
        private Label label_dates;
        private Label label_decimals;
        private ComboBox comboBox_Decimals;
        private ComboBox comboBox_Dates;
        private Label label_formatting;
        private ComboBox comboBox_Formatting;
        private Label label_precision;
        private ComboBox comboBox_Precision;
        private GroupBox groupBox_Measurements;
        private ComboBox comboBox_System;
        private Label label_slider;
        private Label label_more;
        private Label label_less;
        private Label label_Z;
        private TextBox textBox_Z;
        private Button XMLEditor_button;
        /// <summary>
        /// Holds MeasurementItem objects for either the imperial or the metric set, rebuilt by
        /// InitializeMeasurementListBox whenever the system changes; the selected item's
        /// MeasurementType is the unit style name used for every format and precision lookup.
        /// </summary>
        private ListBox listBox_measurements;
        private Label label_attribute;
        private CheckBox Checkbox_pcfPerDrawing;
        private Label label_pcfoutput;
        private Label label_exporttables;
        /// <summary>
        /// Index 0 is the per-line entry and index 1 the per-sheet entry as added in
        /// InitializeDisplay; m_comboBox_creation_type_SelectedIndexChanged maps 0 to IsoInOneDWG
        /// true and 1 to false.
        /// </summary>
        private ComboBox comboBox_creation_type;
        private Label label_createdwg;

        // cache info, index is the comboBox_IsoType selected index foreach ISO style, and CachedInfo is
        // a multiple value, discussed with user experience team can keep the diffent settings for the
        // same iso style of the same project
        private Dictionary<int, CachedInfo> CacheDictionary;
        /// <summary>
        /// Set by Initialize from ParentForm; the link label handlers dereference it to move the
        /// owner dialog's tree selection, so Initialize must have run on a control that sits on an
        /// EditProjectSettingsDlg.
        /// </summary>
        private EditProjectSettingsDlg m_form = null;
        /// <summary>
        /// Stored break-attribute names in the order of the rows shown in
        /// checkedListBox_PropertyNames, so entry i names row i.
        /// </summary>
        private List<string> m_listDisplayedBreakAttributes = new List<string>();

        /// <summary>
        /// The designer builds the controls first, then ExtraInitializeComponent switches the style
        /// combo to owner draw and reads the project unit system, and only after that are the
        /// handlers below attached, so none of them fire while the designer assigns initial values.
        /// The style list stays empty until Initialize is called.
        /// </summary>
        public AdvanceDefaultsUserControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent because it sets properties on controls the designer
            // creates.
            ExtraInitializeComponent();

            //add of OM 998377 EditProject>Iso Options>Advance Defaults>unchecking the create one isometric drawing.
            this.checkBox_CreateSplitAutomatically.CheckedChanged += new System.EventHandler(checkBox_CreateSplitAutomatically_CheckedChanged);

            // add owner draw handler
            comboBox_IsoType.DrawItem += new DrawItemEventHandler(this.comboBox_IsoType_DrawItem);
            comboBox_IsoType.SelectedIndexChanged += new EventHandler(this.comboBox_IsoType_SelectedIndexChanged);
            checkBox_SplitIso.CheckedChanged += new EventHandler(checkBox_SplitIso_CheckedChanged);
            checkedListBox_PropertyNames.SelectedIndexChanged += new EventHandler(this.checkedListBox_PropertyNames_SelectedIndexChanged);
            this.button_NewIsoStyle.Click += new EventHandler(button_NewIsoStyle_Click);
            this.button_SelectProperty.Click += new EventHandler(button_SelectProperty_Click);
            this.textBox_X.Validating += new System.ComponentModel.CancelEventHandler(textBox_XYZ_Validating);
            this.textBox_Y.Validating += new System.ComponentModel.CancelEventHandler(textBox_XYZ_Validating);
            this.textBox_Z.Validating += new System.ComponentModel.CancelEventHandler(textBox_XYZ_Validating);
            this.textBox_Deg.Validating += new System.ComponentModel.CancelEventHandler(textBox_Deg_Validating);

            // Assigned after InitializeComponent, so this image takes precedence over any image
            // applied from the designer resources.
            this.XMLEditor_button.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_XML_EDITOR");
        }

        /// <summary>
        /// Used to paint the owner drawn iso style combo box, to make iso style name being
        /// black color and the attached dwg name being light gray color.
        /// modified for OM WorkSet 997188
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event argument</param>
        private void comboBox_IsoType_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The painter is static and receives the combo box as a parameter, so it depends on no
            // instance state.
            DrawIsoStyleItems(sender, e, this.comboBox_IsoType);
        }

        /// <summary>
        /// button to show property selection dialog
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event argument</param>
        private void button_SelectProperty_Click(object sender, EventArgs e)
        { 
            //OM 960984 Correct pop-up dialog location for PnID>Launch Manager, PnP3d>Manage>Project>Edit Project Settings
            // set new the arguement to be false
            //Various Dialogs opened from Projetc Management Ribbon, such as Linenumber Dialog, Class properties dialog etc., open in different location.
            //OM 960984 Correct pop-up dialog location for PnID>Launch Manager, PnP3d>Manage>Project>Edit Project Settings
            // set new the arguement to be false
            SelectClassPropertyDlg dlg = new SelectClassPropertyDlg(false);
            if (dlg != null)
            {
                // Centers the picker over its owner; the ShowModalDialog call below passes null as
                // the owner window.
                dlg.StartPosition = FormStartPosition.CenterParent;
                //Set the Need ClassParts flag to FALSE since we are displaying all the properties.
                dlg.DisableCheckBox(true);

                //Problem: Some special characters cannot be used as a database column name, when user choose some properties with
                //those characters, there will occur some problems
                //Solution: Change those charaters to others, such as select property named "Weight(lb/in)" which has '/' in it, it
                //should be changed to "Weight(lb_in)" or others
                DialogResult result = DialogResult.None;

                // Shows the picker modally through the AutoCAD application, blocking the host
                // window until it closes; any result other than OK leaves both lists unchanged.
                result = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, dlg, false);

                if (DialogResult.OK == result)
                {
                    //get the property name of selected property
                    string strPropertyName = dlg.getSelectedProperty();
                    // The internal name is the key stored in the settings and compared for
                    // duplicates; the display name is only the text shown in the list row.
                    string strDisplayName = dlg.getSelectedPropertyDisplayName();

                    //Problem: Some special characters cannot be used as a database column name, when user choose some properties with
                    //those characters, there will occur some problems
                    //Solution: Change those charaters to others, such as select property named "Weight(lb/in)" which has '/' in it, it
                    //should be changed to "Weight(lb_in)" 
                    if (strPropertyName.Contains(CombinationCharsInTableColumn))
                    {
                        // Every occurrence of CombinationCharsInTableColumn in the key is replaced
                        // by ReplacedCombinationChars, so the stored key and the duplicate test
                        // below both use the replaced form.
                        strPropertyName = strPropertyName.Replace(CombinationCharsInTableColumn, ReplacedCombinationChars);
                    }

                    // The duplicate test runs against the static list shared by all instances, so
                    // a key already added here or in another instance, or one of the five defaults
                    // once InitializeDisplay has seeded the list, gets no second row. An empty
                    // name is dropped as well.
                    if (!string.IsNullOrEmpty(strPropertyName) && !AdvanceDefaultsUserControl.BreakAttributes.Contains(strPropertyName))
                    {
                        //only add to the break attributes when the break attribute is new

                        //add to break attributes first
                        //Fix - IDW Silver, CIP #927091, missing property
                        //The property name is the "Table_Column"  not just the "Tag"
                        AdvanceDefaultsUserControl.BreakAttributes.Add(strPropertyName);

                        //then show in display list
                        checkedListBox_PropertyNames.Items.Add(strDisplayName);
                        // Appended in step with the new row so row index and key index stay
                        // aligned; the new row starts unchecked, so the key only reaches the
                        // stored break attributes once the user checks it.
                        this.m_listDisplayedBreakAttributes.Add(strPropertyName);
                    }
                }
            }
        }

        /// <summary>
        /// perform some control initialization
        /// </summary>
        private void ExtraInitializeComponent()
        {
            //IDW Post Alpha2
            comboBox_IsoType.DrawMode = DrawMode.OwnerDrawFixed;

            //OM WorkSet 999612, 999562
            this.m_bIsImperialProject = PnP3dUtils.IsImperialProject();

            this.button_NewIsoStyle.Image = PnP3dUtils.GetNewIsoStyleButtonImage();
        }
        /// <summary>
        /// This function is a new function aimed to call up the New Iso Style dialog from the
        /// Edit Project Settings dialog.
        /// </summary>
        /// <param name="UnnecessaryObject">This function has no need for parameters</param>
        /// <param name="UnnecessaryObject2">This function has no need for parameters</param>
        private void button_NewIsoStyle_Click(object UnnecessaryObject, EventArgs UnnecessaryObject2)
        {
            // 97052, 10-28, if there are changes, need to first confirm to save 
            //OM 960984 Correct pop-up dialog location for PnID>Launch Manager, PnP3d>Manage>Project>Edit Project Settings
            
            PnP3dUtils.TaskDialogResult drRetValue = PnP3dUtils.SaveChangesToIsoStyleTaskDlg();
            // Proceeds only when the user confirms the pending-changes prompt with OK; any other
            // answer leaves the current style and display untouched.
            if (PnP3dUtils.TaskDialogResult.OK == drRetValue)
            {
                CreateNewIsoType PopUpnewIsoStyleInsert = new CreateNewIsoType();

                // The new-style dialog is owned by this control; only an OK result makes the new
                // style the loaded one.
                if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this, PopUpnewIsoStyleInsert) == DialogResult.OK)
                {
                    // load the newly created IsoStyle
                    PnPIsoSettingsAccess.Load(PopUpnewIsoStyleInsert.GetNewIsoType());
                    // Rebuilding clears the combo box and reselects the index that IsometricPaths
                    // reports, which raises SelectedIndexChanged and so reloads settings and the
                    // display.
                    InitIsoTypeComboBox();
                    // Selects the item whose text equals the new style's stored name; if that
                    // moves the selection, SelectedIndexChanged loads the style and refreshes the
                    // display once more.
                    this.comboBox_IsoType.Text = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName;
                }
            }

            return;
        }


        /// <summary>
        /// validation of textBox_X, textBox_Y and textBox_Z
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event argument</param>
        private void textBox_XYZ_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The X, Y and Z boxes share this handler, so the sender decides which box is rejected
            // and highlighted.
            TextBox textBoxSender = sender as TextBox;
            if (null == textBoxSender)
            {
                return;
            }

            double dValue = 0.0;
            // A box whose text does not convert in the project's units keeps focus through Cancel,
            // with its whole text selected for retyping.
            if (!ISOUIUtils.ConvertSizeFromUserUnitsToDouble(textBoxSender.Text, ref dValue, PnPIsoSettingsAccess.ProjectUnit, true))
            {
                e.Cancel = true;
                textBoxSender.Select(0, textBoxSender.Text.Length);
            }

            // All three boxes are reparsed on every validation, not only the sender. Each one that
            // converts is written to the settings even when the sender failed, and a box that does
            // not convert leaves its stored offset as it was, so the NaN start value is never
            // stored.
            double dXLocation = double.NaN;
            if (ISOUIUtils.ConvertSizeFromUserUnitsToDouble(this.textBox_X.Text, ref dXLocation, PnPIsoSettingsAccess.ProjectUnit, false))
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.OffsetLocationX = dXLocation;
            }

            double dYLocation = double.NaN;
            if (ISOUIUtils.ConvertSizeFromUserUnitsToDouble(this.textBox_Y.Text, ref dYLocation, PnPIsoSettingsAccess.ProjectUnit, false))
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.OffsetLocationY = dYLocation;
            }

            double dZLocation = double.NaN;
            if (ISOUIUtils.ConvertSizeFromUserUnitsToDouble(this.textBox_Z.Text, ref dZLocation, PnPIsoSettingsAccess.ProjectUnit, false))
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.OffsetLocationZ = dZLocation;
            }
        }

        /// <summary>
        /// validation for degree
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event argument</param>
        private void textBox_Deg_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any exception from parsing or from the settings setter is swallowed here and the
            // event completes normally.
            try
            {
                double dValue = 0.0;
                // Parses with the current culture and applies no unit conversion, unlike the
                // offset boxes, so the text must be a plain number such as 45 or 12.5 where '.' is
                // the decimal separator.
                if (!System.Double.TryParse(this.textBox_Deg.Text, out dValue))
                {
                    e.Cancel = true;
                    this.textBox_Deg.Select(0, this.textBox_Deg.Text.Length);
                }

                double dRotation = double.NaN;
                // A successful parse stores the rotation; on failure the stored rotation is left
                // unchanged.
                if (double.TryParse(this.textBox_Deg.Text, out dRotation))
                {
                    PnPIsoSettingsAccess.IsoSettingsInteractor.OffsetRotation = dRotation;
                    //OM-WorkSet  03/25/2005
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// event handler for the breaking properties display listBox, item is checked or unchecked
        /// </summary>
        /// <param name="sender">see description</param>
        /// <param name="e">see description</param>
        private void checkedListBox_PropertyNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the selection below raises this event again with SelectedIndex -1, and this
            // early return ends that nested call.
            if (-1 == checkedListBox_PropertyNames.SelectedIndex)
            {
                return;
            }

            int nSelectedIndex = checkedListBox_PropertyNames.SelectedIndex;
            bool bCheckedNow = checkedListBox_PropertyNames.GetItemChecked(checkedListBox_PropertyNames.SelectedIndex);
            // A selection acts as a toggle: the chosen row flips its check state and is then
            // deselected, so choosing the same row again raises another SelectedIndexChanged and
            // flips it back.
            checkedListBox_PropertyNames.SetItemChecked(nSelectedIndex, !bCheckedNow);
            checkedListBox_PropertyNames.SetSelected(nSelectedIndex, false);

            // Guarantees a non-null stored collection before it is compared further down.
            if (null == PnPIsoSettingsAccess.IsoSettingsInteractor.BreakAttributes)
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.BreakAttributes = new Collection<string>();
            }

            // The replacement is rebuilt from the check state of every row rather than patched for
            // the one that changed. Example: with the five default rows, checks on rows 0 and 2
            // give the keys LineNumberTag and Spec.
            Collection<string> aryTempBreakAttributes = new Collection<string>();
            // While splitting by attribute is off, a toggle changes only the visible check marks;
            // the stored break attributes stay as they are.
            if (this.checkBox_SplitIso.Checked)
            {
                List<string> listBreakAttributes = this.m_listDisplayedBreakAttributes;
                CheckedListBox.CheckedItemCollection itemCheckedCol = checkedListBox_PropertyNames.CheckedItems;
                for (int index = 0; index < itemCheckedCol.Count; ++index)
                {
                    // Each checked row's position in the list is used as the index into the
                    // displayed break-attribute list, where row i stands for entry i. FindStringExact
                    // returns the first row with that text, so two rows with the same display name
                    // both map to the first one.
                    int nItemIndex = checkedListBox_PropertyNames.FindStringExact(itemCheckedCol[index].ToString());
                    //fCheck780970 
                    if (nItemIndex >= 0 && nItemIndex < listBreakAttributes.Count)
                    {
                        aryTempBreakAttributes.Add(listBreakAttributes[nItemIndex]);
                    }
                }

                //IDW Release, Story #567860, Task #800453, Avoid unnecessory saving requirement.
                if (false == PnPIsoSettingsAccess.IsoSettingsInteractor.BreakAttributes.Equals(aryTempBreakAttributes))
                {
                    PnPIsoSettingsAccess.IsoSettingsInteractor.BreakAttributes = aryTempBreakAttributes;
                }
            }
        }

        /// <summary>
        /// checkbox "Split ..." status changed
        /// </summary>
        /// <param name="sender">see description</param>
        /// <param name="e">see description</param>
        private void checkBox_SplitIso_CheckedChanged(object sender, EventArgs e)
        {
            // Ignored while InitializeDisplay sets the box from settings; InitializeDisplay
            // enables or disables the list itself afterwards.
            if (this.m_bIsReadingSetting)
            {
                return;
            }

            if (this.checkBox_SplitIso.Checked)
            {// " Split iso(s) when below attribute(s) change " checked
                this.checkedListBox_PropertyNames.Enabled = true;
            }
            else
            {// "Split iso(s) when below attribute(s) change" not checked

                //remove all splitting reason, and disable these checkboxes
                if (this.checkedListBox_PropertyNames.CheckedIndices.Count > 0)
                {
                    CheckedListBox.CheckedIndexCollection col = this.checkedListBox_PropertyNames.CheckedIndices;
                    foreach (int nCheckedIndex in col)
                    {
                        checkedListBox_PropertyNames.SetItemChecked(nCheckedIndex, false);
                    }

                    if (null == PnPIsoSettingsAccess.IsoSettingsInteractor.BreakAttributes)
                    {
                        PnPIsoSettingsAccess.IsoSettingsInteractor.BreakAttributes = new Collection<string>();
                    }
                    PnPIsoSettingsAccess.IsoSettingsInteractor.BreakAttributes.Clear();
                }

                // The list stays disabled until the box is checked again, so rows cannot be
                // toggled in the meantime.
                this.checkedListBox_PropertyNames.Enabled = false;
            }

            // Stored on every user change of the box, after the list and the break attributes have
            // been brought in line.
            PnPIsoSettingsAccess.IsoSettingsInteractor.SplitOnPropertyChange = this.checkBox_SplitIso.Checked;
        }

        /// <summary>  Added to reconcile OM 998377
        /// enable or disable the congestion level panel and store whether to force onto one sheet
        /// </summary>
        /// <param name="sender">see description</param>
        /// <param name="e">see description</param>
        private void checkBox_CreateSplitAutomatically_CheckedChanged(object sender, EventArgs e)
        {
            // The congestion panel follows the box even during InitializeDisplay, because enabling
            // happens before the reading guard; only storing the value is skipped then.
            if (this.checkBox_CreateSplitAutomatically.Checked)
            {
                this.congestionLevelPanel.Enabled = true;
            }
            else
            {
                this.congestionLevelPanel.Enabled = false;
            }

            if (this.m_bIsReadingSetting)
            {
                return;
            }

            // The stored flag is the inverse of the box: checked means automatic splitting is
            // allowed, stored as ForceOntoOneSheet false.
            PnPIsoSettingsAccess.IsoSettingsInteractor.ForceOntoOneSheet = !this.checkBox_CreateSplitAutomatically.Checked;
        }

        // postpone initialization to make sure ProjectManagerUI is already imported.
        public void Initialize()
        {

            // The owner must call this after the control is parented: filling the style list
            // selects the stored style, which loads its settings and fills every control.
            this.InitIsoTypeComboBox();
            // The direct cast throws InvalidCastException if the parent form is of another type,
            // and ParentForm is null while the control is not on a form, which leaves m_form null.
            this.m_form = (EditProjectSettingsDlg)this.ParentForm;
        }

        /// <summary>
        /// paint one item of an iso style combo box: the iso style name in black, followed by
        /// the attached dwg name in light gray
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event argument</param>
        /// <param name="combobox_IsoStyle">the iso style combo box</param>
        public static void DrawIsoStyleItems(object sender, DrawItemEventArgs e, ComboBox combobox_IsoStyle)
        {
            // The background is painted before the range check, so an index of -1, used for an
            // empty edit area, still gets the normal background.
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= combobox_IsoStyle.Items.Count)
            {
                return;
            }

            // Items are expected to be AvailableIsoType, which is all InitIsoTypeComboBox adds;
            // another item type would make the cast yield null and the next line throw.
            AvailableIsoType styleItem = combobox_IsoStyle.Items[e.Index] as AvailableIsoType;
            Brush brush = Brushes.Black;
            e.Graphics.DrawString(styleItem.IsoStyleName, e.Font, brush, e.Bounds, StringFormat.GenericDefault);

            brush = Brushes.LightGray;
            SizeF nameSize = e.Graphics.MeasureString(styleItem.IsoStyleName, e.Font);
            // The gray text starts at an x equal to the measured width of the style name, on the
            // same row. Example: a name measuring 83.6 pixels puts the drawing name at x 83 after
            // truncation.
            Point dwgNameLocation = new Point((int)nameSize.Width, e.Bounds.Y);
            e.Graphics.DrawString(styleItem.IsoOrSpoolDwg, e.Font, brush, dwgNameLocation, StringFormat.GenericDefault);
            // Drawn last so the focus rectangle lies over both strings.
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// initial the possible ISO styles in an existing DTP path, this function looks for project search path
        /// and then all the sub folders.
        /// </summary>
        private void InitIsoTypeComboBox()
        {
            // Clearing first keeps repeated calls, such as after a new style is created, from
            // duplicating entries.
            this.comboBox_IsoType.Items.Clear();

            // 1. get all sub path according to project's isoPath and isoPaths.xml
            //    which records the paths for users' special path settings
            int nIndexOfIsoStyle = 0;
            // IsometricPaths returns the candidate styles and, through the out parameter, the
            // index of the style to preselect.
            List<AvailableIsoType> listStyle = IsometricPaths.FetchIsoStyleItems(out nIndexOfIsoStyle);
            if (null == listStyle)
            {
                // A null list leaves the combo box empty with nothing selected, so no style is
                // loaded and the other controls keep their current contents.
                return;
            }

            // 2. add path item iso type to combobox
            foreach (AvailableIsoType styleItem in listStyle)
            {
                this.comboBox_IsoType.Items.Add(styleItem);
            }

            //IDW Release 99368, 6/9/2008,                 
            //When the user choose one isoStyle and click "OK", then he chooses "Edit project settings dialog" again, it displays
            //the selected index to 0, instead of maintained the selection from before.
            if (this.comboBox_IsoType.Items.Count > nIndexOfIsoStyle && nIndexOfIsoStyle >= 0)
            {
                this.comboBox_IsoType.SelectedIndex = nIndexOfIsoStyle;
            }


        }

        /// <summary>
        /// event for selected index changed of iso style (ISO or Spool dwg)
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event argument</param>
        private void comboBox_IsoType_SelectedIndexChanged(object sender, EventArgs e)
        {
            AvailableIsoType curSelectedItemStyle = this.comboBox_IsoType.SelectedItem as AvailableIsoType;
            if (null == curSelectedItemStyle)
            {
                return;
            }

            // Loads the chosen style into PnPIsoSettingsAccess before InitializeDisplay reads from
            // it; swapping these two steps would show the previous style's values.
            PnPIsoSettingsAccess.Load(curSelectedItemStyle.IsoStyleName);
            InitializeDisplay();
        }

        /// <summary>
        /// initial the availible property list; if you modified the properties
        /// or added properties which support Reason-to-Break, you need to ---
        ///     1. update the function first
        ///     2. update the source XML for (Spool)Iso-Configure.xml:
        ///         #EQUAL.ATTRIBUTE_RULES## PNP:ISO#EQUAL.ATTRIBUTE_RULES##
        ///         #PIPE.ATTRIBUTE_RULES## PNP:ISO#PIPE.ATTRIBUTE_RULES##
        ///         #EQUIPMENT.ATTRIBUTE_RULES## PNP:ISO#EQUIPMENT.ATTRIBUTE_RULES##
        ///         #VALVE.ATTRIBUTE_RULES## PNP:ISO#VALVE.ATTRIBUTE_RULES##
        ///         #STRUCTURE.ATTRIBUTE_RULES## PNP:ISO#STRUCTURE.ATTRIBUTE_RULES##
        ///         #SHAPE.ATTRIBUTE_RULES## PNP:ISO#SHAPE.ATTRIBUTE_RULES##
        ///     3. update the source XML: Resources\PnP3dIsoClient\Iso\Config\ConfigArea.xml (two places).
        /// </summary>
        private void InitPropertyList()
        {
            // Rebuilds the five fixed rows from resources, replacing any designer-supplied rows.
            // Their order must match FetchAllBreakAttributes, because InitializeDisplay pairs row
            // i with key i.
            checkedListBox_PropertyNames.Items.Clear();
            //Updated for Wellspring 710596
            checkedListBox_PropertyNames.Items.Add(LocalResources.IDS_PS_PROPERTYNAME_LINENUMBER);

            checkedListBox_PropertyNames.Items.Add(LocalResources.IDS_PS_PROPERTYNAME_SERVICE);
            checkedListBox_PropertyNames.Items.Add(LocalResources.IDS_PS_PROPERTYNAME_SPEC);
            checkedListBox_PropertyNames.Items.Add(LocalResources.IDS_PS_PROPERTYNAME_NOMINAL_DIAMETER);
            checkedListBox_PropertyNames.Items.Add(LocalResources.IDS_PS_PROPERTYNAME_MATERIAL);
        }

        /// <summary>
        /// display the information read from setting
        /// </summary>
        private void InitializeDisplay()
        {
            // The flag stays set for everything below, so boxes and combos filled here do not
            // write their values back; handlers without this guard, such as the PCF per drawing
            // box, write back the value just read.
            this.m_bIsReadingSetting = true;

            // Also reloads the selected style and enables only the table boxes whose tables exist
            // in its drawing template.
            this.UpdateStatusOfNotExportableTables();
            // With LastExportDataTablesStatus false, the format combo and all four table boxes are
            // disabled whatever the template contains.
            this.comboBox_ExportFormat.Enabled = AdvanceDefaultsUserControl.LastExportDataTablesStatus;
            if (!AdvanceDefaultsUserControl.LastExportDataTablesStatus)
            {
                this.checkBox_ExportBOM.Enabled = false;
                this.checkBox_ExportWeld.Enabled = false;
                this.checkBox_ExportCutPiece.Enabled = false;
                this.checkBox_ExportSpool.Enabled = false;
            }

            // Check marks are set from settings even on disabled boxes, so a stored export flag
            // stays visible when the template lacks that table.
            this.checkBox_ExportBOM.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.ExportBOM;
            this.checkBox_ExportCutPiece.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.ExportCutPiece;
            this.checkBox_ExportSpool.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.ExportSpool;
            this.checkBox_ExportWeld.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.ExportWeld;

            //IS3D-166704_FW:Exported PCF File Does Not Represent Project Data - Ignore user point-to-points
            this.checkBox_IgnoreBreakPoints.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.IgnoreBreakPointsInModel;
            this.checkBox_IgnoreAnnotations.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.IgnoreIsoAnnotations;
            // The stored congestion value is truncated to int; the TrackBar range is 0 to 100 from
            // InitializeComponent, and a TrackBar throws ArgumentOutOfRangeException for a value
            // outside its Minimum and Maximum.
            this.trackBar_CongestionSplitting.Value = ((int)(PnPIsoSettingsAccess.IsoSettingsInteractor.SplittingCongestion));
            // Setting this box fires its handler, which enables or disables the congestion panel
            // but, under the guard, stores nothing.
            checkBox_CreateSplitAutomatically.Checked = !PnPIsoSettingsAccess.IsoSettingsInteractor.ForceOntoOneSheet;
            // The split handler returns early under the guard, so the list's enabled state is set
            // further down instead.
            this.checkBox_SplitIso.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.SplitOnPropertyChange;
            // The shared static list is seeded with the five defaults only when empty, so keys
            // added through the property picker survive later style switches.
            if (AdvanceDefaultsUserControl.BreakAttributes.Count <= 0)
            {
                this.InitBreakAttributeList();
            }
            // A fresh copy of the five default keys; it grows alongside the rows appended below,
            // keeping key i paired with row i.
            List<string> aryAllBreakAttributes = FetchAllBreakAttributes();

            // init list of reason-to-break
            this.InitPropertyList();

            // set check state of the list item
            Collection<string> aryBreakAttributes = PnPIsoSettingsAccess.IsoSettingsInteractor.BreakAttributes;
            if (null != aryBreakAttributes)
            {
                for (int i = 0; i < aryBreakAttributes.Count; i++)
                {
                    string strBreakAttribute = aryBreakAttributes[i];
                    int nPos = aryAllBreakAttributes.IndexOf(strBreakAttribute);
                    //CORRECT160038 Error in ISO Generation!
                    //We are checking this inside PnP project and so that we always pick the same iso style name even when new properties are added.
                    //This section check, if the property is not found in the internal list, we will display it instead of skip it.
                    if (0 > nPos)
                    {
                        // A stored key outside the defaults gets a row only if a display name can
                        // be found for it.
                        string strDisplayName = SelectClassPropertyDlg.FetchBreakAttributeDisplayName(strBreakAttribute, false);
                        if (string.IsNullOrEmpty(strDisplayName))
                        {
                            aryBreakAttributes.Remove(strBreakAttribute);
                            // i is stepped back because the next key has moved into slot i.
                            // Example: stored [LineNumberTag, K, Spec] with no name for K becomes
                            // [LineNumberTag, Spec], and i returns to 1 to handle Spec.
                            i--;
                            continue;
                        }
                        // Items.Add returns the new row's index, which is the position the key
                        // takes in aryAllBreakAttributes on the next line, so the pairing holds.
                        nPos = checkedListBox_PropertyNames.Items.Add(strDisplayName);
                        aryAllBreakAttributes.Add(strBreakAttribute);
                    }
                    // Checks the row for every stored key that survives, whether it is a default
                    // or was appended above.
                    checkedListBox_PropertyNames.SetItemChecked(nPos, true);
                }
            }

            // if setting changed, need to update
            // Fix - IDW Silver, CIP #927091, missing property
            if (!AdvanceDefaultsUserControl.BreakAttributes.Equals(aryAllBreakAttributes))
            {
                // Adds unchecked rows for keys in the shared static list that this style does not
                // already show, such as ones picked earlier; keys whose name resolves to nothing
                // are dropped from the shared list with the same index step-back as above.
                for (int i = 0; i < AdvanceDefaultsUserControl.BreakAttributes.Count; i++)
                {
                    string strBreakAttribute = AdvanceDefaultsUserControl.BreakAttributes[i];
                    if (0 > aryAllBreakAttributes.IndexOf(strBreakAttribute))
                    {
                        string strDisplayName = SelectClassPropertyDlg.FetchBreakAttributeDisplayName(strBreakAttribute, false);
                        if (string.IsNullOrEmpty(strDisplayName))
                        {
                            AdvanceDefaultsUserControl.BreakAttributes.Remove(strBreakAttribute);
                            i--;
                        }
                        else
                        {
                            checkedListBox_PropertyNames.Items.Add(strDisplayName);
                            aryAllBreakAttributes.Add(strBreakAttribute);
                        }
                    }
                }
            }


            // Replaces the key list wholesale, so it now matches the rows built above one to one.
            this.m_listDisplayedBreakAttributes = aryAllBreakAttributes;

            // The list is usable only while splitting by attribute is on.
            if (this.checkBox_SplitIso.Checked)
            {
                this.checkedListBox_PropertyNames.Enabled = true;
            }
            else
            {
                this.checkedListBox_PropertyNames.Enabled = false;
            }

            // The stored export format is used directly as the combo index; the three items come
            // from the designer resources, and ComboBox.SelectedIndex throws for any value other
            // than -1 through 2.
            this.comboBox_ExportFormat.SelectedIndex = PnPIsoSettingsAccess.IsoSettingsInteractor.ExportFormat;
            // Offsets are shown in the project's units through FormatOffset, and the validating
            // handler parses them back with the same unit.
            this.textBox_X.Text = this.FormatOffset(PnPIsoSettingsAccess.IsoSettingsInteractor.OffsetLocationX, PnPIsoSettingsAccess.ProjectUnit);
            this.textBox_Y.Text = this.FormatOffset(PnPIsoSettingsAccess.IsoSettingsInteractor.OffsetLocationY, PnPIsoSettingsAccess.ProjectUnit);
            this.textBox_Z.Text = this.FormatOffset(PnPIsoSettingsAccess.IsoSettingsInteractor.OffsetLocationZ, PnPIsoSettingsAccess.ProjectUnit);
            // Uses the current culture's default double formatting, which matches the TryParse in
            // textBox_Deg_Validating.
            this.textBox_Deg.Text = PnPIsoSettingsAccess.IsoSettingsInteractor.OffsetRotation.ToString();

            // The creation types are rebuilt on every display, clearing first so switching styles
            // does not duplicate them.
            this.comboBox_creation_type.Items?.Clear();
            this.comboBox_creation_type.Items.AddRange(new object[] { 
                    Local_Resources.ISO_PROD_ISO_CREATE_TYPE_LINE, 
                    Local_Resources.ISO_PROD_ISO_CREATE_TYPE_SHEET});

            // Selects index 0 (line) when isos go into one drawing, otherwise 1 (sheet); the
            // combo's handler ignores this change under the guard.
            if (PnPIsoSettingsAccess.IsoSettingsInteractor.IsoInOneDWG)
            {
                comboBox_creation_type.SelectedIndex = 0;
            }
            else { comboBox_creation_type.SelectedIndex = 1; }

            this.checkBox_OverwriteExisting.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.OverwriteExisting;
            this.textBox_RevisionNumber.Text = PnPIsoSettingsAccess.IsoSettingsInteractor.RevisionNumber;
            this.checkBox_OverwriteExisting.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.OverwriteExisting;
            // This box's CheckedChanged handler has no reading guard, so if the value changes here
            // it is written straight back to PnPIsoSettingsAccess.IsoSettingsInteractor.PCFPerDwg.
            Checkbox_pcfPerDrawing.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.PCFPerDwg;

            // Selects from the format lists that the Load event filled; before Load has run those
            // lists are empty and nothing is selected.
            this.UpdateCurrentItemsOfDataFormatControls();

            // Cleared last so user edits after this point are stored again.
            this.m_bIsReadingSetting = false;
        }

        /// <summary>
        /// format the offset value from double value to string
        /// </summary>
        /// <param name="InputValue">input double value</param>
        /// <param name="ProjectType">project unit type</param>
        /// <returns>output string value</returns>
        private string FormatOffset(double InputValue, ProjectUnitsType ProjectType)
        {
            // The converter produces the number text; non-imperial projects get " mm" appended.
            // Example: if the converter returns "150" for a metric project, the box shows "150
            // mm".
            string TheOutput = ISOUIUtils.ConvertSizeFromDoubleToUserUnits(InputValue, ProjectType);
            if (!ProjectType.Equals(ProjectManager.ProjectUnitsType.Imperial))
            {
                TheOutput += " mm"; 
            }
            return TheOutput;
        }

        /// <summary>
        /// init data format setting controls, "line and invidal dimensions format" group
        /// </summary>
        private void InitDataFormatControls()
        {
            // Runs from the Load event; the date, decimal, system and format lists are appended to
            // without clearing, so a second call would duplicate their entries. Precision starts
            // with the decimal set until UpdateCurrentUnitFormat swaps it.
            this.InitializeDecimalCombobox();
            this.InitializeDateCombobox();
            this.InitializeSystemCombobox();

            this.InitializeMeasurementListBox(m_bIsImperialProject);
            this.InitializeUnitFormatCombobox();
            this.InitializePrecisionCombobox(UnitFormat.Decimal);
        }

        /// <summary>
        /// update the current setting
        /// </summary>
        private void UpdateCurrentItemsOfDataFormatControls()
        {
            // Order matters: the system comes before the measurement because setting it rebuilds
            // the measurement list, and the measurement comes before unit format and precision,
            // which read the selected measurement's unit style name.
            this.UpdateCurrentDecimal();
            this.UpdateCurrentDate();
            this.UpdateCurrentSystem();
            this.UpdateCurrentMeasurement();
            this.UpdateCurrentUnitFormat();
            this.UpdateCurrentPrecision();
        }

        /// <summary>
        /// init combobox "date format"
        /// </summary>
        private void InitializeDateCombobox()
        {
            // 2-digit year
            this.comboBox_Dates.Items.Add(new DateItem(LocalResources.IDS_ISO_DATE_TWO_DIGITS_AMERICAN, false, PnPClientIsoSettings.DateStyle.US));
            // Eight items in all, each pairing a date style with a two- or four-digit year flag;
            // FindCurrentDateItem matches on both values, so each stored combination has one
            // entry.
            this.comboBox_Dates.Items.Add(new DateItem(LocalResources.IDS_ISO_DATE_TWO_DIGITS_BRITISH, false, PnPClientIsoSettings.DateStyle.International));
            this.comboBox_Dates.Items.Add(new DateItem(LocalResources.IDS_ISO_DATE_TWO_DIGITS_STANDARD, false, PnPClientIsoSettings.DateStyle.ISO));
            this.comboBox_Dates.Items.Add(new DateItem(LocalResources.IDS_ISO_DATE_TWO_DIGITS_EUROPEAN, false, PnPClientIsoSettings.DateStyle.Europe));

            // 4-digit year
            this.comboBox_Dates.Items.Add(new DateItem(LocalResources.IDS_ISO_DATE_FOUR_DIGITS_AMERICAN, true, PnPClientIsoSettings.DateStyle.US));
            this.comboBox_Dates.Items.Add(new DateItem(LocalResources.IDS_ISO_DATE_FOUR_DIGITS_BRITISH, true, PnPClientIsoSettings.DateStyle.International));
            this.comboBox_Dates.Items.Add(new DateItem(LocalResources.IDS_ISO_DATE_FOUR_DIGITS_STANDARD, true, PnPClientIsoSettings.DateStyle.ISO));
            this.comboBox_Dates.Items.Add(new DateItem(LocalResources.IDS_ISO_DATE_FOUR_DIGITS_EUROPEAN, true, PnPClientIsoSettings.DateStyle.Europe));
        }

        /// <summary>
        /// init the combobox "Decimal"
        /// </summary>
        private void InitializeDecimalCombobox()
        {
            // Each item pairs sample text with the separator stored in settings;
            // FindCurrentDecimalItem matches the stored separator against the second value.
            this.comboBox_Decimals.Items.Add(new DecimalItem("12.34", "."));
            this.comboBox_Decimals.Items.Add(new DecimalItem("12,34", ","));
            this.comboBox_Decimals.Items.Add(new DecimalItem("12 34", " "));
        }

        /// <summary>
        /// init items of combobox "System"
        /// </summary>
        private void InitializeSystemCombobox()
        {
            // Index 0 is imperial and 1 metric, which UpdateCurrentSystem and
            // comboBox_System_SelectedIndexChanged both assume.
            this.comboBox_System.Items.Add(LocalResources.IDS_ISO_MEASUREMENTS_SYSTEM_IMPERIAL);
            this.comboBox_System.Items.Add(LocalResources.IDS_ISO_MEASUREMENTS_SYSTEM_METRIC);
        }

        /// <summary>
        /// init the combobox "measurements"
        /// </summary>
        /// <param name="bIsImperial">is this project imperial project</param>
        private void InitializeMeasurementListBox(bool bIsImperial)
        {
            // Cleared before refilling, so switching systems replaces the items rather than
            // appending to them.
            if (listBox_measurements.Items.Count > 0)
            {
                listBox_measurements.Items.Clear();
            }

            if (bIsImperial)
            {
                // The second value is the unit style name passed to GetUnitFormat, SetUnitFormat
                // and their precision counterparts, and the key FindCurrentMeasurementItem
                // compares, ignoring case.
                this.listBox_measurements.Items.Add(new MeasurementItem(LocalResources.IDS_ISO_MEASUREMENTS_DEFAULT, "Imperial"));
                this.listBox_measurements.Items.Add(new MeasurementItem(LocalResources.IDS_ISO_MEASUREMENTS_SIZES, "ImperialSize"));
                this.listBox_measurements.Items.Add(new MeasurementItem(LocalResources.IDS_ISO_MEASUREMENTS_PIPE_LENGTH, "ImperialPipeLength"));
                this.listBox_measurements.Items.Add(new MeasurementItem(LocalResources.IDS_ISO_MEASUREMENTS_PIPE_LENGTH_ALT, "ImperialPipeLengthAlt"));
            }
            else
            {
                this.listBox_measurements.Items.Add(new MeasurementItem(LocalResources.IDS_ISO_MEASUREMENTS_DEFAULT, "Metric"));
                this.listBox_measurements.Items.Add(new MeasurementItem(LocalResources.IDS_ISO_MEASUREMENTS_SIZES, "MetricSize"));
                this.listBox_measurements.Items.Add(new MeasurementItem(LocalResources.IDS_ISO_MEASUREMENTS_PIPE_LENGTH, "MetricPipeLength"));
                this.listBox_measurements.Items.Add(new MeasurementItem(LocalResources.IDS_ISO_MEASUREMENTS_PIPE_LENGTH_ALT, "MetricPipeLengthAlt"));
            }
        }

        /// <summary>
        /// init the combobox "format"
        /// </summary>
        private void InitializeUnitFormatCombobox()
        {
            // Each item carries its UnitFormat; choosing Architectural or Fractional switches the
            // precision list to fractions.
            this.comboBox_Formatting.Items.Add(new UnitFormatItem(LocalResources.IDS_ISO_FORMATTING_SCIENTIFIC, UnitFormat.Scientific));
            this.comboBox_Formatting.Items.Add(new UnitFormatItem(LocalResources.IDS_ISO_FORMATTING_DECIMAL, UnitFormat.Decimal));
            this.comboBox_Formatting.Items.Add(new UnitFormatItem(LocalResources.IDS_ISO_FORMATTING_ENGINEERING, UnitFormat.EngineeringStacked));
            this.comboBox_Formatting.Items.Add(new UnitFormatItem(LocalResources.IDS_ISO_FORMATTING_ARCHITECTURAL, UnitFormat.ArchitecturalStacked));
            this.comboBox_Formatting.Items.Add(new UnitFormatItem(LocalResources.IDS_ISO_FORMATTING_FRACTIONAL, UnitFormat.Fractional));
            this.comboBox_Formatting.Items.Add(new UnitFormatItem(LocalResources.IDS_ISO_FORMATTING_WINDOWS_DESKTOP, UnitFormat.WindowsDesktop));
        }

        /// <summary>
        /// init the combobox "precision"
        /// </summary>
        /// <param name="format">format from for different UnitFormat</param>
        private void InitializePrecisionCombobox(UnitFormat format)
        {
            if (this.comboBox_Precision.Items.Count > 0)
            {
                this.comboBox_Precision.Items.Clear();
            }

            // Architectural and fractional formats get fraction steps from 1 down to 1/256; every
            // other format gets decimal places from none up to eight.
            if ((UnitFormat.ArchitecturalStacked == format)
                || (UnitFormat.Fractional == format))
            {
                this.comboBox_Precision.Items.Add(new PrecisionItem("1", Autodesk.ProcessPower.Iso.Data.Precision.FractionTo1));
                this.comboBox_Precision.Items.Add(new PrecisionItem("1/2", Autodesk.ProcessPower.Iso.Data.Precision.FractionTo1Over2));
                this.comboBox_Precision.Items.Add(new PrecisionItem("1/4", Autodesk.ProcessPower.Iso.Data.Precision.FractionTo1Over4));
                this.comboBox_Precision.Items.Add(new PrecisionItem("1/8", Autodesk.ProcessPower.Iso.Data.Precision.FractionTo1Over8));
                this.comboBox_Precision.Items.Add(new PrecisionItem("1/16", Autodesk.ProcessPower.Iso.Data.Precision.FractionTo1Over16));
                this.comboBox_Precision.Items.Add(new PrecisionItem("1/32", Autodesk.ProcessPower.Iso.Data.Precision.FractionTo1Over32));
                this.comboBox_Precision.Items.Add(new PrecisionItem("1/64", Autodesk.ProcessPower.Iso.Data.Precision.FractionTo1Over64));
                this.comboBox_Precision.Items.Add(new PrecisionItem("1/128", Autodesk.ProcessPower.Iso.Data.Precision.FractionTo1Over128));
                this.comboBox_Precision.Items.Add(new PrecisionItem("1/256", Autodesk.ProcessPower.Iso.Data.Precision.FractionTo1Over256));
            }
            else
            {
                // The first item, text "1", stands for zero decimal places, and each following
                // item adds one digit.
                this.comboBox_Precision.Items.Add(new PrecisionItem("1", Autodesk.ProcessPower.Iso.Data.Precision.ZeroDecimalDigits));
                this.comboBox_Precision.Items.Add(new PrecisionItem("0.1", Autodesk.ProcessPower.Iso.Data.Precision.OneDecimalDigit));
                this.comboBox_Precision.Items.Add(new PrecisionItem("0.12", Autodesk.ProcessPower.Iso.Data.Precision.TwoDecimalDigits));
                this.comboBox_Precision.Items.Add(new PrecisionItem("0.123", Autodesk.ProcessPower.Iso.Data.Precision.ThreeDecimalDigits));
                this.comboBox_Precision.Items.Add(new PrecisionItem("0.1234", Autodesk.ProcessPower.Iso.Data.Precision.FourDecimalDigits));
                this.comboBox_Precision.Items.Add(new PrecisionItem("0.12345", Autodesk.ProcessPower.Iso.Data.Precision.FiveDecimalDigits));
                this.comboBox_Precision.Items.Add(new PrecisionItem("0.123456", Autodesk.ProcessPower.Iso.Data.Precision.SixDecimalDigits));
                this.comboBox_Precision.Items.Add(new PrecisionItem("0.1234567", Autodesk.ProcessPower.Iso.Data.Precision.SevenDecimalDigits));
                this.comboBox_Precision.Items.Add(new PrecisionItem("0.12345678", Autodesk.ProcessPower.Iso.Data.Precision.EightDecimalDigits));
            }
        }

        /// <summary>
        /// update the current date format
        /// </summary>
        private void UpdateCurrentDate()
        {
            // The date format is read from the style's client settings rather than the interactor;
            // a null client settings object leaves the date combo unchanged.
            PnPClientIsoSettings isoClientSettings = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoClientSettings;
            if (null != isoClientSettings)
            {
                PnPClientIsoSettings.DateStyle dateStyle = isoClientSettings.DateFormat;
                bool bIsFourDigitYear = isoClientSettings.UseFourDigitYearFormat;
                // No matching item leaves the previous selection in place.
                DateItem item = FindCurrentDateItem(dateStyle, bIsFourDigitYear);
                if (null != item)
                {
                    this.comboBox_Dates.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// update the current decimal
        /// </summary>
        private void UpdateCurrentDecimal()
        {
            // An empty or unknown separator leaves the decimal combo unchanged.
            DecimalItem item = this.FindCurrentDecimalItem(PnPIsoSettingsAccess.IsoSettingsInteractor.DecimalSeparator);
            if (null != item)
            {
                this.comboBox_Decimals.SelectedItem = item;
            }
        }

        /// <summary>
        /// update the current measurement system
        /// </summary>
        private void UpdateCurrentSystem()
        {
            // A per-style cache entry, keyed by the style combo index, overrides the project
            // default, which applies to any style whose system was never changed on this page.
            bool bIsImperialProject = this.m_bIsImperialProject;
            if (null != this.CacheDictionary && this.CacheDictionary.ContainsKey(this.comboBox_IsoType.SelectedIndex))
            {
                //Cache system
                CachedInfo cachedInfo = this.CacheDictionary[this.comboBox_IsoType.SelectedIndex];
                if (null != cachedInfo)
                {
                    bIsImperialProject = cachedInfo.IsImperial;
                }
            }


            if (bIsImperialProject)
            {
                // Setting SelectedIndex raises comboBox_System_SelectedIndexChanged, which has no
                // reading guard, so it records the value in the cache and rebuilds the measurement
                // list.
                this.comboBox_System.SelectedIndex = 0;
            }
            else
            {
                this.comboBox_System.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// update the current measurement
        /// </summary>
        private void UpdateCurrentMeasurement()
        {
            bool bIsCacheExists = false;

            // find cache
            if (null != this.CacheDictionary && this.CacheDictionary.ContainsKey(this.comboBox_IsoType.SelectedIndex))
            {
                //Cache system
                CachedInfo cachedInfo = this.CacheDictionary[this.comboBox_IsoType.SelectedIndex];
                if (null != cachedInfo)
                {
                    // Matching by MeasurementType rather than by reference is needed because the
                    // list is rebuilt with new item objects whenever the system changes.
                    MeasurementItem item = FindCurrentMeasurementItem(cachedInfo.CurrentMeasurementItem);
                    if (null != item)
                    {
                        this.listBox_measurements.SelectedItem = item;
                        bIsCacheExists = true;
                    }
                }
            }

            // set the default selection
            if (!bIsCacheExists)
            {
                // Without a usable cached item the first entry is selected; if that changes the
                // selection, its handler caches it and refreshes format and precision.
                this.listBox_measurements.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// update the current unit format
        /// </summary>
        private void UpdateCurrentUnitFormat()
        {
            // Without a selected measurement there is no unit style name to look up, so format and
            // precision stay as they are.
            string strUnitStyleName = this.GetCurrentUnitStyleName();
            if (string.IsNullOrEmpty(strUnitStyleName))
            {
                return;
            }

            UnitFormatItem item = FindCurrentUnitFormatItem(PnPIsoSettingsAccess.IsoSettingsInteractor.GetUnitFormat(strUnitStyleName));
            if (null != item)
            {
                this.comboBox_Formatting.SelectedItem = item;
                // The precision list is rebuilt for the format just selected before
                // UpdateCurrentPrecision searches it, since the fraction and decimal lists share
                // no items.
                this.InitializePrecisionCombobox(item.FormatType);
            }
        }

        /// <summary>
        /// update the current precision
        /// </summary>
        private void UpdateCurrentPrecision()
        {
            string strUnitStyleName = this.GetCurrentUnitStyleName();
            if (string.IsNullOrEmpty(strUnitStyleName))
            {
                return;
            }

            // A stored precision that is not in the current list leaves the previous selection,
            // for example a decimal precision while a fractional format's list is shown.
            PrecisionItem item = this.FindCurrentPrecisionItem(PnPIsoSettingsAccess.IsoSettingsInteractor.GetUnitPrecision(strUnitStyleName));
            if (null != item)
            {
                this.comboBox_Precision.SelectedItem = item;
            }
        }

        /// <summary>
        /// get the current measurement unit style name
        /// </summary>
        /// <returns>current measurement unit style name</returns>
        private string GetCurrentUnitStyleName()
        {
            // Returns null when nothing is selected or the selection is not a MeasurementItem;
            // each caller treats null or empty as a reason to do nothing.
            string strUnitStyleName = null;
            if (null != this.listBox_measurements.SelectedItem)
            {
                MeasurementItem item = this.listBox_measurements.SelectedItem as MeasurementItem;
                if (null != item)
                {
                    strUnitStyleName = item.MeasurementType;
                }
            }

            return strUnitStyleName;
        }

        /// <summary>
        /// find the date item in combobox with date style and if it is 4 digit year
        /// </summary>
        /// <param name="style">date style</param>
        /// <param name="bIsFourDigitYear">if it is four digit year</param>
        /// <returns>date item</returns>
        private DateItem FindCurrentDateItem(PnPClientIsoSettings.DateStyle style, bool bIsFourDigitYear)
        {
            // Returns the first item with the same style and year length, or null when the list is
            // empty or nothing matches.
            if (null == this.comboBox_Dates.Items || this.comboBox_Dates.Items.Count <= 0)
            {
                return null;
            }

            DateItem retItem = null;
            foreach (object nextItem in comboBox_Dates.Items)
            {
                DateItem item = nextItem as DateItem;
                if (null != item && item.DateStyle == style && item.IsFourDigitYear == bIsFourDigitYear)
                {
                    retItem = item;
                    break;
                }
            }

            return retItem;
        }

        /// <summary>
        /// find the current measurement item
        /// </summary>
        /// <param name="item">measurement system item</param>
        /// <returns>matched item</returns>
        private MeasurementItem FindCurrentMeasurementItem(MeasurementItem item)
        {
            // Null for a null argument or an empty list; otherwise the first item whose
            // MeasurementType equals the argument's, ignoring case.
            if (null == item || null == listBox_measurements || null == listBox_measurements.Items
                || listBox_measurements.Items.Count <= 0)
            {
                return null;
            }

            foreach (object curItem in this.listBox_measurements.Items)
            {
                MeasurementItem matchedItem = curItem as MeasurementItem;
                if (null != matchedItem && string.Compare(item.MeasurementType, matchedItem.MeasurementType, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return matchedItem;
                }
            }

            return null;
        }

        /// <summary>
        /// find the current decimal item
        /// </summary>
        /// <param name="strDecimal">decimal delimiter</param>
        /// <returns>decimal item</returns>
        private DecimalItem FindCurrentDecimalItem(string strDecimal)
        {
            // A null or empty separator returns null without searching; otherwise the comparison
            // is ordinal and ignores case.
            if (string.IsNullOrEmpty(strDecimal) || null == this.comboBox_Decimals.Items || this.comboBox_Decimals.Items.Count <= 0)
            {
                return null;
            }

            DecimalItem retItem = null;
            foreach (object nextItem in comboBox_Decimals.Items)
            {
                DecimalItem item = nextItem as DecimalItem;
                if (null != item && String.Compare(strDecimal, item.Delimiter, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    retItem = item;
                    break;
                }
            }

            return retItem;
        }

        /// <summary>
        /// find the current unit format item
        /// </summary>
        /// <param name="format">format type</param>
        /// <returns>unit format item</returns>
        private UnitFormatItem FindCurrentUnitFormatItem(UnitFormat format)
        {
            // Linear search returning the first item with the given format, or null.
            if (null == comboBox_Formatting.Items || comboBox_Formatting.Items.Count <= 0)
            {
                return null;
            }

            UnitFormatItem retItem = null;
            foreach (object nextItem in comboBox_Formatting.Items)
            {
                UnitFormatItem item = nextItem as UnitFormatItem;
                if (null != item && item.FormatType == format)
                {
                    retItem = item;
                    break;
                }
            }

            return retItem;
        }

        /// <summary>
        /// find the current precision item
        /// </summary>
        /// <param name="precision">precision</param>
        /// <returns>precision item</returns>
        private PrecisionItem FindCurrentPrecisionItem(Autodesk.ProcessPower.Iso.Data.Precision precision)
        {
            // Linear search returning the first item with the given precision, or null; the answer
            // depends on which of the two precision lists is currently loaded.
            if (null == this.comboBox_Precision.Items || this.comboBox_Precision.Items.Count <= 0)
            {
                return null;
            }

            PrecisionItem retItem = null;
            foreach (object nextItem in comboBox_Precision.Items)
            {
                PrecisionItem item = nextItem as PrecisionItem;
                if (null != item && item.Precision == precision)
                {
                    retItem = item;
                    break;
                }
            }

            return retItem;
        }

        /// <summary>
        /// update all table settings status in user uinterface
        /// this setting is dependent on the availibility of tables in ISO drawing
        /// </summary>
        private void UpdateStatusOfNotExportableTables()
        {
            // All four boxes start disabled, so any early return below, or a template that cannot
            // be read, leaves every table export unavailable.
            this.checkBox_ExportBOM.Enabled = false;
            this.checkBox_ExportCutPiece.Enabled = false;
            this.checkBox_ExportWeld.Enabled = false;
            this.checkBox_ExportSpool.Enabled = false;

            // 1. for current isoStyle in combobox, find its drawing template
            AvailableIsoType curSelectedType = this.comboBox_IsoType.SelectedItem as AvailableIsoType;
            if (null == curSelectedType)
            {
                return;
            }

            string strIsoStyle = curSelectedType.IsoStyleName;
            if (string.IsNullOrEmpty(strIsoStyle))
            {
                return;
            }

            // A relative template path is resolved against the folder of this style's client
            // config file.
            string strIsoDirPath = System.IO.Path.GetDirectoryName(PnPIsoFilePathsManager.GetClientConfigFilePath(strIsoStyle));
            // Loads the style again here, so PnPIsoSettingsAccess.CurrentIsoTypeSettings reflects
            // the style shown in the combo box, also when this is reached from
            // XMLEditor_button_Click.
            PnPIsoSettingsAccess.Load(strIsoStyle);
            if (null == PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings
                || null == PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Files)
            {
                return;
            }

            string strIsoTemplate = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Files.DrawingTemplate;
            // GetFullPath resolves a relative path against the process current directory, so the
            // directory is switched to the style folder for that one call and then restored.
            if (!System.IO.Path.IsPathRooted(strIsoTemplate))
            {
                string strCurrentDir = Environment.CurrentDirectory;
                Environment.CurrentDirectory = strIsoDirPath;
                strIsoTemplate = System.IO.Path.GetFullPath(strIsoTemplate);
                Environment.CurrentDirectory = strCurrentDir;
            }

            // 2. get all the table types avaible in the current ISO style dwg
            IEnumerable<TableType> tableTypes = null;
            try
            {
                // The drawing is read into a side database that is not bound to an open document,
                // opened for reading with sharing allowed, and disposed when the using block ends.
                using (Database database = new Database(false, true))
                {
                    database.ReadDwgFile(strIsoTemplate, FileOpenMode.OpenForReadAndAllShare, true, null);
                    tableTypes = ISOUIUtils.GetExportableTableTypes(database);
                }
            }
            catch
            {
            }

            // A failed read, whose exception is swallowed above, leaves tableTypes null and all
            // four boxes disabled.
            if (null == tableTypes)
            {
                return;
            }

            // 3. set the table setting to enable or disabled
            foreach (TableType nextType in tableTypes)
            {
                // Only these four table types enable anything; other types returned by
                // GetExportableTableTypes are ignored.
                if (TableType.BOM == nextType)
                {
                    this.checkBox_ExportBOM.Enabled = true;
                }
                else if (TableType.CutPiece == nextType)
                {
                    this.checkBox_ExportCutPiece.Enabled = true;
                }
                else if (TableType.Weld == nextType)
                {
                    this.checkBox_ExportWeld.Enabled = true;
                }
                else if (TableType.Spool == nextType)
                {
                    this.checkBox_ExportSpool.Enabled = true;
                }
            }
        }

        /// <summary>
        /// save the settings in this panel...
        /// </summary>
        public void SaveAdvanceDefaultSetting()
        {
            // Persists, through the settings manager, the values the handlers above wrote to
            // PnPIsoSettingsAccess.IsoSettingsInteractor.
            PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings();
        }

        /// <summary>
        /// break attributes, it consits of following items:
        /// User Attributes:
        ///     Line Number
        ///     Service
        ///     Spec
        ///     Nominal Diameter
        ///     Material
        /// Comments to break on:
        ///     A break attribute 
        ///         1. gets its display name from the resource xml (Resources\PnP3dIsoClient\Iso\Config\ConfigArea.xml)
        ///         2. is defined as part of the BreakAttributes part of the iso style customization
        ///           #BREAK.ATTRIBUTES##S:PipeRun:PNP_ISO_LINE_NUMBER_TAG,S:PipeRun:PLSL_SERVICE,S:PipeRun:PLSL_SPEC,S:PipeRun:PLSL_NOMINAL_DIAMETER,S:PipeRun:PLSL_MATERIAL##PNP:ISO#BREAK.ATTRIBUTES#
        ///         3. written to the dcf stateless area
        ///         
        /// </summary>
        private static List<string> BreakAttributes = new List<string>();

        public static List<string> GetBreakAttributes()
        {
            // Returns the shared static list itself, so additions or removals by the caller are
            // seen by every instance and by later InitializeDisplay calls.
            return AdvanceDefaultsUserControl.BreakAttributes;
        }

        /// <summary>
        /// Initialize the break attribute array from default value
        /// </summary>
        public static List<string> FetchAllBreakAttributes()
        {
            // Returns a new list on every call, so callers may append to it; InitializeDisplay
            // does so to pair extra rows with keys.
            return new List<string>() {
                "LineNumberTag",
                "Service",
                "Spec",
                "NominalDiameter",
                "Material"
            };
        }

        /// <summary>
        /// Initialize the break attribute array from default value
        /// </summary>
        private void InitBreakAttributeList()
        {
            // Same five keys in the same order as FetchAllBreakAttributes; the two lists must be
            // kept in step.
            AdvanceDefaultsUserControl.BreakAttributes.Clear();
            AdvanceDefaultsUserControl.BreakAttributes.Add("LineNumberTag");
            AdvanceDefaultsUserControl.BreakAttributes.Add("Service");
            AdvanceDefaultsUserControl.BreakAttributes.Add("Spec");
            AdvanceDefaultsUserControl.BreakAttributes.Add("NominalDiameter");
            AdvanceDefaultsUserControl.BreakAttributes.Add("Material");
        }

        /// <summary>
        /// Runs when the control first loads, filling the format lists that
        /// UpdateCurrentItemsOfDataFormatControls selects from.
        /// </summary>
        private void AdvanceDefaultsUserControl_Load(object sender, EventArgs e)
        {
            // init data format settings tabs' controls
            this.InitDataFormatControls();
        }

        private void comboBox_Decimals_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_bIsReadingSetting)
            {
                return;
            }

            DecimalItem item = this.comboBox_Decimals.SelectedItem as DecimalItem;
            if (null == item)
            {
                return;
            }

            // Stores the separator string of the chosen item, for example "," for the "12,34"
            // entry.
            PnPIsoSettingsAccess.IsoSettingsInteractor.DecimalSeparator = item.Delimiter;
        }

        private void comboBox_Formatting_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_bIsReadingSetting)
            {
                return;
            }

            UnitFormatItem item = this.comboBox_Formatting.SelectedItem as UnitFormatItem;
            if (null == item)
            {
                return;
            }

            string strUnitStyleName = this.GetCurrentUnitStyleName();
            if (string.IsNullOrEmpty(strUnitStyleName))
            {
                return;
            }

            // Sets the format for the selected measurement's unit style only, then rebuilds the
            // precision list for that format and reselects the stored precision.
            PnPIsoSettingsAccess.IsoSettingsInteractor.SetUnitFormat(strUnitStyleName, item.FormatType);
            this.InitializePrecisionCombobox(item.FormatType);
            this.UpdateCurrentPrecision();
        }

        private void comboBox_Precision_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_bIsReadingSetting)
            {
                return;
            }

            PrecisionItem item = this.comboBox_Precision.SelectedItem as PrecisionItem;
            if (null == item)
            {
                return;
            }

            string strUnitStyleName = this.GetCurrentUnitStyleName();
            if (string.IsNullOrEmpty(strUnitStyleName))
            {
                return;
            }
            
            // Precision is stored per unit style, so each measurement entry keeps its own value.
            PnPIsoSettingsAccess.IsoSettingsInteractor.SetUnitPrecision(strUnitStyleName, item.Precision);
        }

        /// <summary>
        /// Not guarded by m_bIsReadingSetting: every selection change, including ones made by code,
        /// records the chosen measurement for the current style index and refreshes format and
        /// precision from that measurement's stored values. The cache is created on first use.
        /// </summary>
        private void listBox_measurements_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (null == this.CacheDictionary)
            {
                this.CacheDictionary = new Dictionary<int, CachedInfo>();
            }

            if (this.CacheDictionary.ContainsKey(this.comboBox_IsoType.SelectedIndex))
            {
                // Cache system for the selected region of combox isoType selected.
                CachedInfo cachedInfo = this.CacheDictionary[this.comboBox_IsoType.SelectedIndex];
                if (null == cachedInfo)
                {
                    cachedInfo = new CachedInfo(this.m_bIsImperialProject);
                }

                // currentMeasurementItem is a class that holdes the 3 class values 
                cachedInfo.CurrentMeasurementItem = this.listBox_measurements.SelectedItem as MeasurementItem;
            }
            else
            {
                // A new entry starts from the project's unit system, so a style whose system was
                // never changed keeps the project default.
                CachedInfo cachedInfo = new CachedInfo(this.m_bIsImperialProject);
                cachedInfo.CurrentMeasurementItem = this.listBox_measurements.SelectedItem as MeasurementItem;
                this.CacheDictionary.Add(this.comboBox_IsoType.SelectedIndex, cachedInfo);
            }

            this.UpdateCurrentUnitFormat();
            this.UpdateCurrentPrecision();
        }

        private void comboBox_Dates_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_bIsReadingSetting)
            {
                return;
            }

            DateItem dateItem = this.comboBox_Dates.SelectedItem as DateItem;
            if (null != dateItem)
            {
                PnPClientIsoSettings settings = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoClientSettings;
                // Date settings are written to the style's client settings object directly rather
                // than through the interactor.
                settings.DateFormat = dateItem.DateStyle;
                settings.UseFourDigitYearFormat = dateItem.IsFourDigitYear;
            }
        }

        private void checkBox_OverwriteExisting_CheckedChanged(object sender, EventArgs e)
        {
            if (this.m_bIsReadingSetting)
            {
                return;
            }

            // Every user toggle stores the new state immediately.
            PnPIsoSettingsAccess.IsoSettingsInteractor.OverwriteExisting = this.checkBox_OverwriteExisting.Checked;
        }

        private void comboBox_ExportFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_bIsReadingSetting)
            {
                return;
            }

            // The combo index itself is stored as the export format, and InitializeDisplay uses
            // the stored value directly as the index.
            PnPIsoSettingsAccess.IsoSettingsInteractor.ExportFormat = this.comboBox_ExportFormat.SelectedIndex;
        }

        private void textBox_RevisionNumber_TextChanged(object sender, EventArgs e)
        {
            if (this.m_bIsReadingSetting)
            {
                return;
            }

            // Every text change stores the whole current text.
            PnPIsoSettingsAccess.IsoSettingsInteractor.RevisionNumber = this.textBox_RevisionNumber.Text;
        }

        /// <summary>
        /// Shared Click handler of the four table boxes: each click stores all four flags, not only
        /// the clicked one. Click is raised by user interaction rather than by assigning Checked,
        /// so InitializeDisplay's assignments do not reach it.
        /// </summary>
        private void checkBox_ExportTables_Click(object sender, EventArgs e)
        {
            PnPIsoSettingsAccess.IsoSettingsInteractor.ExportBOM = this.checkBox_ExportBOM.Checked;
            PnPIsoSettingsAccess.IsoSettingsInteractor.ExportCutPiece = this.checkBox_ExportCutPiece.Checked;
            PnPIsoSettingsAccess.IsoSettingsInteractor.ExportSpool = this.checkBox_ExportSpool.Checked;
            PnPIsoSettingsAccess.IsoSettingsInteractor.ExportWeld = this.checkBox_ExportWeld.Checked;
        }

        private void trackBar_CongestionSplitting_Scroll(object sender, EventArgs e)
        {
            // Scroll is raised only when the user moves the slider by mouse or keyboard, so the
            // value assigned in InitializeDisplay is not written back.
            PnPIsoSettingsAccess.IsoSettingsInteractor.SplittingCongestion = this.trackBar_CongestionSplitting.Value;
        }

        private void checkBox_IgnoreBreakPoints_CheckedChanged(object sender, EventArgs e)
        {
            if (this.m_bIsReadingSetting)
            {
                return;
            }
            // Stores the new state on user changes only.
            PnPIsoSettingsAccess.IsoSettingsInteractor.IgnoreBreakPointsInModel = this.checkBox_IgnoreBreakPoints.Checked;
        }

        private void checkBox_IgnoreAnnotations_CheckedChanged(object sender, EventArgs e)
        {
            if (this.m_bIsReadingSetting)
            {
                return;
            }
            
            // Stores the new state on user changes only.
            PnPIsoSettingsAccess.IsoSettingsInteractor.IgnoreIsoAnnotations = this.checkBox_IgnoreAnnotations.Checked;
        }

        private void linkLabel_Annotations_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Searches the subtree under the parent of the node currently selected in the owner's
            // tree, that is this page's node and its siblings, for the node with the labels
            // caption and selects it; needs m_form from Initialize.
            TreeNode tn = this.FindNode(m_form.DlgTreeView.SelectedNode.Parent, LocalResources.IDS_PS_TREENODE_ISO_LABELS);
            if (null != tn)
            {
                m_form.DlgTreeView.SelectedNode = tn;
            }
        }

        private void linkLabel_Dimensioning_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Same search as the annotations link, for the node with the themes caption.
            TreeNode tn = this.FindNode(m_form.DlgTreeView.SelectedNode.Parent, LocalResources.IDS_PS_TREENODE_ISO_THEMES);
            if (null != tn)
            {
                m_form.DlgTreeView.SelectedNode = tn;
            }
        }

        /// <summary>
        /// Depth-first, pre-order search comparing node text ordinally and case-sensitively; a node
        /// is checked before its children, and the first match or null is returned.
        /// </summary>
        private TreeNode FindNode(TreeNode tnRoot, string strKey)
        {
            if (null == tnRoot)
            {
                return null;
            }

            if (0 == String.Compare(tnRoot.Text, strKey, StringComparison.Ordinal))
            {
                return tnRoot;
            }

            TreeNode tnCurrent = null;
            foreach (TreeNode tn in tnRoot.Nodes)
            {
                tnCurrent =  this.FindNode(tn, strKey);
                if (null != tnCurrent)
                {
                    break;
                }
            }

            return tnCurrent;
        }

        /// <summary>
        /// Index 0 means imperial and 1 metric; any other value, including -1, is treated as
        /// imperial.
        /// </summary>
        private void comboBox_System_SelectedIndexChanged(object sender, EventArgs e)
        {
            int nIndex = this.comboBox_System.SelectedIndex;
            bool bIsImperial = true;   // SelectedIndex == 0 imperial
            if (1 == nIndex)
            {
                bIsImperial = false;
            }

            if (null == this.CacheDictionary)
            {
                this.CacheDictionary = new Dictionary<int, CachedInfo>();
            }

            // Records the chosen system for the current style index, creating the cache and the
            // entry on first use.
            if (this.CacheDictionary.ContainsKey(this.comboBox_IsoType.SelectedIndex))
            {
                // Cache system
                CachedInfo cachedInfo = this.CacheDictionary[this.comboBox_IsoType.SelectedIndex];
                if (null == cachedInfo)
                {
                    cachedInfo = new CachedInfo(this.m_bIsImperialProject);
                }

                cachedInfo.IsImperial = bIsImperial;
            }
            else
            {
                CachedInfo cachedInfo = new CachedInfo(this.m_bIsImperialProject);
                cachedInfo.IsImperial = bIsImperial;
                this.CacheDictionary.Add(this.comboBox_IsoType.SelectedIndex, cachedInfo);
            }

            // update measurement combobox, this will also trigger measurement's selected_changed(), to update unit format, etc.
            this.InitializeMeasurementListBox(bIsImperial);
            // Reselects the cached measurement for this style when the rebuilt list contains it,
            // otherwise the first entry.
            this.UpdateCurrentMeasurement();
        }

        private void XMLEditor_button_Click(object sender, EventArgs e)
        {
            // Disabled while the editor runs so the button cannot be pressed again; when
            // EnableXMLEditor returns true the style is shown again through InitializeDisplay.
            this.XMLEditor_button.Enabled = false;
            if (PnP3dUtils.EnableXMLEditor(this.Handle))
            {
                InitializeDisplay();
            }
            this.XMLEditor_button.Enabled = true;
        }

        private void pcfPerDrawingCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // Unguarded, so it also runs when InitializeDisplay changes the box and writes back
            // the value just read.
            PnPIsoSettingsAccess.IsoSettingsInteractor.PCFPerDwg = Checkbox_pcfPerDrawing.Checked;
        }

        /// <summary>
        /// New to IDW Release
        /// </summary>
        /// <param name="sender">see description</param>
        /// <param name="e">see description</param>
        private void m_comboBox_creation_type_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while InitializeDisplay fills the items; a selection of -1 stores nothing.
            if (m_bIsReadingSetting) { return; }
            if (this.comboBox_creation_type.SelectedIndex < 0) { return; }
            if (this.comboBox_creation_type.SelectedIndex == 0) 
            { 
                PnPIsoSettingsAccess.IsoSettingsInteractor.IsoInOneDWG = true;
                return;
            }

            PnPIsoSettingsAccess.IsoSettingsInteractor.IsoInOneDWG = false;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container, which owns the two tooltips, only on an
            // explicit dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Autodesk.ProcessPower.PnPProjectSetup.AdvanceDefaultsUserControl));
            this.toolTip_IsoOptions = new System.Windows.Forms.ToolTip(this.components);
            this.label_OffsetDistance = new System.Windows.Forms.Label();
            this.label_OffsetRotation = new System.Windows.Forms.Label();
            this.textBox_Deg = new System.Windows.Forms.TextBox();
            this.textBox_X = new System.Windows.Forms.TextBox();
            this.textBox_Y = new System.Windows.Forms.TextBox();
            this.checkBox_IgnoreAnnotations = new System.Windows.Forms.CheckBox();
            this.checkBox_IgnoreBreakPoints = new System.Windows.Forms.CheckBox();
            this.checkBox_SplitIso = new System.Windows.Forms.CheckBox();
            this.label_fomats = new System.Windows.Forms.Label();
            this.textBox_RevisionNumber = new System.Windows.Forms.TextBox();
            this.label_RevisionNumber = new System.Windows.Forms.Label();
            this.textBox_Z = new System.Windows.Forms.TextBox();
            this.button_NewIsoStyle = new System.Windows.Forms.Button();
            this.label_createdwg = new System.Windows.Forms.Label();
            this.toolTip_XMLEditor = new System.Windows.Forms.ToolTip(this.components);
            this.XMLEditor_button = new System.Windows.Forms.Button();
            this.comboBox_IsoType = new System.Windows.Forms.ComboBox();
            this.panel_IsoStyleAdvancedDefaultOptions = new System.Windows.Forms.Panel();
            this.groupBox_StandardOptions = new System.Windows.Forms.GroupBox();
            this.comboBox_creation_type = new System.Windows.Forms.ComboBox();
            this.label_exporttables = new System.Windows.Forms.Label();
            this.Checkbox_pcfPerDrawing = new System.Windows.Forms.CheckBox();
            this.label_pcfoutput = new System.Windows.Forms.Label();
            this.label_Z = new System.Windows.Forms.Label();
            this.label_Y = new System.Windows.Forms.Label();
            this.label_Deg = new System.Windows.Forms.Label();
            this.label_X = new System.Windows.Forms.Label();
            this.label_offsetLoc = new System.Windows.Forms.Label();
            this.comboBox_ExportFormat = new System.Windows.Forms.ComboBox();
            this.checkBox_ExportSpool = new System.Windows.Forms.CheckBox();
            this.checkBox_ExportWeld = new System.Windows.Forms.CheckBox();
            this.checkBox_ExportCutPiece = new System.Windows.Forms.CheckBox();
            this.checkBox_OverwriteExisting = new System.Windows.Forms.CheckBox();
            this.checkBox_ExportBOM = new System.Windows.Forms.CheckBox();
            this.groupBox_Congestion = new System.Windows.Forms.GroupBox();
            this.button_SelectProperty = new System.Windows.Forms.Button();
            this.congestionLevelPanel = new System.Windows.Forms.Panel();
            this.label_slider = new System.Windows.Forms.Label();
            this.label_more = new System.Windows.Forms.Label();
            this.label_less = new System.Windows.Forms.Label();
            this.trackBar_CongestionSplitting = new System.Windows.Forms.TrackBar();
            this.checkedListBox_PropertyNames = new System.Windows.Forms.CheckedListBox();
            this.checkBox_CreateSplitAutomatically = new System.Windows.Forms.CheckBox();
            this.groupBox_DataFormats = new System.Windows.Forms.GroupBox();
            this.groupBox_Measurements = new System.Windows.Forms.GroupBox();
            this.listBox_measurements = new System.Windows.Forms.ListBox();
            this.label_attribute = new System.Windows.Forms.Label();
            this.comboBox_System = new System.Windows.Forms.ComboBox();
            this.comboBox_Formatting = new System.Windows.Forms.ComboBox();
            this.comboBox_Precision = new System.Windows.Forms.ComboBox();
            this.label_precision = new System.Windows.Forms.Label();
            this.label_formatting = new System.Windows.Forms.Label();
            this.comboBox_Dates = new System.Windows.Forms.ComboBox();
            this.comboBox_Decimals = new System.Windows.Forms.ComboBox();
            this.label_dates = new System.Windows.Forms.Label();
            this.label_decimals = new System.Windows.Forms.Label();
            this.panel_IsoStyleAdvancedDefaultOptions.SuspendLayout();
            this.groupBox_StandardOptions.SuspendLayout();
            this.groupBox_Congestion.SuspendLayout();
            this.congestionLevelPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_CongestionSplitting)).BeginInit();
            this.groupBox_DataFormats.SuspendLayout();
            this.groupBox_Measurements.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_OffsetDistance
            // 
            resources.ApplyResources(this.label_OffsetDistance, "label_OffsetDistance");
            this.label_OffsetDistance.Name = "label_OffsetDistance";
            this.toolTip_IsoOptions.SetToolTip(this.label_OffsetDistance, resources.GetString("label_OffsetDistance.ToolTip"));
            // 
            // label_OffsetRotation
            // 
            resources.ApplyResources(this.label_OffsetRotation, "label_OffsetRotation");
            this.label_OffsetRotation.Name = "label_OffsetRotation";
            this.toolTip_IsoOptions.SetToolTip(this.label_OffsetRotation, resources.GetString("label_OffsetRotation.ToolTip"));
            // 
            // textBox_Deg
            // 
            resources.ApplyResources(this.textBox_Deg, "textBox_Deg");
            this.textBox_Deg.Name = "textBox_Deg";
            this.toolTip_IsoOptions.SetToolTip(this.textBox_Deg, resources.GetString("textBox_Deg.ToolTip"));
            // 
            // textBox_X
            // 
            resources.ApplyResources(this.textBox_X, "textBox_X");
            this.textBox_X.Name = "textBox_X";
            this.toolTip_IsoOptions.SetToolTip(this.textBox_X, resources.GetString("textBox_X.ToolTip"));
            // 
            // textBox_Y
            // 
            resources.ApplyResources(this.textBox_Y, "textBox_Y");
            this.textBox_Y.Name = "textBox_Y";
            this.toolTip_IsoOptions.SetToolTip(this.textBox_Y, resources.GetString("textBox_Y.ToolTip"));
            // 
            // checkBox_IgnoreAnnotations
            // 
            resources.ApplyResources(this.checkBox_IgnoreAnnotations, "checkBox_IgnoreAnnotations");
            this.checkBox_IgnoreAnnotations.Name = "checkBox_IgnoreAnnotations";
            this.toolTip_IsoOptions.SetToolTip(this.checkBox_IgnoreAnnotations, resources.GetString("checkBox_IgnoreAnnotations.ToolTip"));
            this.checkBox_IgnoreAnnotations.UseVisualStyleBackColor = true;
            this.checkBox_IgnoreAnnotations.CheckedChanged += new System.EventHandler(this.checkBox_IgnoreAnnotations_CheckedChanged);
            // 
            // checkBox_IgnoreBreakPoints
            // 
            resources.ApplyResources(this.checkBox_IgnoreBreakPoints, "checkBox_IgnoreBreakPoints");
            this.checkBox_IgnoreBreakPoints.Name = "checkBox_IgnoreBreakPoints";
            this.toolTip_IsoOptions.SetToolTip(this.checkBox_IgnoreBreakPoints, resources.GetString("checkBox_IgnoreBreakPoints.ToolTip"));
            this.checkBox_IgnoreBreakPoints.UseVisualStyleBackColor = true;
            this.checkBox_IgnoreBreakPoints.CheckedChanged += new System.EventHandler(this.checkBox_IgnoreBreakPoints_CheckedChanged);
            // 
            // checkBox_SplitIso
            // 
            resources.ApplyResources(this.checkBox_SplitIso, "checkBox_SplitIso");
            this.checkBox_SplitIso.Name = "checkBox_SplitIso";
            this.toolTip_IsoOptions.SetToolTip(this.checkBox_SplitIso, resources.GetString("checkBox_SplitIso.ToolTip"));
            this.checkBox_SplitIso.UseVisualStyleBackColor = true;
            // 
            // label_fomats
            // 
            resources.ApplyResources(this.label_fomats, "label_fomats");
            this.label_fomats.Name = "label_fomats";
            this.toolTip_IsoOptions.SetToolTip(this.label_fomats, resources.GetString("label_fomats.ToolTip"));
            // 
            // textBox_RevisionNumber
            // 
            resources.ApplyResources(this.textBox_RevisionNumber, "textBox_RevisionNumber");
            this.textBox_RevisionNumber.Name = "textBox_RevisionNumber";
            this.toolTip_IsoOptions.SetToolTip(this.textBox_RevisionNumber, resources.GetString("textBox_RevisionNumber.ToolTip"));
            this.textBox_RevisionNumber.TextChanged += new System.EventHandler(this.textBox_RevisionNumber_TextChanged);
            // 
            // label_RevisionNumber
            // 
            resources.ApplyResources(this.label_RevisionNumber, "label_RevisionNumber");
            this.label_RevisionNumber.Name = "label_RevisionNumber";
            this.toolTip_IsoOptions.SetToolTip(this.label_RevisionNumber, resources.GetString("label_RevisionNumber.ToolTip"));
            // 
            // textBox_Z
            // 
            resources.ApplyResources(this.textBox_Z, "textBox_Z");
            this.textBox_Z.Name = "textBox_Z";
            this.toolTip_IsoOptions.SetToolTip(this.textBox_Z, resources.GetString("textBox_Z.ToolTip"));
            // 
            // button_NewIsoStyle
            // 
            resources.ApplyResources(this.button_NewIsoStyle, "button_NewIsoStyle");
            this.button_NewIsoStyle.Name = "button_NewIsoStyle";
            this.toolTip_IsoOptions.SetToolTip(this.button_NewIsoStyle, resources.GetString("button_NewIsoStyle.ToolTip"));
            this.button_NewIsoStyle.UseVisualStyleBackColor = false;
            // 
            // label_createdwg
            // 
            resources.ApplyResources(this.label_createdwg, "label_createdwg");
            this.label_createdwg.Name = "label_createdwg";
            this.toolTip_IsoOptions.SetToolTip(this.label_createdwg, resources.GetString("label_createdwg.ToolTip"));
            // 
            // toolTip_XMLEditor
            // 
            this.toolTip_XMLEditor.ToolTipTitle = "Open Iso Style Editor";
            // 
            // XMLEditor_button
            // 
            resources.ApplyResources(this.XMLEditor_button, "XMLEditor_button");
            this.XMLEditor_button.BackColor = System.Drawing.Color.White;
            this.XMLEditor_button.Name = "XMLEditor_button";
            this.toolTip_XMLEditor.SetToolTip(this.XMLEditor_button, resources.GetString("XMLEditor_button.ToolTip"));
            this.XMLEditor_button.UseVisualStyleBackColor = false;
            this.XMLEditor_button.Click += new System.EventHandler(this.XMLEditor_button_Click);
            // 
            // comboBox_IsoType
            // 
            this.comboBox_IsoType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_IsoType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_IsoType, "comboBox_IsoType");
            this.comboBox_IsoType.Name = "comboBox_IsoType";
            // 
            // panel_IsoStyleAdvancedDefaultOptions
            // 
            resources.ApplyResources(this.panel_IsoStyleAdvancedDefaultOptions, "panel_IsoStyleAdvancedDefaultOptions");
            this.panel_IsoStyleAdvancedDefaultOptions.Controls.Add(this.groupBox_StandardOptions);
            this.panel_IsoStyleAdvancedDefaultOptions.Controls.Add(this.groupBox_Congestion);
            this.panel_IsoStyleAdvancedDefaultOptions.Controls.Add(this.groupBox_DataFormats);
            this.panel_IsoStyleAdvancedDefaultOptions.Name = "panel_IsoStyleAdvancedDefaultOptions";
            // 
            // groupBox_StandardOptions
            // 
            this.groupBox_StandardOptions.Controls.Add(this.label_createdwg);
            this.groupBox_StandardOptions.Controls.Add(this.comboBox_creation_type);
            this.groupBox_StandardOptions.Controls.Add(this.label_exporttables);
            this.groupBox_StandardOptions.Controls.Add(this.Checkbox_pcfPerDrawing);
            this.groupBox_StandardOptions.Controls.Add(this.label_pcfoutput);
            this.groupBox_StandardOptions.Controls.Add(this.label_Z);
            this.groupBox_StandardOptions.Controls.Add(this.textBox_Z);
            this.groupBox_StandardOptions.Controls.Add(this.label_OffsetRotation);
            this.groupBox_StandardOptions.Controls.Add(this.label_Y);
            this.groupBox_StandardOptions.Controls.Add(this.label_Deg);
            this.groupBox_StandardOptions.Controls.Add(this.textBox_Y);
            this.groupBox_StandardOptions.Controls.Add(this.label_X);
            this.groupBox_StandardOptions.Controls.Add(this.label_offsetLoc);
            this.groupBox_StandardOptions.Controls.Add(this.label_OffsetDistance);
            this.groupBox_StandardOptions.Controls.Add(this.textBox_X);
            this.groupBox_StandardOptions.Controls.Add(this.comboBox_ExportFormat);
            this.groupBox_StandardOptions.Controls.Add(this.checkBox_ExportSpool);
            this.groupBox_StandardOptions.Controls.Add(this.label_fomats);
            this.groupBox_StandardOptions.Controls.Add(this.textBox_RevisionNumber);
            this.groupBox_StandardOptions.Controls.Add(this.textBox_Deg);
            this.groupBox_StandardOptions.Controls.Add(this.checkBox_ExportWeld);
            this.groupBox_StandardOptions.Controls.Add(this.label_RevisionNumber);
            this.groupBox_StandardOptions.Controls.Add(this.checkBox_ExportCutPiece);
            this.groupBox_StandardOptions.Controls.Add(this.checkBox_OverwriteExisting);
            this.groupBox_StandardOptions.Controls.Add(this.checkBox_ExportBOM);
            resources.ApplyResources(this.groupBox_StandardOptions, "groupBox_StandardOptions");
            this.groupBox_StandardOptions.Name = "groupBox_StandardOptions";
            this.groupBox_StandardOptions.TabStop = false;
            // 
            // comboBox_creation_type
            // 
            this.comboBox_creation_type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_creation_type.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_creation_type, "comboBox_creation_type");
            this.comboBox_creation_type.Name = "comboBox_creation_type";
            this.comboBox_creation_type.SelectedIndexChanged += new System.EventHandler(this.m_comboBox_creation_type_SelectedIndexChanged);
            // 
            // label_exporttables
            // 
            resources.ApplyResources(this.label_exporttables, "label_exporttables");
            this.label_exporttables.Name = "label_exporttables";
            // 
            // Checkbox_pcfPerDrawing
            // 
            resources.ApplyResources(this.Checkbox_pcfPerDrawing, "Checkbox_pcfPerDrawing");
            this.Checkbox_pcfPerDrawing.Name = "Checkbox_pcfPerDrawing";
            this.Checkbox_pcfPerDrawing.UseVisualStyleBackColor = true;
            this.Checkbox_pcfPerDrawing.CheckedChanged += new System.EventHandler(this.pcfPerDrawingCheckbox_CheckedChanged);
            // 
            // label_pcfoutput
            // 
            resources.ApplyResources(this.label_pcfoutput, "label_pcfoutput");
            this.label_pcfoutput.Name = "label_pcfoutput";
            // 
            // label_Z
            // 
            resources.ApplyResources(this.label_Z, "label_Z");
            this.label_Z.Name = "label_Z";
            // 
            // label_Y
            // 
            resources.ApplyResources(this.label_Y, "label_Y");
            this.label_Y.Name = "label_Y";
            // 
            // label_Deg
            // 
            resources.ApplyResources(this.label_Deg, "label_Deg");
            this.label_Deg.Name = "label_Deg";
            // 
            // label_X
            // 
            resources.ApplyResources(this.label_X, "label_X");
            this.label_X.Name = "label_X";
            // 
            // label_offsetLoc
            // 
            resources.ApplyResources(this.label_offsetLoc, "label_offsetLoc");
            this.label_offsetLoc.Name = "label_offsetLoc";
            // 
            // comboBox_ExportFormat
            // 
            this.comboBox_ExportFormat.DropDownHeight = 350;
            this.comboBox_ExportFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ExportFormat.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_ExportFormat, "comboBox_ExportFormat");
            this.comboBox_ExportFormat.Items.AddRange(new object[] {
            resources.GetString("comboBox_ExportFormat.Items"),
            resources.GetString("comboBox_ExportFormat.Items1"),
            resources.GetString("comboBox_ExportFormat.Items2")});
            this.comboBox_ExportFormat.Name = "comboBox_ExportFormat";
            this.comboBox_ExportFormat.SelectedIndexChanged += new System.EventHandler(this.comboBox_ExportFormat_SelectedIndexChanged);
            // 
            // checkBox_ExportSpool
            // 
            resources.ApplyResources(this.checkBox_ExportSpool, "checkBox_ExportSpool");
            this.checkBox_ExportSpool.Name = "checkBox_ExportSpool";
            this.checkBox_ExportSpool.UseVisualStyleBackColor = true;
            this.checkBox_ExportSpool.Click += new System.EventHandler(this.checkBox_ExportTables_Click);
            // 
            // checkBox_ExportWeld
            // 
            resources.ApplyResources(this.checkBox_ExportWeld, "checkBox_ExportWeld");
            this.checkBox_ExportWeld.Name = "checkBox_ExportWeld";
            this.checkBox_ExportWeld.UseVisualStyleBackColor = true;
            this.checkBox_ExportWeld.Click += new System.EventHandler(this.checkBox_ExportTables_Click);
            // 
            // checkBox_ExportCutPiece
            // 
            resources.ApplyResources(this.checkBox_ExportCutPiece, "checkBox_ExportCutPiece");
            this.checkBox_ExportCutPiece.Name = "checkBox_ExportCutPiece";
            this.checkBox_ExportCutPiece.UseVisualStyleBackColor = true;
            this.checkBox_ExportCutPiece.Click += new System.EventHandler(this.checkBox_ExportTables_Click);
            // 
            // checkBox_OverwriteExisting
            // 
            resources.ApplyResources(this.checkBox_OverwriteExisting, "checkBox_OverwriteExisting");
            this.checkBox_OverwriteExisting.Name = "checkBox_OverwriteExisting";
            this.checkBox_OverwriteExisting.UseVisualStyleBackColor = true;
            this.checkBox_OverwriteExisting.CheckedChanged += new System.EventHandler(this.checkBox_OverwriteExisting_CheckedChanged);
            // 
            // checkBox_ExportBOM
            // 
            resources.ApplyResources(this.checkBox_ExportBOM, "checkBox_ExportBOM");
            this.checkBox_ExportBOM.Name = "checkBox_ExportBOM";
            this.checkBox_ExportBOM.UseVisualStyleBackColor = true;
            this.checkBox_ExportBOM.Click += new System.EventHandler(this.checkBox_ExportTables_Click);
            // 
            // groupBox_Congestion
            // 
            resources.ApplyResources(this.groupBox_Congestion, "groupBox_Congestion");
            this.groupBox_Congestion.Controls.Add(this.checkBox_IgnoreAnnotations);
            this.groupBox_Congestion.Controls.Add(this.button_SelectProperty);
            this.groupBox_Congestion.Controls.Add(this.checkBox_IgnoreBreakPoints);
            this.groupBox_Congestion.Controls.Add(this.congestionLevelPanel);
            this.groupBox_Congestion.Controls.Add(this.checkedListBox_PropertyNames);
            this.groupBox_Congestion.Controls.Add(this.checkBox_SplitIso);
            this.groupBox_Congestion.Controls.Add(this.checkBox_CreateSplitAutomatically);
            this.groupBox_Congestion.Name = "groupBox_Congestion";
            this.groupBox_Congestion.TabStop = false;
            // 
            // button_SelectProperty
            // 
            resources.ApplyResources(this.button_SelectProperty, "button_SelectProperty");
            this.button_SelectProperty.Name = "button_SelectProperty";
            this.button_SelectProperty.UseVisualStyleBackColor = true;
            // 
            // congestionLevelPanel
            // 
            resources.ApplyResources(this.congestionLevelPanel, "congestionLevelPanel");
            this.congestionLevelPanel.Controls.Add(this.label_slider);
            this.congestionLevelPanel.Controls.Add(this.label_more);
            this.congestionLevelPanel.Controls.Add(this.label_less);
            this.congestionLevelPanel.Controls.Add(this.trackBar_CongestionSplitting);
            this.congestionLevelPanel.Name = "congestionLevelPanel";
            // 
            // label_slider
            // 
            resources.ApplyResources(this.label_slider, "label_slider");
            this.label_slider.Name = "label_slider";
            // 
            // label_more
            // 
            resources.ApplyResources(this.label_more, "label_more");
            this.label_more.Name = "label_more";
            // 
            // label_less
            // 
            resources.ApplyResources(this.label_less, "label_less");
            this.label_less.Name = "label_less";
            // 
            // trackBar_CongestionSplitting
            // 
            resources.ApplyResources(this.trackBar_CongestionSplitting, "trackBar_CongestionSplitting");
            this.trackBar_CongestionSplitting.LargeChange = 10;
            this.trackBar_CongestionSplitting.Maximum = 100;
            this.trackBar_CongestionSplitting.Name = "trackBar_CongestionSplitting";
            this.trackBar_CongestionSplitting.SmallChange = 5;
            this.trackBar_CongestionSplitting.TickFrequency = 10;
            this.trackBar_CongestionSplitting.Value = 50;
            this.trackBar_CongestionSplitting.Scroll += new System.EventHandler(this.trackBar_CongestionSplitting_Scroll);
            // 
            // checkedListBox_PropertyNames
            // 
            resources.ApplyResources(this.checkedListBox_PropertyNames, "checkedListBox_PropertyNames");
            this.checkedListBox_PropertyNames.ForeColor = System.Drawing.SystemColors.WindowText;
            this.checkedListBox_PropertyNames.FormattingEnabled = true;
            this.checkedListBox_PropertyNames.Items.AddRange(new object[] {
            resources.GetString("checkedListBox_PropertyNames.Items"),
            resources.GetString("checkedListBox_PropertyNames.Items1"),
            resources.GetString("checkedListBox_PropertyNames.Items2"),
            resources.GetString("checkedListBox_PropertyNames.Items3"),
            resources.GetString("checkedListBox_PropertyNames.Items4")});
            this.checkedListBox_PropertyNames.Name = "checkedListBox_PropertyNames";
            // 
            // checkBox_CreateSplitAutomatically
            // 
            resources.ApplyResources(this.checkBox_CreateSplitAutomatically, "checkBox_CreateSplitAutomatically");
            this.checkBox_CreateSplitAutomatically.Checked = true;
            this.checkBox_CreateSplitAutomatically.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_CreateSplitAutomatically.Name = "checkBox_CreateSplitAutomatically";
            this.checkBox_CreateSplitAutomatically.UseVisualStyleBackColor = true;
            this.checkBox_CreateSplitAutomatically.CheckedChanged += new System.EventHandler(this.checkBox_CreateSplitAutomatically_CheckedChanged);
            // 
            // groupBox_DataFormats
            // 
            resources.ApplyResources(this.groupBox_DataFormats, "groupBox_DataFormats");
            this.groupBox_DataFormats.Controls.Add(this.groupBox_Measurements);
            this.groupBox_DataFormats.Controls.Add(this.comboBox_Dates);
            this.groupBox_DataFormats.Controls.Add(this.comboBox_Decimals);
            this.groupBox_DataFormats.Controls.Add(this.label_dates);
            this.groupBox_DataFormats.Controls.Add(this.label_decimals);
            this.groupBox_DataFormats.Name = "groupBox_DataFormats";
            this.groupBox_DataFormats.TabStop = false;
            // 
            // groupBox_Measurements
            // 
            resources.ApplyResources(this.groupBox_Measurements, "groupBox_Measurements");
            this.groupBox_Measurements.Controls.Add(this.listBox_measurements);
            this.groupBox_Measurements.Controls.Add(this.label_attribute);
            this.groupBox_Measurements.Controls.Add(this.comboBox_System);
            this.groupBox_Measurements.Controls.Add(this.comboBox_Formatting);
            this.groupBox_Measurements.Controls.Add(this.comboBox_Precision);
            this.groupBox_Measurements.Controls.Add(this.label_precision);
            this.groupBox_Measurements.Controls.Add(this.label_formatting);
            this.groupBox_Measurements.Name = "groupBox_Measurements";
            this.groupBox_Measurements.TabStop = false;
            // 
            // listBox_measurements
            // 
            this.listBox_measurements.FormattingEnabled = true;
            resources.ApplyResources(this.listBox_measurements, "listBox_measurements");
            this.listBox_measurements.Name = "listBox_measurements";
            this.listBox_measurements.SelectedIndexChanged += new System.EventHandler(this.listBox_measurements_SelectedIndexChanged);
            // 
            // label_attribute
            // 
            resources.ApplyResources(this.label_attribute, "label_attribute");
            this.label_attribute.Name = "label_attribute";
            // 
            // comboBox_System
            // 
            this.comboBox_System.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_System.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_System, "comboBox_System");
            this.comboBox_System.Name = "comboBox_System";
            this.comboBox_System.SelectedIndexChanged += new System.EventHandler(this.comboBox_System_SelectedIndexChanged);
            // 
            // comboBox_Formatting
            // 
            this.comboBox_Formatting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Formatting.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_Formatting, "comboBox_Formatting");
            this.comboBox_Formatting.Name = "comboBox_Formatting";
            this.comboBox_Formatting.SelectedIndexChanged += new System.EventHandler(this.comboBox_Formatting_SelectedIndexChanged);
            // 
            // comboBox_Precision
            // 
            this.comboBox_Precision.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Precision.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_Precision, "comboBox_Precision");
            this.comboBox_Precision.Name = "comboBox_Precision";
            this.comboBox_Precision.SelectedIndexChanged += new System.EventHandler(this.comboBox_Precision_SelectedIndexChanged);
            // 
            // label_precision
            // 
            resources.ApplyResources(this.label_precision, "label_precision");
            this.label_precision.Name = "label_precision";
            // 
            // label_formatting
            // 
            resources.ApplyResources(this.label_formatting, "label_formatting");
            this.label_formatting.Name = "label_formatting";
            // 
            // comboBox_Dates
            // 
            resources.ApplyResources(this.comboBox_Dates, "comboBox_Dates");
            this.comboBox_Dates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Dates.FormattingEnabled = true;
            this.comboBox_Dates.Name = "comboBox_Dates";
            this.comboBox_Dates.SelectedIndexChanged += new System.EventHandler(this.comboBox_Dates_SelectedIndexChanged);
            // 
            // comboBox_Decimals
            // 
            resources.ApplyResources(this.comboBox_Decimals, "comboBox_Decimals");
            this.comboBox_Decimals.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Decimals.FormattingEnabled = true;
            this.comboBox_Decimals.Name = "comboBox_Decimals";
            this.comboBox_Decimals.SelectedIndexChanged += new System.EventHandler(this.comboBox_Decimals_SelectedIndexChanged);
            // 
            // label_dates
            // 
            resources.ApplyResources(this.label_dates, "label_dates");
            this.label_dates.Name = "label_dates";
            // 
            // label_decimals
            // 
            resources.ApplyResources(this.label_decimals, "label_decimals");
            this.label_decimals.Name = "label_decimals";
            // 
            // AdvanceDefaultsUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.XMLEditor_button);
            this.Controls.Add(this.panel_IsoStyleAdvancedDefaultOptions);
            this.Controls.Add(this.button_NewIsoStyle);
            this.Controls.Add(this.comboBox_IsoType);
            this.Name = "AdvanceDefaultsUserControl";
            this.Load += new System.EventHandler(this.AdvanceDefaultsUserControl_Load);
            this.panel_IsoStyleAdvancedDefaultOptions.ResumeLayout(false);
            this.groupBox_StandardOptions.ResumeLayout(false);
            this.groupBox_StandardOptions.PerformLayout();
            this.groupBox_Congestion.ResumeLayout(false);
            this.groupBox_Congestion.PerformLayout();
            this.congestionLevelPanel.ResumeLayout(false);
            this.congestionLevelPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_CongestionSplitting)).EndInit();
            this.groupBox_DataFormats.ResumeLayout(false);
            this.groupBox_DataFormats.PerformLayout();
            this.groupBox_Measurements.ResumeLayout(false);
            this.groupBox_Measurements.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// When false, InitializeDisplay disables the export format combo and all four table check
        /// boxes; shared by every instance.
        /// </summary>
        private static bool LastExportDataTablesStatus = true;
        

        /// <summary>
        /// Text that button_SelectProperty_Click searches for in a picked property name.
        /// </summary>
        private static string CombinationCharsInTableColumn = "_";
        /// <summary>
        /// Text put in place of each CombinationCharsInTableColumn occurrence; the replaced name is
        /// the one stored and compared.
        /// </summary>
        private static string ReplacedCombinationChars = "(%)";

    }
}
