/*
 * Lets the user pick a view scale, either from a list of annotation scales or by typing a custom
 * positive number, and returns it through ScaleVlue. List index 0 is treated as the custom entry,
 * so every loop and check over real scales starts at index 1. The constructor fills the list, then
 * selects the scale equal to the default, or falls back to the custom entry with the default typed
 * in. Changing the selection or leaving the text box refreshes the paper and drawing unit labels.
 * OK copies the chosen value into m_ScaleValue only after it validates.
 */
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    /// <summary>
    /// Carries either a view definition or a selected folder name and guid, plus a reason. It also
    /// has result flags that start false and stay writable after construction.
    /// </summary>
    public class NotifyPMEventArgs : System.EventArgs
    {
        private ProcessPower.Drawings2d.IDwgViewDef m_view;
        private NotifyReason m_reason;
        private bool m_bNeedUpdate = false;
        private bool m_bModelExist = false;
        private bool m_bModelChanged = false;
        private bool m_bViewChanged = false;
        private bool m_bSuccess = false;
        private string m_selectedFolderName = string.Empty;
        private string m_selectedFolderGuid = string.Empty;

        public NotifyPMEventArgs(NotifyReason reason)
        { m_view = null; m_reason = reason; }

        public NotifyPMEventArgs(Drawings2d.IDwgViewDef viewDef, NotifyReason reason)
        { m_view = viewDef; m_reason = reason; }

        /// <summary>
        /// The view stays null here, and the folder strings stay empty in the other two
        /// constructors.
        /// </summary>
        public NotifyPMEventArgs(string selectedNodeName, string nodeGuid, NotifyReason reason)
        { m_selectedFolderName = selectedNodeName; m_selectedFolderGuid = nodeGuid;  m_reason = reason; }

        public string SelectedFolderName { get { return m_selectedFolderName; } }
        public string SelectedFolderGuid { get { return m_selectedFolderGuid; } }
        public Drawings2d.IDwgViewDef ViewDef { get { return m_view; } }
        public NotifyReason NotifyReason { get { return m_reason; } }

        public bool NeedUpdate
        {
            get { return m_bNeedUpdate; }
            set { m_bNeedUpdate = value; }
        }
        public bool ModelExist
        {
            get { return m_bModelExist; }
            set { m_bModelExist = value; }
        }
        public bool ModelChanged
        {
            get { return m_bModelChanged; }
            set { m_bModelChanged = value; }
        }
        public bool ViewChanged
        {
            get { return m_bViewChanged; }
            set { m_bViewChanged = value; }
        }
        public bool isSuccess
        {
            get { return m_bSuccess; }
            set { m_bSuccess = value; }
        }
    }
    /// <summary>
    /// Interaction logic for ViewScaleSelectionDialog.xaml
    /// </summary>
    public partial class ViewScaleSelectionDialog : Window
    {
        /// <summary>
        /// Holds the default scale until OK succeeds. After Cancel, ScaleVlue still returns the
        /// default passed in.
        /// </summary>
        double m_ScaleValue = -1.0;

        /// <summary>
        /// Contsctor
        /// </summary>
        /// <param name="scaleList">scale range. Range shall be inside this range (inclusive)</param>
        /// <param name="defaulScaleValue">if scaleValues cant' contain it, then a special item shall be introduced</param>
        public ViewScaleSelectionDialog(List<AnnotationScale> scaleList, double defaulScaleValue)
        {
            // The order matters: the view model must exist before SetDefaultScale writes to it,
            // and m_ScaleValue must hold the default before SetDefaultScale compares against it.
            InitializeComponent();
            this.DataContext = new ViewModel() { ValueInBox = "1.0" };
            this.InitializeScaleListBox(scaleList);
            m_ScaleValue = defaulScaleValue;
            this.SetDefaultScale();
        }
        public double ScaleVlue
        {
            get { return m_ScaleValue; }
        }
        private void SetDefaultScale()
        {
            bool isMatch = false;
            // Starts at 1 to skip the custom entry; items whose Tag is not an AnnotationScale are
            // passed over.
            for( int i = 1; i < this.ScaleListBox.Items.Count; i++)
            {
                AnnotationScale scale = (this.ScaleListBox.Items[i] as ListBoxItem).Tag as AnnotationScale;
                if (scale != null)
                {
                    double value = scale.Scale;
                    // The tolerance absorbs floating-point noise: a default of 0.5 matches a scale
                    // of 0.500001, because the difference, 0.000001, is below 0.00001.
                    if( System.Math.Abs(m_ScaleValue - value) < 0.00001)
                    {
                        isMatch = true;
                        ScaleListBox.SelectedIndex = i;
                        break;
                    }
                }
            }
            // With no match, the custom entry is selected and the default value is put in the box.
            // The labels are then refreshed again so they reflect the value just written.
            if( !isMatch)
            {
                ScaleListBox.SelectedIndex = 0;
                (this.DataContext as ViewModel).ValueInBox = m_ScaleValue.ToString();
                this.SetUnitScaleLabel();
            }
        }
        /// <summary>
        /// Appends each scale after the items already in the list, showing its Name and keeping the
        /// scale object in Tag for later lookup.
        /// </summary>
        private void InitializeScaleListBox(List<AnnotationScale> scaleList)
        {
            foreach (AnnotationScale scale in scaleList)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = scale.Name;
                item.Tag = scale;
                this.ScaleListBox.Items.Add(item);
            }
        }

        private void ScaleListBox_SelectionChanged(System.Object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // For a listed scale, the labels show its own units. For example, paper 1 with drawing
            // 50 gives a singular paper label and a plural drawing label.
            if ((sender as System.Windows.Controls.ListBox).SelectedIndex != 0)
            {
                AnnotationScale scale = (ScaleListBox.SelectedItem as ListBoxItem).Tag as AnnotationScale;
                this.paperValueLB.Content = scale.PaperUnits.ToString();
                this.drawingValueLB.Content = scale.DrawingUnits.ToString();
                if (scale.PaperUnits > 1.0 && System.Math.Abs(scale.PaperUnits - 1.0) > 0.0001)
                {
                    paperUnitLabel.Content = LocalResources.IDS_Ortho_ViewScaleSelectionDlg_PaperUnit_Plural;
                }
                else
                {
                    paperUnitLabel.Content = LocalResources.IDS_Ortho_ViewScaleSelectionDlg_PaperUnit;
                }
                if (scale.DrawingUnits > 1.0 && System.Math.Abs(scale.DrawingUnits - 1.0) > 0.0001)
                {
                    drawingUnitLabel.Content = LocalResources.IDS_Ortho_ViewScaleSelectionDlg_DrawingUnit_Plural;
                }
                else
                {
                    drawingUnitLabel.Content = LocalResources.IDS_Ortho_ViewScaleSelectionDlg_DrawingUnit;
                }

                // If the custom box holds invalid text, it is reset to the current scale value, so
                // the box is valid if the user switches back to the custom entry.
                double number = -1.0;
                if (!IsValidScaleNumber(CustomScaleTB.Text, out number))
                {
                    (this.DataContext as ViewModel).ValueInBox = m_ScaleValue.ToString();
                }
            }
            else
            {
                this.SetUnitScaleLabel();
            }
        }
        private bool IsValidScaleNumber( string str, out double number)
        {
            // Returns true only for text that parses to a number above zero. For example, " 2.5 "
            // gives true with 2.5, while "0", "" and "abc" give false. The out value is -1
            // whenever the text is empty or fails to parse.
            number = -1.0;
            try
            {
                // A null string throws here and is caught below, giving false.
                string temp = str.Trim();
                if (temp.Length > 0)
                {
                    number = double.Parse(temp);
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            if( number > 0.0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// On failure, m_ScaleValue is left unchanged and the dialog stays open.
        /// </summary>
        private bool CollectAndValidateScaleValue()
        {
            // -1 means nothing is selected, so there is nothing to accept.
            if (ScaleListBox.SelectedIndex < 0)
            {
                return false;
            }
            if (ScaleListBox.SelectedIndex == 0)
            {
                double number = -1.0;
                // A custom value is shown as a ratio of number to 1, and it becomes the result
                // only if it is positive.
                if (IsValidScaleNumber(CustomScaleTB.Text, out number) && number > 0.0)
                {
                    m_ScaleValue = number;
                }
                else
                {
                    MessageBox.Show("Please enter a correct positive number.");
                    return false;
                }
            }
            else
            {
                // For a listed scale, the result is its Scale value rather than anything typed in
                // the box.
                AnnotationScale scale = (this.ScaleListBox.SelectedItem as ListBoxItem).Tag as AnnotationScale;
                m_ScaleValue = scale.Scale;
            }
            return true;
        }
        /// <summary>
        /// Shows the custom value as number paper units to 1 drawing unit. For example, "2" gives 2
        /// paper units (plural) to 1 drawing unit, and "0.5" gives 0.5 paper unit (singular).
        /// Invalid text leaves the labels unchanged.
        /// </summary>
        private void SetUnitScaleLabel()
        {
            double number = -1.0;
            if (IsValidScaleNumber(CustomScaleTB.Text, out number) && number > 0.0)
            {
                this.paperValueLB.Content = number.ToString();
                this.drawingValueLB.Content = "1";
                if (number > 1.0)
                {
                    paperUnitLabel.Content = LocalResources.IDS_Ortho_ViewScaleSelectionDlg_PaperUnit_Plural;
                }
                else
                {
                    paperUnitLabel.Content = LocalResources.IDS_Ortho_ViewScaleSelectionDlg_PaperUnit;
                }
                drawingUnitLabel.Content = LocalResources.IDS_Ortho_ViewScaleSelectionDlg_DrawingUnit;
            }
        }
        /// <summary>
        /// Refreshes the labels once the user leaves the box, rather than on every keystroke.
        /// </summary>
        private void CustomScaleTB_LostFocus(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            this.SetUnitScaleLabel();
        }

        /// <summary>
        /// Closes with a true result only when the selection or the typed value validates.
        /// Otherwise the dialog stays open for correction.
        /// </summary>
        private void OK_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (CollectAndValidateScaleValue())
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void Cancel_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult to false ends a modal ShowDialog with false, and m_ScaleValue
            // keeps the default.
            this.DialogResult = false;
            this.Close();
        }

        private void Help_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            this.InvokeHelp();
        }

        /// <summary>
        /// F1 anywhere in the window opens the same help topic as the Help button.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                this.InvokeHelp();
            }
        }
        /// <summary>
        /// Both help paths use this single topic id, so it only needs changing here.
        /// </summary>
        void InvokeHelp()
        {
            HelpHookup.InvokeHelp("SelectOrthoViewScaleDialog");
        }
    }
}
