/*
 * Shows a WPF dialog where the user builds a list of spec property overrides, each a property name
 * paired with a value, picking properties from the editable engineering-item columns of the
 * catalog's parts database. The constructor first loads the sorted candidate list into
 * AllAvailableProperties. It then fills the grid rows either from the overrides passed in or with
 * three default properties that have no value. Combo box handlers on the property column resolve a
 * picked or typed display name and pass it through CheckAndApplyProperty, which refuses a property
 * already used by another row. After the dialog closes, callers read SpecOverrideProps, which
 * keeps only rows that have both a property and a value.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for SpecOverridesDlg.xaml
    /// </summary>
    public partial class SpecOverridesDlg : Window
    {
        /// <summary>
        /// Catalog whose parts repository supplies both the candidate columns and every display
        /// name shown in the grid.
        /// </summary>
        private CatalogFileObject m_cfo = null;
        /// <summary>
        /// Rows bound to the grid; the buttons add and remove rows here directly, and the grid
        /// follows because the collection is observable.
        /// </summary>
        ObservableCollection<OverrideItem> m_overrideItems = new ObservableCollection<OverrideItem>();
        /// <summary>
        /// Filled once by GetAllProperties through Clear and Add, so the collection instance never
        /// changes; the key and focus handlers match typed text against its display names.
        /// </summary>
        public ObservableCollection<OverrideItem> AllAvailableProperties { get; } = new ObservableCollection<OverrideItem>();

        public SpecOverridesDlg(CatalogFileObject cfo, List<OverrideItem> existingOverrides = null)
        {
            // Runs first because the rest of the constructor uses OverridesDataGrid and
            // PropertyCol, which it creates.
            InitializeComponent();
            m_cfo = cfo;
            // Must come after m_cfo is set, since GetAllProperties reads the repository from it.
            ExternalInitialize();

            // Copies each existing override into a new item, so grid edits don't touch the
            // caller's objects, and looks its display name up again from the repository.
            if (existingOverrides != null && existingOverrides.Count > 0)
            {
                foreach (var exProperty in existingOverrides)
                {
                    m_overrideItems.Add(new OverrideItem()
                    {
                        Property = exProperty.Property,
                        DisplayName = Helper.GetPropertyDisplayName(m_cfo.PartsRepository, exProperty.Property),
                        Value = exProperty.Value
                    });
                }
            }
            else
            {
                // With no overrides given (null or empty), seeds Schedule, Material and
                // MaterialCode rows without values; SpecOverrideProps drops them unless the user
                // enters a value.
                m_overrideItems.Add(new OverrideItem()
                {
                    Property = HelperUtils.Schedule,
                    DisplayName = Helper.GetPropertyDisplayName(m_cfo.PartsRepository, HelperUtils.Schedule),
                });

                m_overrideItems.Add(new OverrideItem()
                {
                    Property = HelperUtils.Material,
                    DisplayName = Helper.GetPropertyDisplayName(m_cfo.PartsRepository, HelperUtils.Material),
                });

                m_overrideItems.Add(new OverrideItem()
                {
                    Property = HelperUtils.MaterialCode,
                    DisplayName = Helper.GetPropertyDisplayName(m_cfo.PartsRepository, HelperUtils.MaterialCode),
                });
            }

            OverridesDataGrid.ItemsSource = m_overrideItems;
            PropertyCol.CellEditingTemplate = (DataTemplate)FindResource("propertyComboEditable");
        }

        void ExternalInitialize()
        {
            Icon = (ImageSource)HelperUtils.loadIcon(Resourses.SEAppIco);
            GetAllProperties();
        }

        /// <summary>
        /// Builds a new list on each read, holding the same item objects as the grid rows; for rows
        /// (Schedule, empty) and (Material, "CS") it returns only the Material row.
        /// </summary>
        public List<OverrideItem> SpecOverrideProps
        {
            get
            {
                List<OverrideItem> overrideProps = new List<OverrideItem>();
                foreach (var item in m_overrideItems)
                {
                    if (!string.IsNullOrEmpty(item.Property) && !string.IsNullOrEmpty(item.Value))
                    {
                        overrideProps.Add(item);
                    }
                }
                return overrideProps;
            }
        }

        void GetAllProperties()
        {
            // Without a catalog or database the candidate list stays empty, so typed names never
            // match and the combo offers nothing.
            if (m_cfo == null || m_cfo.PartsRepository?.Database == null)
            {
                return;
            }

            List<OverrideItem> m_unsortedProperties = new List<OverrideItem>();
            // Candidates come only from the engineering items table; a null table also leaves the
            // list empty.
            PnPTable engItemsTable = m_cfo.PartsRepository.Database.Tables[HelperUtils.EngineeringItems];
            if (engItemsTable != null)
            {
                foreach (PnPColumn column in engItemsTable.AllColumns)
                {
                    // Keeps only user-editable columns: drops system, read-only, expression and
                    // unique columns, plus a fixed set of identity, status, geometry and size
                    // names, compared ignoring case.
                    if (!column.IsSystem && 
                        !column.IsReadOnly &&
                        !column.IsExpression && 
                        !column.IsUnique &&
                        !string.Equals(column.Name, HelperUtils.PortName, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(column.Name, HelperUtils.CatalogPartFamilyId, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(column.Name, HelperUtils.PartFamilyId, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(column.Name, HelperUtils.ContentDomain, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(column.Name, "PartStatus", StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(column.Name, "PartVersion", StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(column.Name, HelperUtils.ContentGeometryParamDefinition, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(column.Name, HelperUtils.ContentGeometryTemplate, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(column.Name, HelperUtils.PartSizeLongDesc, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(column.Name, HelperUtils.NominalDiameter, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(column.Name, HelperUtils.OuterDiameter, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(column.Name, HelperUtils.NominalUnit, StringComparison.OrdinalIgnoreCase))
                    {
                        m_unsortedProperties.Add(new OverrideItem
                        {
                            Property = column.Name,
                            DisplayName = Helper.GetPropertyDisplayName(m_cfo.PartsRepository, column.Name),
                        });
                    }
                }
            }

            // Sorts with the same culture-aware, case-insensitive rule the handlers use to match
            // typed text.
            var sortedProperties = m_unsortedProperties.OrderBy(x => x.DisplayName, StringComparer.CurrentCultureIgnoreCase).ToList();
            AllAvailableProperties.Clear();
            foreach (var item in sortedProperties)
            {
                AllAvailableProperties.Add(item);
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // New rows start with no property or value, so they are left out of SpecOverrideProps
            // until both are filled.
            m_overrideItems.Add(new OverrideItem());
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // Removes only the selected row; does nothing when no row is selected.
            var item = OverridesDataGrid.SelectedItem as OverrideItem;
            if (item != null)
            {
                m_overrideItems.Remove(item);
            }
        }

        private void Property_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Acts only while the drop-down is open, so selections picked from the list are
            // applied here; typed text is left to the Enter and focus handlers.
            if (sender is ComboBox cb && cb.IsDropDownOpen && cb.SelectedItem is OverrideItem selected)
            {
                CheckAndApplyProperty(cb, selected);
            }
        }

        private void Property_ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter with the drop-down closed counts as accepting typed text.
            if (e.Key != Key.Enter)
            {
                return;
            }

            ComboBox comboBox = sender as ComboBox;
            if (comboBox == null || comboBox.IsDropDownOpen)
            {
                return;
            }

            // Takes the first display name equal to the text; with no match the row keeps its
            // property.
            OverrideItem match = AllAvailableProperties.FirstOrDefault(
                p => string.Equals(p.DisplayName, comboBox.Text, StringComparison.CurrentCultureIgnoreCase));
            if (match == null)
            {
                return;
            }

            // Marks the key as handled only once a match is found, so the Enter key isn't passed
            // on.
            e.Handled = true;
            CheckAndApplyProperty(comboBox, match);
        }

        private void Property_ComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox == null || comboBox.IsDropDownOpen)
            {
                return;
            }

            OverrideItem match = AllAvailableProperties.FirstOrDefault(
                p => string.Equals(p.DisplayName, comboBox.Text, StringComparison.CurrentCultureIgnoreCase));
            if (match == null)
            {
                return;
            }

            // Skips the check when the selected row already holds this property, so leaving an
            // unchanged cell doesn't repeat the apply.
            OverrideItem current = OverridesDataGrid.SelectedItem as OverrideItem;
            if (current != null && string.Equals(current.Property, match.Property, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            CheckAndApplyProperty(comboBox, match);
        }

        /// <summary>
        /// Works on the selected grid row; with no selected row nothing is applied.
        /// </summary>
        private void CheckAndApplyProperty(ComboBox comboBox, OverrideItem candidate)
        {
            OverrideItem selectedRow = OverridesDataGrid.SelectedItem as OverrideItem;
            if (selectedRow == null)
            {
                return;
            }

            foreach (OverrideItem item in m_overrideItems)
            {
                // Compares property names ordinally, ignoring case, against every other row; the
                // row's own current value is allowed.
                if (item != selectedRow &&
                    string.Equals(item.Property, candidate.Property, StringComparison.OrdinalIgnoreCase))
                {
                    TaskDialog dlg = new TaskDialog(
                        Properties.Resources.IDS_EDITPARTS_DUPLICATEPROPERTY,
                        string.Format(Properties.Resources.IDS_SPEC_OVERRIDE_DUPLICATE_PROPERTY_TEXT, candidate.DisplayName),
                        "",
                        MessageBoxImage.Error);
                    // On a duplicate, shows the error, clears the combo's selection and text, and
                    // leaves the row's previous property as it was.
                    dlg.Show(Owner);
                    comboBox.SelectedIndex = -1;
                    comboBox.Text = string.Empty;
                    return;
                }
            }

            selectedRow.Property = candidate.Property;
            selectedRow.DisplayName = candidate.DisplayName;
            // Commits the row edit so the new property and display name take effect at once.
            OverridesDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, and callers then read
            // SpecOverrideProps.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes explicitly after setting the result.
            DialogResult = false;
            Close();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        void InvokeHelp()
        {
            // Opens the help topic for this dialog under this key.
            HelpHookup.InvokeHelp("SpecOverridesDialog");
        }
    }
}
