/*
 * Lets the user pick a plant class from a tree and then properties of that class, writing the
 * choices into the bound AddDialogData. The tree items are built lazily from ClassNames, or from
 * every class when that list is empty. Choosing a tree node loads that class's non-"PnP" columns,
 * sorted by display name. Checkbox clicks rebuild Fields from all checked properties, while
 * selecting a list row sets the name, filter name, a Type filter and a single field.
 * ClassPropStyleSelector gives list rows the checkbox style unless the host control hides
 * checkboxes.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDGUIUtil;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsometricPlantClassPropUserControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected internal void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private List<string> m_classNames = new List<string>();
        public List<string> ClassNames
        {
            get
            {
                return m_classNames;
            }
            // Clears the cached list in place rather than replacing it, then raises a change so
            // the ClassTreeItems getter rebuilds from the new names. Anything still holding the
            // old list sees it empty.
            set
            {
                m_classNames = value;
                m_classTreeItems?.Clear();
                NotifyPropertyChanged("ClassTreeItems");
            }
        }
        private List<ClassTreeItem> m_classTreeItems;

        public IsometricPlantClassPropUserControl()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty AddDataInfoProperty = DependencyProperty.Register("AddDataInfo", typeof(AddDialogData), typeof(IsometricPlantClassPropUserControl), new PropertyMetadata(null));
        public AddDialogData AddDataInfo
        {
            get
            {
                return (AddDialogData)GetValue(AddDataInfoProperty);
            }
            set
            {
                SetValue(AddDataInfoProperty, value);
            }
        }

        #region Dependency Properties
        public static readonly DependencyProperty PropertyItemsProperty = DependencyProperty.Register("PropertyItems", typeof(List<ClassPropertyItem>), typeof(IsometricPlantClassPropUserControl), new PropertyMetadata(null));
        public List<ClassPropertyItem> PropertyItems
        {
            get
            {
                return (List<ClassPropertyItem>)GetValue(PropertyItemsProperty);
            }
            set
            {
                SetValue(PropertyItemsProperty, value);
            }
        }
        /// <summary>
        /// Defaults to Visible. Only Hidden makes ClassPropStyleSelector drop the checkbox style.
        /// </summary>
        public static readonly DependencyProperty ShowCheckboxProperty = DependencyProperty.Register("ShowCheckbox", typeof(Visibility), typeof(IsometricPlantClassPropUserControl), new PropertyMetadata(Visibility.Visible));
        public Visibility ShowCheckbox
        {
            get
            {
                return (Visibility)GetValue(ShowCheckboxProperty);
            }
            set
            {
                SetValue(ShowCheckboxProperty, value);
            }
        }

        public static readonly DependencyProperty ShowNameTextBoxProperty = DependencyProperty.Register("ShowNameTextBox", typeof(Visibility), typeof(IsometricPlantClassPropUserControl), new PropertyMetadata(Visibility.Hidden));
        public Visibility ShowNameTextBox
        {
            get
            {
                return (Visibility)GetValue(ShowNameTextBoxProperty);
            }
            set
            {
                SetValue(ShowNameTextBoxProperty, value);
            }
        }
        #endregion
        public List<Autodesk.ProcessPower.PnIDGUIUtil.ClassTreeItem> ClassTreeItems
        {
            get
            {
                // An empty cache counts as unbuilt, so a source that returns no items is queried
                // again on every read.
                if (m_classTreeItems == null || m_classTreeItems.Count <= 0)
                {
                    if (m_classNames == null || m_classNames.Count <= 0)
                    {
                        m_classTreeItems = AddPropertyDataSource.GetAllClassTreeItems();
                    }
                    else
                    {
                        m_classTreeItems = AddPropertyDataSource.GetClassTreeItems(m_classNames);
                    }
                }

                return m_classTreeItems;
            }
        }

        private void ClassTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView treeView = sender as TreeView;
            if (treeView == null)
            {
                return;
            }

            ClassTreeItem classItem = treeView.SelectedItem as ClassTreeItem;
            if (classItem != null)
            {
                PropertyItems = GetProperties(classItem);
            }
        }

        /// <summary>
        /// Returns the class's own Properties when it has any. Otherwise it builds a new list from
        /// the table's columns, skipping any name that starts with "PnP" in any case (so "PnPID" is
        /// dropped and "Material" kept). The built list is not stored on classItem, so each
        /// selection builds it again.
        /// </summary>
        private List<ClassPropertyItem> GetProperties(ClassTreeItem classItem)
        {
            if (classItem == null || string.IsNullOrEmpty(classItem.Name))
            {
                return null;
            }
            
            if (classItem.Properties != null && classItem.Properties.Count > 0)
            {
                return classItem.Properties;
            }

            PnPTable pnPart = classItem.Table;
            if (pnPart == null)
            {
                return null;
            }

            List<ClassPropertyItem> retList = new List<ClassPropertyItem>();
            var columns = pnPart.AllColumns;
            foreach(var column in columns)
            {
                var columnName = column.Name;
                if (!columnName.StartsWith("PnP",StringComparison.InvariantCultureIgnoreCase))
                {
                    ClassPropertyItem propItem = new ClassPropertyItem
                    {
                        ClassName = pnPart.Name,
                        PropertyName = columnName,
                        PropertyDisplayName = PnP3dUtils.GetDisplayName(pnPart.Name, columnName),
                    };
                    retList.Add(propItem);
                }
            }

            // The ordinal comparison puts uppercase before lowercase, so "Zeta" sorts before
            // "alpha".
            retList.Sort((ClassPropertyItem x, ClassPropertyItem y) =>
            {
                return string.Compare(x.PropertyDisplayName, y.PropertyDisplayName, StringComparison.Ordinal);
            });

            return retList;
        }

        /// <summary>
        /// Returns null rather than an empty sequence when there are no items. Otherwise the filter
        /// runs lazily each time the result is enumerated.
        /// </summary>
        public IEnumerable<ClassPropertyItem> GetCheckedProperties()
        {
            if (PropertyItems == null || PropertyItems.Count <= 0)
            {
                return null;
            }

            return PropertyItems.Where(i => i.IsChecked);
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (AddDataInfo == null)
            {
                return;
            }

            // Rebuilds Fields from every checked row, in list order, rather than toggling one
            // entry. For example, with Material checked on a class Pipe, Fields becomes
            // ["Pipe.Material"].
            AddDataInfo.Fields.Clear();
            AddDataInfo.Fields.AddRange(PropertyItems.Where(i => i.IsChecked).Select(c => $"{c.ClassName}.{c.PropertyName}"));
        }

        private void PlantPropertyListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ListBox lb = sender as System.Windows.Controls.ListBox;
            if (lb == null)
            {
                return;
            }

            ClassPropertyItem currentItem = lb.SelectedItem as ClassPropertyItem;
            if (currentItem != null && AddDataInfo != null)
            {
                // For class "Pipe" and property "Size", this gives Name "PipeSizeChange",
                // FilterName "PipeSizeFilterChange", AdvancedFilterValue "Type = 'Pipe'" and
                // Fields ["Pipe.Size"]. Fields is replaced by a new list here, whereas
                // CheckBox_Click refills the existing one.
                AddDataInfo.Name = $"{currentItem.ClassName}{currentItem.PropertyName}Change";
                AddDataInfo.FilterName = $"{currentItem.ClassName}{currentItem.PropertyName}FilterChange";
                AddDataInfo.AdvancedFilterValue = "Type = '" + currentItem.ClassName + "'";
                AddDataInfo.Fields = new List<string>() { $"{currentItem.ClassName}.{currentItem.PropertyName}" };
            }
        }
    }

    public class ClassPropStyleSelector : StyleSelector
    {
        /// <summary>
        /// Returns null, leaving the default item style, when no enclosing
        /// IsometricPlantClassPropUserControl is found or its ShowCheckbox is Hidden. Collapsed
        /// still gets the checkbox style. FindResource throws if "ListBoxItemWithCheck" cannot be
        /// found.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style retStyle = null;

            IsometricPlantClassPropUserControl parent = container.FindParent<IsometricPlantClassPropUserControl>();
            if (parent != null)
            {
                if (parent.ShowCheckbox != Visibility.Hidden)
                {
                    retStyle = parent.FindResource("ListBoxItemWithCheck") as Style;
                }
            }

            return retStyle;
        }
    }
}
