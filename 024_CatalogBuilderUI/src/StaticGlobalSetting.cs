/*
 * Gives per-unit (imperial or metric) default-setting tables and lookups built on the DataSets
 * inside GlobalSettingInfo, which is loaded once when the class initializes. Find and FindOrCreate
 * methods return a named DataTable from the right unit's DataSet, first adding it with built-in
 * default rows if it is absent. The Get methods cache those tables per unit, turn the nominal
 * diameter into the table's unit system, and run a DataTable.Select filter on the display strings.
 * A Get method returns 0 when no row matches. Because the tables live inside GlobalSettingInfo,
 * any rows added here become part of those settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CatalogBuilderUI.Models;
using Autodesk.ProcessPower.PartsRepository;
using System.Collections;

namespace CatalogBuilderUI
{   

    /// <summary>
    /// Every member is static and shares GlobalSettingInfo and the three per-unit table caches.
    /// </summary>
    public static class StaticGlobalSetting
    {
        /// <summary>
        /// Find the DataTable with the corresponding category,when the table doesn't exist,create a new one.
        /// </summary>
        public static DataTable FindCategorySettingTable(string category, Units unit)
        {
            // Returns null for an empty category, unloaded settings, or a unit other than Imperial
            // or Metric.
            if (string.IsNullOrEmpty(category))
                return null;
            if (GlobalSettingInfo == null)
                return null;
            DataSet tableSet = null;
            // Each unit has its own category DataSet, so the same category name can hold different
            // defaults for imperial and metric.
            if (Units.Imperial == unit)
                tableSet = GlobalSettingInfo.ImperialTemplateSettings.CatagorySettings;
            else if (Units.Metric == unit){
                tableSet = GlobalSettingInfo.MetricTemplateSettings.CatagorySettings;
            }else
                return null;
            DataTable needTable = null;
            // A missing category gets a two-column Property/Value table with eight default rows,
            // and that table is added to the unit's DataSet.
            if (!tableSet.Tables.Contains(category))
            {
                DataTable newTable = new DataTable();
                newTable.TableName = category;
                newTable.Columns.Add("Property", typeof(string));
                newTable.Columns.Add("Value", typeof(string));
                DataRow graphicRow = newTable.NewRow();
                graphicRow["Property"] = "Graphics";
                graphicRow["Value"] = "Plant 3D Shape";
                DataRow sizeFromRow = newTable.NewRow();
                sizeFromRow["Property"] = "SizeFrom";
                // The size range defaults depend on the unit: 2" to 10" for imperial and 50 to 250
                // for metric.
                if (Units.Imperial == unit)
                    sizeFromRow["Value"] = "2\"";
                else
                    sizeFromRow["Value"] = "50";
                DataRow sizeToRow = newTable.NewRow();
                sizeToRow["Property"] = "SizeTo";
                if (Units.Imperial == unit)
                    sizeToRow["Value"] = "10\"";
                else
                    sizeToRow["Value"] = "250";
                DataRow endRowsRow = newTable.NewRow();
                endRowsRow["Property"] = "EndType";
                endRowsRow["Value"] = "BV";
                DataRow pressureRow = newTable.NewRow();
                pressureRow["Property"] = "PressureClass";
                pressureRow["Value"] = "";
                DataRow scheduleRow = newTable.NewRow();
                scheduleRow["Property"] = "Schedule";
                scheduleRow["Value"] = "";
                DataRow materialRow = newTable.NewRow();
                materialRow["Property"] = "Material";
                materialRow["Value"] = "";
                DataRow materialCodeRow = newTable.NewRow();
                materialCodeRow["Property"] = "MaterialCode";
                materialCodeRow["Value"] = "";
                newTable.Rows.Add(graphicRow);
                newTable.Rows.Add(sizeFromRow);
                newTable.Rows.Add(sizeToRow);
                newTable.Rows.Add(endRowsRow);
                newTable.Rows.Add(pressureRow);
                newTable.Rows.Add(scheduleRow);
                newTable.Rows.Add(materialRow);
                newTable.Rows.Add(materialCodeRow);
                tableSet.Tables.Add(newTable);
                needTable = newTable;
            }
            else
            {
                // An existing table is reused, but it gets a Material row and a MaterialCode row
                // appended if either is missing, so every returned table has both properties.
                needTable = tableSet.Tables[category];
                bool materialExist = false;
                bool materialCodeExist = false;
                // Property names are matched with an exact ordinal comparison, so a row spelled
                // "material" counts as missing and a second row is added.
                foreach (DataRow row in needTable.Rows)
                {
                    if (string.Compare(row["Property"].ToString(), "Material", StringComparison.Ordinal) == 0)
                    {
                        materialExist = true;
                    }
                    if (string.Compare(row["Property"].ToString(), "MaterialCode", StringComparison.Ordinal) == 0)
                    {
                        materialCodeExist = true;
                    }
                }
                if (!materialExist)
                {
                    DataRow materialRow = needTable.NewRow();
                    materialRow["Property"] = "Material";
                    materialRow["Value"] = string.Empty;
                    needTable.Rows.Add(materialRow);
                }
                if (!materialCodeExist)
                {
                    DataRow materialCodeRow = needTable.NewRow();
                    materialCodeRow["Property"] = "MaterialCode";
                    materialCodeRow["Value"] = string.Empty;
                    needTable.Rows.Add(materialCodeRow);
                }
            }
            return needTable;
        }

        /// <summary>
        /// Returns the unit's "CustomSizeListAndODDefaults" table, building it from the valid
        /// nominal diameters the first time it is requested.
        /// </summary>
        public static DataTable FindSizeDefaultSettingTable(Units unit)
        {
            if (GlobalSettingInfo == null)
                return null; 
            DataSet tableSet = null;
            // Only Imperial and Metric select a DataSet; any other unit leaves tableSet null, with
            // no early return as in the other Find methods.
            if (unit == Units.Imperial)
                tableSet = GlobalSettingInfo.ImperialTemplateSettings.AdvancedSettings.SizeDefaultSettings;
            else if (unit == Units.Metric)
            {
                tableSet = GlobalSettingInfo.MetricTemplateSettings.AdvancedSettings.SizeDefaultSettings;
            }
            string tableName = "CustomSizeListAndODDefaults";
            if (!tableSet.Tables.Contains(tableName))
            {
                DataTable newTable = new DataTable();
                newTable.TableName = tableName;
                // Columns: a bool flag for the custom size list, a read-only nominal-diameter
                // display string, and an editable matching pipe OD string.
                DataColumn customSizeListCol = new DataColumn("Custom Size List",typeof(bool));
                DataColumn nominalDiameterCol = new DataColumn("Nominal Diameter", typeof(string));
                nominalDiameterCol.ReadOnly = true;
                DataColumn matchingODCol = new DataColumn("Matching Pipe OD", typeof(string));
                newTable.Columns.Add(customSizeListCol);
                newTable.Columns.Add(nominalDiameterCol);
                newTable.Columns.Add(matchingODCol);
                // One row per valid nominal diameter in sorted order. Each row starts flagged as
                // part of the custom list, with the OD taken from HelperUtils' original default.
                List<NominalDiameter> nds = HelperUtils.GetSortedValidNDList(unit).Cast<NominalDiameter>().ToList();
                foreach (var nominalDiameter in nds)
                {
                    string od = HelperUtils.GetOriginalDefaultODByND(nominalDiameter);
                    newTable.Rows.Add(new object[] { true, nominalDiameter.ToDisplayString(), od });
                }
                tableSet.Tables.Add(newTable);
            }
            DataTable needTable = tableSet.Tables[tableName];
            // AcceptChanges marks all current rows as unchanged, so later row states and
            // GetChanges show only edits made after this call.
            needTable.AcceptChanges();
            return needTable;
        }

        /// <summary>
        /// Per-unit caches of the table references. After the first lookup for a unit, the same
        /// DataTable object is used, so edits to that table are seen and no new table is fetched.
        /// </summary>
        private static Dictionary<Units, DataTable> WallThicknessTables = null;
        private static Dictionary<Units, DataTable> EngagementLenTables = null;
        private static Dictionary<Units, DataTable> SizeSettingTables = null;
        /// <summary>
        /// Loaded once during static initialization, after the three caches above are set to null;
        /// a null result makes the Find methods return null.
        /// </summary>
        public static GlobalSettings GlobalSettingInfo = GlobalSettings.Load();

        /// <summary>
        /// Returns the engagement length for a size, end type and pressure class from the unit's
        /// "Engagement Lengths" table, or 0 when no row matches.
        /// </summary>
        public static double GetEngagementLen(Units unit, NominalDiameter nd, string Endtype, string Pressure)
        {
            if (EngagementLenTables == null)
                EngagementLenTables = new Dictionary<Units, DataTable>();
            // The table is created or fetched only on the first call for each unit and kept in the
            // cache after that.
            if (!EngagementLenTables.Keys.Contains(unit))
            {
                string category = "Engagement Lengths";
                EngagementLenTables.Add(unit, FindOrCreatePortPropertySettingTable(category, unit));
            }
            DataTable currentTable = EngagementLenTables[unit];
            // A diameter in the other unit system is swapped for its alternative, e.g. a metric ND
            // queried against the imperial table, because the Size column holds that unit's
            // display strings.
            NominalDiameter neededND = nd;
            if (unit != nd.EUnits)
                neededND = nd.GetAlternativeND();
            // The filter matches exact strings in all three columns, e.g. Size='2"' and [End
            // Type]='BV' and [Pressure Class]='600#'; brackets are needed because the column names
            // contain spaces.
            string filter = "Size='" + neededND.ToDisplayString() + "'";
            filter += " and [End Type]='" + Endtype + "'";
            filter += " and [Pressure Class]='" + Pressure + "'";
            // When several rows match, only the first one is used.
            DataRow[] foundRows = currentTable.Select(filter);
            double engaementLen = 0;
            // The stored text is parsed with the current culture's number format, e.g. "0.500"
            // under a culture that uses a period as the decimal separator.
            if (foundRows.Length != 0)
            {
                var stringValue = foundRows[0]["Engagement Length"];
                if (stringValue != null)
                    HelperUtils.ConvertToDoubleByCurrentCulture(stringValue.ToString(), out engaementLen);
            }
            return engaementLen;
        }

        /// <summary>
        /// Same lookup pattern as GetEngagementLen, on the "Wall Thicknesses" table. The Pressure
        /// argument is matched against the Schedule column, e.g. Schedule='100'.
        /// </summary>
        public static double GetWallThickness(Units unit, NominalDiameter nd, string Endtype, string Pressure)
        {
            if (WallThicknessTables == null)
                WallThicknessTables = new Dictionary<Units, DataTable>();
            if (!WallThicknessTables.Keys.Contains(unit))
            {
                string category = "Wall Thicknesses";
                WallThicknessTables.Add(unit, FindOrCreatePortPropertySettingTable(category, unit));
            }
            DataTable currentTable = WallThicknessTables[unit];
            NominalDiameter neededND = nd;
            if (unit != nd.EUnits)
                neededND = nd.GetAlternativeND();
            string filter = "Size='" + neededND.ToDisplayString() + "'";
            filter += " and [End Type]='" + Endtype + "'" ;
            filter += " and [Schedule]='" + Pressure + "'";
            DataRow[] foundRows = currentTable.Select(filter);
            double thickness = 0;
            if (foundRows.Length != 0)
            {
                var stringValue = foundRows[0]["Wall Thickness"];
                if (stringValue != null)
                    HelperUtils.ConvertToDoubleByCurrentCulture(stringValue.ToString(), out thickness);
            }
            return thickness;
        }

        /// <summary>
        /// Returns the matching pipe OD for a nominal diameter from the unit's size-default table,
        /// or 0 when that diameter has no row.
        /// </summary>
        public static double GetDefaultODByND(Units unit, NominalDiameter nd)
        {
            if (SizeSettingTables == null)
                SizeSettingTables = new Dictionary<Units, DataTable>();
            if (!SizeSettingTables.Keys.Contains(unit))
            {
                SizeSettingTables.Add(unit, FindSizeDefaultSettingTable(unit));
            }
            DataTable currentTable = SizeSettingTables[unit];
            NominalDiameter neededND = nd;
            if (unit != nd.EUnits)
                neededND = nd.GetAlternativeND();
            // The only filter key is the nominal diameter's display string, converted to the
            // table's unit first.
            string filter = "[Nominal Diameter]='" + neededND.ToDisplayString()+"'";
            DataRow[] foundRows = currentTable.Select(filter);
            double OD = 0;
            if (foundRows.Length != 0)
            {
                var stringValue = foundRows[0]["Matching Pipe OD"];
                if (stringValue != null)
                    HelperUtils.ConvertToDoubleByCurrentCulture(stringValue.ToString(), out OD);
            }
            return OD;
        }

        /// <summary>
        /// Find the port setting table of the portPropName or create a new one if not exists.
        /// </summary>
        public static DataTable FindOrCreatePortPropertySettingTable(string portPropName, Units unit)
        {
            // Returns null for an empty name, unloaded settings, or a unit other than Imperial or
            // Metric.
            if (string.IsNullOrEmpty(portPropName))
                return null;
            if (GlobalSettingInfo == null)
                return null;
            DataSet tableSet = null;
            if (Units.Imperial == unit)
                tableSet = GlobalSettingInfo.ImperialTemplateSettings.AdvancedSettings.PortPropertyDefaultSettings;
            else if (Units.Metric == unit)
                tableSet = GlobalSettingInfo.MetricTemplateSettings.AdvancedSettings.PortPropertyDefaultSettings;
            else
                return null;
            // A missing table is created in the unit's port-property DataSet. Only "Engagement
            // Lengths" and "Wall Thicknesses" get columns and sample rows; any other name produces
            // an empty table with no columns.
            if (!tableSet.Tables.Contains(portPropName))
            {
                DataTable newTable = new DataTable();
                newTable.TableName = portPropName;
                // All seed rows use end type BV and pressure class 600#, with six imperial sizes
                // (1" to 6") and three metric sizes (25, 50, 100).
                if ("Engagement Lengths" == portPropName)
                {
                    newTable.Columns.Add("Size");
                    newTable.Columns.Add("End Type");
                    newTable.Columns.Add("Pressure Class");
                    newTable.Columns.Add("Engagement Length");
                    if (unit == Units.Imperial)
                    {
                        newTable.Rows.Add(new object[] { "1\"", "BV", "600#", "0.500" });
                        newTable.Rows.Add(new object[] { "2\"", "BV", "600#", "0.500" });   
                        newTable.Rows.Add(new object[] { "3\"", "BV", "600#", "0.650" });
                        newTable.Rows.Add(new object[] { "4\"", "BV", "600#", "0.875" });
                        newTable.Rows.Add(new object[] { "5\"", "BV", "600#", "0.750" });
                        newTable.Rows.Add(new object[] { "6\"", "BV", "600#", "0.900" });
                    }
                    else if (unit == Units.Metric)
                    {
                        newTable.Rows.Add(new object[] { "25", "BV", "600#", "0.500" });
                        newTable.Rows.Add(new object[] { "50", "BV", "600#", "0.500" });   
                        newTable.Rows.Add(new object[] { "100", "BV", "600#", "0.650" });
                    }
                    
                }
                else if ("Wall Thicknesses" == portPropName)
                {
                    newTable.Columns.Add("Size");
                    newTable.Columns.Add("End Type");
                    newTable.Columns.Add("Schedule");
                    newTable.Columns.Add("Wall Thickness");
                    if (unit == Units.Imperial)
                    {
                        newTable.Rows.Add(new object[] { "8\"", "BV", "100", "0.500" });
                        newTable.Rows.Add(new object[] { "10\"", "BV", "100", "0.500" });
                        newTable.Rows.Add(new object[] { "12\"", "BV", "100", "0.650" });
                    }
                    else if (unit == Units.Metric)
                    {
                        newTable.Rows.Add(new object[] { "50", "BV", "100", "0.500" });
                        newTable.Rows.Add(new object[] { "100", "BV", "100", "0.500" });   
                        newTable.Rows.Add(new object[] { "150", "BV", "100", "0.650" });
                    }

                }
                tableSet.Tables.Add(newTable);
            }
            // Both new and existing tables go through AcceptChanges, so the returned table's row
            // states start out unchanged.
            DataTable needTable = tableSet.Tables[portPropName];
            needTable.AcceptChanges();
            return needTable;
        }

        /// <summary>
        /// Builds a sorted list of the nominal diameters whose "Custom Size List" flag is true in
        /// the unit's size-default table.
        /// </summary>
        public static ArrayList GetSortedCustomNDList(Units unit)
        {
            // Units.None returns null, not an empty list.
            if (unit.Equals(Units.None))
                return null;

            DataTable ODCustomizationTable = FindSizeDefaultSettingTable(unit);

            var validNDL = new ArrayList();

            foreach (DataRow dr in ODCustomizationTable.Rows)
            {
                // The flag is compared as lower-cased text, so a stored bool true (text "True")
                // and a string "true" both count as selected.
                var compareResult = string.Compare(dr["Custom Size List"].ToString().ToLower(), "true", StringComparison.Ordinal);
                if (compareResult == 0)
                {
                    string NDString = dr["Nominal Diameter"].ToString();
                    // Parsed with a null map; diameters that come back as IsNull are skipped
                    // instead of being added.
                    NominalDiameter nd = NominalDiameter.FromDisplayString(null, NDString);
                    if (!nd.IsNull) { validNDL.Add(nd); }
                }
            }

            // Sorting runs only with two or more entries. It uses a comparer set to
            // NominalDiameter values with no "all" entry.
            if (validNDL.Count > 1)
            {
                ListItemsSorting sorting = new ListItemsSorting(new ComboBoxItemCustomCompare { HasAllFilter = false, TargetValueType = typeof(NominalDiameter) });
                sorting.Sort(validNDL);
            }

            return validNDL;
        }
    }
}
