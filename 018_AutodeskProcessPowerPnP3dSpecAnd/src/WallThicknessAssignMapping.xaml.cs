/*
 * Sets the wall thickness of spec ports from a catalog's wall thickness map, matching on the
 * properties the user checks. The constructor lists the catalogs by file name and picks the
 * current one, or the first if it is not found. Picking a catalog lists the map's property names,
 * with nominal diameter and nominal unit checked by default. Assign gathers the checked names and
 * hands them to SpecWallThicknesses.Assign, which walks every engineering item's ports in one undo
 * mark. Assign then reports how many ports got a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Assign Wall Thickness (spec editor): gives each port of the spec's parts that has a wall thickness the one
    /// the chosen catalog's wall thickness map holds for the port's values of the properties checked (its size
    /// by default), through CatalogHelper.GetWallThicknesses. Ports the map has no row for keep their value.
    /// </summary>
    public partial class WallThicknessAssignMapping : Window
    {
        public class MatchProperty
        {
            public string Name { get; set; }
            public bool Match { get; set; }
        }

        private readonly SpecFileObject m_SpecFile;

        public WallThicknessAssignMapping(SpecFileObject specFile, string currentCatalog, Dictionary<string, CatalogFileObject> catalogs)
        {
            InitializeComponent();
            m_SpecFile = specFile;
            // Entries show the catalog file name without folder or extension and carry the
            // CatalogFileObject; Assign_Click reads that object back through SelectedValue.
            CatalogsComboBox.ItemsSource = catalogs.Select(pair => new KeyValuePair<string, CatalogFileObject>(System.IO.Path.GetFileNameWithoutExtension(pair.Key), pair.Value)).ToList();
            // Both this list and the combo items enumerate the same dictionary, so the index found
            // here points at the same catalog. A missing current catalog gives -1, which Math.Max
            // turns into the first entry.
            CatalogsComboBox.SelectedIndex = Math.Max(0, catalogs.Keys.ToList().FindIndex(key => string.Equals(key, currentCatalog, StringComparison.OrdinalIgnoreCase)));
            AssignButton.IsEnabled = specFile != null && catalogs.Count > 0;
        }

        private void CatalogsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<MatchProperty> properties = new List<MatchProperty>();
            if (CatalogsComboBox.SelectedValue is CatalogFileObject catalog)
            {
                foreach (string name in catalog.PipePartCatalog.WallThicknessMappingTable.PropertyNames)
                {
                    // Wall thickness is the value being looked up, and length unit is left out of
                    // the choices, so neither can be a match property.
                    if (name == HelperUtils.WallThickness || name == HelperUtils.LengthUnit)
                        continue;
                    properties.Add(new MatchProperty { Name = name, Match = name == HelperUtils.NominalDiameter || name == HelperUtils.NominalUnit });
                }
            }
            PropertiesListBox.ItemsSource = properties;
        }

        private void Assign_Click(object sender, RoutedEventArgs e)
        {
            if (!(CatalogsComboBox.SelectedValue is CatalogFileObject catalog))
                return;
            StringCollection matchNames = new StringCollection();
            // The cast relies on the selection handler having set ItemsSource to a
            // List<MatchProperty>. Only the checked names are passed on, so unchecking everything
            // passes an empty collection.
            matchNames.AddRange(((List<MatchProperty>)PropertiesListBox.ItemsSource).Where(p => p.Match).Select(p => p.Name).ToArray());
            int assigned = SpecWallThicknesses.Assign(m_SpecFile, catalog, matchNames);
            ResultText.Text = string.Format("{0} port(s) given a wall thickness from {1}.", assigned, catalog);
        }
    }

    /// <summary>The assignment the window makes (no window type, so it runs without WPF).</summary>
    internal static class SpecWallThicknesses
    {
        /// <summary>Sets the ports' wall thicknesses from the catalog's map; the number of ports set.</summary>
        internal static int Assign(SpecFileObject specFile, CatalogFileObject catalog, StringCollection matchNames)
        {
            int assigned = 0;
            // Starts null and is passed by ref to every GetWallThicknesses call, so all ports of
            // this run share the same dictionary.
            Dictionary<ArrayList, KeyValuePair<double, string>> index = null;
            // The start mark comes before any port is changed, so the whole assignment falls under
            // one undo mark.
            specFile.UndoRecorder.WriteStartMark("AssignWallThickness");
            using (PartQueryResults parts = specFile.PartsRepository.SelectParts(HelperUtils.EngineeringItems, null))
            {
                Part part;
                while ((part = parts.NextPart()) != null)
                {
                    foreach (Port port in part.Ports)
                    {
                        // Ports without a WallThickness property are skipped and not counted.
                        if (!port.PropertyNames.Contains(HelperUtils.WallThickness))
                            continue;
                        KeyValuePair<double, string> thickness = CatalogHelper.GetWallThicknesses(port, part, catalog, matchNames, ref index);
                        // A negative thickness means the map gave no value for this port, so the
                        // port keeps its current one.
                        if (thickness.Key < 0)
                            continue;
                        port[HelperUtils.WallThickness] = thickness.Key;
                        assigned++;
                    }
                }
            }
            // The spec is only marked modified when at least one port was set.
            if (assigned > 0)
                specFile.SpecModified = true;
            return assigned;
        }
    }
}
