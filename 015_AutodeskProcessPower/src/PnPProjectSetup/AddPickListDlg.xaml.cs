using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.ProjectManager.Common;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Interaction logic for AddPickListDlg.xaml
    /// </summary>
    public partial class AddPickListDlg : Window, INotifyPropertyChanged
    {

        #region Private Data Members
        private const int GWL_STYLE = -16;   //Win32 index of the window style
        private const int WS_MAXIMIZEBOX = 0x10000; //Win32 style bit for Title Bar's Maximize button
        private const int WS_MINIMIZEBOX = 0x20000; //Win32 style bit for Title Bar's Minimize button
        private List<string> m_pickListNames = null;
        private List<string> m_otherPickListNames = null; //PickList Name of other projects' Selection Category Definition
        private Visibility m_msgVisibility = Visibility.Collapsed; //Visibility of warning message
        #endregion

        #region Constructor
        /// <summary>
        /// constructor
        /// </summary>
        public AddPickListDlg(List<string> pickListNames, List<string> otherPickListNames)
        {
            InitializeComponent();

            //Remove min & max buttons from title bar
            this.SourceInitialized += AddPickListDlg_SourceInitialized;

            m_pickListNames = pickListNames;
            m_otherPickListNames = otherPickListNames;

            // OK stays disabled until CheckName accepts a name; setting the text in SetInitName
            // raises TextChanged and runs that check.
            OKBtn.IsEnabled = false;

            //Set Resource strings.
            WarningMessage.Text = LocalResources.IDS_SELECTIONLIST_EXISTING_MSG;

            this.KeyDown += AddPickListDlg_KeyDown;
        }

        private void AddPickListDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                HelpHookup.InvokeHelp("ProjectSetupPIDObjectDefinitionsAddSelectionListDialog");
            }
        }

        public void SetInitName(string initName)
        {
            if (!string.IsNullOrEmpty(initName))
            {
                NameTextBox.Text = initName.Trim();
                // Puts the caret after the last character with nothing selected.
                NameTextBox.Select(NameTextBox.Text.Length, 0);
            }
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Remove min & max buttons from the Title Bar
        /// </summary>
        private void AddPickListDlg_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                IntPtr hwnd = new WindowInteropHelper((Window)sender).Handle;
                int value = GetWindowLong(hwnd, GWL_STYLE);
                // Only the maximize and minimize bits are cleared; all other style bits are
                // written back unchanged.
                SetWindowLong(hwnd, GWL_STYLE, value & ~(WS_MAXIMIZEBOX) & ~(WS_MINIMIZEBOX));
            }
            catch { }
        }

        /// <summary>
        /// OK button's event listener
        /// </summary>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog and returns this value.
            DialogResult = true;
        }

        /// <summary>
        /// Cancel button's event listener
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Detect the duplicated name.
        /// </summary>
        private bool DuplicatedName(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;

            // "General" is always refused, in any letter case, even when no list uses it.
            string imperialFieldGroupName = "General";
            bool res = String.Compare(name, imperialFieldGroupName, StringComparison.OrdinalIgnoreCase) == 0; //Ignore capital and small letter difference
            if (!res)
            {
                // The "== true" turns a null list into "not a duplicate", so a null list simply
                // adds no names to clash with.
                res = m_pickListNames?.Any(pln => String.Compare(pln, name, StringComparison.OrdinalIgnoreCase) == 0) == true;
                // The check box is read each time this runs, so toggling it must call CheckName
                // again to refresh the warning and the OK button.
                if (ShareCheckBox.IsChecked.GetValueOrDefault() && !res)
                {
                    // Other projects' names count only while sharing is ticked: "Valve" clashes
                    // with another project's "valve" only when shared.
                    res = m_otherPickListNames?.Any(pln => String.Compare(pln, name, StringComparison.OrdinalIgnoreCase) == 0) == true; //If it is shared, names of other projects count as well
                }
            }
            return res;
        }

        /// <summary>
        /// Check if it contains invalid characters.
        /// </summary>
        private bool ContainsInvalidChars(string name)
        {
            // Empty input counts as invalid here, while DuplicatedName treats it as not
            // duplicated.
            if (string.IsNullOrEmpty(name)) return true;
            if (!Util.CheckValidCharactersForCategoryOrPropertyName(name)) return true;
            return false;
        }

        /// <summary>
        /// Handle TextChanged event.
        /// </summary>
        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckName();
        }

        /// <summary>
        /// Check if the name is valid, duplicated or not.
        /// </summary>
        private void CheckName()
        {
            // Names are trimmed before every check, so " Pipe " is tested as "Pipe".
            string name = NameTextBox.Text?.Trim();
            if (string.IsNullOrEmpty(name))
            {
                // An empty or blank name shows no warning but still keeps OK disabled.
                MessageVisibility = Visibility.Collapsed;
                OKBtn.IsEnabled = false;
            }
            else if (ContainsInvalidChars(name))
            {
                MessageVisibility = Visibility.Visible;
                WarningMessage.Text = LocalResources.IDS_SELECTIONLIST_INVALID_CHARACTERS_MSG;
                OKBtn.IsEnabled = false;
            }
            else if (DuplicatedName(name))
            {
                MessageVisibility = Visibility.Visible;
                WarningMessage.Text = LocalResources.IDS_SELECTIONLIST_EXISTING_MSG;
                OKBtn.IsEnabled = false;
            }
            else
            {
                MessageVisibility = Visibility.Collapsed;
                OKBtn.IsEnabled = true;
            }
        }

        #endregion

        #region Interface
        /// <summary>
        /// Visibility of warning message
        /// </summary>
        public Visibility MessageVisibility
        {
            get { return m_msgVisibility; }
            set
            {
                m_msgVisibility = value;
                // MsgPanel binds to this property through the window's own DataContext, so the
                // notification is what shows or hides the warning.
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// implement INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Property changed notification
        /// </summary>
        protected internal void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Used to get the window interop style
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Used to set the window interop style
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        #endregion //Interface

        private void ShareCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckName();
        }

        private void ShareCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckName();
        }
    }
}
