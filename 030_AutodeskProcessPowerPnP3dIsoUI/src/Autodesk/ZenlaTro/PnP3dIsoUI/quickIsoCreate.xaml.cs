/*
 * Shows the quick iso dialog: an IsoSettingsPanel hosted in gridSettings holds the iso type and
 * its settings, and the caller fills it through the setters and the selected-lines label. Create
 * copies the panel's choices into IsoUserSettings, marks the run as a quick iso, reserves an iso
 * file number, starts the native creation and records the config before closing. Reselect and
 * Cancel only close the window, and Reselect first sets UserReselect so the caller can tell the
 * two apart.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Autodesk.ProcessPower.PnPHIGControls;

using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class QuickIsoCreate : System.Windows.Window
    {
        private IsoSettingsPanel SettingsPanel;
        
        /// <summary>
        /// False until the Reselect button sets it just before closing; ExtraInitializeComponent
        /// resets it to false.
        /// </summary>
        public bool UserReselect
        {
            get;
            set;
        }
 
        public QuickIsoCreate()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the gridSettings the panel is added
            // to; until this runs, the setters below do nothing.
            ExtraInitializeComponent();

            Loaded += QuickIsoCreate_Loaded;
        }

        void QuickIsoCreate_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// calls methods in this class to initialize components
        /// </summary>
        public void ExtraInitializeComponent()
        {
            UserReselect = false;

            SettingsPanel = new IsoSettingsPanel(this, true, true);

            gridSettings.Children.Add(SettingsPanel);
        }

        public void setSelectedIsoType(string name)
        {
            if (SettingsPanel != null)
            {
                SettingsPanel.setSelectedIsoType(name);
            }
        }

        public void setAvailableIsoTypes(string[] isoTypes)
        {
            if (SettingsPanel != null)
            {
                SettingsPanel.setAvailableIsoTypes(isoTypes);
            }
        }

        public void setLabelSelectedLines(string lines)
        {
            // The user-defined-line text, in any case, is shown as the user selection set text;
            // any other text is shown as given.
            if (string.Compare(lines, Autodesk.ProcessPower.PnP3dIsoUI.Properties.Resources.ISO_USER_DEFINED_LINE, StringComparison.OrdinalIgnoreCase) == 0)
            {
                label_SelectedLines.Content = Autodesk.ProcessPower.PnP3dIsoUI.Properties.Resources.ISO_USER_SELECTION_SET;
            }
            else
            {
                label_SelectedLines.Content = lines;
            }
        }

        #region event response
        //Display help
        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("CreateQuickIso");
        }

        private void buttonCancelClick(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void button_Reselect_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            UserReselect = true;
            this.Close();
        }        
        
        private void buttonCreateClick(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (SettingsPanel == null)
                {
                    return;
                }
                IsoUserSettings.IsoType = SettingsPanel.SelectedIsoType;
                ContextDependentIsoUserSettings UserSettings = SettingsPanel.ContextualIsoUserSettings;
                // At this point IsoType is already written, but nothing is locked or started, and
                // the dialog stays open.
                if (UserSettings == null)
                {
                    return;
                }
                IsoUserSettings.ContextDependentSettings = UserSettings;

                // set quiso flag to true
                ISOUIUtils.IsQuickIso = true;

                // proceed with reserving a file number, as QISO needs this
                if (!Commands.LockIso())
                {
                    // Without a reserved number the dialog stays open and nothing is started.
                    return;
                }

                // call Arx to start iso creation
                Commands.callArx_StartQuickIso();
                ISOUIUtils.WriteISOConfigContentToMlt("QISO", SettingsPanel.SelectedIsoType, UserSettings.IsoInOneDWG);

                // close the dialog and leave the veto list
                this.Close();
            }
            catch
            {
                // Any exception in these steps releases the file number and leaves the dialog
                // open.
                Commands.unLockIso();
            }
        }

        private void buttonHelpClick(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            InvokeHelp();
        }

        #endregion
    }
}
