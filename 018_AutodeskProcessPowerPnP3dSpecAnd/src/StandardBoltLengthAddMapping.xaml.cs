/*
 * Runs a WPF dialog that collects a bolt-compatible standard name, a length unit and grid rows of
 * bolt size length ranges, then leaves the result in public fields. The name box shows an italic
 * placeholder while empty, and each edit to the name, unit or grid rows goes through
 * SwitchEnableState to decide whether Apply is enabled. On Apply, the name and unit pair is
 * checked against the owner's existing standard definitions, and a task dialog asks how to proceed
 * when the pair is found. Complete rows are then copied into m_addedSizes, their step counts are
 * added to m_addCount, m_rangeAdded is set, and the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Autodesk.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnPCommonManagedCs;

using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

using System.Collections.Specialized;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI {
    public partial class StandardBoltLengthAddMapping : Window {

        /// <summary>
        /// A value of -1 means no unit is selected; otherwise it is an index into m_unitDef, since
        /// the combo items are added in that array's order.
        /// </summary>
        private int m_cbUnitIdx = -1;
        /// <summary>
        /// Stays null until Apply reaches the collection step, and is rebuilt on each pass of that
        /// step.
        /// </summary>
        public List<StandardBoltLengthEditMapping.ClBoltStandardAdd> m_addedSizes;
        public bool m_rangeAdded = false;
        /// <summary>
        /// Adds up, for every accepted row, the number of increments between LengthFrom and
        /// LengthTo.
        /// </summary>
        public int m_addCount = 0;
        /// <summary>
        /// Holds "mm" or "in" once a unit is chosen, and is compared with LengthUnit of the owner's
        /// standards.
        /// </summary>
        public string m_boltStdUnit = string.Empty;
        public string m_boltStdName = string.Empty;
        private StandardBoltLengthEditMapping m_Owner = null;

        /// <summary>
        /// The combo box is filled from this array in order, so SelectedIndex maps straight back
        /// into it.
        /// </summary>
        private string[] m_unitDef = new string[] { Properties.Resources.IDS_UNIT_IMPERIAL,
                                                    Properties.Resources.IDS_UNIT_METRIC };

        /// <summary>
        /// The caller supplies m_stdBoltDef and lbBoltMappingStd_getUnitLongDesc, which Apply_Click
        /// uses for the duplicate check.
        /// </summary>
        public StandardBoltLengthAddMapping(StandardBoltLengthEditMapping caller) {
            InitializeComponent();

            m_Owner = caller;
            ExtraInitializeComponent();

            Services.Tracker.Track(this);
        }

        /// <summary>
        /// Apply and the grid start disabled, and the final call, made while the name box is still
        /// empty, puts the italic placeholder text in.
        /// </summary>
        private void ExtraInitializeComponent() {

            // Load Icon...
            //
            Icon = HelperUtils.loadIcon(Autodesk.ProcessPower.PnPAcExeBrandRes.Resourses.SEAppIco);

            // Initialize the Units Combobox
            //
            cbUnit_Initialize();

            // Initialize Data...
            //
            dgBoltLengthIncl_Initialize();

            btApply.IsEnabled = false;
            dgBoltLengthIncl.IsEnabled = false;

            tbBoltCompatibleStd_CheckEditState(true);
        }

        private void cbUnit_Initialize() {
            foreach (string unit in m_unitDef) {
                ListBoxItem cbi = new ListBoxItem();
                cbi.Content = unit;
                cbUnit.Items.Add(cbi);
            }
        }

        private void dgBoltLengthIncl_Initialize() {
            dgBoltLengthIncl.ItemsSource = LoadCollectionData();
        }

        /// <summary>
        /// Starts empty, so every row comes from the user through the grid's new-item row.
        /// </summary>
        private List<StandardBoltLengthEditMapping.ClBoltStandardAdd> LoadCollectionData() {

            List<StandardBoltLengthEditMapping.ClBoltStandardAdd> retCollection = new List<StandardBoltLengthEditMapping.ClBoltStandardAdd>();

            return retCollection;
        }

        private void Apply_Click(object sender, RoutedEventArgs e) {

            bool isExitOK = true;
            bool isCheckOK = true;

            // Basic Check...
            //
            bool isStdNameEverUsed = false;
            // A standard counts as already used only when both the name and the unit string match,
            // compared by ordinal Equals, so "X" in mm and "X" in in do not conflict.
            List<StandardBoltLengthEditMapping.ClBoltStandardDesc> cStdDef = m_Owner.m_stdBoltDef;
            for (int i = 0; i < cStdDef.Count; i++) {
                StandardBoltLengthEditMapping.ClBoltStandardDesc bStdo = cStdDef[i];
                if (m_boltStdName.Equals(bStdo.BoltCompatibleStd)
                    && m_boltStdUnit.Equals(bStdo.LengthUnit)) {
                    isStdNameEverUsed = true;
                    break;
                }
            }

            // Check...
            //
            if (isStdNameEverUsed) {
                string strUnitLongDesc = m_Owner.lbBoltMappingStd_getUnitLongDesc(m_boltStdName, m_boltStdUnit);

                StringCollection nButtonNames = new StringCollection();
                nButtonNames.Add(Properties.Resources.IDS_SBLAM_TASKDIALOG_OPT1);
                nButtonNames.Add(string.Format(Properties.Resources.IDS_SBLAM_TASKDIALOG_OPT2, strUnitLongDesc));

                StringCollection nHelpTopics = new StringCollection();
                nHelpTopics.Add(null);
                nHelpTopics.Add(Properties.Resources.IDS_SBLAM_TASKDIALOG_OPT2_HLP);

                // Shows the Cancel common button plus the two custom buttons, the second one
                // labelled with the existing unit's long description.
                Autodesk.ProcessPower.PnP3dCustomControlLibrary.TaskDialog cDlg = new Autodesk.ProcessPower.PnP3dCustomControlLibrary.TaskDialog(Properties.Resources.IDS_SBLAM_TASKDIALOG_TITLE,
                                                Properties.Resources.IDS_SBLAM_TASKDIALOG_HEADER,
                                                string.Empty,
                                                MessageBoxImage.Warning,
                                                TaskDialogCommonButtons.Cancel,
                                                nButtonNames,
                                                nHelpTopics);

                int nResult = cDlg.Show(this);
                // ButtonOk keeps the dialog open and returns focus to the name, ButtonId1 goes on
                // to collect rows and close, and any other result keeps the dialog open without
                // moving focus.
                if (nResult == (int)ButtonType.ButtonOk) { isExitOK = false; isCheckOK = false; }
                else if (nResult == (int)ButtonType.ButtonId1) { isExitOK = true; isCheckOK = true; }
                else {
                    isExitOK = false; isCheckOK = true;
                }
            }

            if (isExitOK) {

                // Retrieve defined standard...
                //
                m_addedSizes = new List<StandardBoltLengthEditMapping.ClBoltStandardAdd>();
                for (int i = 0; i < dgBoltLengthIncl.Items.Count; i++) {
                    object iobj = dgBoltLengthIncl.Items.GetItemAt(i);
                    // The grid's blank new-item row is a placeholder object, not a
                    // ClBoltStandardAdd, so it must be skipped before the cast.
                    if (iobj.Equals(System.Windows.Data.CollectionView.NewItemPlaceholder)) continue;

                    StandardBoltLengthEditMapping.ClBoltStandardAdd cadd = (StandardBoltLengthEditMapping.ClBoltStandardAdd)iobj;
                    // Incomplete rows are skipped here and later rows are still read, whereas
                    // SwitchEnableState stops at the first incomplete row.
                    if (String.IsNullOrEmpty(cadd.BoltSize)) continue;
                    if (cadd.LengthFrom == 0) continue;
                    if (cadd.LengthTo == 0) continue;
                    if (cadd.Increment == 0) continue;

                    m_addedSizes.Add(cadd);
                    // The cast to int drops any fraction; for example LengthFrom 10, LengthTo 50
                    // and Increment 10 add (50 - 10) / 10 = 4.
                    m_addCount = m_addCount + (int)((cadd.LengthTo - cadd.LengthFrom) / cadd.Increment);

                    m_rangeAdded = true;
                }
            }

            // The dialog closes only when the duplicate check passed or the user chose to proceed;
            // ButtonOk is the only result that refocuses the name box.
            if (isCheckOK & isExitOK)
                Close();
            else if (!isCheckOK && !isExitOK) {
                tbBoltCompatibleStd.Focus();
                tbBoltCompatibleStd.SelectAll();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e) {
            // Only clears the flag; closing the window is left to the button's own handling.
            m_rangeAdded = false;
        }

        private void Help_Click(object sender, RoutedEventArgs e) {
            InvokeHelp();
        }

        private void StandardBoltLengthAddMappingDialog_KeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.F1) {
                InvokeHelp();
            }
        }

        private void InvokeHelp() {
            HelpHookup.InvokeHelp("StandardBoltLengthMappingAddDialog");
        }

        private void cbUnit_Changed(object sender, SelectionChangedEventArgs e) {

            m_cbUnitIdx = cbUnit.SelectedIndex;
            SwitchEnableState();

            if (m_cbUnitIdx > -1) {
                // The chosen item is compared with the metric resource string, so any other entry
                // maps to "in".
                m_boltStdUnit = (m_unitDef[m_cbUnitIdx].Equals(Properties.Resources.IDS_UNIT_METRIC)) ? "mm" : "in";
            }
        }

        /// <summary>
        /// With isLostFocus false, placeholder text is cleared so the user types into an empty box;
        /// with true, an empty box is refilled with the placeholder in italic, inactive colour.
        /// </summary>
        private void tbBoltCompatibleStd_CheckEditState(bool isLostFocus) {

            string strSensor = tbBoltCompatibleStd.Text;

            // retrieved sensor is a 'default', when user just get focus...
            //
            if (!isLostFocus)
                if (strSensor.StartsWith(Properties.Resources.IDS_SBLAM_STDNAMEMSG, StringComparison.Ordinal)) {

                    tbBoltCompatibleStd.FontStyle = FontStyles.Normal;
                    tbBoltCompatibleStd.SetResourceReference(Control.ForegroundProperty,
                                                          SystemColors.WindowTextBrushKey);

                    // Setting Text raises TextChanged, which sets m_boltStdName to empty for this
                    // value.
                    tbBoltCompatibleStd.Text = "";
                    return;
                }

            // ...otherwise, when user just lost focus, pad the 'default'...
            //
            if (isLostFocus && String.IsNullOrEmpty(strSensor)) {
                tbBoltCompatibleStd.FontStyle = FontStyles.Italic;
                tbBoltCompatibleStd.SetResourceReference(Control.ForegroundProperty,
                                                      SystemColors.InactiveCaptionTextBrushKey);
                // This also raises TextChanged, and the placeholder prefix test there keeps
                // m_boltStdName empty.
                tbBoltCompatibleStd.Text = Properties.Resources.IDS_SBLAM_STDNAMEMSG;
            }
        }

        private void tbBoltCompatibleStd_GotFocus(object sender, RoutedEventArgs e) {
            tbBoltCompatibleStd_CheckEditState(false);
        }

        private void tbBoltCompatibleStd_LostFocus(object sender, RoutedEventArgs e) {

            string strSensor = tbBoltCompatibleStd.Text;

            // Any text beginning with the placeholder message is treated as no name at all.
            if (!String.IsNullOrEmpty(strSensor) &&
              !strSensor.StartsWith(Properties.Resources.IDS_SBLAM_STDNAMEMSG, StringComparison.Ordinal)) {

                m_boltStdName = strSensor;
            } else {
                m_boltStdName = string.Empty;
            }

            SwitchEnableState();
            tbBoltCompatibleStd_CheckEditState(true);
        }

        private void SwitchEnableState() {

            // When the name or unit is missing, Apply is disabled and the grid is not changed here.
            // Their disabled start state comes from ExtraInitializeComponent.
            if (m_cbUnitIdx > -1 && !String.IsNullOrEmpty(m_boltStdName)) {

                // The grid is enabled as soon as both name and unit exist, even when no row is
                // complete yet.
                dgBoltLengthIncl.IsEnabled = true;

                bool isEnableOK = false;
                // Apply is enabled only if the rows before the first incomplete one include a
                // complete row; for example, an incomplete first row followed by a complete second
                // row leaves Apply disabled.
                for (int i = 0; i < dgBoltLengthIncl.Items.Count; i++) {
                    object iobj = dgBoltLengthIncl.Items.GetItemAt(i);
                    if (iobj.Equals(System.Windows.Data.CollectionView.NewItemPlaceholder)) continue;

                    StandardBoltLengthEditMapping.ClBoltStandardAdd cadd = (StandardBoltLengthEditMapping.ClBoltStandardAdd)iobj;
                    if (String.IsNullOrEmpty(cadd.BoltSize)) break;
                    if (cadd.LengthFrom == 0) break;
                    if (cadd.LengthTo == 0) break;
                    if (cadd.Increment == 0) break;

                    isEnableOK = true;
                }

                if (isEnableOK) {
                    btApply.IsEnabled = true;
                } else {
                    btApply.IsEnabled = false;
                }
            } else {
                btApply.IsEnabled = false;
            }
        }

        /// <summary>
        /// Re-evaluates Apply after each row edit, so it is enabled once a row gains all four
        /// values.
        /// </summary>
        private void dgBoltLengthIncl_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e) {
            SwitchEnableState();
        }

        /// <summary>
        /// Keeps m_boltStdName in step with each keystroke, using the same placeholder test as the
        /// lost-focus handler.
        /// </summary>
        private void tbBoltCompatibleStd_TextChanged(object sender, TextChangedEventArgs e) {

            string strSensor = tbBoltCompatibleStd.Text;

            if (!String.IsNullOrEmpty(strSensor) &&
                !strSensor.StartsWith(Properties.Resources.IDS_SBLAM_STDNAMEMSG, StringComparison.Ordinal)) {

                m_boltStdName = strSensor;
            } else {
                m_boltStdName = string.Empty;
            }

            SwitchEnableState();
        }
    }
}
