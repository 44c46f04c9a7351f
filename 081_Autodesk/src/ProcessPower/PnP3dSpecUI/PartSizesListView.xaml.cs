/*
 * Shows part-size rows in a WPF list view and lets the user choose extra grid columns from a
 * checkable menu opened by a header button. SetDataContext stores the rows and rebuilds the menu
 * through InitMenuItems. That menu is filled from standard column names, the first row's custom
 * part-size properties and a long/short description pair at the top. Clicking menu items inserts
 * or removes GridView columns, and the checked tags plus the column order and widths are saved to
 * application settings. On the next build they are restored from the previous menu or from those
 * settings. Selection and double-clicks are forwarded to the SnCManager, and colours follow the
 * ColorTheme system variable.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.DatalinkAdapter;
using Autodesk.ProcessPower.PartsRepository.Enums;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecUI.Properties;
using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Linq;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.ProjectManager;
using Point = System.Windows.Point;
using Path = System.IO.Path;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    /// <summary>
    /// Interaction logic for PartSizesListView.xaml
    /// </summary>
    public partial class PartSizesListView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Standard columns offered for every part. Each name is also the item's Tag, so saved
        /// settings and menu lookups match on these raw names rather than on the translated
        /// headers.
        /// </summary>
        private static string[] specviewerAdditionalColumns = new string[]
        {
            "CompatibleStandard",
            "ComponentDesignation",
            "ContentDomain",
            "ContentGeometryParamDefinition",
            "ContentGeometryTemplate",
            "ContentIsoSymbolDefinition",
            "DesignPressureFactor",
            "DesignStd",
            "EndType",
            "Facing",
            "FlangeStd",
            "GasketStd",
            "ItemCode",
            "LengthUnit",
            "LinearWeight",
            "LinearWeightUnit",
            "Manufacturer",
            "Material",
            "MaterialCode",
            "NominalUnit",
            "PressureClass",
            "Schedule",
            "Status",
            "Weight",
            "WeightUnit"
        };

        /// <summary>
        /// Tag of the long-description item. It is also the key under which Helper_SpecViewer
        /// registers the column, and the resource key for its header.
        /// </summary>
        private String m_longDesc = "longdesc";
        private String m_shortDesc = "shortdesc";
        /// <summary>
        /// Cache of resolved column headers. A key with no resource string maps to itself, so each
        /// key is looked up in the resource manager only once.
        /// </summary>
        private Dictionary<String, String> m_resourceKeys = new Dictionary<String, String>();
        /// <summary>
        /// Stays null when the parameterless constructor is used, and then selection and
        /// double-click events are not forwarded.
        /// </summary>
        private SnCManager m_SnCManager;
        /// <summary>
        /// The description column that should currently stay hidden. It is null until
        /// UpdateListViewGridColumns first runs, and GridViewColumnHeader_SizeChanged keeps this
        /// column at zero width.
        /// </summary>
        private GridViewColumn m_current_hide_desc;

        /// <summary>
        /// Builds the control without settings registration, an SnCManager or the column-move
        /// guard, so only the theme handling is active.
        /// </summary>
        public PartSizesListView()
        {
            this.InitializeComponent();
            updateColorTheme();

            // Subscribes to the application-wide event so the palette colours follow later theme
            // switches.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventHandler(acadApp_SystemVariableChanged);
        }

        /// <summary>
        /// Registers the settings groups before the XAML is loaded, because InitMenuItems later
        /// reads Properties.Settings.Default and SaveSettings writes it.
        /// </summary>
        public PartSizesListView(ref SnCManager sncManager)
        {
            SettingManagerHelper.Register("PnP3dCustomControlLibrary", null);
            SettingManagerHelper.Register("PnP3dSpecUI", Properties.Settings.Default);
            this.InitializeComponent();
            this.ExtraInitializeComponent(ref sncManager);
            this.updateColorTheme();

            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventHandler(acadApp_SystemVariableChanged);
        }

        private void acadApp_SystemVariableChanged(object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
        {
            // Only a change to ColorTheme triggers a repaint, and the name match ignores case.
            if (string.Compare(e.Name, "ColorTheme", StringComparison.OrdinalIgnoreCase) == 0)
                updateColorTheme();
        }

        public void updateColorTheme()
        {
            // Paints the list with the current palette's tab background and active text colours,
            // so it matches the surrounding palette.
            Autodesk.Windows.Palettes.PaletteTheme theme = ThemeManager.PaletteSettings.CurrentTheme;
            PartSizesSheetListView.Background =
                new System.Windows.Media.SolidColorBrush(theme.PaletteTabBackgroundColor);
            PartSizesSheetListView.Foreground =
                new System.Windows.Media.SolidColorBrush(theme.ControlActiveTextColor);
        }
        private void ExtraInitializeComponent(ref SnCManager sncManager)
        {
            m_SnCManager = sncManager;
            this.PartSizesSheetListViewGrid.Columns.CollectionChanged += Columns_CollectionChanged;
        }

        /// <summary>
        /// Undoes any column drag that moves a column into or out of index 0, so the first column
        /// stays pinned. For example, dragging column 3 onto position 0 gives Old=3 and New=0, and
        /// the deferred Move(0, 3) puts it back.
        /// </summary>
        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(e.Action == NotifyCollectionChangedAction.Move)
            {
                if (e.OldStartingIndex == 0 || e.NewStartingIndex == 0)
                {
                    // The revert is queued on the dispatcher because the collection cannot be
                    // changed while it is raising CollectionChanged. The handler is detached
                    // during the revert so the reverse Move does not trigger it again.
                    Dispatcher.BeginInvoke(new Action(() => {
                        this.PartSizesSheetListViewGrid.Columns.CollectionChanged -= Columns_CollectionChanged;
                        this.PartSizesSheetListViewGrid.Columns.Move(e.NewStartingIndex, e.OldStartingIndex);
                        this.PartSizesSheetListViewGrid.Columns.CollectionChanged += Columns_CollectionChanged;
                    }));
                }
            }
        }

        private void PartSizesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Forwards each selection change as a FolderChange event with an empty payload.
            RootEventArgsData rootEventArg = new RootEventArgsData();
            if (this.m_SnCManager != null)
            {
                this.m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.FolderChange, rootEventArg));
            }
        }
        private void PartSizesListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RootEventArgsData rootEventArg = new RootEventArgsData();
            if (this.m_SnCManager != null)
            {
                this.m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.SheetDoubleClicked, rootEventArg));
            }
        }

        private void PartSizesListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Clears the list view's own context menu each time one would open, so right-clicking
            // rows shows nothing. The column menu is opened only from the hamburger header.
            this.PartSizesSheetListView.ContextMenu = null;
        }
        /// <summary>
        /// Update the Datacontext of the class in order to Refeh the UI data
        /// </summary>
        private void UpdateDataContext(ArrayList Rows)
        {
            // Setting null first forces every binding to re-read this control's properties,
            // because assigning the same object again would not refresh them.
            this.DataContext = null;
            this.DataContext = this;
        }

        public void SetDataContext(ArrayList rows)
        {
            // A null argument is ignored, leaving the previous rows and menu in place.
            if (rows != null)
            {
                this.Rows = rows;
                UpdateDataContext(Rows);
                InitMenuItems();
            }
        }

        /// <summary>
        /// Rebuilds MenuItemObjects and the grid's optional columns. The checked states come from
        /// the previous menu if one exists, or else from the saved LastTimeMenuItems string.
        /// Custom-property items carry a "|c" suffix on their Tag.
        /// </summary>
        private void InitMenuItems()
        {
            if (Rows == null || Rows.Count == 0)
            {
                return;
            }
            List<string> currentContextMenus = new List<string>();
            List<string> lastTimeUesrDefMenus = null;
            List<string> autoCalcMenuFields = new List<string>() { };
            if (MenuItemObjects != null)
            {
                //get autocalculate enabled list columns;
                var dynamics = MenuItemObjects.Where(c => c.Header != null && c.Tag.ToString().Contains('|'));
                if (dynamics != null)
                {
                    autoCalcMenuFields = dynamics.Where(c=>c.IsChecked).Select(c => c.Header.ToString()).ToList();
                }
                //update currentContextMenus and autoCalcMenuFields
                //long description & short description
                var longDescMenu = MenuItemObjects.ElementAt(0);// context menu always add the long menu first
                var shortDescMenu = MenuItemObjects.ElementAt(1);
               if (longDescMenu.IsChecked)
                    currentContextMenus.Add(longDescMenu.Tag.ToString());
               else if (shortDescMenu.IsChecked)
                    currentContextMenus.Add(shortDescMenu.Tag.ToString());
            }
            else if(!string.IsNullOrEmpty(Properties.Settings.Default.LastTimeMenuItems))
            {
                // The saved string starts with ';'. For example, ";longdesc;Material;Bore|c" gives
                // autoCalcMenuFields ["Bore"] and currentContextMenus ["longdesc", "Material"]
                // once the empty entry is dropped.
                lastTimeUesrDefMenus = Properties.Settings.Default.LastTimeMenuItems.Split(';').ToList();
                var autoCalcFields = lastTimeUesrDefMenus.Where(c => c.Contains("|c"));
                autoCalcMenuFields = autoCalcFields.Select(c => c.Substring(0, c.IndexOf('|'))).ToList();

                currentContextMenus.AddRange(lastTimeUesrDefMenus.Except(autoCalcFields));
                currentContextMenus = currentContextMenus.Distinct().Where(c => !string.IsNullOrEmpty(c)).ToList();
            }
            // Initialize Menus
            List<MenuItem> items = new List<MenuItem>();

            // Get the first row, its part holds the custom part size properties
            PartRow part_row = (Rows[0] as PartRow);

            // Add Menu objects for the additional standard columns
            foreach (String standard_column in specviewerAdditionalColumns)
            {
                // Headers are translated, while the Tag keeps the raw name used for matching and
                // saving.
                MenuItem mi = new MenuItem() { Header = GetResourceColumnValue(standard_column), IsCheckable = true, StaysOpenOnClick = true, Tag = standard_column };
                mi.Click += Item_Click;

                if (MenuItemObjects != null)
                {
                    // On a rebuild, an item keeps the checked state of the previous item with the
                    // same Tag. A name not found there stays unchecked.
                    var mnuItemUserDef = MenuItemObjects.FirstOrDefault(c => c.Tag != null && c.Tag.ToString() == standard_column);
                    if (mnuItemUserDef != null)
                    {
                        mi.IsChecked = mnuItemUserDef.IsChecked;
                    }
                }
                else
                {
                    mi.IsChecked = currentContextMenus.Contains(standard_column);
                }
                items.Add(mi);
            }

            // Get the Part Row's CustomPartSizePropertyNames, these are properties
            // the Catalog developer has marked as being Part Size properties
            StringCollection custom_part_size_property_names = part_row.Part.CustomPartSizePropertyNames;

            // Create Menu objects for the Custom Part Size Properties set on the PartRow
            if (custom_part_size_property_names.Count > 0 || autoCalcMenuFields.Count > 0)
            {
                foreach (String column_name in custom_part_size_property_names)
                {
                    // The "|c" suffix marks the item as a custom property, both in the menu and in
                    // the saved settings string.
                    MenuItem mi = new MenuItem() { Header = GetResourceColumnValue(column_name), IsCheckable = true, StaysOpenOnClick = true, Tag = column_name + "|c" };
                    mi.Click += Item_Click;
                    if (autoCalcMenuFields.Contains(column_name))
                    {
                        mi.IsChecked = true;
                    }
                    items.Add(mi);
                }
                //extra Part Size Properties in lastTimeUesrDefMenus
                foreach (var autoObj in autoCalcMenuFields)
                {
                    if (!custom_part_size_property_names.Contains(autoObj))
                    {
                        MenuItem mi = new MenuItem() { Header = GetResourceColumnValue(autoObj), IsCheckable = true, IsChecked = true, StaysOpenOnClick = true, Tag = autoObj + "|c" };
                        mi.IsChecked = true;
                        mi.Click += Item_Click;
                        items.Add(mi);
                    }
                }
            }
            //sorting menu items
            items.Sort((m1, m2) => string.Compare(m1.Header.ToString(), m2.Header.ToString(), StringComparison.Ordinal));

            // True only on the first build. That is when the XAML description columns are
            // registered with Helper_SpecViewer and taken out of the grid.
            bool defaultAppend = MenuItemObjects == null;
            MenuItemObjects = new ObservableCollection<MenuItem>(items);
            // Create the Long & Short Description menu items
            bool longChecked = !string.IsNullOrEmpty(currentContextMenus.FirstOrDefault(c => c == m_longDesc));
            // The description items are not IsCheckable, so their checked state is toggled by hand
            // in DescriptionMenu_Click.
            MenuItem longDescriptionMi = new MenuItem() { Header = GetResourceColumnValue(m_longDesc), Tag = m_longDesc, IsChecked = longChecked };
            bool shortChecked = !string.IsNullOrEmpty(currentContextMenus.FirstOrDefault(c => c == m_shortDesc));
            MenuItem shortDescriptionMi = new MenuItem() { Header = GetResourceColumnValue(m_shortDesc), Tag = m_shortDesc, IsChecked = shortChecked };
            // At least one description is always selected. When neither is, long is chosen.
            if (!longDescriptionMi.IsChecked && !shortDescriptionMi.IsChecked) longDescriptionMi.IsChecked = true;
            longDescriptionMi.Click += DescriptionMenu_Click;
            shortDescriptionMi.Click += DescriptionMenu_Click;
            // Insert the Description menu items into the ListView's GridView
            MenuItemObjects.Insert(0, new MenuItem { IsHitTestVisible = false, Height = 3, Background = System.Windows.Media.Brushes.LightGray });
            MenuItemObjects.Insert(0, shortDescriptionMi);
            MenuItemObjects.Insert(0, longDescriptionMi);
            if (defaultAppend)
            {
                // After registration both columns are removed, so that UpdateListViewGridColumns
                // can reinsert exactly one of them at index 2.
                shortColumn.Width = double.NaN;
                Helper_SpecViewer.AddColumn(m_longDesc, longColumn, SpecPart.PartSize);
                Helper_SpecViewer.AddColumn(m_shortDesc, shortColumn, SpecPart.PartSize);
                this.PartSizesSheetListViewGrid.Columns.Remove(longColumn);
                this.PartSizesSheetListViewGrid.Columns.Remove(shortColumn);
            }
            // Shows the chosen description column and records which one is hidden.
            UpdateListViewGridColumns(longDescriptionMi, shortDescriptionMi);
            // Only on the restore-from-settings path: each item whose Tag was saved gets its
            // column appended. Custom tags match because the saved tags keep their "|c" suffix.
            if (lastTimeUesrDefMenus != null)
            {
                foreach (var source in items)
                {
                    if(lastTimeUesrDefMenus.Contains(source.Tag.ToString()))
                        this.PartSizesSheetListViewGrid.Columns.Insert(this.PartSizesSheetListViewGrid.Columns.Count, Helper_SpecViewer.NewColumn(source, SpecPart.PartSize));
                }
            }
            //add new columns by Properties.Settings.Default.LastTimeColumnIndexAndWidth
            Helper_SpecViewer.OrderAndSizeColumns(this.PartSizesSheetListViewGrid.Columns, Properties.Settings.Default.LastTimeColumnIndexAndWidth, (name, orderCols) => {
                var menu = MenuItemObjects.FirstOrDefault(c => c.Header != null && c.Header.ToString() == name);
                if (menu != null)
                    orderCols.Add(Helper_SpecViewer.NewColumn(menu, SpecPart.PartSize));
            }, SpecPart.PartSize);
            // Log a CIP waypoint about the added columns
            PnPCIPWayPoint CIPWayPointM = new PnPCIPWayPoint(PnPCIPWayPoint.s_SpecViewer, "ADDED", false);
            CIPWayPointM.AddAttribute("PartSize", "HasAddedNewColumn", currentContextMenus.Count() > 0 || autoCalcMenuFields.Count() > 0);
            CIPWayPointM.AddAttribute("PartSize", "HasAddCustomerColumn", autoCalcMenuFields.Count() > 0);
            CIPWayPointM.LogCIP(PnPCIPDisplayMode.WithViewName);
        }
        //update long description visible and settings
        private void DescriptionMenu_Click(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            if (menu != null)
            {
                var longmenu = MenuItemObjects.ElementAt(0);
                var shortmenu = MenuItemObjects.ElementAt(1);
                if (menu == longmenu)
                {
                    longmenu.IsChecked = !longmenu.IsChecked;
                    shortmenu.IsChecked = !longmenu.IsChecked;
                }
                else
                {
                    shortmenu.IsChecked = !shortmenu.IsChecked;
                    longmenu.IsChecked = !shortmenu.IsChecked;
                }
                UpdateListViewGridColumns(longmenu, shortmenu);
                SaveSettings();
            }
        }
        /// <summary>
        /// update long description column widths and visible
        /// </summary>
        /// <param name="longmenu"></param>
        private void UpdateListViewGridColumns(MenuItem longmenu, MenuItem shortmenu)
        {
            // Both description columns are removed first, then one is inserted at index 2, so the
            // grid never holds both. Removing a column that is absent has no effect.
            this.PartSizesSheetListViewGrid.Columns.Remove(Helper_SpecViewer.GetColumn(m_shortDesc, SpecPart.PartSize));
            this.PartSizesSheetListViewGrid.Columns.Remove(Helper_SpecViewer.GetColumn(m_longDesc, SpecPart.PartSize));
            // Long is shown unless only short is checked.
            if (longmenu.IsChecked || !shortmenu.IsChecked)
            {
                this.PartSizesSheetListViewGrid.Columns.Insert(2, Helper_SpecViewer.GetColumn(m_longDesc, SpecPart.PartSize));
                m_current_hide_desc = shortColumn;
            }
            else
            {
                this.PartSizesSheetListViewGrid.Columns.Insert(2, Helper_SpecViewer.GetColumn(m_shortDesc, SpecPart.PartSize));
                m_current_hide_desc = longColumn;
            }
        }

        /// <summary>
        /// Retrieves the resource string for the given column key
        /// </summary>
        /// <param name="key">Column key for resource</param>
        /// <returns>String with display name of column</returns>
        private String GetResourceColumnValue(String key)
        {
            if (m_resourceKeys.ContainsKey(key))
            {
                return m_resourceKeys[key];
            }
            // Builds the key from an uppercase prefix. For example, "ItemCode" looks up
            // "IDS_COLUMN_ITEMCODE", and if that string is missing the header falls back to
            // "ItemCode".
            String resourceValue = LocalResources.ResourceManager.GetString(
                    "IDS_COLUMN_" + key.ToUpper(),
                    LocalResources.Culture);
            m_resourceKeys[key] = (string.IsNullOrEmpty(resourceValue)) ? key : resourceValue;
            return m_resourceKeys[key];
        }

        //add new columns
        private void Item_Click(object sender, RoutedEventArgs e)
        {
            // Toggles a column by its header text. If any matching column exists, every match is
            // removed; otherwise a new column is appended at the end. WPF has already flipped
            // IsChecked because these items are checkable.
            MenuItem item = sender as MenuItem;
            GridViewColumnCollection columns = this.PartSizesSheetListViewGrid.Columns;
            var indexs = Helper_SpecViewer.GetColumnIndex(columns, item.Header.ToString());
            if (indexs.Any(c => c >= 0))
            {
                foreach (var i in indexs.Where(c => c >= 0))
                {
                    columns.RemoveAt(i);
                }
            }
            else
            {
                this.PartSizesSheetListViewGrid.Columns.Insert(this.PartSizesSheetListViewGrid.Columns.Count, Helper_SpecViewer.NewColumn(item, SpecPart.PartSize));
            }
            SaveSettings();
        }
        /// <summary>
        /// Save the current context menu items
        /// </summary>
        private void SaveSettings()
        {
            // Joins the checked tags with a leading separator, such as
            // ";longdesc;Material;Bore|c". The divider is never checked, so its null Tag is not
            // read. InitMenuItems parses this string on the next build.
            string lastTimeMenuItems = this.MenuItemObjects.Where(c => c.IsChecked).Select(c => c.Tag.ToString()).Aggregate(string.Empty, (a, b) => a + ";" + b);
            Properties.Settings.Default.LastTimeMenuItems = lastTimeMenuItems;
            Properties.Settings.Default.Save();
        }
        /// <summary>
        /// Save the current column width and index
        /// </summary>
        public void SaveColumnSettings()
        {
            if (MenuItemObjects != null)
            {
                // Stores each column as "|name,width" using ActualWidth, for example
                // "|Size,80|Material,120". This runs only after the menu has been built once.
                string newSettings = this.PartSizesSheetListViewGrid.Columns
                    .Select(c => $"{Helper_SpecViewer.GetColumnName(c)},{c.ActualWidth}")
                    .Aggregate(string.Empty, (a, b) => a + "|" + b);
                Properties.Settings.Default.LastTimeColumnIndexAndWidth = newSettings;
                Properties.Settings.Default.Save();
            }
        }
        //observable menu items
        public ObservableCollection<MenuItem> MenuItemObjects { get; set; }

        /// <summary>
        /// get the selected row
        /// </summary>
        public ArrayList GetSelectedRow()
        {
            // Returns at most one row, the first selected item, or an empty list when nothing is
            // selected.
            ArrayList objs = new ArrayList();
            if (this.PartSizesSheetListView.SelectedItems.Count < 1)
            {
                return objs;
            }
            PartRow row = (PartRow)this.PartSizesSheetListView.SelectedItems[0];
            objs.Add(row);
            return objs;
        }



        /// <summary>
        /// Stops Up on the first row and Down on the last row from moving the selection. All other
        /// keys pass through unchanged.
        /// </summary>
        private void PartSizesListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //if first row and press the key of up or last row and press the key of down, disable to move current row going up or down
            if ((this.PartSizesSheetListView.SelectedIndex == 0 && e.Key == Key.Up)
                || (this.PartSizesSheetListView.SelectedIndex == this.PartSizesSheetListView.Items.Count - 1 && e.Key == Key.Down))
            {
                e.Handled = true;
                return;
            }
            e.Handled = false;
        }
        public ArrayList Rows { get; set; }

        private void hamburgerColumn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //if context menu is null or any row is null, we do not show menus
            var menu = ContextMenuService.GetContextMenu(sender as DependencyObject);
            // The column menu is not opened when there are no rows, because InitMenuItems builds
            // no items in that case.
            if (menu == null || Rows == null || Rows.Count == 0)
            {
                return;
            }
            // The menu opens to the right of the clicked element and stays open. Together with
            // StaysOpenOnClick on the items, this lets several columns be toggled in one visit.
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            menu.PlacementTarget = e.OriginalSource as UIElement;
            menu.StaysOpen = true;
            menu.IsOpen = true;
        }
        //prevent width of last column to 0.
        private void GridViewColumnHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Guards column widths. Before the first description update, short is forced to zero
            // and long to auto width. After that, the hidden description stays at zero width, and
            // any other column cannot shrink below 50, so a drag to 30 snaps back to 50.
            var column = (sender as GridViewColumnHeader).Column;
            if (column == shortColumn && m_current_hide_desc == null)
            {
                e.Handled = true;
                column.Width = 0;
                return;
            }
            else if (column == longColumn && m_current_hide_desc == null)
            {
                e.Handled = true;
                column.Width = double.NaN;
                return;
            }
            else if (column == this.m_current_hide_desc)
            {
                e.Handled = true;
                column.Width = 0;
                return;
            } 
            else if (e.NewSize.Width <= 50)
            {
                e.Handled = true;
                column.Width = 50;
            }
        }
    }
}
