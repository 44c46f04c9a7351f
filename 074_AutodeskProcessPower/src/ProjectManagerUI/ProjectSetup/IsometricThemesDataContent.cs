using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PnPHIGControls;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// What a theme page (default, override or branch piping) shows: its kind, title and tooltip, the theme list and the
    /// selected row.
    /// </summary>
    public class IsometricThemesDataContent : INotifyPropertyChanged
    {
        private ThemeUIType m_type;
        private int m_selectedIndex;
        private ObservableCollection<ThemeData> m_enableThemes = new ObservableCollection<ThemeData>();

        public ThemeUIType Type
        {
            get => m_type;
            set { m_type = value; NotifyPropertyChanged(); }
        }

        public string ThemeTitle { get; set; }

        public string ThemeTooltipInforamtion { get; set; }

        public ObservableCollection<ThemeData> EnableThemes
        {
            get => m_enableThemes;
            set { m_enableThemes = value; NotifyPropertyChanged(); }
        }

        public int SelectedIndex
        {
            get => m_selectedIndex;
            set { m_selectedIndex = value; NotifyPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One theme (an iso config) as the theme page edits it: its switches, symbol scale, filter and, for fitting-to-fitting
    /// and vent/drain themes, the start/end/contains filters and the counts. Save writes it back to the config.
    /// </summary>
    public class ThemeData : INotifyPropertyChanged
    {
        private bool m_enabled;
        private bool m_dimensionEnabled;

        public PnPIsoTypeSettings PnPIsoTypeSettings { get; set; }
        public string IsoConfigName { get; set; }
        public bool IsNotDefault { get; set; }
        public bool Initialized { get; set; }

        public bool Enabled
        {
            get => m_enabled;
            set { m_enabled = value; NotifyPropertyChanged(); }
        }

        public string Filter { get; set; }
        public double? SymbolScale { get; set; }
        public bool AnnotationEnabled { get; set; }

        public bool DimensionEnabled
        {
            get => m_dimensionEnabled;
            set { m_dimensionEnabled = value; NotifyPropertyChanged(); }
        }

        public bool ReportEnabled { get; set; }
        public bool ElbowTeeMakeupDimensionEnabled { get; set; }
        public string StartsWith { get; set; }
        public string EndsWith { get; set; }
        public string Contains { get; set; }
        public string ContainsOnly { get; set; }
        public string NotContains { get; set; }
        public int MaxNumberComponents { get; set; }
        public int MaxNumberPipes { get; set; }
        public bool IsFitting2Fittion { get; set; }
        public string ConnectionSize { get; set; }
        public string ExistingStatus { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A root of the theme page's settings: its display name and the settings rows shown under it.
    /// </summary>
    public class EnableTreeViewRoot
    {
        public string DisplayName { get; set; }
        public List<DisplaySetting> Settings { get; set; } = new List<DisplaySetting>();
    }
}
