/*
 * Window code for editing user-defined properties per part class. A tree of part tables decides
 * which class is current. The add and remove buttons change that class's properties in the
 * PropertyEditorData, which is also the window's DataContext. Selecting a tree item sets
 * CurrentClassName and refreshes the property list. Adding a property validates every field first
 * and reports all failures in one message. Save copies the editor's dictionary back into a
 * UserDefinedPropertyCollection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;
using System.Windows.Data;
using System;
using CatalogBuilderUI.Models;

namespace CatalogBuilderUI
{
    /// <summary>
    /// Interaction logic for PropertyEditor.xaml
    /// </summary>
    public partial class PropertyEditor : Window, System.Windows.Markup.IComponentConnector
    {
        public PropertyEditorData PropertyEditorData { get; set; }

        public PropertyEditor(PropertyEditorData propertyEditorData)
        {
            InitializeComponent();
            ExtraInitializeComponent(propertyEditorData);
        }

        /// <summary>
        /// The data is set before the tree is built, because PopulateTreeView reads PRTemplate from
        /// it.
        /// </summary>
        public void ExtraInitializeComponent(PropertyEditorData propertyEditorData)
        {
            PropertyEditorData = propertyEditorData;
            this.DataContext = PropertyEditorData;
            this.Icon = HelperUtils.loadIcon(Autodesk.ProcessPower.PnPAcExeBrandRes.Resourses.CTBAppIcon);
            PopulateTreeView();
        }

        private void PopulateTreeView()
        {
            // Without a parts repository the tree stays empty, and no class can become current.
            if (PropertyEditorData.PRTemplate == null)
                return;

            TreeViewItem mainTVI = new TreeViewItem();

            Autodesk.ProcessPower.DataObjects.PnPTable baseTable = PropertyEditorData.PRTemplate.Database.Tables[CatalogBuilderUI.HelperUtils.EngineeringItems];
            AddTreeViewItems(baseTable, ref mainTVI);

            mainTVI.IsSelected = true;
            ClassTreeView.Items.Add(mainTVI);
        }

        /// <summary>
        /// Recursive. Each item's Name holds the table name, which
        /// ClassTreeView_SelectedItemChanged later uses as the class name, and its Header holds the
        /// repository's display name for that table.
        /// </summary>
        private void AddTreeViewItems(Autodesk.ProcessPower.DataObjects.PnPTable BaseTable, ref TreeViewItem BaseTVI)
        {
            BaseTVI.Name = BaseTable.Name;
            BaseTVI.Header = PropertyEditorData.PRTemplate.GetPartTypeDisplayName(BaseTable.Name);
            BaseTVI.IsExpanded = true;

            foreach (string derivedTableName in BaseTable.DerivedTables)
            {
                // A table named like HelperUtils.Equipment, ignoring case, is skipped together
                // with everything derived from it, because the recursion never enters it.
                if ((string.Compare(derivedTableName, CatalogBuilderUI.HelperUtils.Equipment, StringComparison.OrdinalIgnoreCase) != 0))
                {
                    Autodesk.ProcessPower.DataObjects.PnPTable derivedTable = PropertyEditorData.PRTemplate.Database.Tables[derivedTableName];
                    TreeViewItem derivedTVI = new TreeViewItem();
                    AddTreeViewItems(derivedTable, ref derivedTVI);
                    BaseTVI.Items.Add(derivedTVI);
                }

            }
        }

        private void ClassTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem selectedTVI = ClassTreeView.SelectedItem as TreeViewItem;
            if (selectedTVI == null)
                return;

            PropertyEditorData.CurrentClassName = selectedTVI.Name;

            // CurrentClassName raises no change notification, so the list's ItemsSource binding is
            // told by hand to re-read its source for the new class.
            BindingExpressionBase be = UserDefinedPropertiesListView.GetBindingExpression(ItemsControl.ItemsSourceProperty);
            be.UpdateTarget();
        }

        private void AddPropertyButton_Click(object sender, RoutedEventArgs e)
        {
            // The labels of invalid fields are collected, so all problems are reported together
            // rather than stopping at the first one.
            StringCollection userInputErrors = new StringCollection();

            string sPropertyName = PropertyNameTextBox.Text;
            // Fails when no class is current, or when the name is already used, ignoring case, by
            // this class, any of its base classes or any of its derived classes.
            if (!PropertyEditorData.ValidatePropertyNameDeep(sPropertyName, PropertyEditorData.CurrentClassName, PropertyEditorData.PEDUserDefinedPropertyDictionary))
            {
                userInputErrors.Add(PropertyNameLabel.Text);
            }

            ConvertPropertyTypeToSelectedIndex converter = new ConvertPropertyTypeToSelectedIndex();
            Type tPropertyType = converter.ConvertBack(PropertyTypeComboBox.SelectedIndex, null, null, null) as Type;
            if (tPropertyType == null)
            {
                userInputErrors.Add(PropertyTypeLabel.Text);
            }

            string sPropertyDisplayName = PropertyDisplayNameTextBox.Text;
            // An empty display name falls back to the property name.
            if (String.IsNullOrEmpty(sPropertyDisplayName))
            {
                sPropertyDisplayName = sPropertyName;
            }

            int iPropertyLength = -1;
            // Only the string type (index 0) takes a length, and other types store -1. With no
            // type selected (index -1), the length text is still parsed, in addition to the type
            // error.
            if (PropertyTypeComboBox.SelectedIndex > 0)
            {
                iPropertyLength = -1;
            }
            else
            {
                string sPropertyLength = PropertyLengthTextBox.Text;
                try
                {
                    // Any text that int.Parse rejects, such as "" or "12a", marks the length field
                    // as invalid.
                    iPropertyLength = int.Parse(sPropertyLength);
                }
                catch
                {
                    userInputErrors.Add(PropertyLengthLabel.Text);
                }
            }

            string sPropertyDefaultValue = PropertyDefaultValueTextBox.Text;
            // Checks the default value against the chosen type. An empty default always passes.
            if (!PropertyEditorData.ValidatePropertyDefaultValue(PropertyTypeComboBox.SelectedIndex, sPropertyDefaultValue))
            {
                userInputErrors.Add(PropertyDefaultValueLabel.Text);
            }

            if (userInputErrors.Count > 0)
            {
                string errorMessage = Properties.Resources.IDS_ERR_VERIFY_FIELDS;
                foreach (string label in userInputErrors)
                {
                    // Each label goes on its own indented line: two failures give "header \n
                    // first \n  second".
                    errorMessage = string.Format("{0} \n  {1}", errorMessage, label);
                }
                MessageBox.Show(errorMessage, Properties.Resources.IDS_ERR_UNABLE_TO_ADD_PROPERTY, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Stores the Type's full name, for example "System.Double" for index 2, and the length
            // as text, for example "-1".
            PropertyEditorData.AddNewUserDefinedProperty(sPropertyName, sPropertyDisplayName,
                tPropertyType.ToString(), iPropertyLength.ToString(), sPropertyDefaultValue);
        }

        private void RemovePropertyButton_Click(object sender, RoutedEventArgs e)
        {
            // Only properties owned by the current class can be removed. An inherited name shown
            // in the list fails this check, and nothing happens.
            if (PropertyEditorData.ValidateExistingUserDefinedProperty(PropertyNameTextBox.Text))
            {
                PropertyEditorData.RemoveExistingUserDefinedProperty(PropertyNameTextBox.Text);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns false to whoever opened the window.
            this.DialogResult = false;
            this.Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Does not look at DialogResult, so the caller decides whether the edits are kept.
        /// </summary>
        public void Save(ref UserDefinedPropertyCollection mUserDefinedPropertyCollection)
        {
            PropertyEditorData.SavePropertyEditorData(ref mUserDefinedPropertyCollection);
        }

    }
}
