/*
 * Holds the state that the configurator window binds to: the current context's name, description
 * and one-based number, the option list for the active unit type, the selected option and its
 * position, the tooltips, and the theme brushes. Each setter and update method stores a field and
 * raises PropertyChanged so bindings refresh. UpdateItems is the main entry point; it loads the
 * texts, the counter and the options, then the selection and its position, in that order. Every
 * change to CurrentItem is written into the static ConfiguratorWindow.SelectedItems dictionary
 * under ConfiguratorWindow.CurrentType. That dictionary is read back later to restore a selection
 * when a context is shown again.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Windows;
using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Media;

namespace Autodesk.ProcessPower.IsoConfigurator
{
    public class ConfiguratorDataContext : INotifyPropertyChanged
    {
        /// <summary>
        /// These names are passed to NotifyPropertyChanged and must match the public property names
        /// exactly, or bindings on those properties will not refresh; CurrentItemPropertyName is
        /// also the name the internal handler filters on.
        /// </summary>
        private static string CurrentItemPropertyName = "CurrentItem";
        private static string CurrentItemsPropertyName = "CurrentItems";
        private static string CurrentContextNumberPropertyName = "CurrentContextNumber";
        private static string ContextNamePropertyName = "ContextName";
        private static string DescriptionPropertyName = "Description";
        private static string StyleNamePropertyName = "StyleName";
        private static string ContextTooltipsPropertyName = "ContextTooltips";
        private static string CurrentOptionNumberPropertyName = "CurrentOptionNumber";
        private static string OptionNumbersPropertyName = "OptionNumbers";
        /// <summary>
        /// Name of the AutoCAD system variable read by IsDarkTheme, not a bindable property.
        /// </summary>
        private static string SystemVariable_ColorTheme = "ColorTheme";
        private static string ButtonHighlightBrushPropertyName = "ButtonHighlightBrush";
        private static string BorderBrushPropertyName = "BorderBrush";

        #region Member data
        Collection<InterviewOption> m_currentItems;
        InterviewOption m_currentItem;
        int m_nCurrentContextNumber;
        string m_strDescription;
        string m_strStyleName;
        string m_strCurrentOptionNumber;
        string m_strOptionNumbers;
        StringCollection m_strContextTooltips;
        string m_strContextName;
        /// <summary>
        /// Captured once in the constructor; UpdateTheme reuses this object and only rereads the
        /// system variable.
        /// </summary>
        PaletteTheme m_currentTheme;
        Brush m_buttonHighlightBrush;
        Brush m_borderBrush;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the event to a local first so a handler removed between the null check and the
        /// call does not cause a null invocation.
        /// </summary>
        protected internal void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Properties
        public Brush ButtonHighlightBrush
        {
            get
            {
                return m_buttonHighlightBrush;
            }

            set
            {
                m_buttonHighlightBrush = value;
                NotifyPropertyChanged(ButtonHighlightBrushPropertyName);
            }
        }
        public Brush BorderBrush
        {
            get
            {
                return m_borderBrush;
            }

            set
            {
                m_borderBrush = value;
                NotifyPropertyChanged(BorderBrushPropertyName);
            }
        }
        public string OptionNumbers
        {
            get
            {
                return m_strOptionNumbers;
            }

            set
            {
                m_strOptionNumbers = value;
                NotifyPropertyChanged(OptionNumbersPropertyName);
            }
        }

        public string CurrentOptionNumber
        {
            get
            {
                return m_strCurrentOptionNumber;
            }

            set
            {
                m_strCurrentOptionNumber = value;
                NotifyPropertyChanged(CurrentOptionNumberPropertyName);
            }
        }

        public StringCollection ContextTooltips
        {
            get
            {
                return m_strContextTooltips;
            }

            set
            {
                m_strContextTooltips = value;
                NotifyPropertyChanged(ContextTooltipsPropertyName);
            }
        }

        public string ContextName
        {
            get
            {
                return m_strContextName;
            }

            set
            {
                m_strContextName = value;
                NotifyPropertyChanged(ContextNamePropertyName);
            }
        }

        /// <summary>
        /// Assigning here raises CurrentItem, which the constructor's own handler turns into a
        /// write to the shared selection cache.
        /// </summary>
        public InterviewOption CurrentItem
        {
            get
            {
                return m_currentItem;
            }

            set
            {
                m_currentItem = value;
                NotifyPropertyChanged(CurrentItemPropertyName);
            }
        }

        public Collection<InterviewOption> CurrentItems
        {
            get
            {
                return m_currentItems;
            }

            set
            {
                m_currentItems = value;
                NotifyPropertyChanged(CurrentItemsPropertyName);
            }
        }

        public int CurrentContextNumber
        {
            get
            {
                return m_nCurrentContextNumber;
            }

            set
            {
                m_nCurrentContextNumber = value;
                NotifyPropertyChanged(CurrentContextNumberPropertyName);
            }
        }

        public string Description
        {
            get
            {
                return m_strDescription;
            }

            set
            {
                m_strDescription = value;
                NotifyPropertyChanged(DescriptionPropertyName);
            }
        }

        public string StyleName
        {
            get
            {
                return m_strStyleName;
            }

            set
            {
                m_strStyleName = value;
                NotifyPropertyChanged(StyleNamePropertyName);
            }
        } 
        #endregion

        /// <summary>
        /// Starts as Both; UpdateUnitType changes it without raising any notification, so the new
        /// unit only applies at the next UpdateOptionItems or UpdateItems call.
        /// </summary>
        UnitType m_unitType = UnitType.Both;

        #region Constructor
        public ConfiguratorDataContext()
        {
            m_currentItems = null;
            m_currentItem = null;
            m_strContextTooltips = null;
            m_strContextName = string.Empty;
            m_strDescription = string.Empty;
            // Context numbers are one-based for display, so 1 is the first context.
            m_nCurrentContextNumber = 1;
            m_strStyleName = string.Empty;
            m_strCurrentOptionNumber = string.Empty;
            m_strOptionNumbers = string.Empty;
            // Subscribing its own handler makes every CurrentItem notification, whether from the
            // setter or from UpdateCurrentItem, cache the selection.
            PropertyChanged += new PropertyChangedEventHandler(ConfiguratorDataContext_PropertyChanged);
            m_currentTheme = ThemeManager.PaletteSettings.CurrentTheme;
        }

        private void ConfiguratorDataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores notifications for any other property and ignores null selections, so
            // clearing CurrentItem leaves the cached entry in place.
            if (string.Compare(e.PropertyName, CurrentItemPropertyName, StringComparison.OrdinalIgnoreCase) != 0)
                return;
            if (m_currentItem == null)
                return;
            CacheSelectedOptionToDictionary(m_currentItem);
        }

        private void UpdateButtonHightlightBrush()
        {
            // Starts from the system caption brush; only a dark theme swaps in the palette theme's
            // tab highlight brush.
            m_buttonHighlightBrush = System.Windows.SystemColors.GradientActiveCaptionBrush;
            if (m_currentTheme == null)
                return;
            if (IsDarkTheme())
            {
                m_buttonHighlightBrush = m_currentTheme.TabHighlightBrush;
            }
            NotifyPropertyChanged(ButtonHighlightBrushPropertyName);
        }

        private void UpdateBorderBrush()
        {
            // Black is the fallback when no palette theme exists; with a theme the tab border
            // brush is used, and on a dark theme it is replaced by a fixed RGB colour.
            m_borderBrush = new SolidColorBrush(System.Windows.Media.Colors.Black);
            if (m_currentTheme == null)
                return;
            m_borderBrush = m_currentTheme.TabBorderBrush;
            if (IsDarkTheme())
            {
                m_borderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(205, 210, 205));
            }
            NotifyPropertyChanged(BorderBrushPropertyName);
        }

        private bool IsDarkTheme()
        {
            // The system variable is unboxed as short; the value 0 is treated as dark and anything
            // else as light.
            short colorTheme = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(SystemVariable_ColorTheme);
            return colorTheme == 0;
        }
        #endregion

        #region Member functions
        /// <summary>
        /// The entry is keyed by ConfiguratorWindow.CurrentType, not by the option itself, so
        /// CurrentType must already name the shown context when CurrentItem changes; an existing
        /// key is overwritten, a missing one is added, and the dictionary is created on first use.
        /// </summary>
        private void CacheSelectedOptionToDictionary(InterviewOption selectedOption)
        {
            if (ConfiguratorWindow.SelectedItems == null)
            {
                ConfiguratorWindow.SelectedItems = new SelectedItemsDictionary();
            }
            ConfigType configType = ConfiguratorWindow.CurrentType;
            if (ConfiguratorWindow.SelectedItems.ContainsKey(configType) == false)
            {
                ConfiguratorWindow.SelectedItems.Add(configType, selectedOption);
                return;
            }
            ConfiguratorWindow.SelectedItems[configType] = selectedOption;
        }

        public void UpdateOptionItems(ConfiguratorType configuratorType)
        {
            if (configuratorType == null)
                return;
            // A null or empty result leaves the previous CurrentItems untouched, so the list only
            // changes when the matching unit entry actually has options.
            Collection<InterviewOption> options = GetOptionsForCurrentUnit(m_unitType, configuratorType.UnitTypes);
            if (options == null || options.Count <= 0)
                return;
            m_currentItems = options;
            NotifyPropertyChanged(CurrentItemsPropertyName);
        }

        public void UpdateStyleName(string strStyleName)
        {
            m_strStyleName = strStyleName;
            NotifyPropertyChanged(StyleNamePropertyName);
        }

        public void UpdateCurrentItem(ConfiguratorType configType)
        {
            if (configType == null || m_currentItems == null || m_currentItems.Count <= 0)
                return;
            // A null result, or an option absent from the freshly loaded list, leaves CurrentItem
            // as it was; only a cached option that is in the list is restored.
            InterviewOption option = GetCachedOption(configType.Type);
            if (m_currentItems.Contains(option))
            {
                m_currentItem = option;
                NotifyPropertyChanged(CurrentItemPropertyName);
            }
        }

        /// <summary>
        /// Returns the options of the first entry whose unit equals the requested one or is Both.
        /// For example, asking for a unit with entries [other unit, Both] yields the Both entry's
        /// options. If nothing matches, an empty collection is returned rather than null.
        /// </summary>
        private Collection<InterviewOption> GetOptionsForCurrentUnit(UnitType unitType, Collection<IsoUnitType> unitTypes)
        {
            if (unitTypes == null || unitTypes.Count <= 0)
                return null;
            Collection<InterviewOption> options = new Collection<InterviewOption>();
            foreach (var item in unitTypes)
            {
                if (item.UnitType == unitType || item.UnitType == UnitType.Both)
                {
                    options = item.InterviewOptions;
                    break;
                }
            }
            return options;
        }

        private InterviewOption GetCachedOption(ConfigType type)
        {
            // Returns null both when nothing is cached and when this context type has no entry
            // yet.
            SelectedItemsDictionary selectedItemDictionary = ConfiguratorWindow.SelectedItems;
            if (selectedItemDictionary == null || selectedItemDictionary.Count <= 0)
                return null;
            if(!selectedItemDictionary.ContainsKey(type))
                return null;
            return selectedItemDictionary[type];
        }

        private void UpdateContextTexts(ConfiguratorType configType)
        {
            if (configType == null)
                return;
            m_strDescription = configType.Description;
            NotifyPropertyChanged(DescriptionPropertyName);
            m_strContextName = configType.Name;
            NotifyPropertyChanged(ContextNamePropertyName);
        }

        private void UpdateCurrentContext(int nContextCount, int nCurrentContextIndex)
        {
            if (nContextCount <= 0 || nCurrentContextIndex < 0)
                return;
            // Turns the zero-based index into the one-based number shown; for example, index 2 of
            // 5 contexts displays 3. A negative index or a count of zero leaves the old number.
            nCurrentContextIndex++;
            m_nCurrentContextNumber = nCurrentContextIndex;
            NotifyPropertyChanged(CurrentContextNumberPropertyName);
        }

        public void UpdateItems(ConfiguratorType configType, int nContextCount, 
                    int nCurrentContextIndex)
        {
            // Order matters: options must be loaded before UpdateCurrentItem checks membership in
            // them, and the selection must be settled before UpdateCurrentItemInfo computes its
            // position.
            UpdateContextTexts(configType);
            UpdateCurrentContext(nContextCount, nCurrentContextIndex);
            UpdateOptionItems(configType);
            UpdateCurrentItem(configType);
            UpdateCurrentItemInfo();
        }

        public void UpdateAllContextTooltips(StringCollection strTooltips)
        {
            m_strContextTooltips = strTooltips;
            NotifyPropertyChanged(ContextTooltipsPropertyName);
        }

        public void UpdateUnitType(UnitType unitType)
        {
            m_unitType = unitType;
        }

        public void UpdateCurrentItemInfo()
        {
            // Returns without changes when the selection is not in the current list, so the
            // previous counts stay rather than showing a position from a different list.
            if (m_currentItems == null || m_currentItems.Count <= 0 || m_currentItem == null
                || m_currentItems.Contains(m_currentItem) == false)
                return;
            // Both values are strings for display; with 5 options and the selection at index 1,
            // OptionNumbers becomes "5" and CurrentOptionNumber becomes "2".
            m_strOptionNumbers = m_currentItems.Count.ToString();
            NotifyPropertyChanged(OptionNumbersPropertyName);
            var idex = m_currentItems.IndexOf(m_currentItem);
            idex++;
            m_strCurrentOptionNumber = idex.ToString();
            NotifyPropertyChanged(CurrentOptionNumberPropertyName);
        }

        public void UpdateTheme()
        {
            // The highlight and border brushes are recomputed separately, each reading the color
            // theme variable again.
            UpdateButtonHightlightBrush();
            UpdateBorderBrush();
        }
        #endregion
    }
}
