/*
 * Edits the column layout of a BOM table as a grid of checkboxes, with one grid column per column
 * mapping and one row per data-list group, plus a leading "show column" row when the template is
 * not Complex. The constructor first merges or splits the schedule and pressure columns of bulk
 * material tables. It then builds Columns from the mappings, applies the widths, header names and
 * alignments of the default scheme, adds a template column for each Column and calls Show to fill
 * Rows. Save writes the grid's column order, checked cells, widths and row order back into the
 * same Table.Scheme and Table.Tables. OnOK then drops non-default mappings that no scheme uses.
 * Cells of the leading row hold the Rows collection, so checking one sets the cell in that column
 * in every row.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnPProjectSetup;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho
{
    // 053's namespace Autodesk.ProcessPower.DataGrid would hide the WPF grid here.
    using DataGrid = System.Windows.Controls.DataGrid;

    /// <summary>
    /// Represents a control for displaying a hierarchical table of rows and columns, supporting customization of column
    /// visibility, alignment, and header display names.
    /// </summary>
    /// <remarks>TableControl provides advanced options for configuring tabular data views, including
    /// dynamic column management, hierarchical group display, and per-cell checkbox visibility. It is designed for
    /// scenarios where users need to select, organize, or present tabular information with more control over layout
    /// and content than a standard data grid.</remarks>
    public partial class TableControl : UserControl, INotifyPropertyChanged, IBaseControl
    {
        /// <summary>
        /// Labels are matched case-insensitively against mapping and scheme labels, and the
        /// property names go into the HeaderName and HeaderRefName of the mappings that
        /// ProcessSchClass creates.
        /// </summary>
        const string s_SchClassLabel = "SCH/CLASS";
        const string s_SchClassProperty = "SCHCLASS";
        const string s_SchLabel = "SCH";
        const string s_SchProperty = "Schedule";
        const string s_PressureLabel = "PRESSURE CLASS";
        const string s_PressureProperty = "PressureClass";

        /// <summary>
        /// Shared with the caller and changed in place: ProcessSchClass edits its Scheme at
        /// construction, and Save and OnOK rewrite its mappings, schemes and groups.
        /// </summary>
        public BOMSetupDlg.BOMTable Table { get; set; }
        /// <summary>
        /// DisplayName is both the grid header and the key into each Row.Cells, so Save's header
        /// lookups rely on it being unique among the columns.
        /// </summary>
        public List<Column> Columns { get; set; } = new List<Column>();
        /// <summary>
        /// When a system row is present, it is at index 0; the move handlers keep it there.
        /// </summary>
        public ObservableCollection<Row> Rows { get; set; } = new ObservableCollection<Row>();
        /// <summary>
        /// Hidden rather than Collapsed keeps the button's space in the layout; the button is
        /// visible only when there are at least two groups to choose from.
        /// </summary>
        public Visibility ManageComponentsVisibility { get => (Table.Groups != null && Table.Groups.Count > 1) ? Visibility.Visible : Visibility.Hidden; }
        /// <summary>
        /// True when at least two rows can be reordered: [system, A] gives false because only A
        /// could move, [A, B] gives true, and any three rows give true.
        /// </summary>
        public bool NeedMenu
        {
            get
            {
                if (Rows.Count > 2)
                    return true;

                if (Rows.Count < 2)
                    return false;

                return !Rows[0].IsSystem;
            }
        }
        #region init
        /// <summary>
        /// Initializes a new instance of the TableControl class with the specified table configuration.
        /// </summary>
        /// <remarks>The TableControl initializes its columns and rows based on the provided table
        /// configuration. Ensure that all required properties of the table are set before passing it to the
        /// constructor to avoid unexpected behavior.</remarks>
        /// <param name="table">The table definition to display in the control. This parameter specifies the structure and data source for the
        /// control's contents.</param>
        public TableControl(BOMSetupDlg.BOMTable table)
        {
            // Table must be set before DataContext, because bindings such as
            // ManageComponentsVisibility dereference Table when they resolve.
            Table = table;

            InitializeComponent();
            DataContext = this;

            // Runs before Columns is built, so the grid and rows already show the merged or split
            // schedule columns.
            if (Table.Scheme.TableType == Iso.Data.TableType.BulkMaterial)
                ProcessSchClass();

            // If the grid or the named template is missing, the constructor returns before Show,
            // and Rows stays empty.
            var grid = FindName("TableGrid") as DataGrid;
            if (grid == null)
                return;

            // The active template is found by name, ignoring case; Show and Save repeat the same
            // lookup.
            var template = Table.Scheme.Templates.FirstOrDefault(x => string.Compare(x.Name, Table.Scheme.TemplateName, StringComparison.OrdinalIgnoreCase) == 0);
            if (template == null)
                return;

            // Columns follow the mapping order, and the display name comes from the matching
            // default column or falls back to the label.
            Columns = Table.Scheme.ColumnMappings.Select(x => new Column
            {
                DisplayName = GetColumnDisplayName(x.Label),
                HeaderName = x.HeaderName,
                HeaderRefName = x.HeaderRefName,
                Label = x.Label,
                HeaderDisplayName = GetColumnDisplayName(x.Label)
            }).ToList();

            // Only the default scheme supplies width, header text and alignment; columns it does
            // not list keep Width 0.
            var scheme = template.ColumnSchemes.FirstOrDefault(x => x.Default);
            if (scheme != null)
            {
                foreach (var col in Columns)
                {
                    var schemeCol = scheme.Columns.FirstOrDefault(x => string.Compare(x.Label, col.Label, StringComparison.OrdinalIgnoreCase) == 0);
                    if (schemeCol != null)
                    {
                        col.Width = schemeCol.RelativeWidth;
                        col.HeaderDisplayName = schemeCol.HeaderDisplayName;
                        col.Alignment = schemeCol.Alignment;
                        // Default columns keep their configured display name, while other columns
                        // take the scheme's header text, which then becomes their grid header and
                        // Cells key.
                        if (!IsDefaultColumn(col.Label) && !string.IsNullOrEmpty(col.HeaderDisplayName))
                            col.DisplayName = col.HeaderDisplayName;
                    }
                }

                // Scales the widths to sum to 100; for example, widths 2, 3 and 5 give a ratio of
                // 10 and become 20, 30 and 50, while zero widths stay zero.
                var width = Columns.Sum(x => x.Width);
                if (width > 0)
                {
                    var ratio = 100 / width;

                    foreach (var col in Columns)
                        col.Width = col.Width * ratio;
                }
            }

            // The running index becomes the DisplayIndex, so the initial column order matches the
            // mapping order.
            int index = 0;
            foreach (var column in Columns)
                AddGridColumn(grid, column, index++);

            Show();
        }
        /// <summary>
        /// Reconciles one combined SCH/CLASS column with separate SCH and PRESSURE CLASS columns,
        /// in both the mappings and every column scheme of every template. No settings counts as
        /// the single-column mode.
        /// </summary>
        void ProcessSchClass()
        {
            bool useSingleColumn = Table.Settings == null || Table.Settings.IsoBOMColumns.UseSingleSCHColumn;
            var schClass = Table.Scheme.ColumnMappings.FirstOrDefault(x => string.Compare(x.Label, s_SchClassLabel, StringComparison.OrdinalIgnoreCase) == 0);
            var sch = Table.Scheme.ColumnMappings.FirstOrDefault(x => string.Compare(x.Label, s_SchLabel, StringComparison.OrdinalIgnoreCase) == 0);
            var pressure = Table.Scheme.ColumnMappings.FirstOrDefault(x => string.Compare(x.Label, s_PressureLabel, StringComparison.OrdinalIgnoreCase) == 0);
            if (useSingleColumn)
            {
                // A new SCH/CLASS mapping is created only if none exists, and it takes the slot of
                // the first SCH or PRESSURE CLASS mapping removed; [A, SCH, B, PRESSURE CLASS]
                // becomes [A, SCH/CLASS, B]. If SCH/CLASS already exists, the other two are
                // removed without replacement.
                IsoColumnMapping newMapping = null;
                if (schClass == null)
                    newMapping = new IsoColumnMapping { HeaderName = s_SchClassProperty, HeaderRefName = s_SchClassProperty, Label = s_SchClassLabel };

                if (sch != null)
                {
                    var index = Table.Scheme.ColumnMappings.IndexOf(sch);
                    Table.Scheme.ColumnMappings.RemoveAt(index);

                    if (newMapping != null)
                    {
                        Table.Scheme.ColumnMappings.Insert(index, newMapping);
                        newMapping = null;
                    }
                }
                if (pressure != null)
                {
                    var index = Table.Scheme.ColumnMappings.IndexOf(pressure);
                    Table.Scheme.ColumnMappings.RemoveAt(index);

                    if (newMapping != null)
                    {
                        Table.Scheme.ColumnMappings.Insert(index, newMapping);
                        newMapping = null;
                    }
                }

                // Neither SCH nor PRESSURE CLASS existed to give a slot, so the new mapping goes
                // at the end.
                if (newMapping != null)
                    Table.Scheme.ColumnMappings.Add(newMapping);

                // In each scheme the merged column takes the slot of SCH, or of PRESSURE CLASS
                // when SCH is absent, and its width is their sum: SCH 1.5 plus PRESSURE CLASS 1
                // gives SCH/CLASS 2.5.
                foreach (var t in Table.Scheme.Templates)
                {
                    foreach (var s in t.ColumnSchemes)
                    {
                        var c1 = s.Columns.FirstOrDefault(x => string.Compare(x.Label, s_SchLabel, StringComparison.OrdinalIgnoreCase) == 0);
                        var c2 = s.Columns.FirstOrDefault(x => string.Compare(x.Label, s_PressureLabel, StringComparison.OrdinalIgnoreCase) == 0);
                        if (c1 != null || c2 != null)
                        {
                            var newCol = new IsoTableColumn { Label = s_SchClassLabel, HeaderDisplayName = s_SchClassLabel, RelativeWidth = 0 };
                            if (c1 != null)
                            {
                                newCol.RelativeWidth += c1.RelativeWidth;
                                var index = s.Columns.IndexOf(c1);
                                s.Columns.RemoveAt(index);
                                s.Columns.Insert(index, newCol);
                            }
                            if (c2 != null)
                            {
                                // newCol is already in the list when c1 was found, so adding here
                                // still updates the width of the inserted column.
                                newCol.RelativeWidth += c2.RelativeWidth;
                                // Searched after c1 was replaced, so this index reflects the list
                                // as it stands now.
                                var index = s.Columns.IndexOf(c2);
                                s.Columns.RemoveAt(index);
                                if (c1 == null)
                                    s.Columns.Insert(index, newCol);
                            }
                        }
                    }
                }
            }
            else
            {
                // With no SCH/CLASS mapping the index stays 0, so any missing SCH or PRESSURE
                // CLASS mapping is inserted at the front.
                int index = 0;
                if (schClass != null)
                {
                    index = Table.Scheme.ColumnMappings.IndexOf(schClass);
                    Table.Scheme.ColumnMappings.RemoveAt(index);
                }

                // Both inserts use the same index, and SCH goes in second, so it lands before
                // PRESSURE CLASS: [A, SCH/CLASS, B] becomes [A, SCH, PRESSURE CLASS, B].
                if (pressure == null)
                    Table.Scheme.ColumnMappings.Insert(index, new IsoColumnMapping { HeaderName = s_PressureProperty, HeaderRefName = s_PressureProperty, Label = s_PressureLabel });
                if (sch == null)
                    Table.Scheme.ColumnMappings.Insert(index, new IsoColumnMapping { HeaderName = s_SchProperty, HeaderRefName = s_SchProperty, Label = s_SchLabel });

                foreach (var t in Table.Scheme.Templates)
                {
                    foreach (var s in t.ColumnSchemes)
                    {
                        var c = s.Columns.FirstOrDefault(x => string.Compare(x.Label, s_SchClassLabel, StringComparison.OrdinalIgnoreCase) == 0);
                        if (c != null)
                        {
                            index = s.Columns.IndexOf(c);
                            s.Columns.RemoveAt(index);

                            // Each half of the split gets half the width, so 2 becomes 1 and 1;
                            // the insert order again leaves SCH first.
                            s.Columns.Insert(index, new IsoTableColumn { Label = s_PressureLabel, HeaderDisplayName = s_PressureLabel, RelativeWidth = 0.5 * c.RelativeWidth });
                            s.Columns.Insert(index, new IsoTableColumn { Label = s_SchLabel, HeaderDisplayName = s_SchLabel, RelativeWidth = 0.5 * c.RelativeWidth });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The checkbox binds through an indexer path into Row.Cells by DisplayName. TwoWay with
        /// the PropertyChanged trigger runs the IsChecked setter on every click, which is what
        /// drives the system row's copy to the other rows.
        /// </summary>
        void AddGridColumn(DataGrid grid, Column col, int displayIndex)
        {
            var cbFactory = new FrameworkElementFactory(typeof(CheckBox));
            cbFactory.SetBinding(CheckBox.IsCheckedProperty, new Binding("Cells[" + col.DisplayName + "].IsChecked") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            // Visibility is one-way and read only once, because CellVisibility raises no change
            // notification.
            cbFactory.SetBinding(CheckBox.VisibilityProperty, new Binding("Cells[" + col.DisplayName + "].CellVisibility") { Mode = BindingMode.OneWay } );
            cbFactory.SetValue(CheckBox.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            cbFactory.SetValue(CheckBox.VerticalAlignmentProperty, VerticalAlignment.Center);
            // The style is applied only when the resource exists in this control's resources.
            if (Resources["HIGCheckBoxStandard"] is Style style)
                cbFactory.SetValue(CheckBox.StyleProperty, style);

            var datatemp = new DataTemplate() { VisualTree = cbFactory };
            var checkTemplate = new DataGridTemplateColumn() { CellTemplate = datatemp, Header = col.DisplayName };
            // Zero widths leave the grid's default width, and positive widths become star units,
            // so the normalized widths share the space in proportion.
            if (col.Width > 0)
                checkTemplate.Width = new DataGridLength(col.Width, DataGridLengthUnitType.Star);
            // A negative index, as OnAddColumn passes, lets the grid append the column at the end.
            if (displayIndex >= 0)
                checkTemplate.DisplayIndex = displayIndex;

            grid.Columns.Add(checkTemplate);
        }

        #endregion

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Used to raise NeedMenu after OnManageComponents_Click changes the rows.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region interface
        /// <summary>
        /// Displays the data from the current configuration by populating the rows based on the available columns and
        /// settings.
        /// </summary>
        public void Show()
        {
            // Rows is cleared first so Show can be called again; it returns early with no rows if
            // the template or Table.Tables is missing.
            Rows.Clear();

            //defaults
            var template = Table.Scheme.Templates.FirstOrDefault(x => string.Compare(x.Name, Table.Scheme.TemplateName, StringComparison.OrdinalIgnoreCase) == 0);
            if (template == null)
                return;

            // A Complex template has no system row and its group rows stay editable; other
            // templates need a default scheme, or nothing is shown.
            bool isComplex = string.Compare(Table.Scheme.TemplateName, "Complex", StringComparison.OrdinalIgnoreCase) == 0;
            var scheme = template.ColumnSchemes.FirstOrDefault(x => x.Default);
            var data = Table.Tables;
            if (data == null)
                return;

            // Cells of the system row are visible, and after it is added the group cells are
            // Hidden, so in non-Complex templates only the system row is edited.
            Visibility visibility = Visibility.Visible;
            if (!isComplex)
            {
                if (scheme == null)
                    return;

                // The system cells get Rows and ColumnName, which is what lets checking one of
                // them set every row in its column.
                var allRow = new Row
                {
                    Name = "ShowColumn",
                    DisplayName = Local_Resources.ORTHO_Show_Column,
                    IsSystem = true
                };

                foreach (var col in Columns)
                {
                    // A column is checked when the default scheme lists its label.
                    if (scheme.Columns.FirstOrDefault(x => string.Compare(x.Label, col.Label, StringComparison.OrdinalIgnoreCase) == 0) == null)
                        allRow.Cells[col.DisplayName] = new Row.Cell { IsChecked = false, CellVisibility = visibility, Rows = Rows, ColumnName = col.DisplayName };
                    else
                        allRow.Cells[col.DisplayName] = new Row.Cell { IsChecked = true, CellVisibility = visibility, Rows = Rows, ColumnName = col.DisplayName };
                }
                Rows.Add(allRow);
                visibility = Visibility.Hidden;
            }

            //groups
            foreach (var group in data.Tables)
            {
                // Each group uses the scheme that names it, or else the default scheme; a group
                // matching neither is left out of the grid.
                var columnSchemeX = template.ColumnSchemes.FirstOrDefault(x => x.Groups.Any(y => string.Compare(y.Name, group.Name, StringComparison.OrdinalIgnoreCase) == 0));
                if (columnSchemeX == null)
                    columnSchemeX = scheme;
                if (columnSchemeX == null)
                    continue;

                var row = new Row();
                row.Name = group.Name;

                // The name and label from Table.Groups are preferred; otherwise the group's own
                // name and its first label are used.
                var findGroup = FindGroup(row.Name);
                if (findGroup != null)
                {
                    row.Label = findGroup.Label;
                    row.DisplayName = findGroup.DisplayName;
                }
                else
                {
                    row.DisplayName = group.Name;
                    var label = group.Labels.FirstOrDefault();
                    if (label != null)
                        row.Label = label.Name;
                }

                foreach (var col in Columns)
                {
                    // Group cells carry no Rows, so toggling them affects only this row.
                    if (columnSchemeX.Columns.FirstOrDefault(x => string.Compare(x.Label, col.Label, StringComparison.OrdinalIgnoreCase) == 0) == null)
                        row.Cells[col.DisplayName] = new Row.Cell { IsChecked = false, CellVisibility = visibility };
                    else
                        row.Cells[col.DisplayName] = new Row.Cell { IsChecked = true, CellVisibility = visibility };
                }

                Rows.Add(row);
            }
        }

        /// <summary>
        /// Saves the current table configuration by updating the template and column mappings based on the grid's checked
        /// columns and row selections.
        /// </summary>
        public void Save()
        {
            // Rebuilds the mappings in the grid's current display order, then one default scheme,
            // then (for Complex) one scheme per group, and then the group order. Widths come from
            // the columns' on-screen ActualWidth.
            var grid = FindName("TableGrid") as DataGrid;
            if (grid == null)
                return;

            var template = Table.Scheme.Templates.FirstOrDefault(x => string.Compare(x.Name, Table.Scheme.TemplateName, StringComparison.OrdinalIgnoreCase) == 0);
            if (template == null)
                return;

            bool isComplex = string.Compare(Table.Scheme.TemplateName, "Complex", StringComparison.OrdinalIgnoreCase) == 0;

            var tables = Table.Tables;
            if (tables == null)
                return;

            // The mappings are cleared and re-added by DisplayIndex, so columns the user dragged
            // keep their new order. A grid column whose header matches no Column gets no mapping,
            // and dick maps each header to its Column for the passes below.
            Table.Scheme.ColumnMappings.Clear();
            Dictionary<string, Column> dick = new Dictionary<string, Column>();
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                var col = grid.Columns.FirstOrDefault(x => x.DisplayIndex == i);
                if (col != null)
                {
                    var column = Columns.FirstOrDefault(x => string.Compare(col.Header.ToString(), x.DisplayName, StringComparison.OrdinalIgnoreCase) == 0);
                    if (column != null)
                    {
                        dick[col.Header.ToString()] = column;
                        var mapping = new IsoColumnMapping { HeaderName = column.HeaderName, HeaderRefName = column.HeaderRefName, Label = column.Label };
                        if (!string.IsNullOrEmpty(mapping.HeaderRefName))
                            mapping.HeaderRefNameSpecified = true;
                        Table.Scheme.ColumnMappings.Add(mapping);
                    }
                }
            }

            template.ColumnSchemes.Clear();
            // A column goes into the default scheme if any row has it checked; the break stops it
            // being added once per checked row.
            var scheme = new IsoColumnScheme { Default = true };
            double totalWidth = 0;
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                var col = grid.Columns.FirstOrDefault(x => x.DisplayIndex == i);
                if (col == null)
                    continue;

                foreach (var row in Rows)
                {
                    if (row.Cells[col.Header.ToString()].IsChecked)
                    {
                        var column = dick[col.Header.ToString()];

                        var tableCol = new IsoTableColumn { RelativeWidth = col.ActualWidth, Label = column.Label, HeaderDisplayName = column.HeaderDisplayName, Alignment = column.Alignment };
                        if (!string.IsNullOrEmpty(tableCol.Alignment))
                            tableCol.AlignmentSpecified = true;
                        scheme.Columns.Add(tableCol);

                        totalWidth += col.ActualWidth;
                        break;
                    }
                }
            }
            template.ColumnSchemes.Add(scheme);
            // Widths are scaled to sum to 10: 150 and 50 pixels become 7.5 and 2.5. The
            // constructor rescales them to 100 on the next load.
            if (totalWidth > 0)
            {
                var ratio = 10 / totalWidth;
                foreach (var col in scheme.Columns)
                    col.RelativeWidth = col.RelativeWidth * ratio;
            }

            // Collects the group configs in the current row order, skipping the system row.
            // Existing configs are reused by name, and new groups get one label plus Category and
            // Code columns.
            List<IsoGeneralDataListConfig> newConfig = new List<IsoGeneralDataListConfig>();
            foreach (var row in Rows)
            {
                if (row.IsSystem)
                    continue;

                var g = tables.Tables.FirstOrDefault(x => string.Compare(x.Name, row.Name, StringComparison.OrdinalIgnoreCase) == 0);
                if (g == null)
                {
                    g = new IsoGeneralDataListConfig { Name = row.Name, UseAlternateUnitsStyle = false, Labels = new Collection<IsoLabel> { new IsoLabel { Name = row.Label } }, LabelsSpecified = true };
                    g.Columns.Add(new IsoDataColumn { Name = "Category" });
                    g.Columns.Add(new IsoDataColumn { Name = "Code" });
                }
                newConfig.Add(g);

                // Per-group schemes are written only for Complex templates.
                if (!isComplex)
                    continue;

                //add template for complex bom
                scheme = new IsoColumnScheme { Default = false };
                scheme.Groups.Add(new IsoColumnGroup { Name = row.Name });
                totalWidth = 0;
                for (int i = 0; i < grid.Columns.Count; i++)
                {
                    var col = grid.Columns.FirstOrDefault(x => x.DisplayIndex == i);
                    if (col == null)
                        continue;

                    if (row.Cells[col.Header.ToString()].IsChecked)
                    {
                        var column = dick[col.Header.ToString()];
                        var tableCol = new IsoTableColumn { RelativeWidth = col.ActualWidth, Label = column.Label, HeaderDisplayName = column.HeaderDisplayName, Alignment = column.Alignment };
                        if (!string.IsNullOrEmpty(tableCol.Alignment))
                            tableCol.AlignmentSpecified = true;
                        scheme.Columns.Add(tableCol);

                        totalWidth += col.ActualWidth;
                    }
                }
                template.ColumnSchemes.Add(scheme);
                if (totalWidth > 0)
                {
                    var ratio = 10 / totalWidth;
                    foreach (var col in scheme.Columns)
                        col.RelativeWidth = col.RelativeWidth * ratio;
                }
            }

            // The reordered and added groups are written back only when Table.Tables is a
            // composite config.
            if (tables is IsoCompositeDataListConfig compositeConfig)
            {
                compositeConfig.Groups.Clear();
                newConfig.ForEach(x => compositeConfig.Groups.Add(x));
            }
        }
        /// <summary>
        /// Updates the column mappings in the BOM scheme by removing non-default columns that are not present in any
        /// template.
        /// </summary>
        /// <remarks>This method removes column mappings from the BOM scheme if their labels are not default
        /// and do not appear in any of the available templates. Use this method to clean up unused or obsolete column
        /// mappings before saving or further processing the scheme.</remarks>
        public void OnOK()
        {
            //clean all column mapping that are not used in templates
            List<IsoColumnMapping> removeList = new List<IsoColumnMapping>();
            // Non-default mappings whose label appears in no scheme of any template are removed.
            // They are collected first because removing items inside the foreach would modify the
            // collection it is enumerating.
            foreach (var col in Table.Scheme.ColumnMappings)
            {
                if (IsDefaultColumn(col.Label))
                    continue;

                bool find = false;
                foreach (var t in Table.Scheme.Templates)
                {
                    foreach (var s in t.ColumnSchemes)
                    {
                        if (s.Columns.Any(x => string.Compare(x.Label, col.Label, StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            find = true;
                            break;
                        }
                    }
                    if (find)
                        break;
                }
                if (!find)
                    removeList.Add(col);
            }
            foreach (var r in removeList)
                Table.Scheme.ColumnMappings.Remove(r);
        }
        #endregion
        /// <summary>
        /// Case-insensitive lookup by name; returns null when Table.Groups is null or has no match.
        /// </summary>
        BOMSetupDlg.Group FindGroup(string name)
        {
            if (Table.Groups == null)
                return null;

            return Table.Groups.FirstOrDefault(x => string.Compare(name, x.Name, StringComparison.OrdinalIgnoreCase) == 0);
        }
        /// <summary>
        /// Without a DefaultColumns list, every label counts as non-default.
        /// </summary>
        bool IsDefaultColumn(string label)
        {
            if (Table.DefaultColumns == null)
                return false;

            return Table.DefaultColumns.Any(x => string.Compare(label, x.Name, StringComparison.OrdinalIgnoreCase) == 0);
        }
        /// <summary>
        /// Falls back to the label when no default column matches or its display name is empty.
        /// </summary>
        string GetColumnDisplayName(string label)
        {
            string displayName = null;
            if (Table.DefaultColumns != null)
            {
                var c = Table.DefaultColumns.FirstOrDefault(x => string.Compare(label, x.Name, StringComparison.OrdinalIgnoreCase) == 0);
                if (c != null)
                    displayName = c.DisplayName;
            }

            if (string.IsNullOrEmpty(displayName))
                displayName = label;

            return displayName;
        }
        /// <summary>
        /// Swaps the current cell's row with the one above, unless that row is the system row, so
        /// the system row stays first; a row at index 0 does not move.
        /// </summary>
        void MoveUp_Menu_Click(object sender, RoutedEventArgs e)
        {
            var grid = FindName("TableGrid") as DataGrid;
            if (grid != null)
            {
                var row = grid.CurrentCell.Item as Row;
                if (row != null)
                {
                    var index = Rows.IndexOf(row);
                    if (index > 0)
                    {
                        var row1 = Rows[index - 1];
                        if (!row1.IsSystem)
                        {
                            Rows[index - 1] = row;
                            Rows[index] = row1;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The system row cannot move down, and the last row stays where it is.
        /// </summary>
        void MoveDown_Menu_Click(object sender, RoutedEventArgs e)
        {
            var grid = FindName("TableGrid") as DataGrid;
            if (grid != null)
            {
                var row = grid.CurrentCell.Item as Row;
                if (row != null && !row.IsSystem)
                {
                    var index = Rows.IndexOf(row);
                    if (index < Rows.Count - 1)
                    {
                        Rows[index] = Rows[index + 1];
                        Rows[index + 1] = row;
                    }
                }
            }
        }
        /// <summary>
        /// Pre-checks the groups that already have rows, then shows the selection dialog. On OK it
        /// removes rows whose group was unchecked and appends rows for newly checked groups,
        /// leaving the order of existing rows as it was.
        /// </summary>
        void OnManageComponents_Click(object sender, RoutedEventArgs e)
        {
            foreach (var group in Table.Groups)
                group.IsChecked = Rows.Any(x => string.Compare(group.Name, x.Name, StringComparison.OrdinalIgnoreCase) == 0);

            var dlg = new SelectGroupsDlg(Table.Groups);
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dlg) == true)
            {
                var deleteRows = new List<Row>();
                var newGroups = new List<BOMSetupDlg.Group>();
                foreach (var group in Table.Groups)
                {
                    var row = Rows.FirstOrDefault(x => string.Compare(group.Name, x.Name, StringComparison.OrdinalIgnoreCase) == 0);
                    if (group.IsChecked)
                    {
                        if (row == null)
                            newGroups.Add(group);
                    }
                    else if (row != null)
                        deleteRows.Add(row);
                }

                foreach (var row in deleteRows)
                    Rows.Remove(row);

                foreach (var group in newGroups)
                {
                    var row = new Row
                    {
                        Name = group.Name,
                        Label = group.Label,
                        DisplayName = group.DisplayName,
                        IsSystem = false
                    };

                    // New rows copy each column's check from the system row and hide their cells;
                    // without a system row (Complex) every cell starts checked and visible.
                    var showAllRow = Rows.Count > 0 && Rows[0].IsSystem ? Rows[0] : null;
                    foreach (var col in Columns)
                    {
                        bool check = true;
                        Visibility vis = Visibility.Visible;
                        if (showAllRow != null)
                        {
                            Row.Cell cell = null;
                            if (showAllRow.Cells.TryGetValue(col.DisplayName, out cell))
                                check = cell.IsChecked;
                            vis = Visibility.Hidden;
                        }

                        row.Cells[col.DisplayName] = new Row.Cell { IsChecked = check, CellVisibility = vis };
                    }

                    Rows.Add(row);
                }

                // Adding or removing rows can change NeedMenu, so the binding is told to re-read
                // it.
                OnPropertyChanged(nameof(NeedMenu));
            }
        }
        /// <summary>
        /// Adds a column for a property chosen from Table.Classes. The label is the property name
        /// in upper case, and nothing is added if a column already has that label. HeaderRefName
        /// becomes "class.property" when a class name comes back.
        /// </summary>
        void OnAddColumn_Click(object sender, RoutedEventArgs e)
        {
            if (Table.Classes != null && Table.Classes.Count > 0)
            {
                var dlg = new SelectClassPropertyDlg(Table.Classes, false, true);
                dlg.HideCheckBox(true);
                if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, dlg, false) == System.Windows.Forms.DialogResult.OK)
                {
                    var header = dlg.getSelectedProperty();
                    var label = header.ToUpper();
                    var displayName = dlg.getSelectedPropertyDisplayName().ToUpper();
                    var schema = dlg.getSelectedClass();
                    if (Columns.All(x => string.Compare(x.Label, label, StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        var grid = FindName("TableGrid") as DataGrid;
                        if (grid != null)
                        {
                            var column = new Column { DisplayName = displayName, HeaderName = header, Label = label, HeaderDisplayName = displayName };
                            if (!string.IsNullOrEmpty(schema))
                                column.HeaderRefName = schema + "." + header;

                            // Added to Columns and appended to the grid, so Save picks it up
                            // through its header.
                            Columns.Add(column);
                            AddGridColumn(grid, column, -1);

                            var vis = Visibility.Visible;
                            // The new column is checked in every row. The first system row gets a
                            // cell that copies its state down the column, and after it the cells
                            // are Hidden; with no system row, all cells stay visible.
                            foreach (var row in Rows)
                            {
                                if (row.IsSystem)
                                {
                                    row.Cells[column.DisplayName] = new Row.Cell { IsChecked = true, CellVisibility = vis, Rows = Rows, ColumnName = column.DisplayName };
                                    vis = Visibility.Hidden;
                                }
                                else
                                    row.Cells[column.DisplayName] = new Row.Cell { IsChecked = true, CellVisibility = vis };
                            }
                        }
                    }
                }
            }
        }

        #region helpers

        /// <summary>
        /// One grid column. Label ties it to mappings and scheme columns, DisplayName is its header
        /// and Cells key, and Width is relative to the other columns.
        /// </summary>
        public class Column
        {
            public string DisplayName { get; set; }
            public string HeaderName { get; set; }
            public string HeaderRefName { get; set; }
            public string Label { get; set; }
            public double Width { get; set; }
            public string HeaderDisplayName { get; set; }
            public string Alignment { get; set; }
        }
        /// <summary>
        /// One grid row: a data-list group, or the system "ShowColumn" row whose cells control
        /// their whole column.
        /// </summary>
        public class Row
        {
            public string Name { get; set; }
            public string DisplayName { get; set; }
            public string Label { get; set; }
            public Dictionary<string, Cell> Cells { get; set; } = new Dictionary<string, Cell>();
            public bool IsSystem { get; set; }
            /// <summary>
            /// Checkbox state for one row and column, raising IsChecked changes so the grid stays
            /// in sync.
            /// </summary>
            public class Cell : INotifyPropertyChanged
            {
                bool _checked;

                public event PropertyChangedEventHandler? PropertyChanged;

                protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }

                /// <summary>
                /// On a real change it raises PropertyChanged and, when Rows is set, assigns the
                /// value to the same column's cell in every row. The cell it came from already
                /// holds the value, so that call stops at the equality check, and the other cells
                /// have no Rows, so the copy stops there.
                /// </summary>
                public bool IsChecked
                {
                    get => _checked;
                    set
                    {
                        if (_checked != value)
                        {
                            _checked = value;
                            OnPropertyChanged(nameof(IsChecked));

                            if (Rows != null)
                            {
                                //all or row
                                foreach (var r in Rows)
                                {
                                    if (r.Cells.ContainsKey(ColumnName))
                                        r.Cells[ColumnName].IsChecked = value;
                                }
                            }
                        }
                    }
                }
                /// <summary>
                /// Set only on system row cells; null elsewhere, which turns off the copy.
                /// </summary>
                public ObservableCollection<Row> Rows { get; set; }
                /// <summary>
                /// Names which key in each row's Cells the copy updates.
                /// </summary>
                public string ColumnName { get; set; }
                /// <summary>
                /// A plain property with no notification, fixed when the cell is created.
                /// </summary>
                public Visibility CellVisibility { get; set; }
            }
        }
		#endregion
	}
}
