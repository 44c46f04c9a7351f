/*
 * A WPF control that edits the settings of one BOM table. Those settings are the long description
 * source, cutback elbow and fixed length pipe text, the cut list, the existing piping theme, and
 * the ordered group-by and sort-by column lists. Most scalar properties read and write straight
 * through Table.Settings or Table.Config and raise PropertyChanged so bound controls refresh. The
 * constructor sets DataContext and looks up the piping database from the current project. If it
 * finds one, it fills Descriptions and then both column lists. Column edits stay in GroupByColumns
 * and SortByColumns until OnOK writes them back as comma-separated strings into every data list
 * config; Save writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnP3dIsoDbx;
using Autodesk.ProcessPower.PnP3dProjectManagerUI;
using Autodesk.ProcessPower.PnPHIGControls;
using Autodesk.ProcessPower.PnPProjectSetup;

using static Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho.BOMSetupDlg;

using Iso = Autodesk.ProcessPower.Iso;


namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho
{
    public partial class SettingsTabControl : UserControl, IBaseControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Row type shared by the group-by and sort-by lists. A row is identified by Name plus
        /// ClassName, compared case-insensitively. Only Ascending raises PropertyChanged; the other
        /// properties are plain auto-properties.
        /// </summary>
        public class Column : INotifyPropertyChanged
        {
            public string Name { get; set; }
            public string DisplayName { get; set; }
            /// <summary>
            /// Empty means the property belongs to the base class and is written without a "Class."
            /// prefix. The empty default, not null, matters because every lookup compares ClassName
            /// with string.Compare against parsed class names that are empty, not null.
            /// </summary>
            public string ClassName { get; set; } = string.Empty;
            public bool IsDefault { get; set; }
            public bool IsChecked { get; set; }
            public bool IsEnabled { get; set; } = true;

            private bool _bAsc = true;
            public bool Ascending
            {
                get
                {
                    return _bAsc;
                }
                set
                {
                    if (_bAsc != value)
                    {
                        _bAsc = value;
                        // Angle is derived from Ascending, so both change notifications are raised
                        // to keep a binding on Angle in step.
                        OnPropertyChanged(nameof(Ascending));
                        OnPropertyChanged(nameof(Angle));
                    }
                }
            }

            /// <summary>
            /// 0 when ascending, 180 when descending, so a bound indicator can be rotated to show
            /// the direction.
            /// </summary>
            public double Angle { get { return Ascending ? 0 : 180; } }

            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            
        }

        #region Properties

        public BOMTable Table { get; set; }

        /// <summary>
        /// Hidden rather than Collapsed, so piping-only controls keep their layout space on other
        /// table types.
        /// </summary>
        public Visibility PipingVisibility
        {
            get
            {
                if (Table.Scheme.TableType != Iso.Data.TableType.Piping)
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The opposite test to PipingVisibility: visible for every table type except Description.
        /// </summary>
        public Visibility DescriptionVisibility
        {
            get
            {
                if (Table.Scheme.TableType != Iso.Data.TableType.Description)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Maps the stored settings to a position in Descriptions. The custom (LDS) entry is always
        /// added last by the constructor, so UseLDS maps to Count - 1. For example, with both
        /// description columns present the list is [Family, Size, Custom] and UseLDS gives 2. If
        /// the matching entry was not added, IndexOf returns -1.
        /// </summary>
        public int DescriptionIndex
        {
            get
            {
                if (Table.Settings.IsoLDS.UseLDS)
                {
                    return Descriptions.Count - 1;
                }
                else
                {
                    if (Table.Settings.IsoBOMDescriptions.DescriptionType == BOMLongDescriptionType.ByFamilies)
                    {
                        return Descriptions.IndexOf(Local_Resources.ORTHO_Description_Family);
                    }
                    else
                    {
                        return Descriptions.IndexOf(Local_Resources.ORTHO_Description_Size);
                    }
                }
            }
            set
            {
                // Chooses the setting by the text at the given position, not by the number,
                // because the family and size entries are present only when the base table has
                // those columns.
                if (Descriptions[value] == Local_Resources.ORTHO_Description_Family)
                {
                    Table.Settings.IsoBOMDescriptions.DescriptionType = BOMLongDescriptionType.ByFamilies;
                    Table.Settings.IsoLDS.UseLDS = false;
                }
                else if (Descriptions[value] == Local_Resources.ORTHO_Description_Size)
                {
                    Table.Settings.IsoBOMDescriptions.DescriptionType = BOMLongDescriptionType.BySizes;
                    Table.Settings.IsoLDS.UseLDS = false;
                }
                else
                {
                    // The custom entry only turns LDS on; the stored family/size DescriptionType
                    // is left as it was, so switching back keeps its old value.
                    Table.Settings.IsoLDS.UseLDS = true;
                }
                OnPropertyChanged(nameof(DescriptionIndex));
                // The custom LDS controls depend on UseLDS, which this setter may have changed.
                OnPropertyChanged(nameof(CustomDescriptionVisibility));
            }
        }

        public Visibility CustomDescriptionVisibility
        {
            get
            {
                if (Table.Settings.IsoLDS.UseLDS)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns the stored LDS path, or a prompt text when none is stored. The setter ignores
        /// null or empty, so the path cannot be cleared through this property.
        /// </summary>
        public string LDS
        {
            get
            {
                string val = Table.Settings.GetPath(ConstantStrings.LDSFILE);
                if (string.IsNullOrEmpty(val))
                {
                    val = Local_Resources.ORTHO_Select_LDS;
                }
                return val;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    Table.Settings.AddPath(ConstantStrings.LDSFILE, value);
                    OnPropertyChanged(nameof(LDS));
                    OnPropertyChanged(nameof(LDSTooltip));
                }
            }
        }

        /// <summary>
        /// Returns the raw stored path, with no prompt text, so the tooltip shows only a real file
        /// path.
        /// </summary>
        public string LDSTooltip
        {
            get
            {
                return Table.Settings.GetPath(ConstantStrings.LDSFILE);
            }
        }

        public bool CutbackChecked
        {
            get
            {
                return Table.Settings.IsoCutbackElbows.SeparateLine;
            }
            set
            {
                Table.Settings.IsoCutbackElbows.SeparateLine = value;
                OnPropertyChanged(nameof(CutbackChecked));
            }
        }

        /// <summary>
        /// 1 means the angle-then-length format and 0 means any other stored format. Writing always
        /// stores one of the two known formats. A third format therefore reads as 0 and is replaced
        /// by the length-then-angle format once the user writes the value.
        /// </summary>
        public int CutbackIndex
        {
            get
            {
                return Table.Settings.IsoCutbackElbows.Format == 
                    DescriptionFormat.Cutback_AngleLength_Format ? 1 : 0;
            }
            set
            {
                Table.Settings.IsoCutbackElbows.Format = (value == 1) ?
                    DescriptionFormat.Cutback_AngleLength_Format :
                    DescriptionFormat.Cutback_LengthAngle_Format;

                OnPropertyChanged(nameof(CutbackIndex));
            }
        }

        /// <summary>
        /// Shows a placeholder when no description is stored. The setter stores any value,
        /// including empty, which brings the placeholder back.
        /// </summary>
        public string CutbackAngle
        {
            get
            {
                string val = Table.Settings.IsoCutbackElbows.Description;
                if (string.IsNullOrEmpty(val))
                {
                    val = Local_Resources.ORTHO_Cutback_Angle;
                }
                return val;
            }
            set
            {
                Table.Settings.IsoCutbackElbows.Description = value;
                OnPropertyChanged(nameof(CutbackAngle));
            }
        }

        /// <summary>
        /// Turns the stored bool into a combo index: false is 0 and true is 1. Any index other than
        /// 1 stores false.
        /// </summary>
        public int FLPReportIndex
        {
            get
            {
                bool val = Table.Config.Output.BOMReportFLPLength;
                return val ? 1 : 0;
            }
            set
            {
                Table.Config.Output.BOMReportFLPLength = (value == 1);
                OnPropertyChanged(nameof(FLPReportIndex));
            }
        }

        public bool FLPChecked
        {
            get
            {
                return Table.Settings.IsoFixedLengthPipes.SeparateLineForCustomPipe;
            }
            set
            {
                Table.Settings.IsoFixedLengthPipes.SeparateLineForCustomPipe = value;
                OnPropertyChanged(nameof(FLPChecked));
            }
        }

        /// <summary>
        /// Uses the same two cutback formats and the same 0/1 mapping as CutbackIndex, applied here
        /// to the custom pipe format.
        /// </summary>
        public int FLPIndex
        {
            get
            {
                return Table.Settings.IsoFixedLengthPipes.CustomPipeFormat ==
                    DescriptionFormat.Cutback_AngleLength_Format ? 1 : 0;
            }
            set
            {
                Table.Settings.IsoFixedLengthPipes.CustomPipeFormat = (value == 1) ?
                    DescriptionFormat.Cutback_AngleLength_Format :
                    DescriptionFormat.Cutback_LengthAngle_Format;

                OnPropertyChanged(nameof(FLPIndex));
            }
        }

        public string FLPLength
        {
            get
            {
                string val = Table.Settings.IsoFixedLengthPipes.CustomPipeDescription;
                if (string.IsNullOrEmpty(val))
                {
                    val = Local_Resources.ORTHO_Cutback_Length;
                }
                return val;
            }
            set
            {
                Table.Settings.IsoFixedLengthPipes.CustomPipeDescription = value;
                OnPropertyChanged(nameof(FLPLength));
            }
        }

        /// <summary>
        /// Writes and notifies only when the value really changes.
        /// </summary>
        public bool PipeAsCutPieces
        {
            get
            {
                return Table.Settings.CutList;
            }
            set
            {
                if (value != Table.Settings.CutList)
                {
                    Table.Settings.CutList = value;
                    OnPropertyChanged(nameof(PipeAsCutPieces));
                }
            }
        }

        /// <summary>
        /// Reads the theme named "Existing Piping", matched case-insensitively; a missing theme
        /// reads as unchecked.
        /// </summary>
        public bool ExistingChecked
        {
            get
            {
                IsoConfig config = Table.Config.Themes.FirstOrDefault(x => string.Compare(x.Name,
                    "Existing Piping", StringComparison.OrdinalIgnoreCase) == 0);
                return config != null && config.Enabled;
            }
            set
            {
                IsoConfig config = Table.Config.Themes.FirstOrDefault(x => string.Compare(x.Name,
                    "Existing Piping", StringComparison.OrdinalIgnoreCase) == 0);
                // The first write creates the theme with the "Existing" filter. This happens even
                // when the value written is false, so unchecking still adds a disabled theme.
                if (config == null)
                {
                    config = new IsoConfig();
                    config.Name = "Existing Piping";
                    config.Filter = "Existing";
                    Table.Config.Themes.Add(config);
                }

                config.Enabled = value;
                OnPropertyChanged(nameof(ExistingChecked));
            }
        }

        /// <summary>
        /// Filled once by the constructor in a fixed order: family, size, custom. DescriptionIndex
        /// depends on that order.
        /// </summary>
        public List<string> Descriptions { get; set; } = new List<string>();

        public ObservableCollection<Column> GroupByColumns { get; set; } = new ObservableCollection<Column>();
        public ObservableCollection<Column> SortByColumns { get; set; } = new ObservableCollection<Column>();

        /// <summary>
        /// -1 means no row is selected. Changing the index also re-evaluates whether Remove is
        /// allowed.
        /// </summary>
        private int _groupByIdx = -1;
        public int GroupByIndex
        {
            get
            {
                return _groupByIdx;
            }
            set
            {
                if (_groupByIdx != value)
                {
                    _groupByIdx = value;
                    OnPropertyChanged(nameof(GroupByIndex));
                    OnPropertyChanged(nameof(IsGroupByRemoveEnabled));
                }
            }
        }

        private int _sortByIdx = -1;
        public int SortByIndex
        {
            get
            {
                return _sortByIdx;
            }
            set
            {
                if (_sortByIdx != value)
                {
                    _sortByIdx = value;
                    OnPropertyChanged(nameof(SortByIndex));
                    OnPropertyChanged(nameof(IsSortByRemoveEnabled));
                }
            }
        }

        /// <summary>
        /// Removal is refused when nothing is selected or when the selected row is a default
        /// column. This assumes GroupByIndex is within GroupByColumns.
        /// </summary>
        public bool IsGroupByRemoveEnabled
        {
            get
            {
                if (GroupByIndex < 0 || GroupByColumns[GroupByIndex].IsDefault)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Same rule as IsGroupByRemoveEnabled, applied to the sort list.
        /// </summary>
        public bool IsSortByRemoveEnabled
        {
            get
            {
                if (SortByIndex < 0 || SortByColumns[SortByIndex].IsDefault)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Null when there is no current project. Every localization call below checks for null and
        /// falls back to the raw name.
        /// </summary>
        private AppStringTableReader Translator { get; set; }
        /// <summary>
        /// Null when there is no project, no "Piping" part or no data links database. OnOK then
        /// leaves the configuration untouched.
        /// </summary>
        private PnPDatabase Database { get; set; }
        private PnPTable BaseTable { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Table is assigned before DataContext is set, because the bound getters dereference
        /// Table.
        /// </summary>
        public SettingsTabControl(BOMTable table)
        {
            Table = table;

            InitializeComponent();
            DataContext = this;

            // Get translator
            PlantProject project = PlantApplication.CurrentProject;
            if (project != null)
            {
                Translator = project.GetStringTableReader();
                Project proj = project.ProjectParts["Piping"];
                if (proj != null)
                {
                    DataLinksManager dlm = proj.DataLinksManager;
                    Database = dlm?.GetPnPDatabase();
                }
            }
            // Without a database the description and column lists stay empty.
            if (Database == null)
            {
                return;
            }

            // Fill "Show descriptions"
            BaseTable = Database.Tables[Table.BaseClass];
            // idx counts the entries added so far. userIdx remembers the entry that matches the
            // current settings, and UseLDS overrides both. For example, if only PartSizeLongDesc
            // exists, DescriptionType is BySizes and UseLDS is false, the list is [Size, Custom]
            // and userIdx is 0.
            int idx = 0;
            int userIdx = 0;
            if (BaseTable.AllColumns.Contains("PartFamilyLongDesc"))
            {
                Descriptions.Add(Local_Resources.ORTHO_Description_Family);
                if (Table.Settings.IsoBOMDescriptions.DescriptionType == BOMLongDescriptionType.ByFamilies)
                {
                    userIdx = idx;
                }
                ++idx;
            }
            if (BaseTable.AllColumns.Contains("PartSizeLongDesc"))
            {
                Descriptions.Add(Local_Resources.ORTHO_Description_Size);
                if (Table.Settings.IsoBOMDescriptions.DescriptionType == BOMLongDescriptionType.BySizes)
                {
                    userIdx = idx;
                }
                ++idx;
            }
            Descriptions.Add(Local_Resources.ORTHO_Description_Custom);
            if (Table.Settings.IsoLDS.UseLDS)
            {
                userIdx = idx;
            }
            // Assigning through the setter writes the chosen entry back into the settings. If the
            // stored type has no column, say ByFamilies with no family column, entry 0 is selected
            // and its type is stored instead.
            DescriptionIndex = userIdx;
            
            // Fill group by and sort by
            FillGroupBy();
            FillSortBy();
        }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Builds GroupByColumns from the GroupBy string of every data list config, then merges in
        /// the table's default group-by columns. Entries are split on commas and trimmed, and
        /// "Class.Prop" is split at the first dot. For example, "Size, Piping.Spec" yields (Size,
        /// "") and (Spec, "Piping"). The same name and class found in several configs collapses
        /// into one checked row.
        /// </summary>
        private void FillGroupBy()
        {
            Iso.Config.IsoDataListConfig dataListConfig = Table.Tables;
            if (dataListConfig != null)
            {
                foreach (IsoGeneralDataListConfig gdlConfig in dataListConfig.Tables)
                {
                    if (!string.IsNullOrEmpty(gdlConfig.GroupBy))
                    {
                        string[] names = gdlConfig.GroupBy.Split(',');
                        foreach (string n in names)
                        {
                            string name = n.Trim();
                            string className = string.Empty;
                            int idx = name.IndexOf('.');
                            if (idx >= 0)
                            {
                                className = name.Substring(0, idx);
                                name = name.Substring(idx + 1);
                            }
                            Column col = GroupByColumns.FirstOrDefault(x => string.Compare(x.Name, name, StringComparison.OrdinalIgnoreCase) == 0
                                && string.Compare(x.ClassName, className, StringComparison.OrdinalIgnoreCase) == 0);
                            // Already listed from an earlier config; it only needs to stay
                            // checked.
                            if (col != null)
                            {
                                col.IsChecked = true;
                                continue;
                            }

                            string displayName = name;
                            // Looks up a localized label under the column's class, or under the
                            // table's base class when the name is unqualified. On a failed lookup
                            // it uses the raw name.
                            if (Translator != null)
                            {
                                // Try and get the localized string
                                if (!Translator.FindLocalizedString(
                                    AppStringTableReader.StringTableType.ContextDescription,
                                    string.IsNullOrEmpty(className) ? Table.BaseClass : className,
                                    name, ref displayName))
                                {
                                    displayName = name;
                                }
                            }
                            // A qualified column gets its class label appended, for example "Spec
                            // (Piping)", so equal property names from different classes can be
                            // told apart.
                            if (!string.IsNullOrEmpty(className))
                            {
                                string classDisplayName = className;
                                if (Translator != null)
                                    if (!Translator.FindLocalizedString(
                                        AppStringTableReader.StringTableType.ContextDescription,
                                        className, ref classDisplayName))
                                    {
                                        classDisplayName = className;
                                    }
                                displayName = displayName + " (" + classDisplayName + ")";
                            }
                            GroupByColumns.Add(new Column()
                            {
                                Name = name,
                                DisplayName = displayName,
                                ClassName = className,
                                IsDefault = false,
                                IsChecked = true
                            });
                        }
                    }
                }
            }
            // Defaults are merged after the configured columns. A default that is already
            // configured keeps its checked state and is marked as default, so it can no longer be
            // removed.
            if (Table.DefaultGroupBy != null)
            {
                foreach (BOMSetupDlg.Column coll in Table.DefaultGroupBy)
                {
                    string name = coll.Name;
                    string displayName = coll.DisplayName;
                    // The class stays empty for every default. A default therefore only matches an
                    // unqualified row and is added as a base-class column; coll.ClassName is used
                    // only to choose where to look up the label.
                    string className = string.Empty;
                    if (string.IsNullOrEmpty(displayName))
                    {
                        displayName = name;
                        if (Translator != null)
                        {
                            // Try and get the localized string
                            if (!Translator.FindLocalizedString(
                                AppStringTableReader.StringTableType.ContextDescription,
                                string.IsNullOrEmpty(coll.ClassName) ? Table.BaseClass : coll.ClassName,
                                name, ref displayName))
                            {
                                displayName = name;
                            }
                        }
                    }
                    Column col = GroupByColumns.FirstOrDefault(x => string.Compare(x.Name, name, StringComparison.OrdinalIgnoreCase) == 0
                        && string.Compare(x.ClassName, className, StringComparison.OrdinalIgnoreCase) == 0);
                    if (col != null)
                    {
                        col.DisplayName = displayName;
                        col.IsDefault = true;
                        // In Description tables the default group-by rows stay visible but cannot
                        // be edited.
                        if (Table.Scheme.TableType == Iso.Data.TableType.Description)
                        {
                            col.IsEnabled = false;
                        }
                        continue;
                    }
                    // A default that no config uses is offered unchecked, so OnOK omits it until
                    // the user checks it.
                    GroupByColumns.Add(new Column()
                    {
                        Name = name,
                        DisplayName = displayName,
                        IsDefault = true,
                        IsChecked = false,
                        IsEnabled = Table.Scheme.TableType != Iso.Data.TableType.Description
                    });
                }
            }
        }

        /// <summary>
        /// Same two-step fill as FillGroupBy, except that each entry may end in a case-sensitive "
        /// ASC" or " DESC" suffix that sets the row's direction. For example, "Piping.Spec DESC"
        /// yields (Spec, "Piping"), descending. An entry with no suffix is ascending.
        /// </summary>
        private void FillSortBy()
        {
            Iso.Config.IsoDataListConfig dataListConfig = Table.Tables;
            if (dataListConfig != null)
            {
                foreach (IsoGeneralDataListConfig gdlConfig in dataListConfig.Tables)
                {
                    if (!string.IsNullOrEmpty(gdlConfig.Sort.SortBy))
                    {
                        string[] names = gdlConfig.Sort.SortBy.Split(',');
                        foreach (string n in names)
                        {
                            string name = n.Trim();
                            string className = string.Empty;
                            int idx = name.IndexOf('.');
                            if (idx >= 0)
                            {
                                className = name.Substring(0, idx);
                                name = name.Substring(idx + 1);
                            }
                            bool asc = true;
                            if (name.EndsWith("ASC", StringComparison.Ordinal))
                            {
                                // Removes the suffix together with the space before it: 4
                                // characters for " ASC" and 5 for " DESC". Trimming afterwards
                                // removes any extra spaces.
                                name = name.Substring(0, name.Length - 4);
                            }
                            else if (name.EndsWith("DESC", StringComparison.Ordinal))
                            {
                                asc = false;
                                name = name.Substring(0, name.Length - 5);
                            }
                            name = name.Trim();
                            Column col = SortByColumns.FirstOrDefault(x => string.Compare(x.Name, name, StringComparison.OrdinalIgnoreCase) == 0
                                && string.Compare(x.ClassName, className, StringComparison.OrdinalIgnoreCase) == 0);
                            // A row repeated across configs is checked once and takes the
                            // direction of the last config that lists it.
                            if (col != null)
                            {
                                col.IsChecked = true;
                                col.Ascending = asc;
                                continue;
                            }

                            string displayName = name;
                            if (Translator != null)
                            {
                                // Try and get the localized string
                                if (!Translator.FindLocalizedString(
                                    AppStringTableReader.StringTableType.ContextDescription,
                                    string.IsNullOrEmpty(className) ? Table.BaseClass : className,
                                    name, ref displayName))
                                {
                                    displayName = name;
                                }
                            }
                            if (!string.IsNullOrEmpty(className))
                            {
                                string classDisplayName = className;
                                if (Translator != null)
                                    if (!Translator.FindLocalizedString(
                                        AppStringTableReader.StringTableType.ContextDescription,
                                        className, ref classDisplayName))
                                    {
                                        classDisplayName = className;
                                    }
                                displayName = displayName + " (" + classDisplayName + ")";
                            }
                            SortByColumns.Add(new Column()
                            {
                                Name = name,
                                DisplayName = displayName,
                                ClassName = className,
                                IsDefault = false,
                                IsChecked = true,
                                Ascending = asc
                            });
                        }
                    }
                }
            }
            if (Table.DefaultSortBy != null)
            {
                foreach (BOMSetupDlg.Column coll in Table.DefaultSortBy)
                {
                    string name = coll.Name;
                    string displayName = coll.DisplayName;
                    string className = string.Empty;
                    if (string.IsNullOrEmpty(displayName))
                    {
                        displayName = name;
                        if (Translator != null)
                        {
                            // Try and get the localized string
                            if (!Translator.FindLocalizedString(
                                AppStringTableReader.StringTableType.ContextDescription,
                                string.IsNullOrEmpty(coll.ClassName) ? Table.BaseClass : coll.ClassName,
                                name, ref displayName))
                            {
                                displayName = name;
                            }
                        }
                    }
                    Column col = SortByColumns.FirstOrDefault(x => string.Compare(x.Name, name, StringComparison.OrdinalIgnoreCase) == 0
                        && string.Compare(x.ClassName, className, StringComparison.OrdinalIgnoreCase) == 0);
                    // Unlike the group-by defaults, these stay enabled for every table type, and a
                    // configured direction is kept.
                    if (col != null)
                    {
                        col.DisplayName = displayName;
                        col.IsDefault = true;
                        continue;
                    }
                    // An unused default sort column is offered unchecked and ascending.
                    SortByColumns.Add(new Column()
                    {
                        Name = name,
                        DisplayName = displayName,
                        IsDefault = true,
                        IsChecked = false,
                        Ascending = true
                    });
                }
            }
        }


        #region IBaseControl Implementation

        /// <summary>
        /// Intentionally empty: the values are written either as they are edited or in OnOK.
        /// </summary>
        public void Save()
        {
        }

        public void OnOK()
        {
            // Without a piping database the lists were never filled, so the saved configuration
            // is kept as it is.
            if (Database == null)
            {
                return;
            }
            // Make sure the Table property is up-to-date when OnOK is called.
            Iso.Config.IsoDataListConfig dataListConfig = Table.Tables;
            if (dataListConfig != null)
            {
                foreach (IsoGeneralDataListConfig gdlConfig in dataListConfig.Tables)
                {
                    // The config's class is its first label mapped through GroupLabelToClassMap,
                    // or the label itself when there is no map or no entry. It is null when the
                    // config has no labels.
                    string classOfTable = null;
                    if (gdlConfig.Labels.Count > 0)
                    {
                        string label = gdlConfig.Labels[0].Name;
                        if (Table.GroupLabelToClassMap == null || !Table.GroupLabelToClassMap.TryGetValue(label, out classOfTable))
                        {
                            classOfTable = label;
                        }
                    }

                    #region GroupBy

                    StringBuilder sb = new StringBuilder();
                    foreach (Column col in GroupByColumns)
                    {
                        if (col.IsChecked)
                        {
                            string name = col.Name;
                            if (!string.IsNullOrEmpty(col.ClassName))
                            {
                                // A qualified column is kept for this config only if its class is
                                // the config's class or derives from it, found by walking up the
                                // BaseTable chain. If the config's class is unknown, or the
                                // column's class is not in the database, the column is kept
                                // without this check.
                                if (!string.IsNullOrEmpty(classOfTable) && Database.Tables.Contains(col.ClassName))
                                {
                                    // select only properties in same class of labeler
                                    bool isFromCurrentTable = false;
                                    PnPTable tab = Database.Tables[col.ClassName];
                                    while (tab != null)
                                    {
                                        if (string.Compare(tab.Name, classOfTable, StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            isFromCurrentTable = true;
                                            break;
                                        }
                                        tab = tab.BaseTable;
                                    }
                                    if (!isFromCurrentTable)
                                    {
                                        // Skipped for this config only; the same column can still
                                        // be written to another config whose class matches.
                                        continue;
                                    }
                                }
                                // Written as "Class.Prop", the form FillGroupBy splits at the
                                // first dot.
                                name = col.ClassName + "." + col.Name;
                            }
                            if (sb.Length > 0)
                            {
                                sb.Append(',');
                            }
                            sb.Append(name);
                        }
                    }
                    // An empty string is stored when no checked column applies to this config.
                    gdlConfig.GroupBy = sb.ToString();

                    #endregion

                    #region SortBy

                    // The same builder is reused for the sort string, so it must be cleared first.
                    sb.Clear();
                    foreach (Column col in SortByColumns)
                    {
                        if (col.IsChecked)
                        {
                            string name = col.Name;
                            if (!string.IsNullOrEmpty(col.ClassName))
                            {
                                if (!string.IsNullOrEmpty(classOfTable) && Database.Tables.Contains(col.ClassName))
                                {
                                    // select only properties in same class of labeler
                                    bool isFromCurrentTable = false;
                                    PnPTable tab = Database.Tables[col.ClassName];
                                    while (tab != null)
                                    {
                                        if (string.Compare(tab.Name, classOfTable, StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            isFromCurrentTable = true;
                                            break;
                                        }
                                        tab = tab.BaseTable;
                                    }
                                    if (!isFromCurrentTable)
                                    {
                                        continue;
                                    }
                                }
                                name = col.ClassName + "." + col.Name;
                            }
                            if (sb.Length > 0)
                            {
                                sb.Append(',');
                            }
                            sb.Append(name);
                            // The suffix matches what FillSortBy strips, so the value survives a
                            // reload, for example "Piping.Spec DESC".
                            sb.Append(col.Ascending ? " ASC" : " DESC");
                        }
                    }
                    gdlConfig.Sort.SortBy = sb.ToString();

                    #endregion
                }
            }
        }

        #endregion

        /// <summary>
        /// Lets the user pick an LDS file. An invalid file shows a message and leaves the stored
        /// path unchanged. A valid path goes through the LDS setter, which stores it and refreshes
        /// the path and its tooltip.
        /// </summary>
        private void SelectLDS_Click(object sender, RoutedEventArgs e)
        {
            string path = string.Empty;

            System.Collections.Specialized.StringCollection filters = new System.Collections.Specialized.StringCollection();
            filters.Add("lds");
            if (PnPProjectSetup.Util.SelectFile(out path, LocalResources.IDS_ISO_TABLESETUP_SELECTFILE_DLG_TITLE,
                "lds", filters, true))
            {
                if (!ValidateLDSFileText(path))
                {
                    MessageBox.Show(LocalResources.IDS_ISO_TABLESETUP_INVALIDLDSMESSAGE, LocalResources.IDS_ISO_TABLESETUP_INVALIDLDSTITLE);
                    return;
                }

                LDS = path;
            }
        }

        /// <summary>
        /// A file is accepted only if its path ends in "lds" (any case, no dot required), it
        /// exists, and it loads as long description styles with at least one style.
        /// </summary>
        private bool ValidateLDSFileText(string path)
        {
            if (string.IsNullOrEmpty(path) ||
                !path.EndsWith("lds", StringComparison.CurrentCultureIgnoreCase))
                return false;

            if (!File.Exists(path))
                return false;

            LongDescriptionStyles styles = LongDescriptionStyles.FromXmlFile(path);

            if (styles == null || styles.Count <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Does nothing when the table has no classes to pick from. Otherwise it shows the
        /// class/property picker as an AutoCAD modal dialog and adds the chosen property as a
        /// checked group-by row.
        /// </summary>
        private void AddGroupBy_Clicked(object sender, RoutedEventArgs e)
        {
            if (Table.Classes != null && Table.Classes.Count > 0)
            {
                SelectClassPropertyDlg cpDlg = new SelectClassPropertyDlg(Table.Classes, false, true);
                cpDlg.HideCheckBox(true);
                if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, cpDlg, false) == System.Windows.Forms.DialogResult.OK)
                {
                    string colName = cpDlg.getSelectedProperty();
                    string displayName = cpDlg.getSelectedPropertyDisplayName();
                    string className = cpDlg.getSelectedClass();
                    // With the class cleared, a property also present in the base table is stored
                    // unqualified, and it matches an existing unqualified row.
                    if (BaseTable != null && BaseTable.AllColumns.Contains(colName))
                    {
                        // Automatically selected by DataLinker if it exists in base table
                        className = string.Empty;
                    }
                    Column col = GroupByColumns.FirstOrDefault(x => string.Compare(x.Name, colName, StringComparison.OrdinalIgnoreCase) == 0
                        && string.Compare(x.ClassName, className, StringComparison.OrdinalIgnoreCase) == 0);
                    // A column that is already listed is checked and selected again, and no
                    // duplicate is added.
                    if (col != null)
                    {
                        col.IsChecked = true;
                        GroupByIndex = GroupByColumns.IndexOf(col);
                        return;
                    }

                    if (!string.IsNullOrEmpty(className))
                    {
                        string classDisplayName = className;
                        if (Translator != null)
                            if (!Translator.FindLocalizedString(
                                AppStringTableReader.StringTableType.ContextDescription,
                                className, ref classDisplayName))
                            {
                                classDisplayName = className;
                            }
                        displayName = displayName + " (" + classDisplayName + ")";
                    }
                    GroupByColumns.Add(new Column()
                    {
                        Name = colName,
                        DisplayName = displayName,
                        ClassName = className,
                        IsDefault = false,
                        IsChecked = true
                    });
                    // Selecting the new row also updates whether Remove is allowed.
                    GroupByIndex = GroupByColumns.Count - 1;
                }
            }
        }

        /// <summary>
        /// Removes the selected row. This method does not check IsDefault; IsGroupByRemoveEnabled
        /// reports that.
        /// </summary>
        private void RemoveGroupBy_Clicked(object sender, RoutedEventArgs e)
        {
            int idx = GroupByIndex;
            if (idx >= 0 && idx < GroupByColumns.Count)
            {
                GroupByColumns.RemoveAt(idx);
                // Selection moves to the row that took the removed row's place, or to the new last
                // row. For example, removing index 2 of 3 rows selects index 1.
                if (idx < GroupByColumns.Count)
                {
                    GroupByIndex = idx;
                }
                else if (GroupByColumns.Count > 0)
                {
                    GroupByIndex = GroupByColumns.Count - 1;
                }
            }
        }

        /// <summary>
        /// Works like AddGroupBy, with a direction selector hosted inside the picker. An index of 0
        /// there means ascending.
        /// </summary>
        private void AddSortBy_Clicked(object sender, RoutedEventArgs e)
        {
            if (Table.Classes != null && Table.Classes.Count > 0)
            {
                SelectClassPropertyDlg cpDlg = new SelectClassPropertyDlg(Table.Classes, false, true);
                cpDlg.HideCheckBox(true);
                SortDirectionControl dirCtrl = new SortDirectionControl();
                cpDlg.SetWpfControl(dirCtrl);
                if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, cpDlg, false) == System.Windows.Forms.DialogResult.OK)
                {
                    string colName = cpDlg.getSelectedProperty();
                    string displayName = cpDlg.getSelectedPropertyDisplayName();
                    string className = cpDlg.getSelectedClass();
                    bool asc = (dirCtrl.SelectedIndex == 0);
                    if (BaseTable != null && BaseTable.AllColumns.Contains(colName))
                    {
                        // Automatically selected by DataLinker if it exists in base table
                        className = string.Empty;
                    }
                    Column col = SortByColumns.FirstOrDefault(x => string.Compare(x.Name, colName, StringComparison.OrdinalIgnoreCase) == 0
                        && string.Compare(x.ClassName, className, StringComparison.OrdinalIgnoreCase) == 0);
                    // An existing row is checked and selected but keeps its own direction. The
                    // direction chosen in the picker applies only to a new row.
                    if (col != null)
                    {
                        col.IsChecked = true;
                        SortByIndex = SortByColumns.IndexOf(col);
                        return;
                    }

                    if (!string.IsNullOrEmpty(className))
                    {
                        string classDisplayName = className;
                        if (Translator != null)
                            if (!Translator.FindLocalizedString(
                                AppStringTableReader.StringTableType.ContextDescription,
                                className, ref classDisplayName))
                            {
                                classDisplayName = className;
                            }
                        displayName = displayName + " (" + classDisplayName + ")";
                    }
                    SortByColumns.Add(new Column()
                    {
                        Name = colName,
                        DisplayName = displayName,
                        ClassName = className,
                        IsDefault = false,
                        IsChecked = true,
                        Ascending = asc
                    });
                    SortByIndex = SortByColumns.Count - 1;
                }
            }
        }

        private void RemoveSortBy_Clicked(object sender, RoutedEventArgs e)
        {
            int idx = SortByIndex;
            if (idx >= 0 && idx < SortByColumns.Count)
            {
                SortByColumns.RemoveAt(idx);
                if (idx < SortByColumns.Count)
                {
                    SortByIndex = idx;
                }
                else if (SortByColumns.Count > 0)
                {
                    SortByIndex = SortByColumns.Count - 1;
                }
            }
        }

        /// <summary>
        /// Swaps the selected row with the one above it. Because OnOK writes rows in list order,
        /// this raises the column's grouping priority.
        /// </summary>
        private void GroupBy_MoveUp_Menu_Click(object sender, RoutedEventArgs e)
        {
            int idx = GroupByIndex;
            if (idx > 0)
            {
                Column temp = GroupByColumns[idx];
                GroupByColumns[idx] = GroupByColumns[idx - 1];
                GroupByColumns[idx - 1] = temp;
                // The selection follows the moved row, so repeated clicks keep moving the same
                // column.
                GroupByIndex = idx - 1;
            }
        }

        private void GroupBy_MoveDown_Menu_Click(object sender, RoutedEventArgs e)
        {
            int idx = GroupByIndex;
            // The last row cannot move down; this test also rejects the -1 "no selection" value.
            if (idx >= 0 && idx < GroupByColumns.Count - 1)
            {
                Column temp = GroupByColumns[idx];
                GroupByColumns[idx] = GroupByColumns[idx + 1];
                GroupByColumns[idx + 1] = temp;
                GroupByIndex = idx + 1;
            }
        }

        private void SortBy_MoveUp_Menu_Click(object sender, RoutedEventArgs e)
        {
            int idx = SortByIndex;
            if (idx > 0)
            {
                Column temp = SortByColumns[idx];
                SortByColumns[idx] = SortByColumns[idx - 1];
                SortByColumns[idx - 1] = temp;
                SortByIndex = idx - 1;
            }
        }

        private void SortBy_MoveDown_Menu_Click(object sender, RoutedEventArgs e)
        {
            int idx = SortByIndex;
            if (idx >= 0 && idx < SortByColumns.Count - 1)
            {
                Column temp = SortByColumns[idx];
                SortByColumns[idx] = SortByColumns[idx + 1];
                SortByColumns[idx + 1] = temp;
                SortByIndex = idx + 1;
            }
        }

        /// <summary>
        /// Flips the selected row's direction. Ascending raises its own change notifications,
        /// including for Angle, so the change shows without reloading the list.
        /// </summary>
        private void SortBy_Reverse_Menu_Click(object sender, RoutedEventArgs e)
        {
            int idx = SortByIndex;
            if (idx >= 0)
            {
                Column col = SortByColumns[idx];
                col.Ascending = !col.Ascending;
            }
        }
    }
}
