/*
 * PropAddButtonEnableConvert turns a bound value into an enabled flag that is true only when the
 * value has text. IsometricAddProperty is a property picker with Plant 3D, PCF and Symbols tabs,
 * whose lists come from an AddPropertyDataSource set as the DataContext. The constructors choose
 * the classes from a ClassType, an explicit list, or a named tab with given items. Tree selection,
 * checkbox checks and tab changes each recompute the selection through GetSelectedProperties and
 * enable Add only when that selection is non-empty. Add stores the selection in AddedProperties
 * and closes with true.
 */
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnPProjectSetup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// PropAddButtonEnableConvert
    /// </summary>
    public class PropAddButtonEnableConvert : System.Windows.Data.IValueConverter
    {
        /// <summary> Returns true when the value has non-empty text </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // When value is null, the ?. gives null, so the result is false; "" gives false and
            // "A" gives true.
            return !string.IsNullOrEmpty(value?.ToString());
        }

        /// <summary> Convert back </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any binding that uses this converter must be one-way, because writing back throws.
            throw new NotSupportedException();
        }
    }
    public partial class IsometricAddProperty : Window
    {
        private AddPropertyDataSource m_dataSource = null;
        /// <summary>
        /// This list is static and shared by every instance. The constants are compile-time values,
        /// so declaring them further down does no harm.
        /// </summary>
        public static List<string> TablesToBeExpanded = new List<string> { ClassPipeRun, ClassEquipment, ClassNozzle, ClassFasteners };
        public const string ClassPipeRun = "PipeRunComponent";
        private const string ClassEquipment = "Equipment";
        private const string ClassNozzle = "Nozzle";
        public const string ClassPipeLineGroup = "P3dLineGroup";
        public const string ClassFasteners = "Fasteners";

        /// <summary>
        /// This stays null until Add is clicked, and it can still be null afterwards if nothing was
        /// selected.
        /// </summary>
        private List<ClassPropertyItem> m_addedProperties;
        
        private bool m_bIsPlant3DTabVisible = true;
        public bool IsPlant3DTabVisible
        {
            get => m_bIsPlant3DTabVisible;
            set
            {
                m_bIsPlant3DTabVisible = value;

                if (m_bIsPlant3DTabVisible)
                {
                    this.Plant3DTabItem.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Plant3DTabItem.Visibility = Visibility.Collapsed;
                }
                // After a visibility change the first visible tab is reselected, so a hidden tab
                // does not stay selected.
                UpdateTabSelectionIndex();
            }
        }

        private bool m_bIsPCFTabVisible = true;
        public bool IsPCFTabVisible
        {
            get => m_bIsPCFTabVisible;
            set
            {
                m_bIsPCFTabVisible = value;

                if (m_bIsPCFTabVisible)
                {
                    this.PCFTabItem.Visibility = Visibility.Visible;
                }
                else
                {
                    this.PCFTabItem.Visibility = Visibility.Collapsed;
                }
                UpdateTabSelectionIndex();
            }
        }

        private bool m_bIsSymbolesTabVisible = true;
        public bool IsSymbolsTabVisible
        {
            get => m_bIsSymbolesTabVisible;
            set
            {
                m_bIsSymbolesTabVisible = value;

                if (m_bIsSymbolesTabVisible)
                {
                    this.SymbolsTabItem.Visibility = Visibility.Visible;
                }
                else
                {
                    this.SymbolsTabItem.Visibility = Visibility.Collapsed;
                }
                UpdateTabSelectionIndex();
            }
        }

        private void UpdateTabSelectionIndex()
        {
            // This guard covers calls made before the tab control exists or while it has no tabs.
            if (AddPropertyTabControl == null || AddPropertyTabControl.Items == null || AddPropertyTabControl.Items.Count <= 0)
                return;

            // Example: when the Plant 3D tab is collapsed and the PCF tab is visible, index 1 is
            // selected. If no tab is visible, the selection is left unchanged.
            foreach (var item in AddPropertyTabControl.Items)
            {
                TabItem tabItem = item as TabItem;

                if (tabItem != null && tabItem.Visibility == Visibility.Visible)
                {
                    this.AddPropertyTabControl.SelectedIndex = AddPropertyTabControl.Items.IndexOf(item);
                    break;
                }
            }
        }

        public List<ClassPropertyItem> AddedProperties => this.m_addedProperties;
        /// <summary>
        /// When this is false, GetSelectedProperties on the non-symbol tabs reads the single
        /// SelectedProperty instead of the checked items. Only the first constructor sets it, so
        /// the other constructors keep it true.
        /// </summary>
        private bool m_bHasCheckBox = true;
        public IsometricAddProperty(ClassType type, IsoAnnoScheme scheme = null, bool bIsPlant3DTabItemEnabled = true, bool bIsPCFTabItemEnabled = true, bool bHasCheckBox = true)
        {
            InitializeComponent();

            m_bHasCheckBox = bHasCheckBox;
            // The data source is created after InitializeComponent and then set as the
            // DataContext, so the XAML bindings resolve against it.
            m_dataSource = new AddPropertyDataSource(ToClassNames(type), scheme, bIsPlant3DTabItemEnabled, bIsPCFTabItemEnabled, bHasCheckBox);

            this.DataContext = m_dataSource;
            this.Name = "IsometricAddProperty";
            this.Uid = this.Name;
        }

        public IsometricAddProperty(List<string> classes)
        {
            InitializeComponent();

            // This constructor enables both tabs and uses checkbox mode, with no scheme.
            m_dataSource = new AddPropertyDataSource(classes, null, true, true, true);

            this.DataContext = m_dataSource;
            this.Name = "IsometricAddProperty";
            this.Uid = this.Name;
        }

        /// <summary> Create an object of class IsometricAddProperty. </summary>
        /// <param name="classNames"> class names </param>
        /// <param name="tabName"> tab name that appears on the add property dialog </param>
        /// <param name="items"> model property items </param>
        public IsometricAddProperty(List<string> classNames, string tabName, List<ModelPropertyItem> items)
        {
            InitializeComponent();

            // This overload passes the caller's tab name and items straight to the data source.
            m_dataSource = new AddPropertyDataSource(classNames, tabName, items);
            this.DataContext = m_dataSource;

            this.Name = "IsometricAddProperty";
            this.Uid = this.Name;
        }

        private List<string> ToClassNames(ClassType type)
        {
            List<string> classes = new List<string>();
            // ClassType.All and ClassType.Equipment give the same classes. Example: Pipe gives
            // [PipeRunComponent, Fasteners, P3dLineGroup], while any unmatched value gives only
            // Fasteners and P3dLineGroup.
            switch (type)
            {
                case ClassType.All:
                    classes.AddRange(new List<string>() { ClassNozzle, ClassEquipment });
                    break;
                case ClassType.Pipe:
                    classes.AddRange(new List<string>() { ClassPipeRun });
                    break;
                case ClassType.Equipment:
                    classes.AddRange(new List<string>() { ClassNozzle, ClassEquipment });
                    break;
            }

            classes.AddRange(new List<string>() { ClassFasteners, ClassPipeLineGroup });

            return classes;
        }

        /// <summary> Get selected property items </summary>
        private List<ClassPropertyItem> GetSelectedProperties()
        {
            // The method returns null when the window is not ready or the chosen list is empty,
            // and callers treat null as "nothing selected".
            if (m_dataSource == null || AddPropertyTabControl == null)
                return null;
            
            List<ClassPropertyItem> propItems = new List<ClassPropertyItem>();
            bool isSymTab = false;

            // The selected tab index picks the list: 0 is the plant properties, 1 is PCF and 2 is
            // symbols. Any other index leaves the list empty and returns null, so the tab order in
            // the XAML matters.
            if (AddPropertyTabControl.SelectedIndex == 0)
            {
                propItems = m_dataSource.PropertyItems;
            }
            else if (AddPropertyTabControl.SelectedIndex == 1)
            {
                propItems = m_dataSource.PCFPropertyItems;
            }
            else if (AddPropertyTabControl.SelectedIndex == 2)
            {
                propItems = m_dataSource.SymbolItems;
                isSymTab = true;
            }
            if (propItems == null || propItems.Count <= 0)
                return null;

            List<ClassPropertyItem> items = new List<ClassPropertyItem>();
            // In single-selection mode the result is either the one selected property or an empty
            // list, and the checked flags are ignored.
            if (!isSymTab && !m_bHasCheckBox)
            {
                if (m_dataSource.SelectedProperty != null)
                    items.Add( m_dataSource.SelectedProperty );
                return items;
            }

            items = propItems.Where(i => i.IsChecked).ToList();
            // On the symbols tab, each checked item whose Tag is a non-empty string gets that Tag
            // as its display name; other Tag values are skipped.
            if (isSymTab)
                items?.ForEach(p => { if (p.Tag != null && !string.IsNullOrEmpty(p.Tag as string)) {p.PropertyDisplayName = (string)p.Tag;} });

            return items;
        }

        private void ClassTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView tv = sender as TreeView;
            if (tv == null)
                return;

            // item is null when the selection is not a ClassTreeItem, and it is passed on as null.
            ClassTreeItem item = tv.SelectedItem as ClassTreeItem;
            m_dataSource.UpdateProperties(item);

            List<ClassPropertyItem> list = GetSelectedProperties();
            // The Add button is enabled only when at least one property is selected for the
            // current tab.
            AddPropertyBtn.IsEnabled = list != null ? list.Count() > 0 : false;
        }

        private void AddPropertyBtn_Click(object sender, RoutedEventArgs e)
        {
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "NEWPROPERTY")
          .AddIsoAttribute(IsoWayPointOperation.ADD, true)
              .LogIsoCIP();

            // The same selection rules as the enable checks decide what is returned here.
            m_addedProperties = GetSelectedProperties();
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void PropertyCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            List<ClassPropertyItem> list = GetSelectedProperties();
            AddPropertyBtn.IsEnabled = list != null ? list.Count() > 0 : false;
        }

        private void PlantPropertyListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
             // In checkbox mode the Add button is driven by the checkbox and tab handlers, so list
             // selection is ignored here.
             if (m_bHasCheckBox)
                 return;

            ListBox listBox = sender as ListBox;
            if (listBox == null)
                return;

            // SelectedIndex is -1 when nothing is selected, which disables Add.
            AddPropertyBtn.IsEnabled = listBox.SelectedIndex >= 0;

        }

        private void AddPropertyTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The name of the newly selected tab is logged.
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "PROPERTYTAB")
              .AddIsoAttribute(IsoWayPointOperation.SELECT, (this.AddPropertyTabControl.SelectedItem as TabItem).Name)
              .LogIsoCIP();

            // The selection is recomputed because the other tab reads a different list.
            List<ClassPropertyItem> list = GetSelectedProperties();
            AddPropertyBtn.IsEnabled = list != null ? list.Count() > 0 : false;
        }
    }
}
