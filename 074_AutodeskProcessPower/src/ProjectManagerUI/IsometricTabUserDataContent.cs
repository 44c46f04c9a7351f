using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnPProjectSetup;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// What an iso setup tab (themes, annotations or dimensions) shows: its name, the iso styles to pick from and the picked
    /// one, the theme picker's entries and the pages.
    /// </summary>
    public class IsometricTabUserDataContent
    {
        public string Name { get; set; }
        public ObservableCollection<AvailableIsoType> AvailableIsoTypes { get; set; }
        public int SelectedAvailableIsoType { get; set; }
        public List<DimensionTheme> DimensionThemes { get; set; }
        public List<UserControl> Tabs { get; set; }
    }

    /// <summary>
    /// An entry of the dimension theme picker: a theme, or a heading/separator line (disabled) between the groups.
    /// </summary>
    public class DimensionTheme
    {
        public string Name { get; set; }
        public IsoConfig Theme { get; set; }
        public bool IsSeperator { get; set; }
        public bool IsEnable { get; set; } = true;
    }
}
