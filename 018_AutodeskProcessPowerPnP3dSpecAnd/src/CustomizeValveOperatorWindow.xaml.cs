/*
 * Fills a grid with the actuator parts of the given catalog, one row per actuator family. Picking
 * a row enables OK. Double-clicking a selected row, or pressing OK, closes the window with
 * DialogResult true, and the caller then reads the chosen part through GetSelectedActuator.
 * Without a catalog the grid stays empty.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Picks the valve operator (an actuator family of the actuator catalog) that the valve operator mapping
    /// window gives the selected sizes: one row per actuator family; GetSelectedActuator returns a part of it.
    /// </summary>
    public partial class CustomizeValveOperatorWindow : Window
    {
        /// <summary>
        /// One grid row: a part standing for its family, with its actuator type and family long
        /// description; each is null when the part lacks that property.
        /// </summary>
        public class ActuatorItem
        {
            public Part Part { get; set; }
            public string Type { get; set; }
            public string Description { get; set; }
        }

        public CustomizeValveOperatorWindow(PipePartCatalog actuatorCatalog)
        {
            InitializeComponent();
            List<ActuatorItem> items = new List<ActuatorItem>();
            if (actuatorCatalog != null)
            {
                // Family ids already listed. Add returns false for a repeat, so only the first
                // part met of each family becomes a row.
                HashSet<string> families = new HashSet<string>();
                using (PartQueryResults results = actuatorCatalog.SelectParts(HelperUtils.ValveActuator, null))
                {
                    Part part;
                    // The query is read until NextPart returns null.
                    while ((part = results.NextPart()) != null)
                    {
                        if (families.Add(part.PartFamilyID))
                            items.Add(new ActuatorItem { Part = part, Type = part[HelperUtils.ActuatorType]?.ToString(), Description = part[HelperUtils.PartFamilyLongDesc]?.ToString() });
                    }
                }
            }
            ActuatorsGrid.ItemsSource = items;
        }

        /// <summary>The actuator part chosen (null when none is).</summary>
        public object GetSelectedActuator()
        {
            return (ActuatorsGrid.SelectedItem as ActuatorItem)?.Part;
        }

        private void ActuatorsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // OK stays disabled until a row is selected, so OK_Click needs no check of its own.
            OKButton.IsEnabled = ActuatorsGrid.SelectedItem != null;
        }

        private void ActuatorsGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with no row selected leaves the window open.
            if (ActuatorsGrid.SelectedItem != null)
                DialogResult = true;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
