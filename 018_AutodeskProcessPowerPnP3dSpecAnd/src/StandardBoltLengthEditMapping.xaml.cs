/*
 * Keeps a catalog's standard bolt lengths, grouped by bolt compatible standard and length unit, in
 * step with a list box and a grid. The constructor looks up the catalog's parts repository.
 * StandardBoltLengthTable then reads the distinct standard and unit pairs, which fill m_stdBoltDef
 * and the list box in the same order, so a list index is also an m_stdBoltDef index. Picking a
 * standard shows its lengths. Add and Delete write to the repository and then rebuild the list, so
 * the selection is lost after each change. Without a repository the list stays empty and the
 * buttons do nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// The catalog's standard bolt lengths (its StandardBoltLength table) by bolt compatible standard and length unit:
    /// lists the standards, shows the lengths of the one picked, adds lengths for a new standard (StandardBoltLengthAddMapping)
    /// and deletes a standard with its lengths.
    /// </summary>
    public partial class StandardBoltLengthEditMapping : Window
    {
        /// <summary>A bolt compatible standard and its length unit ("in" or "mm").</summary>
        public class ClBoltStandardDesc
        {
            public string BoltCompatibleStd { get; set; }
            public string LengthUnit { get; set; }
        }

        /// <summary>A row of the add dialog: the lengths LengthFrom to LengthTo by Increment of one bolt size.</summary>
        public class ClBoltStandardAdd
        {
            public string BoltSize { get; set; }
            public double LengthFrom { get; set; }
            public double LengthTo { get; set; }
            public double Increment { get; set; }
        }

        /// <summary>A standard bolt length as the grid shows it.</summary>
        public class ClBoltLength
        {
            public string BoltSize { get; set; }
            public double StandardLength { get; set; }
        }

        /// <summary>
        /// Parallel to lbBoltMappingStd.Items by index; SelectedStandard depends on this, so the
        /// two must only be rebuilt together in lbBoltMappingStd_Initialize.
        /// </summary>
        public List<ClBoltStandardDesc> m_stdBoltDef = new List<ClBoltStandardDesc>();
        /// <summary>
        /// Null when catalogFile is empty, the dictionary is null or it has no entry for the file;
        /// each handler checks for null before touching it.
        /// </summary>
        private readonly PartsRepository.PartsRepository m_repository;

        public StandardBoltLengthEditMapping(string catalogFile, ref Dictionary<string, CatalogFileObject> catalogFiles)
        {
            InitializeComponent();
            Icon = HelperUtils.loadIcon(Autodesk.ProcessPower.PnPAcExeBrandRes.Resourses.SEAppIco);
            if (!string.IsNullOrEmpty(catalogFile) && catalogFiles != null && catalogFiles.TryGetValue(catalogFile, out CatalogFileObject cfo))
                m_repository = cfo.PartsRepository;
            lbBoltMappingStd_Initialize();
        }

        private void lbBoltMappingStd_Initialize()
        {
            // Standards returns an empty list for a null repository, which leaves the list box
            // empty.
            m_stdBoltDef = StandardBoltLengthTable.Standards(m_repository)
                .Select(std => new ClBoltStandardDesc { BoltCompatibleStd = std.Key, LengthUnit = std.Value }).ToList();
            // Items are cleared first so that list positions match m_stdBoltDef again after Add or
            // Delete.
            lbBoltMappingStd.Items.Clear();
            foreach (ClBoltStandardDesc std in m_stdBoltDef)
                lbBoltMappingStd.Items.Add(lbBoltMappingStd_getUnitLongDesc(std.BoltCompatibleStd, std.LengthUnit));
            // The rebuilt list has no selection, so the grid is emptied instead of showing the
            // lengths of a standard that may no longer exist.
            dgBoltLength.ItemsSource = null;
        }

        /// <summary>The standard with its unit as the list shows it, e.g. "ASME (Imperial)".</summary>
        public string lbBoltMappingStd_getUnitLongDesc(string stdName, string stdUnit)
        {
            // Only a unit equal to the metric value, ignoring case, shows as metric; any other
            // unit, including null, shows as imperial.
            string unit = string.Equals(stdUnit, NominalDiameter.Metric, StringComparison.OrdinalIgnoreCase)
                ? Properties.Resources.IDS_UNIT_METRIC : Properties.Resources.IDS_UNIT_IMPERIAL;
            return string.Format("{0} ({1})", stdName, unit);
        }

        private ClBoltStandardDesc SelectedStandard
        {
            get
            {
                int index = lbBoltMappingStd.SelectedIndex;
                // SelectedIndex is -1 when nothing is picked, which gives null here; the upper
                // bound guards against the list and m_stdBoltDef getting out of step.
                return index < 0 || index >= m_stdBoltDef.Count ? null : m_stdBoltDef[index];
            }
        }

        private void lbBoltMappingStd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ClBoltStandardDesc std = SelectedStandard;
            // Lengths are read as doubles in invariant culture and sorted by size as text, then by
            // length, so size "10" sorts before "2".
            dgBoltLength.ItemsSource = std == null || m_repository == null ? null
                : StandardBoltLengthTable.SelectLengths(m_repository, std.BoltCompatibleStd, std.LengthUnit).Select(p => new ClBoltLength
                {
                    BoltSize = Convert.ToString(p[HelperUtils.BoltSize]),
                    StandardLength = Convert.ToDouble(p[HelperUtils.StandardLength], CultureInfo.InvariantCulture)
                }).OrderBy(l => l.BoltSize).ThenBy(l => l.StandardLength).ToList();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            if (m_repository == null)
                return;
            StandardBoltLengthAddMapping addDialog = new StandardBoltLengthAddMapping(this);
            addDialog.Owner = this;
            addDialog.ShowDialog();
            // The add dialog reports what to add through m_rangeAdded and m_addedSizes; on cancel
            // or with no rows, nothing is written.
            if (!addDialog.m_rangeAdded || addDialog.m_addedSizes == null)
                return;
            // Every row is added under the one standard and unit entered in the dialog. For
            // example, from 1 to 2 by 0.5 adds lengths 1, 1.5 and 2 for that size.
            foreach (ClBoltStandardAdd size in addDialog.m_addedSizes)
                StandardBoltLengthTable.AddLengths(m_repository, addDialog.m_boltStdName, addDialog.m_boltStdUnit, size.BoltSize, size.LengthFrom, size.LengthTo, size.Increment);
            // The list is rebuilt so that a new standard appears.
            lbBoltMappingStd_Initialize();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            ClBoltStandardDesc std = SelectedStandard;
            if (std == null || m_repository == null)
                return;
            // All length parts of the standard and unit are removed; the same standard in another
            // unit stays.
            StandardBoltLengthTable.DeleteStandard(m_repository, std.BoltCompatibleStd, std.LengthUnit);
            lbBoltMappingStd_Initialize();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            HelpHookup.InvokeHelp("StandardBoltLengthMappingEditDialog");
        }

        private void StandardBoltLengthEditMappingDialog_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
                HelpHookup.InvokeHelp("StandardBoltLengthMappingEditDialog");
        }
    }

    /// <summary>
    /// A repository's standard bolt lengths (its StandardBoltLength table: BoltCompatibleStd, BoltSize, StandardLength,
    /// LengthUnit), by bolt compatible standard and length unit.
    /// </summary>
    public static class StandardBoltLengthTable
    {
        /// <summary>The distinct standards with their units, by name.</summary>
        public static List<KeyValuePair<string, string>> Standards(PartsRepository.PartsRepository repository)
        {
            // A repository without a StandardBoltLength table gives an empty list instead of an
            // error.
            PnPTable table = repository == null ? null : repository.GetPartTable(HelperUtils.StandardBoltLength);
            if (table == null)
                return new List<KeyValuePair<string, string>>();
            // Distinct compares both key and value, so one standard stored in "in" and in "mm"
            // gives two entries. These are ordered by name, then by unit.
            return table.Select(null)
                .Select(row => new KeyValuePair<string, string>(Convert.ToString(row[HelperUtils.BoltCompatibleStd]), Convert.ToString(row[HelperUtils.LengthUnit])))
                .Distinct().OrderBy(std => std.Key).ThenBy(std => std.Value).ToList();
        }

        /// <summary>Adds a length part for the size from lengthFrom, then by increment up to lengthTo; returns how many.</summary>
        public static int AddLengths(PartsRepository.PartsRepository repository, string standard, string unit, string boltSize, double lengthFrom, double lengthTo, double increment)
        {
            int count = 0;
            // A zero or negative increment adds nothing, and so does lengthFrom above lengthTo.
            // The 1e-9 margin keeps lengthTo itself when repeated adding lands just past it in
            // floating point. From 1 to 2 by 0.25 this gives 1, 1.25, 1.5, 1.75 and 2, so it
            // returns 5.
            for (double length = lengthFrom; increment > 0 && length <= lengthTo + 1e-9; length += increment)
            {
                Part part = repository.NewPart(HelperUtils.StandardBoltLength);
                part[HelperUtils.BoltCompatibleStd] = standard;
                part[HelperUtils.BoltSize] = boltSize;
                part[HelperUtils.StandardLength] = length;
                part[HelperUtils.LengthUnit] = unit;
                repository.AddPart(part);
                count++;
            }
            return count;
        }

        public static List<Part> SelectLengths(PartsRepository.PartsRepository repository, string standard, string unit)
        {
            // Standard and unit must match exactly, with the same case; all parts of the table are
            // read and then filtered in memory.
            return repository.SelectParts(HelperUtils.StandardBoltLength, null)
                .Where(part => Convert.ToString(part[HelperUtils.BoltCompatibleStd]) == standard && Convert.ToString(part[HelperUtils.LengthUnit]) == unit)
                .ToList();
        }

        /// <summary>Deletes every length of the standard and unit; returns how many.</summary>
        public static int DeleteStandard(PartsRepository.PartsRepository repository, string standard, string unit)
        {
            // The matching parts are collected into a list before any is deleted, so the deletes
            // do not run during the query.
            List<Part> parts = SelectLengths(repository, standard, unit);
            foreach (Part part in parts)
                part.Delete();
            return parts.Count;
        }
    }
}
