namespace Autodesk.ProcessPower.IsoConfigurator
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using Autodesk.ProcessPower.PnP3dIsoUI;
    using Autodesk.ProcessPower.PnPProjectSetup;
    using Autodesk.ProcessPower.ProjectManagerUI;
    using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;

    /// <summary>
    /// Interaction logic for ConfiguratorWindow.xaml
    /// </summary>
    public partial class ConfiguratorWindow : Window
    {

        #region Constants
        public const string CONFIGURATORFILE = "IsometricConfiguratorContent.xml";
        public const string CONFIGURATORIMAGEPATH = @"pack://application:,,,/PnP3dProjectManagerUI;component/Resources/";
        private const string PNP_TOPIC_ID_CONFIGURATOR_DIALOG = "CreateIsoStyleDialog";
        #endregion

        #region Public Variables

        /// <summary>
        /// Static, so the current page survives between windows; ClearCache resets it to TitleBlock
        /// each time a window is constructed.
        /// </summary>
        public static ConfigType CurrentType = ConfigType.TitleBlock;
        /// <summary>
        /// One default option per ConfigType, keyed by type. It is static and shared by every
        /// window, and ClearCache empties it at construction.
        /// </summary>
        public static SelectedItemsDictionary SelectedItems = new SelectedItemsDictionary();
        /// <summary>
        /// These are the defaults picked for the project's units, in the order of the configuration
        /// types. The list is rebuilt together with SelectedItems.
        /// </summary>
        public static List<InterviewOption> DefaultOptions = new List<InterviewOption>();
        #endregion

        #region Private Variables
        private Configurator m_configurator = null;
        private string m_strStyleName = string.Empty;
        private UnitType m_unitType = UnitType.Both;
        private bool bIsSpoolDwg = false;
        #endregion

        #region Constructor

        /// <summary>
        /// constructor, initializes the configurator for the given style
        /// </summary>
        public ConfiguratorWindow(string strStyleName, bool bIsSpool)
        {
            // This must run first, because the named controls used below (buttons, circles) exist
            // only after InitializeComponent.
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            this.m_unitType = GetUnitTypeFromUnitValue();

            // Initialize the configuration file
            this.InitializeConfiguration();

            // Initialize the selected item dictionary
            this.InitializeSelectedItemDictionary();

            // This is set before IntializeCurrentConfigurator because that method reads
            // bIsSpoolDwg to choose the spool style name format.
            this.bIsSpoolDwg = bIsSpool;
            // Set the default display for the first page
            this.IntializeCurrentConfigurator(CurrentType, strStyleName);
            // This keeps the undecorated name for writing and saving; only the displayed name gets
            // the spool format.
            this.m_strStyleName = strStyleName;

            // The shared data context is static, so the theme is refreshed for every new window.
            ConfiguratorUI.Data.UpdateTheme();

            // Focus starts on Confirm, so pressing Enter accepts the defaults.
            this.InitalizeDefaultUILook();
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// window_KeyUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // F1 opens the same help topic as the Help button.
            if (e.Key == Key.F1)
            {
                HelpHookup.InvokeHelp(PNP_TOPIC_ID_CONFIGURATOR_DIALOG);
            }
            else if (e.Key == Key.Escape)
            {
                // Setting DialogResult closes the window as a cancel, without CommitChanges.
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// Called when Button_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Previous_Click(object sender, RoutedEventArgs e)
        {
            // get Index from ConfiguratorType
            int nIndex = this.GetIndexOfConfiguratorType(CurrentType);

            // check valid
            if (!this.IsCurrentTypeIndexValid(nIndex))
            {
                return;
            }

            // get Configurator Type according to Index
            ConfiguratorType previousType = this.GetPreviousConfiguratorType(CurrentType);

            // if the configurator type is null, skip
            if (previousType == null)
            {
                return;
            }

            // update current type
            CurrentType = previousType.Type;

            // update items
            this.UpdateItems(previousType);

            // Update the enable status of buttons
            this.UpdateEnableStatusOfButtons(CurrentType);
            this.UpdateEnableStatusForOptionNavigatorButtons();
        }

        /// <summary>
        /// Called when Button_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Next_Click(object sender, RoutedEventArgs e)
        {
            // get Index from ConfiguratorType
            int nIndex = this.GetIndexOfConfiguratorType(CurrentType);

            // check valid
            if (!this.IsCurrentTypeIndexValid(nIndex))
            {
                return;
            }

            // get Configurator Type according to Index
            ConfiguratorType nextType = this.GetNextConfiguratorType(CurrentType);

            // if the configurator type is null, skip
            if (nextType == null)
            {
                return;
            }

            // update current type
            CurrentType = nextType.Type;

            // update items
            this.UpdateItems(nextType);

            // Update the enable status of buttons
            this.UpdateEnableStatusOfButtons(CurrentType);
            this.UpdateEnableStatusForOptionNavigatorButtons();
        }

        /// <summary>
        /// Called when Button_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Help_Click(object sender, RoutedEventArgs e)
        {
            // Invoke Help for the dialog
            HelpHookup.InvokeHelp(PNP_TOPIC_ID_CONFIGURATOR_DIALOG);
        }

        /// <summary>
        /// Called when Cancel Button_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // users hit cancel why bother to commit
            this.DialogResult = false;
        }

        /// <summary>
        /// Called when Button_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // commit changes
            CommitChanges();

            // Set dialog result
            this.DialogResult = true;
        }

        /// <summary>
        /// called when an Ellipse is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FirstContextCircle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.UpdateConfiguratorWhenCircleClicked(0, e);
        }

        /// <summary>
        /// Called when an Ellipse is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SecondContextCircle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.UpdateConfiguratorWhenCircleClicked(1, e);
        }

        /// <summary>
        /// Called when an Ellipse is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThirdContextCircle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.UpdateConfiguratorWhenCircleClicked(2, e);
        }

        /// <summary>
        /// Called when an Ellipse is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FourthContextCircle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.UpdateConfiguratorWhenCircleClicked(3, e);
        }

        /// <summary>
        /// Called when an Ellipse is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FifthContextCircle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.UpdateConfiguratorWhenCircleClicked(4, e);
        }

        /// <summary>
        /// Called when an Ellipse is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SixthContextCircle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.UpdateConfiguratorWhenCircleClicked(5, e);
        }

        /// <summary>
        /// Called when an Ellipse is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SeventhConextCircle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.UpdateConfiguratorWhenCircleClicked(6, e);
        }

        /// <summary>
        /// Called when Button_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_NextOption_Click(object sender, RoutedEventArgs e)
        {
            // get current option index
            int nCurrentOptionIndex = this.GetCurrentOptionIndex();

            // check valid
            if (nCurrentOptionIndex == -1)
            {
                return;
            }

            // get current items
            Collection<InterviewOption> CurrentItems = ConfiguratorUI.Data.CurrentItems;

            // get the count
            int nCurrentItemsCount = CurrentItems.Count;

            // check if it is possible
            if (nCurrentOptionIndex < nCurrentItemsCount)
            {
                // get next interview option index
                int nTargetInterviewOptionIndex = nCurrentOptionIndex + 1;

                // navigate to the next interview option
                InterviewOption nextInterviewOption = CurrentItems[nTargetInterviewOptionIndex];
                // Changing CurrentItem alone does not refresh the shown details;
                // UpdateCurrentItemInfo follows for that.
                ConfiguratorUI.Data.CurrentItem = nextInterviewOption;

                // update current information
                ConfiguratorUI.Data.UpdateCurrentItemInfo();
                // update tag
                this.btn_NextOption.Tag = nextInterviewOption.GroupType;
            }

            // update enable status for option buttons
            this.UpdateEnableStatusForOptionNavigatorButtons();
        }

        /// <summary>
        /// Called when Button_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_PreviousOption_Click(object sender, RoutedEventArgs e)
        {
            // get current option index
            int nCurrentOptionIndex = this.GetCurrentOptionIndex();

            // check valid
            if (nCurrentOptionIndex == -1)
            {
                return;
            }

            // get current items
            Collection<InterviewOption> CurrentItems = ConfiguratorUI.Data.CurrentItems;

            // get the count
            int nCurrentItemsCount = CurrentItems.Count;

            // check if it is possible (0 is the minimum index)
            if (nCurrentOptionIndex > 0)
            {
                // get previous interview option index
                int nTargetInterviewOptionIndex = nCurrentOptionIndex - 1;

                // navigate to the previous interview option
                InterviewOption previousInterviewOption = CurrentItems[nTargetInterviewOptionIndex];
                // This is the same refresh order as in NextOption: set the item, then update its
                // info.
                ConfiguratorUI.Data.CurrentItem = previousInterviewOption;

                // update current information
                ConfiguratorUI.Data.UpdateCurrentItemInfo();
                // update tag
                this.btn_PreviousOption.Tag = previousInterviewOption.GroupType;
            }

            // update enable status for option buttons
            this.UpdateEnableStatusForOptionNavigatorButtons();
        }

        /// <summary>
        /// called when confirm to apply all the changes to settings
        /// </summary>
        private void CommitChanges()
        {
            // write to the settings
            ConfiguratorUtils.WriteSettings(m_strStyleName, m_unitType, bIsSpoolDwg);
            // commit the data into isosettings file
            if (PnPIsoSettingsAccess.IsoSettingsManager != null)
            {
                // WriteSettings runs first, so SaveIsoSettings persists the values just written.
                // Without a settings manager, nothing is saved to the style file.
                PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings(m_strStyleName);
            }
        }

        /// <summary>
        /// Clear cached data
        /// </summary>
        private void ClearCache()
        {
            // The static state is reset to the first page and empty selections, so a new window
            // never shows the previous window's choices.
            CurrentType = ConfigType.TitleBlock;

            if (SelectedItems != null)
            {
                SelectedItems.Clear();
            }

            if (DefaultOptions != null)
            {
                DefaultOptions.Clear();
            }

        }

        /// <summary>
        /// Initials the default UI look and feel
        /// </summary>
        private void InitalizeDefaultUILook()
        {
            // set the default focus
            this.btn_Confirm.Focus();
        }

        /// <summary>
        /// Initialize the configuration file
        /// </summary>
        private void InitializeConfiguration()
        {
            // get the file name
            string strFileName = Path.Combine(ConfiguratorUtils.GetConfigurationResourcePath(), CONFIGURATORFILE);

            // get the configurator instance
            Configurator configurator = this.GetConfiguratorInstance(strFileName);

            // If the configuration file cannot be read, m_configurator stays null. Every later
            // lookup then returns -1, null or 0, and navigation stays inert.
            if (configurator == null)
            {
                return;
            }

            // set the private member
            m_configurator = configurator;

        }

        /// <summary>
        /// Initializes the current configurator
        /// </summary>
        /// <param name="type"></param>
        private void IntializeCurrentConfigurator(ConfigType type, string strStyleName)
        {
            // update contexts
            this.UpdateContexts();

            // The current type is set before UpdateItems and before the button updates, since
            // those read the current page index.
            CurrentType = type;

            // update items
            this.UpdateItems(type);

            // update the style name

            if (bIsSpoolDwg == true)
                strStyleName = string.Format(LocalResources.IDS_ISO_SPOOLEXT, strStyleName);
            // The spool format is applied only to the displayed name.
            ConfiguratorUI.Data.UpdateStyleName(strStyleName);

            // Update the enable status of buttons
            this.UpdateEnableStatusOfButtons(CurrentType);
            this.UpdateEnableStatusForOptionNavigatorButtons();
        }

        /// <summary>
        /// Initialize the selected item dictionary
        /// </summary>
        private void InitializeSelectedItemDictionary()
        {
            // clear
            this.ClearCache();

            // get configurator types
            if (m_configurator == null)
            {
                // Without a configurator, SelectedItems and DefaultOptions stay empty after the
                // clear above.
                return;
            }
            Collection<ConfiguratorType> configTypes = m_configurator.ConfiguratorTypes;

            if (configTypes == null || configTypes.Count <= 0)
            {
                return;
            }

            // Types with no default for the project's units get no entry. SelectedItems can
            // therefore have fewer entries than there are types.
            foreach(ConfiguratorType configType in configTypes)
            {
                // get the default option
                InterviewOption defaultOption = this.GetDefaultOption(configType);

                // if the default option is not null, add it into the collection
                if (defaultOption != null)
                {
                    // Dictionary.Add throws if the configuration file lists the same ConfigType
                    // twice.
                    SelectedItems.Add(configType.Type, defaultOption);
                    DefaultOptions.Add(defaultOption);
                }
            }
        }

        /// <summary>
        /// Get the default option in a configurator type
        /// </summary>
        /// <param name="configType"></param>
        /// <returns></returns>
        private InterviewOption GetDefaultOption(ConfiguratorType configType)
        {
            // check valid
            if (configType == null)
            {
                return null;
            }

            // get the unit types
            Collection<IsoUnitType> unitTypes = configType.UnitTypes;

            // check valid
            if (unitTypes == null || unitTypes.Count <= 0)
            {
                return null;
            }

            InterviewOption result = null;

            // find the first default interview option
            foreach(IsoUnitType unitType in unitTypes)
            {
                // Only the first unit block that matches is used, whether it is for the project's
                // units or for Both. Its default is taken even if it is null, and later blocks are
                // not tried.
                if (unitType.UnitType == m_unitType || unitType.UnitType == UnitType.Both)
                {
                    // m_unitType must be set before this runs. The constructor sets it ahead of
                    // InitializeSelectedItemDictionary.
                    result = GetDefaultOption( unitType.InterviewOptions);
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the default option from Interview Option collection
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        private InterviewOption GetDefaultOption(Collection<InterviewOption> options)
        {
            if (options == null || options.Count <= 0)
            {
                return null;
            }

            InterviewOption result = null;
            foreach(InterviewOption option in options)
            {
                // The first option marked IsDefault wins. If none is marked, the result is null.
                if (option.IsDefault)
                {
                    result = option;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the configurator instance from the configurator file
        /// if the file name is not valid, return null
        /// </summary>
        /// <param name="strFileName"></param>
        private Configurator GetConfiguratorInstance(string strFileName)
        {
            // if the file name is not valid, return null
            if (string.IsNullOrEmpty(strFileName))
            {
                return null;
            }

            // create a configurator based on file name
            Configurator result = Configurator.FromXmlFile(strFileName);

            return result;
        }

        /// <summary>
        /// Update contexts
        /// </summary>
        private void UpdateContexts()
        {
            // get all context tooltips
            StringCollection contextTooltips = this.GetAllContextTooltips();

            // modify context tooltips
            ConfiguratorUI.Data.UpdateAllContextTooltips(contextTooltips);

        }

        /// <summary>
        /// Get all context tooltips
        /// </summary>
        private StringCollection GetAllContextTooltips()
        {
            // check valid
            if (m_configurator == null)
            {
                return null;
            }

            Collection<ConfiguratorType> configTypes = m_configurator.ConfiguratorTypes;

            if (configTypes == null || configTypes.Count <= 0)
            {
                return null;
            }

            StringCollection result = new StringCollection();

            foreach(ConfiguratorType configType in configTypes)
            {
                // There is one tooltip per type, in file order, so tooltip index N matches the
                // circle and page index N.
                result.Add(configType.Name);
            }

            return result;
        }

        /// <summary>
        /// Update Items
        /// </summary>
        /// <param name="type"></param>
        private void UpdateItems(ConfigType type)
        {
            // get configurator type from config type
            ConfiguratorType configType = this.GetConfiguratorType(type);

            if (configType == null)
            {
                return;
            }

            // Types absent from the configuration leave the displayed items unchanged.
            this.UpdateItems(configType);
        }

        /// <summary>
        /// Update Items
        /// </summary>
        /// <param name="configType"></param>
        private void UpdateItems(ConfiguratorType configType)
        {            
            // get total number of contexts
            int nTotalCounts = this.GetConfiguratorContextCount();

            // get the index of configuratorType
            int nIndex = this.GetIndexOfConfiguratorType(configType.Type);

            // update unit type
            ConfiguratorUI.Data.UpdateUnitType(this.m_unitType);
            // update items
            ConfiguratorUI.Data.UpdateItems(configType, nTotalCounts, nIndex);
        }

        /// <summary>
        /// Update the enable status of two buttons
        /// </summary>
        /// <param name="type"></param>
        private void UpdateEnableStatusOfButtons(ConfigType type)
        {
            // Both buttons keep their last state when the index is invalid, because each method
            // returns early.
            this.UpdateEnableStatusForNextButton(type);
            this.UpdateEnableStatusForPreviousButton(type);
        }

        /// <summary>
        /// UpdateEnableStatusForNextButton
        /// </summary>
        /// <param name="type"></param>
        private void UpdateEnableStatusForNextButton(ConfigType type)
        {
            // get Index from ConfiguratorType
            int nIndex = this.GetIndexOfConfiguratorType(type);

            // check valid
            if (!this.IsCurrentTypeIndexValid(nIndex))
            {
                return;
            }

            // get total counts
            int nTotalCoutns = this.GetConfiguratorContextCount();

            // check the scenario
            if (nIndex == nTotalCoutns - 1)
            {
                // set the false status
                this.btn_Next.IsEnabled = false;
                // On the last page, Next is disabled. For example, with 7 types, index 6 disables
                // it.
                return;
            }

            this.btn_Next.IsEnabled = true;
        }

        /// <summary>
        /// UpdateEnableStatusForPreviousButton
        /// </summary>
        /// <param name="type"></param>
        private void UpdateEnableStatusForPreviousButton(ConfigType type)
        {
            // get Index from ConfiguratorType
            int nIndex = this.GetIndexOfConfiguratorType(type);

            // check valid
            if (!this.IsCurrentTypeIndexValid(nIndex))
            {
                return;
            }

            // check the scenario
            if (nIndex == 0)
            {
                // set the false status
                this.btn_Previous.IsEnabled = false;
                // On the first page, Previous is disabled.
                return;
            }

            this.btn_Previous.IsEnabled = true;
        }

        /// <summary>
        /// Update enable status of two buttons which navigate the interview options
        /// </summary>
        private void UpdateEnableStatusForOptionNavigatorButtons()
        {
            this.UpdateEnableStatusForNextOptionButton();
            this.UpdateEnableStatusForPreviousOptionButton();
        }

        /// <summary>
        /// Update enable status of next option button
        /// </summary>
        private void UpdateEnableStatusForNextOptionButton()
        {
            // get total number of options
            int nOptionCount = this.GetOptionCount();

            // check valid
            if (nOptionCount <= 0)
            {
                // With no options, both option navigators are disabled.
                this.btn_NextOption.IsEnabled = false;
                return;
            }

            // get the index
            int nOptionIndex = this.GetCurrentOptionIndex();

            // check valid
            if (nOptionIndex == -1)
            {
                // If the current item is not in the list (index -1), navigation is disabled rather
                // than guessed.
                this.btn_NextOption.IsEnabled = false;
                return;
            }

            // if the current interview option is the last one
            if (nOptionIndex == nOptionCount - 1)
            {
                // The last option disables Next. For example, with 4 options, index 3 disables it.
                this.btn_NextOption.IsEnabled = false;
                return;
            }

            this.btn_NextOption.IsEnabled = true;
        }

        /// <summary>
        /// Update enable status of previous option button
        /// </summary>
        private void UpdateEnableStatusForPreviousOptionButton()
        {
            // get total number of options
            int nOptionCount = this.GetOptionCount();

            // check valid
            if (nOptionCount <= 0)
            {
                this.btn_PreviousOption.IsEnabled = false;
                return;
            }

            // get the index
            int nOptionIndex = this.GetCurrentOptionIndex();

            // check valid
            if (nOptionIndex == -1)
            {
                this.btn_PreviousOption.IsEnabled = false;
                return;
            }

            // if the current interview option is the first one
            if (nOptionIndex == 0)
            {
                // At index 0 there is no earlier option, so Previous is disabled.
                this.btn_PreviousOption.IsEnabled = false;
                return;
            }

            this.btn_PreviousOption.IsEnabled = true;
        }

        /// <summary>
        /// Get the count of options
        /// </summary>
        /// <returns></returns>
        private int GetOptionCount()
        {
            // get current items
            Collection<InterviewOption> currentItems = ConfiguratorUI.Data.CurrentItems;

            // check valid
            if (currentItems == null)
            {
                return 0;
            }

            return currentItems.Count;
        }

        /// <summary>
        /// Get the index of current interview option
        /// </summary>
        /// <returns></returns>
        private int GetCurrentOptionIndex()
        {
            // get the current items
            Collection<InterviewOption> currentItems = ConfiguratorUI.Data.CurrentItems;
            // get the current item
            InterviewOption currentItem = ConfiguratorUI.Data.CurrentItem;

            // check valid
            if (currentItems == null || currentItems.Count <= 0 || currentItem == null)
            {
                // -1 means there is no usable current option. All callers treat it as "disable, do
                // nothing".
                return -1;
            }

            if (currentItems.Contains(currentItem) == false)
            {
                return -1;
            }

            return currentItems.IndexOf(currentItem);
        }

        /// <summary>
        /// Get the configurator type according to config type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private ConfiguratorType GetConfiguratorType(ConfigType type)
        {
            // get configurator types from configurator
            Collection<ConfiguratorType> configTypes = this.GetConfiguratorTypes();

            // check the validation
            if (configTypes == null || configTypes.Count <= 0)
            {
                return null;
            }

            foreach(ConfiguratorType configType in configTypes)
            {
                // if configured type equals configType, return the type
                if (type == configType.Type)
                {
                    return configType;
                }
            }

            return null;
        }

        /// <summary>
        /// Get the index of ConfiguratorType
        /// </summary>
        /// <param name="type"></param>
        private int GetIndexOfConfiguratorType(ConfigType type)
        {
            // get ConfiguratorType
            ConfiguratorType configType = this.GetConfiguratorType(type);

            // if configure type is null, return -1
            if (configType == null)
            {
                return -1;
            }

            // This relies on m_configurator being non-null, which GetConfiguratorType returning a
            // type guarantees.
            return m_configurator.ConfiguratorTypes.IndexOf(configType);
        }

        /// <summary>
        /// Get ConfigType according to index
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        private ConfiguratorType GetConfiguratorTypeFromIndex(int nIndex)
        {
            // check valid
            if (nIndex == -1)
            {
                // -1 is the only negative index checked here. Previous from page 0 yields -1 and
                // returns null, so navigation stops.
                return null;
            }

            // get Configurator Types
            Collection<ConfiguratorType> configTypes = this.GetConfiguratorTypes();

            if (configTypes == null || configTypes.Count <= 0)
            {
                return null;
            }

            // get total counts
            int nTotalCounts = configTypes.Count;

            // check valid
            if (nIndex > nTotalCounts - 1)
            {
                // Indexes past the end yield null. Next from the last page stops this way.
                return null;
            }

            // get the ConfigType according to nIndex
            return configTypes[nIndex];

        }

        /// <summary>
        /// If the index of current type is valid
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        private bool IsCurrentTypeIndexValid(int nIndex)
        {
            // check valid
            if (nIndex == -1)
            {
                return false;
            }

            // get total number of contexts
            int nTotalCounts = this.GetConfiguratorContextCount();

            // The index must lie in 0..count-1. An empty or missing configuration makes every
            // index invalid.
            if (nTotalCounts <= 0 || nIndex > nTotalCounts - 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get configurator context count
        /// </summary>
        /// <returns></returns>
        private int GetConfiguratorContextCount()
        {
            // get Configurator Types
            Collection<ConfiguratorType> configTypes = this.GetConfiguratorTypes();

            if (configTypes == null || configTypes.Count <= 0)
            {
                return 0;
            }

            // get total counts
            return configTypes.Count;
        }


        /// <summary>
        /// Get Configurator Types
        /// </summary>
        /// <returns></returns>
        private Collection<ConfiguratorType> GetConfiguratorTypes()
        {
            // check valid
            if (m_configurator == null)
            {
                return null;
            }

            return m_configurator.ConfiguratorTypes;
        }

        /// <summary>
        /// Get the next configurator type
        /// </summary>
        /// <param name="curType"></param>
        /// <returns></returns>
        private ConfiguratorType GetNextConfiguratorType(ConfigType curType)
        {
            // For an unknown current type, -1 is returned before any increment, so index 0 is
            // never reached by mistake.
            int nNextTypeIndex = this.GetIndexOfConfiguratorType(curType);

            if (nNextTypeIndex == -1)
            {
                return null;
            }

            // The step is one page forward. Bounds are checked in GetConfiguratorTypeFromIndex.
            nNextTypeIndex++;

            return this.GetConfiguratorTypeFromIndex(nNextTypeIndex);
        }

        /// <summary>
        /// Get previous configurator type
        /// </summary>
        /// <param name="curType"></param>
        /// <returns></returns>
        private ConfiguratorType GetPreviousConfiguratorType(ConfigType curType)
        {
            // An unknown current type returns null here, before any decrement.
            int nPreviousTypeIndex = this.GetIndexOfConfiguratorType(curType);

            if (nPreviousTypeIndex == -1)
            {
                return null;
            }

            // From index 0 this gives -1, which GetConfiguratorTypeFromIndex rejects.
            nPreviousTypeIndex--;

            return this.GetConfiguratorTypeFromIndex(nPreviousTypeIndex);
        }

        /// <summary>
        /// Update configuration type
        /// </summary>
        /// <param name="nIndex"></param>
        /// <param name="e"></param>
        private void UpdateConfiguratorWhenCircleClicked(int nIndex, MouseButtonEventArgs e)
        {
            // check valid
            if (!this.IsValidClick(e, nIndex))
            {
                // Clicks other than a left press, and clicks on the page already shown, change
                // nothing.
                return;
            }
            // get Configurator Type
            ConfiguratorType configType = this.GetConfiguratorTypeFromIndex(nIndex);

            // A circle beyond the number of configured types maps to no type and is ignored. There
            // are seven circles, so an eighth type would have no circle.
            if (configType == null)
            {
                return;
            }

            // update current type
            CurrentType = configType.Type;

            // update items
            this.UpdateItems(configType);

            // Update the enable status of buttons
            this.UpdateEnableStatusOfButtons(CurrentType);
            this.UpdateEnableStatusForOptionNavigatorButtons();

        }

        /// <summary>
        /// checks if the circle has a valid click
        /// </summary>
        /// <param name="e"></param>
        /// <param name="nClickedCircleIndex"></param>
        /// <returns></returns>
        private bool IsValidClick(MouseButtonEventArgs e, int nClickedCircleIndex)
        {
            // If the left button is not clicked or the nClickedCircleIndex is invalid, return false
            if (e.LeftButton != MouseButtonState.Pressed || nClickedCircleIndex == -1)
            {
                // Only a left-button press counts as a click on a circle.
                return false;
            }

            // get current index
            int nCurrentIndex = this.GetIndexOfConfiguratorType(CurrentType);

            // check valid
            if (nCurrentIndex == -1)
            {
                return false;
            }

            // if the clicked circle is the current context, it is also invalid
            if (nCurrentIndex == nClickedCircleIndex)
            {
                // Re-selecting the current page is ignored, so its items are not reloaded.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get UnitType Enum value from UnitValue enum value
        /// </summary>
        /// <returns></returns>
        private UnitType GetUnitTypeFromUnitValue()
        {
            // Any project that is not imperial is treated as metric. Both is never returned here.
            if (PnP3dUtils.IsImperialProject())
            {
                return UnitType.Imperial;
            }
            else
            {
                return UnitType.Metric;
            }
        }

        /// <summary>
        /// Collect the input options
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Confirm_ClickForCollectCIPOptions(object sender, RoutedEventArgs e)
        {
            // The path is stored in the Confirm button's Tag for the usage-data handlers to read.
            string path = PnPIsoFilePathsManager.GetIsoConfigFilePath(m_strStyleName); // get the config file path

            btn_Confirm.Tag = path; // save the path
            foreach (var kv in SelectedItems)
            {
                var record = kv.Value;
                // Entries with a null option are not recorded.
                if (record != null)
                {
                    // Each selected option is recorded under its category name. The record
                    // reflects SelectedItems at the time of confirming.
                    PnP3dCIPIsometric.GetInstance().ConfigratorOptionsRecord(kv.Key.ToString(), kv.Value.Option.ToString());
                }
            }

        }

        private void btn_Cancel_ClickForCollectCIPOptions(object sender, RoutedEventArgs e)
        {
            // This may be -1 when no current option exists. It is recorded as is.
            int index = GetCurrentOptionIndex(); // get the current option index
            PnP3dCIPIsometric.GetInstance().ConfigratorOptionsRecordForCancel(CurrentType.ToString(), index.ToString());
        }


        /// <summary>
        /// These handlers are added at load time, after the XAML handlers, so they run after them
        /// on the same click. On Confirm, they run after CommitChanges and the DialogResult
        /// assignment.
        /// </summary>
        private void attachCIPMethods()
        {
            // Confirm records the selected options first, then the common data added below.
            btn_Confirm.Click += btn_Confirm_ClickForCollectCIPOptions;
            RoutedEventHandler collectCommonDrawingData = PnP3dCIPIsometric.GetInstance().CollectConfiguratorCommonCIPData;
            // The common data is recorded before the cancel-specific record.
            btn_Cancel.Click += collectCommonDrawingData;
            btn_Cancel.Click += btn_Cancel_ClickForCollectCIPOptions;
            btn_Confirm.Click += collectCommonDrawingData;
            btn_Help.Click += collectCommonDrawingData;
            // Option navigation records only common data, not the option chosen.
            btn_NextOption.Click += PnP3dCIPIsometric.GetInstance().CollectConfiguratorCommonCIPData;
            btn_PreviousOption.Click += PnP3dCIPIsometric.GetInstance().CollectConfiguratorCommonCIPData;
        }

        /// <summary>
        /// Usage handlers are attached only when recording is enabled. Otherwise the buttons run
        /// only their XAML handlers.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (PnP3dCIPIsometric.IsIsometricCIPEnabled())
                attachCIPMethods();
        }

        #endregion
    }

    /// <summary>
    /// SelectedItemsDictionary
    /// </summary>
    public class SelectedItemsDictionary : Dictionary<ConfigType, InterviewOption>
    {
    }

    /// <summary>
    /// This holds the single shared data context for the dialog UI. It is static, so all windows
    /// use the same instance and its state.
    /// </summary>
    public class ConfiguratorUI
    {
        #region Public Variables & Functions

        /// <summary>
        /// This is created once per process. The constructor refreshes its theme, and every
        /// navigation step updates its items.
        /// </summary>
        public static ConfiguratorDataContext Data = new ConfiguratorDataContext();

        #endregion
    }
}
