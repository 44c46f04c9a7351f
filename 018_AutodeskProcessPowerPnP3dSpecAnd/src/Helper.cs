/*
 * Turns part and port data from piping spec and catalog repositories into what the editor UI shows
 * and queries. Property rows become bindable display settings, with a "varies" marker where values
 * differ and combobox sources for some properties. Filter dictionaries become SQL-style where
 * clauses. Catalog parts are copied into a spec, and spec parts back into a catalog, with undo and
 * accept-changes handling around the edits. Other members handle recent-file and dialog settings
 * kept in XML, file-type and read-only checks, catalog support folders, per-catalog edit units and
 * WPF visual-tree validation. The only shared state is the static fields at the end and the
 * settings files these methods read and rewrite; the query helpers all feed into
 * GetTransferPartsFromQueryResult.
 */
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.ContentUpgrade;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ExtensionMethods;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using Autodesk.Windows;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Helper will be designed to handle all the common functions that the 
    /// UI will require
    /// </summary>
    internal class Helper
    {
        /// <summary>
        /// Names of properties whose combobox also accepts typed text; BindSources sets
        /// IsComboboxEditable from membership in this set. It holds every entry of
        /// DynamicBindSourceProps except Type, so Type gets a dynamic list but only accepts listed
        /// values.
        /// </summary>
        public static readonly StringCollection EditableComboboxProps = new StringCollection
        {
            HelperUtils.EndType, HelperUtils.Facing, HelperUtils.Skey, 
            HelperUtils.Shop_Field, HelperUtils.Schedule, HelperUtils.PressureClass     
        };

        /// <summary>
        /// WeightUnit, LinearWeightUnit and ComponentDesignation here are also the property names
        /// for which getPPPDisplaySettingSource returns fixed lists from PropertiesLists.
        /// </summary>
        public static readonly StringCollection FixedNormalComboboxProps = new StringCollection()
        {
            HelperUtils.WeightUnit, HelperUtils.LinearWeightUnit, HelperUtils.Type, HelperUtils.ComponentDesignation
        };

        /// <summary>
        /// ConvertProp2DisplayList calls BindSources only for these names, so only these settings
        /// get a Source list taken from the caller's sources dictionary.
        /// </summary>
        public static readonly StringCollection DynamicBindSourceProps = new StringCollection()
        {
            HelperUtils.EndType, HelperUtils.Facing, HelperUtils.Skey, 
            HelperUtils.Type, HelperUtils.Shop_Field, HelperUtils.Schedule, HelperUtils.PressureClass
        };

        /// <summary>
        /// Each entry of propList is one row, for example one selected part or port, and each row
        /// is an ordered collection of properties. Row 0 decides which columns appear. For each
        /// column position j, the values at position j in every row are compared, and the column
        /// shows the common value or the varies text. Example: two rows where Material is "A" and
        /// "B" yield one Material setting whose value is IDS_VARIES.
        /// </summary>
        public static BindingList<PropertyDisplaySetting> ConvertProp2DisplayList(List<OrderedKeyValueCollection<string, PartPortProperty>> propList,
        Action<object, object> UpdateActionToBind = null,
        bool allVaries = false, bool isPanelReadonly = false, bool IsSpecPartSize = false,
        Dictionary<string, List<string>> sources = null,
        TextAlignment textAlignment = TextAlignment.Left)
        {
            BindingList<PropertyDisplaySetting> displayList = new BindingList<PropertyDisplaySetting>();
            // A null or empty input returns an empty list rather than null, so callers can bind
            // the result directly.
            if (propList == null || propList.Count == 0)
            {
                return displayList;
            }

            // Later rows are read by the same position j, so every row is expected to share row
            // 0's column layout.
            for (int j = 0; j < propList[0].Count; j++)
            {
                bool isRead = false;

                var prop = propList[0][j];

                // The ISO symbol definition column is never turned into a display setting.
                if (prop.Name == HelperUtils.ContentIsoSymbolDefinition)
                {
                    continue;
                }

                // isRead is passed to the constructor separately from isReadOnly. It marks
                // DefaultOperator always, and BlockName except when editing a spec part size.
                if (prop.Name == HelperUtils.DefaultOperator || (prop.Name == HelperUtils.BlockName && !IsSpecPartSize))
                {
                    isRead = true;
                }

                object value = prop.PropertyValue;

                // allVaries skips the comparison and marks every column as varying, whatever the
                // rows hold.
                if (allVaries)
                {
                    value = Properties.Resources.IDS_VARIES;
                }
                else
                {
                    // Collects the property at position j from every row, row 0 included, when its
                    // name or display name matches row 0's, so that column's values can be
                    // compared below.
                    List<PartPortProperty> ppwsBench = new List<PartPortProperty>();

                    try
                    {
                        foreach (var row in propList)
                        {
                            var ass = row[j];

                            if (prop.Name == ass.Name || prop.DisplayName == ass.DisplayName)
                            {
                                ppwsBench.Add(ass);
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // If reading any row throws, the whole column is dropped from the display
                        // list rather than shown with a partial comparison.
                        continue;
                    }

                    // Values are compared as ordinal strings, so "10" and "10.0", or "RF" and
                    // "rf", count as different. Row 0 always matches itself, so one row alone
                    // never produces varies.
                    var benchValue = prop.PropertyValue.SafeToString();
                    for (int k = 0; k < ppwsBench.Count; ++k)
                    {
                        if (string.Compare(benchValue, ppwsBench[k].PropertyValue.SafeToString(), StringComparison.Ordinal) != 0)
                        {
                            value = Properties.Resources.IDS_VARIES;
                            break;
                        }
                    }
                }

                // A read-only panel makes every setting read-only. Otherwise only these are
                // locked: port names, the connection port count, part parameters and block names
                // when editing a spec part size, and block names flagged read-only.
                bool isReadOnly = isPanelReadonly;

                if (!isReadOnly)
                {
                    if (prop.Name == HelperUtils.PortName ||
                        prop.Name == HelperUtils.ConnectionPortCount ||
                        ((prop.IsPartParameter) && IsSpecPartSize) ||
                        ((prop.Name == HelperUtils.BlockName) && IsSpecPartSize) ||
                        ((prop.Name == HelperUtils.BlockName) && prop.IsReadOnly))
                    {
                        isReadOnly = true;
                    }
                }

                // A common value goes through getPPPDisplaySettingValue, so a nominal unit shows
                // its display name. A DBNull boolean becomes false so the checkbox has a definite
                // state.
                if (value.SafeToString() != Properties.Resources.IDS_VARIES)
                {
                    value = getPPPDisplaySettingValue(prop);

                    if (prop.Type == typeof(bool))
                    {
                        if (value == DBNull.Value)
                        {
                            value = false;
                        }
                    }
                }
                else
                {
                    // A boolean column with mixed values carries null instead of the varies text,
                    // since the text would not fit a checkbox binding.
                    if (prop.Type == typeof(bool))
                    {
                        value = null;
                    }
                }

                // UpdateActionToBind is handed to every setting unchanged, so one callback
                // receives edits from all columns.
                var pds = new PropertyDisplaySetting(prop, isReadOnly, isRead, value, UpdateActionToBind);
                                                
                // Only names in DynamicBindSourceProps get a source list here; any other combobox
                // source comes from getPPPDisplaySettingSource.
                if (DynamicBindSourceProps.Contains(prop.Name))
                {
                    BindSources(pds, sources,value,isReadOnly);
                }

                displayList.Add(pds);
            }

            return displayList;
        }

        /// <summary>
        /// Fills a setting's combobox source from the caller's dictionary, adds the varies entry
        /// when needed, removes case-insensitive duplicates, and then aligns the current value with
        /// the casing used in the list. Example: value "rf" with the list ["RF", "FF"] calls
        /// SetValueSilent("RF").
        /// </summary>
        private static void BindSources(PropertyDisplaySetting pds, Dictionary<string, List<string>> sources, object value, bool is_readonly)
        {
            var isVaries = value.SafeToString() == Properties.Resources.IDS_VARIES;

            var source_list = new List<string>();
            // The dictionary may be null or lack this property; the list then starts empty, and
            // holds only the varies entry if the value varies.
            if (sources != null && sources.Count > 0 && sources.ContainsKey(pds.IdentityName))
            {
                source_list.AddRange(sources[pds.IdentityName]);
            }

            if (isVaries)
            {
                source_list.Add(Properties.Resources.IDS_VARIES);
            }
            // Deduplication runs after the varies entry is added, so it appears once even if the
            // caller's list already contains it.
            source_list = DeduplicateCaseInsensitive(source_list);

            // The deduplicated list is what the combobox shows, so an entry differing only in case
            // from another is never offered twice.
            pds.Source = source_list;

            // The combobox is disabled exactly when the setting was computed as read-only in
            // ConvertProp2DisplayList.
            pds.IsEnabled = !is_readonly;

            pds.IsComboboxEditable = EditableComboboxProps.Contains(pds.IdentityName);

            // With no value or an empty list there is nothing to align, and the setting keeps its
            // value as built.
            if (pds.Value == null || source_list.Count <= 0)
                return;

            // Exact match only
            string exactMatch = source_list.FirstOrDefault(s =>
            string.Equals(s, pds.Value.ToString(), StringComparison.OrdinalIgnoreCase));

            // With no case-insensitive match the value is left as is; an editable combobox then
            // shows text that is not in its list.
            if (exactMatch != null)
            {
                pds.SetValueSilent(exactMatch);
            }

            return;
        }

        /// <summary>
        /// Keeps each distinct string once, ignoring case, at the position of its first occurrence.
        /// Of the spellings seen, the one with the most uppercase letters is kept; on a tie the
        /// earlier one stays. Nulls are dropped. Example: ["rf", "RF", "Rf"] scores 0, 2 and 1, so
        /// "RF" replaces "rf" and "Rf" loses, giving ["RF"].
        /// </summary>
        private static List<string> DeduplicateCaseInsensitive(List<string> source)
        {
            var result = new List<string>();
            var seen = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            foreach (var s in source.Where(s => s != null))
            {
                if (seen.TryGetValue(s, out int index))
                {
                    // Keep whichever has more uppercase letters
                    int newScore = s.Count(char.IsUpper);
                    int oldScore = result[index].Count(char.IsUpper);
                    if (newScore > oldScore)
                        result[index] = s;
                    continue;
                }

                // seen maps the case-insensitive key to the item's index in result, so a
                // better-cased spelling replaces it in place and order is preserved.
                seen[s] = result.Count;
                result.Add(s);
            }

            return result;
        }

        /// <summary>
        /// funciton to switch value to switched weight unit value
        /// </summary>
        /// <param name="propNewValue"></param>
        /// <returns>the value switched</returns>
        internal static object GetRelatedWeightUnitPropValue(object propNewValue)
        {
            //switch from LB to LBFT, switch from KG to KGM
            if (String.Compare(propNewValue.ToString(), HelperUtils.LB, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The mapping works both ways: a point weight unit turns into its per-length unit
                // and back (LB to LBFT, KG to KGM, and the reverse), compared case-insensitively.
                // propNewValue must be non-null, since ToString is called on it directly.
                return HelperUtils.LBFT;
            }
            else if (String.Compare(propNewValue.ToString(), HelperUtils.KG, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return HelperUtils.KGM;
            }
            else if (String.Compare(propNewValue.ToString(), HelperUtils.LBFT, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return HelperUtils.LB;
            }
            else if (String.Compare(propNewValue.ToString(), HelperUtils.KGM, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return HelperUtils.KG;
            }
            else
            {
                // Any other value is returned as the same object, not as its string form.
                return propNewValue;
            }
        }

        /// <summary>
        /// convert Property Value to display acceptable string {mm to metric and in to imperial for the nominal unit}
        /// </summary>
        /// <param name="ppp"></param>
        /// <returns></returns>
        internal static object getPPPDisplaySettingValue(PartPortProperty ppp)
        {
            // Only the NominalUnit property is translated, with its name compared
            // case-insensitively; every other property value is returned as stored.
            if (String.Compare(ppp.Name, HelperUtils.NominalUnit, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // For example, a stored metric unit code becomes the lowercase name of
                // Units.Metric, the same text GetNominalUnits offers as a list entry.
                return SwitchNominalUnitToDisplayName(ppp.PropertyValue);
            }
            else
            {
                return ppp.PropertyValue;
            }
        }

        /// <summary>
        /// Returns the fixed source list for WeightUnit, LinearWeightUnit, ComponentDesignation or
        /// NominalUnit, and null for any other property.
        /// </summary>
        internal static IEnumerable<object> getPPPDisplaySettingSource(PartPortProperty ppp, object value)
        {
            IEnumerable<object> propsList = null;
            if (String.Compare(ppp.Name, HelperUtils.WeightUnit, StringComparison.OrdinalIgnoreCase) == 0)
            {
                propsList = PropertiesLists.WeightUnitList;
            }
            else if (String.Compare(ppp.Name, HelperUtils.LinearWeightUnit, StringComparison.OrdinalIgnoreCase) == 0)
            {
                propsList = PropertiesLists.LinearWeightUnitList;
            }
            else if (String.Compare(ppp.Name, HelperUtils.ComponentDesignation, StringComparison.OrdinalIgnoreCase) == 0)
            {
                propsList = PropertiesLists.ComponentDesignationList;
            }
            else if (String.Compare(ppp.Name, HelperUtils.NominalUnit, StringComparison.OrdinalIgnoreCase) == 0)
            {
                propsList = GetNominalUnits();
            }

            // A null list is not extended, so an unknown property still yields null when its value
            // varies. LINQ Append returns a new sequence and leaves the PropertiesLists source
            // untouched.
            if (value.SafeToString().Equals(Resources.IDS_VARIES) && propsList != null)
            {
                propsList = propsList.Append(Resources.IDS_VARIES);
            }

            return propsList;
        }

        /// <summary>
        /// Get zero nd 
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static NominalDiameter GetZeroND(string unit)
        {
            // Returns the first entry of that unit whose Value is exactly 0.0, or FirstOrDefault's
            // default when there is none.
            return GetAvailableFullSizes(unit).Where(c => c.Value == 0.0).FirstOrDefault();
        }

        /// <summary>
        /// get all nd with metric or imperial unit
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static List<NominalDiameter> GetAvailableFullSizes(string unit)
        {

            // Keeps the entries of the default nominal diameter map whose unit matches, compared
            // case-insensitively, in the map's own order; when nothing matches the list is empty.
            var ndMap = NominalDiameterMap.DefaultMap;
            var nominalDiameters = new List<NominalDiameter>();

            foreach (NominalDiameterMapEntry nominalEntry in ndMap)
            {
                if (String.Compare(nominalEntry.ND.Units, unit, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    nominalDiameters.Add(nominalEntry.ND);
                }
            }

            return nominalDiameters;
        }

        /// <summary>
        /// Get all valid nominal Units in lower case
        /// </summary>
        /// <returns></returns>
        public static List<string> GetNominalUnits()
        {
            // These lowercase names match what SwitchNominalUnitToDisplayName returns, so a
            // converted value is always found in this source list.
            return new List<string>() { Units.Metric.ToString().ToLower(), Units.Imperial.ToString().ToLower() };
        }

        /* Each condition which is added to filter needs to be seperated by 'and'. */
        /// <summary>
        /// GetFilterString
        /// </summary> 
        public static string GetFilterString(Dictionary<FilterType, string> FilterDict)
        {
            // Builds a where-clause of "Column = literal " conditions joined by "AND ". Entries
            // equal to IDS_ALL add nothing, and values are escaped through ToSQLLiteral. Example:
            // PartCategory "Valves" plus EndType "FL" gives "<PartCategory> = <literal Valves> AND
            // <EndType> = <literal FL> ". The result keeps a trailing space and is empty when
            // nothing applies.
            StringBuilder sbFilter = new StringBuilder(256);

            // A null dictionary means no filter at all, so an empty string is returned rather than
            // a clause.
            if (FilterDict == null)
            {
                return string.Empty;
            }

            if (FilterDict.ContainsKey(FilterType.PartCategory))
            {
                if (FilterDict[FilterType.PartCategory] != Resources.IDS_ALL)
                {
                    sbFilter.Append(string.Format("{0} = {1} ", HelperUtils.PartCategory, PnPDatabase.ToSQLLiteral(FilterDict[FilterType.PartCategory])));
                }
            }

            if (FilterDict.ContainsKey(FilterType.EndType))
            {
                if (FilterDict[FilterType.EndType] != Resources.IDS_ALL)
                {
                    // "AND " is written only when a condition already precedes, so the clause
                    // never starts with AND, whichever keys are present.
                    if (sbFilter.Length > 0)
                    {
                        sbFilter.Append("AND ");
                    }
                    sbFilter.Append(string.Format("{0} = {1} ", HelperUtils.EndType, PnPDatabase.ToSQLLiteral(FilterDict[FilterType.EndType])));
                }
            }

            if (FilterDict.ContainsKey(FilterType.PressureClass))
            {
                if (FilterDict[FilterType.PressureClass] != Resources.IDS_ALL)
                {
                    if (sbFilter.Length > 0)
                    {
                        sbFilter.Append("AND ");
                    }
                    sbFilter.Append(string.Format("{0} = {1} ", HelperUtils.PressureClass, PnPDatabase.ToSQLLiteral(FilterDict[FilterType.PressureClass])));
                }
            }

            if (FilterDict.ContainsKey(FilterType.Class))
            {
                if (FilterDict[FilterType.Class] != Resources.IDS_ALL)
                {
                    if (sbFilter.Length > 0)
                    {
                        sbFilter.Append("AND ");
                    }
                    sbFilter.Append(string.Format("{0} = {1} ", HelperUtils.PnPClassName, PnPDatabase.ToSQLLiteral(FilterDict[FilterType.Class])));
                }
            }

            if (FilterDict.ContainsKey(FilterType.Face))
            {
                if (FilterDict[FilterType.Face] != Resources.IDS_ALL)
                {
                    if (sbFilter.Length > 0)
                    {
                        sbFilter.Append("AND ");
                    }
                    sbFilter.Append(string.Format("{0} = {1} ", HelperUtils.Facing, PnPDatabase.ToSQLLiteral(FilterDict[FilterType.Face])));
                }
            }
            
            if (FilterDict.ContainsKey(FilterType.BodyType))
            {
                if (FilterDict[FilterType.BodyType] != Resources.IDS_ALL)
                {
                    if (sbFilter.Length > 0)
                    {
                        sbFilter.Append("AND ");
                    }
                    sbFilter.Append(string.Format("{0} = {1} ", HelperUtils.ValveBodyType, PnPDatabase.ToSQLLiteral(FilterDict[FilterType.BodyType])));
                }
            }

            if (FilterDict.ContainsKey(FilterType.Actuator))
            {
                if (FilterDict[FilterType.Actuator] != Resources.IDS_ALL)
                {
                    if (sbFilter.Length > 0)
                    {
                        sbFilter.Append("AND ");
                    }
                    sbFilter.Append(string.Format("{0} = {1} ", HelperUtils.ActuatorType, PnPDatabase.ToSQLLiteral(FilterDict[FilterType.Actuator])));
                }
            }
            // PartFamilyId has no IDS_ALL check and goes through new Guid, so its value must be a
            // valid GUID string or the Guid constructor throws FormatException.
            if (FilterDict.ContainsKey(FilterType.PartFamilyId))
            {
                if (sbFilter.Length > 0)
                {
                    sbFilter.Append("AND ");
                }
                sbFilter.Append(string.Format("{0}={1} ","PartFamilyId", PnPDatabase.ToSQLLiteral(new Guid(FilterDict[FilterType.PartFamilyId]))));
            }

            // Sizes are parsed in the current culture but written with invariant formatting, so
            // the clause always uses a dot as decimal separator. Example: in a comma-decimal
            // culture "2,5" parses to 2.5 and is written as "2.5".
            if (FilterDict.ContainsKey(FilterType.BeginSize))
            {
                if ((FilterDict[FilterType.BeginSize] != Resources.IDS_ALL) && (!String.IsNullOrEmpty(FilterDict[FilterType.BeginSize])))
                {
                    // "AND " is appended only after the size parses, so a size that fails to
                    // parse adds nothing.
                    double sLValue = ConvertToDouble(FilterDict[FilterType.BeginSize]);
                    if (!double.IsNaN(sLValue))
                    {
                        if (sbFilter.Length > 0)
                        {
                            sbFilter.Append("AND ");
                        }
                        sbFilter.Append(string.Format("{0} >= {1} ", HelperUtils.NominalDiameter, Convert.ToString(sLValue, CultureInfo.InvariantCulture)));
                    }
                }
            }

            // The end size gives an inclusive upper bound, the counterpart of the inclusive lower
            // bound above.
            if (FilterDict.ContainsKey(FilterType.EndSize))
            {
                if ((FilterDict[FilterType.EndSize] != Resources.IDS_ALL) && (!String.IsNullOrEmpty(FilterDict[FilterType.EndSize])))
                {
                    double sLValue = ConvertToDouble(FilterDict[FilterType.EndSize]);
                    if (!double.IsNaN(sLValue))
                    {
                        if (sbFilter.Length > 0)
                        {
                            sbFilter.Append("AND ");
                        }
                        sbFilter.Append(string.Format("{0} <= {1} ", HelperUtils.NominalDiameter, Convert.ToString(sLValue, CultureInfo.InvariantCulture)));
                    }
                }
            }

            // AllSize holds a comma-separated list of sizes to exclude, with no IDS_ALL check.
            // Each parseable entry adds a "<>" condition. Example: "1,2" gives "<ND> <> 1 AND <ND>
            // <> 2 ". Entries that fail to parse are skipped silently.
            if (FilterDict.ContainsKey(FilterType.AllSize) && (!string.IsNullOrEmpty(FilterDict[FilterType.AllSize])))
            {
                var ndString = FilterDict[FilterType.AllSize].Split(",");
                foreach (var nd in ndString)
                {
                    var ndValue = ConvertToDouble(nd);
                    if (!double.IsNaN(ndValue))
                    {
                        if (sbFilter.Length > 0)
                        {
                            sbFilter.Append("AND ");
                        }
                        sbFilter.Append(string.Format("{0} <> {1} ", HelperUtils.NominalDiameter, Convert.ToString(ndValue, CultureInfo.InvariantCulture)));
                    }
                }
            }

            return sbFilter.ToString();
        }

        /// <summary>
        /// Returns NaN for null, empty or unparseable input instead of throwing; the filter
        /// builders test IsNaN to decide whether to emit a condition.
        /// </summary>
        private static double ConvertToDouble(string sInput)
        {
            double dReturn = double.NaN;
            if (string.IsNullOrEmpty(sInput))
            {
                return dReturn;
            }

            try
            {
                // Parsing uses the current culture's number format, the same culture the user
                // typed the size in.
                dReturn = Convert.ToDouble(sInput, NumberFormatInfo.CurrentInfo);
            }
            catch
            {

            }

            return dReturn;
        }

        /// <summary>
        /// Builds the port size range clause. bIsAll records whether a condition has been written,
        /// so "AND " goes before the upper bound only when the lower bound was emitted. Example:
        /// begin "2", end "6" gives "&lt;ND&gt; &gt;= 2 AND &lt;ND&gt; &lt;= 6 ". If begin fails to
        /// parse, the result is only "&lt;ND&gt; &lt;= 6 ".
        /// </summary>
        public static string GetFilterStringForPort(Dictionary<FilterType, string> FilterDict)
        {
            bool bIsAll = false;
            string filter = string.Empty;
            // A null dictionary yields an empty clause, the same as a dictionary with no port size
            // keys.
            if (FilterDict == null)
            {
                return filter;
            }
            if (FilterDict.ContainsKey(FilterType.PortBeginSize))
            {
                if (FilterDict[FilterType.PortBeginSize] != Resources.IDS_ALL && !String.IsNullOrEmpty(FilterDict[FilterType.PortBeginSize]))
                {
                    double beginValue = ConvertToDouble(FilterDict[FilterType.PortBeginSize]);
                    if (!double.IsNaN(beginValue))
                    {
                        filter += string.Format("{0} >= {1} ", HelperUtils.NominalDiameter, Convert.ToString(beginValue, CultureInfo.InvariantCulture));
                        bIsAll = true;
                    }
                }
            }

            if (FilterDict.ContainsKey(FilterType.PortEndSize))
            {
                if (FilterDict[FilterType.PortEndSize] != Resources.IDS_ALL && !String.IsNullOrEmpty(FilterDict[FilterType.PortEndSize]))
                {
                    double endValue = ConvertToDouble(FilterDict[FilterType.PortEndSize]);
                    if (!double.IsNaN(endValue))
                    {
                        if (bIsAll)
                        {
                            filter += "AND ";
                        }

                        filter += string.Format("{0} <= {1} ", HelperUtils.NominalDiameter, Convert.ToString(endValue, CultureInfo.InvariantCulture));
                        bIsAll = true;
                    }
                }
            }

            return filter;
        }

        /// <summary>
        /// GetBranchSymbolRowFromSpecSheetEditorRow
        /// </summary>
        /// <param name="Row"></param>
        /// <param name="partsSpec"></param>
        /// <returns></returns>
        public static BranchSymbolRow GetBranchSymbolRowFromSpecSheetEditorRow(SpecSheetEditorRow Row, PipePartSpecification partSpec)
        {
            // Wraps the spec-sheet summary item for the row's class and part family in a
            // BranchSymbolRow that uses the class's default legend symbol and name. Returns null
            // when the spec is null or no item has the row's family id.
            BranchSymbolRow branchSymbolRow = null;
            if (partSpec == null)
            {
                return branchSymbolRow;
            }

            string sClassName = Row.ClassName;
            string defaultLegendSummbol = BranchTableSetupHelper.GetDefaultLegendSymbol(sClassName);
            string defaultLegendName = BranchTableSetupHelper.GetDefaultLegendName(sClassName);

            // Items are grouped by class, family id and long description, so one family id can
            // appear more than once; the first match is used.
            ArrayList spectSheetRows = FetchSpectSheetRowStrings(partSpec, sClassName);
            SpecPartItem selectedItem = null;
            foreach (SpecPartItem spi in spectSheetRows)
            {
                if (spi.PartFamilyId == Row.PartFamilyId)
                {
                    selectedItem = spi;
                    break;
                }
            }

            if (selectedItem != null)
            {
                branchSymbolRow = new BranchSymbolRow(sClassName, selectedItem, false, defaultLegendSummbol, defaultLegendName, string.Empty);
            }

            return branchSymbolRow;
        }

        /// <summary>
        /// FetchSpectSheetRowStrings
        /// </summary>
        /// <param name="partsSpec"></param>
        /// <param name="sClassName"></param>
        /// <returns></returns>
        public static ArrayList FetchSpectSheetRowStrings(PipePartSpecification partsSpec, string sClassName)
        {
            // Runs one aggregate query on the class table, grouped by class name, family id and
            // family long description, giving each group's smallest and largest nominal diameter.
            // Each group becomes a SpecPartItem with the text "<min> <delimiter> <max>
            // <description>". The list is empty when the spec is null, has no database, or lacks
            // the table.
            ArrayList spectSheetRows = new ArrayList();
            if (partsSpec == null)
            {
                return spectSheetRows;
            }

            PnPDatabase pnpDb = partsSpec.Database;
            if (pnpDb == null || !pnpDb.Tables.Contains(sClassName))
            {
                return spectSheetRows;
            }

            PnPTableQuerySpecification tableQuerySpec = new PnPTableQuerySpecification(sClassName, null);
            SpecSheetSettings ds = partsSpec.SpecSettings;
            string sUnit = string.Empty;
            string sDelimit = ds.RangeDelimiter;
            // When SpecSheetUnits is neither imperial nor metric, sUnit stays empty, and that
            // empty unit is what ValueToDisplayString receives.
            if (ds.SpecSheetUnits == Units.Imperial)
            {
                sUnit = NominalDiameter.Imperial;
            }
            else if (ds.SpecSheetUnits == Units.Metric)
            {
                sUnit = NominalDiameter.Metric;
            }

            StringCollection selectedItems = new StringCollection();
            selectedItems.Add(HelperUtils.PnPClassName);
            selectedItems.Add(HelperUtils.PartFamilyLongDesc);
            selectedItems.Add("PartFamilyId");
            // The four aggregate columns appear among the selected items under the same names as
            // the derived properties below; the row views are read back by those names.
            selectedItems.Add("Minimum Nominal Diameter Size");
            selectedItems.Add("Minimum Nominal Diameter Units");
            selectedItems.Add("Maximum Nominal Diameter Size");
            selectedItems.Add("Maximum Nominal Diameter Units");

            List<PnPDerivedProperty> derivedPropList = new List<PnPDerivedProperty>();
            derivedPropList.Add(new PnPDerivedProperty("Quantity", new PnPAggregateFunction(AggregateType.Count, string.Empty)));
            derivedPropList.Add(new PnPDerivedProperty("Minimum Nominal Diameter Size", new PnPAggregateFunction(AggregateType.Min, HelperUtils.NominalDiameter)));
            derivedPropList.Add(new PnPDerivedProperty("Minimum Nominal Diameter Units", new PnPAggregateFunction(AggregateType.Min, HelperUtils.NominalUnit)));
            derivedPropList.Add(new PnPDerivedProperty("Maximum Nominal Diameter Size", new PnPAggregateFunction(AggregateType.Max, HelperUtils.NominalDiameter)));
            derivedPropList.Add(new PnPDerivedProperty("Maximum Nominal Diameter Units", new PnPAggregateFunction(AggregateType.Max, HelperUtils.NominalUnit)));

            // Grouping by family id and long description together makes one row per family and
            // description pair.
            StringCollection groupedItems = new StringCollection();
            groupedItems.Add(HelperUtils.PnPClassName);
            groupedItems.Add("PartFamilyId");
            groupedItems.Add(HelperUtils.PartFamilyLongDesc);

            PnPQueryDefinition query = new PnPQueryDefinition(selectedItems, tableQuerySpec, derivedPropList, null, groupedItems, null);
            PnPQuery queryResults = new PnPQuery(pnpDb, query);
            queryResults.Prepare();
            PnPDataView dataView = new PnPDataView(queryResults);
            foreach (PnPRowView pnpRowView in dataView)
            {
                string longDesp = pnpRowView[HelperUtils.PartFamilyLongDesc].ToString();
                string dispUpBoundValue = string.Empty;
                // The value built from the minimum comes first in the text and the one from the
                // maximum second, whatever the variable names suggest. A null aggregate leaves
                // that bound blank.
                if (!(pnpRowView.IsNull("Minimum Nominal Diameter Units")) && !(pnpRowView.IsNull("Minimum Nominal Diameter Size")))
                {
                    dispUpBoundValue = HelperUtils.ValueToDisplayString(new NominalDiameter((string)pnpRowView["Minimum Nominal Diameter Units"], (double)pnpRowView["Minimum Nominal Diameter Size"]), sUnit);
                }

                string dispLowBoundValue = string.Empty;
                if (!(pnpRowView.IsNull("Maximum Nominal Diameter Units")) && !(pnpRowView.IsNull("Maximum Nominal Diameter Size")))
                {
                    dispLowBoundValue = HelperUtils.ValueToDisplayString(new NominalDiameter((string)pnpRowView["Maximum Nominal Diameter Units"], (double)pnpRowView["Maximum Nominal Diameter Size"]), sUnit);
                }

                object value;
                string partFamilyId = string.Empty;
                string longDescr = string.Empty;
                // An empty range delimiter in the spec settings falls back to "-". Example: bounds
                // "2" and "12" and description "Gate valve" give "2 - 12  Gate valve", with two
                // spaces before the description.
                if (string.IsNullOrEmpty(sDelimit))
                {
                    sDelimit = "-";
                }

                string value2Show = dispUpBoundValue + " " + sDelimit + " " + dispLowBoundValue + "  " + longDesp;
                string className = (string)pnpRowView[HelperUtils.PnPClassName];
                value = pnpRowView["PartFamilyId"];
                // A DBNull family id or description leaves the SpecPartItem field empty. The
                // display text uses the raw value's ToString, which for DBNull is also empty.
                if (value != DBNull.Value)
                {
                    partFamilyId = Convert.ToString(value);
                }

                value = pnpRowView[HelperUtils.PartFamilyLongDesc];
                if (value != DBNull.Value)
                {
                    longDescr = (string)value;
                }

                SpecPartItem item = new SpecPartItem(className, partFamilyId, longDescr, value2Show);
                spectSheetRows.Add(item);
            }

            return spectSheetRows;
        }

        /// <summary>
        /// FetchFilterItems accroding to filter 
        /// </summary>
        /// <returns></returns>
        public static ArrayList FetchFilterItems(PnPTableQuerySpecification TableQuerySpecification, PnPDatabase db, string Item)
        {
            // Returns the distinct non-null values of one column under the query's filter, as
            // strings, in the order SelectDistinct gives them. Values that differ only before
            // ToString are merged. A null database or query specification gives an empty list.
            ArrayList filterTokens = new ArrayList();
            if (db == null)
            {
                return filterTokens;
            }

            if (TableQuerySpecification == null)
            {
                return filterTokens;
            }

            // The table is looked up by the query's table name without checking that it exists
            // first.
            PnPTable table = db.Tables[TableQuerySpecification.TableName];
            StringCollection selectedItems = new StringCollection();
            selectedItems.Add(Item);

            DataTable resultTable = table.SelectDistinct(selectedItems, TableQuerySpecification.Filter);
            foreach (DataRow dr in resultTable.Rows)
            {
                if (!dr.IsNull(0) && !filterTokens.Contains(dr[0].ToString()))
                {
                    filterTokens.Add(dr[0].ToString());
                }
            }

            return filterTokens;
        }

        /// <summary>
        /// Fetch all available actuator family name and id mapping
        /// </summary>
        /// <param name="prep"></param>
        /// <param name="tabName"></param>
        /// <param name="isSpec"></param>
        /// <returns></returns>
        public static Dictionary<string, string> FetchAllValveFamilyNames(PartsRepository.PartsRepository prep, string tabName, bool isSpec)
        {
            // Maps family id to family long description for families of the table that pass
            // HaveActuator. The column indexes 0, 1 and 2 follow the order of selectedItems: id,
            // long description, short description. If the distinct rows hold several descriptions
            // for one id, the first row wins.
            Dictionary<string, string> familyDic = new Dictionary<string, string>();
            PnPTable pnpTable = prep.Database.Tables[tabName];
            StringCollection selectedItems = new StringCollection();
            selectedItems.Add(HelperUtils.PartFamilyId);
            selectedItems.Add(HelperUtils.PartFamilyLongDesc);
            selectedItems.Add(HelperUtils.ShortDescription);
            DataTable resultTable = pnpTable.SelectDistinct(selectedItems, string.Empty);
            foreach (DataRow dr in resultTable.Rows)
            {
                if (!familyDic.ContainsKey(dr[0].ToString()))
                {
                    if (HelperUtils.HaveActuator(tabName, dr[2].ToString(),dr[0].ToString(), prep, isSpec))//exclude unexpected ports part
                    {
                        familyDic.Add(dr[0].ToString(), dr[1].ToString());
                    }
                }
            }

            return familyDic;
        }

        /// <summary>
        /// FetchAllActuatorDesc
        /// returning a dictionary of actuator parts keyed by part guid
        /// </summary>
        /// <param name="prep"></param>
        /// <returns></returns>
        public static Dictionary<string, Part> FetchAllActuatorDesc(PartsRepository.PartsRepository prep)
        {
            // Collects every ValveActuator part keyed by PartGuid, keeping the first part when
            // guids repeat. The query results are disposed when the loop ends.
            Dictionary<string, PartsRepository.Part> actuators = new Dictionary<string, PartsRepository.Part>();

            Part part;
            using (PartQueryResults parts = prep.SelectParts(HelperUtils.ValveActuator, string.Empty))
            {
                while ((part = parts.NextPart()) != null)
                {
                    if (!actuators.ContainsKey(part.PartGuid))
                    {
                        actuators.Add(part.PartGuid, part);
                    }
                }
            }

            return actuators;
        }

        /// <summary>
        /// Returns the actuator parts whose map entry's size range contains the valve size, with
        /// both ends inclusive. Example: an entry from 2 to 6 matches a valve size of 2, 4 or 6. An
        /// empty size returns null, while no matches return an empty array. Results follow actRes
        /// order, so two entries naming the same actuator add it twice.
        /// </summary>
        public static Part[] GetMatchActuatorsForVavle(PartsRepository.PartsRepository repo, string Valve_nd, List<ValveActuatorMapEntry> actRes)
        {
            if (string.IsNullOrEmpty(Valve_nd))
            {
                return null;
            }
            //step 1-fetch all actuator desc from db
            Dictionary<string, PartsRepository.Part> actuatorDescriptions = FetchAllActuatorDesc(repo);

            List<Part> parts = new List<PartsRepository.Part>();
            //step 2 -fetch all actuators according Size
            foreach (ValveActuatorMapEntry entry in actRes)
            {
                double fromNd = entry.NdFrom.Value;
                double toNd = entry.NdTo.Value;
                // The size text is parsed with the display culture's number format, the same
                // format the grid shows it in.
                double vnd = Autodesk.ProcessPower.PnP3dCustomControlLibrary.GlobalizationService.Parse(Valve_nd, GlobalizationService.NumberDisplayCultrulInfo.NumberFormat);

                string actuatorSizeRecordId = entry.ActuatorSizeRecordId.ToString();
                // An entry whose actuator id is not among the fetched ValveActuator parts is
                // skipped even if the size fits.
                if (vnd >= fromNd && vnd <= toNd && actuatorDescriptions.Keys.Contains(actuatorSizeRecordId))
                {
                    parts.Add(actuatorDescriptions[actuatorSizeRecordId]);
                }
            }

            return parts.ToArray();
        }

        /// <summary>
        /// SwitchNominalUnitToDisplayName
        /// switch value to final display content {mm < = > Metric}
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SwitchNominalUnitToDisplayName(object value)
        {
            // Turns a stored unit code into the lowercase enum name used in the UI, ignoring case;
            // anything else comes back as its string form. SwitchNominalUnitFromDisplayName is the
            // inverse.
            string unitText = value.SafeToString();

            if (String.Compare(unitText, NominalDiameter.Metric, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Units.Metric.ToString().ToLower();
            }
            else if (String.Compare(unitText, NominalDiameter.Imperial, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Units.Imperial.ToString().ToLower();
            }
            else
            {
                return unitText;
            }
        }

        /// <summary>
        /// SwitchNominalUnitFromDisplayName
        /// switch value to display content accroding from value
        /// {Metric > mm, IN > Imperial}
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SwitchNominalUnitFromDisplayName(object value)
        {
            // Enum names are matched case-insensitively, so "metric" from GetNominalUnits and
            // "Metric" both map back to the stored metric code. A round trip through both switch
            // methods restores the stored unit.
            string unitText = value.SafeToString();

            if (String.Compare(unitText, PartsRepository.Units.Metric.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return NominalDiameter.Metric;
            }
            else if (String.Compare(unitText, PartsRepository.Units.Imperial.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return NominalDiameter.Imperial;
            }
            else
            {
                return unitText;
            }
        }

        public static bool IsFontInstalled(string fontName)
        {
            // Matches installed family names ignoring case; the font collection is disposed once
            // the check completes.
            using (var fontCollection = new System.Drawing.Text.InstalledFontCollection())
            {
                return fontCollection.Families.Any(fontFamily => string.Equals(fontFamily.Name, fontName, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        ///  Check if any part in the spec having empty catalog id.
        /// </summary>
        /// <param name="prep"></param>
        /// <returns></returns>
        public static bool CheckSpecLinedToCatalog(PartsRepository.PartsRepository prep)
        {
            // True when no engineering item has an empty or null CatalogId. The query reads
            // "<CatalogId> = <empty literal> or <CatalogId> is null", and one matching part is
            // enough to answer false.
            bool isLined = true;
            string query = string.Format("{0}={1} or {0} is null", PnPDatabase.ToSQLIdentifier("CatalogId"), PnPDatabase.ToSQLLiteral(string.Empty));
            using (var parts = prep.SelectParts(HelperUtils.EngineeringItems, query))
            {
                if (parts.NextPart() != null)
                {
                    isLined = false;
                }
            }
            return isLined;
        }

        /// <summary>
        /// FetchExistingParts
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, int> FetchExistingParts(PipePartSpecification Spec, List<Part> CatalogParts)
        {
            // Builds "<SizeRecordId> in (g1,g2,...)" from the catalog parts' guids and returns the
            // spec parts that match, keyed by PartGuid. Only the keys matter; every value is 0.
            // Each PartGuid must parse as a Guid.
            Dictionary<string, int> dict = new Dictionary<string, int>();
            string query = string.Format("{0} in (", HelperUtils.SizeRecordId);
            for (int i = 0; i < CatalogParts.Count; i++)
            {
                Part CatalogPart = CatalogParts[i];
                // A comma goes before every guid after the first, so the list never has a leading
                // or trailing comma.
                if (i > 0)
                {
                    query += ",";
                }

                query += string.Format(PnPDatabase.ToSQLLiteral(new Guid(CatalogPart.PartGuid)));
            }

            query += ")";

            // With no catalog parts the clause would be "in ()", so the query is skipped and an
            // empty dictionary returned.
            if (CatalogParts.Count > 0)
            {
                var parts = Spec.SelectParts(HelperUtils.EngineeringItems, query);
                using (parts)
                {
                    Part existingSpecPart = parts.NextPart();
                    while (existingSpecPart != null)
                    {
                        string key = existingSpecPart.PartGuid;
                        if (!dict.ContainsKey(key))
                        {
                            dict.Add(key, 0);
                        }

                        existingSpecPart = parts.NextPart();
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// DoesPartExistInSpec
        /// </summary>
        /// <param name="Spec"></param>
        /// <param name="CurrentPartFamilyId"></param>
        /// <param name="PartToCheck"></param>
        /// <returns></returns>
        public static bool DoesPartExistInSpec(PipePartSpecification Spec, string CurrentPartFamilyId, Part PartToCheck)
        {
            // query to handle duplicate parts with different sGuids
            StringBuilder builderquery = new StringBuilder();

            // Builds one query from per-port sizes, the size record (except for valve bodies) and
            // the family. Example for a two-port non-valve part: "S1.NominalDiameter=<nd1> AND
            // S2.NominalDiameter=<nd2> AND <SizeRecordId> in (<guid>) AND <PartFamilyId> in
            // (<family>)". Every clause but the last ends with " AND ". Returns true as soon as
            // one spec engineering item matches.
            if (PartToCheck.Ports.Count > 0)
            {
                for (int iPort = 0; iPort < PartToCheck.Ports.Count; iPort++)
                {
                    Port port = PartToCheck.Ports[iPort];
                    // Ports are numbered from 1 in the query (S1, S2 ...), and each size is
                    // compared as its display string.
                    builderquery.AppendFormat("S{0}.{1}={2}", (iPort + 1), "NominalDiameter", PnPDatabase.ToSQLLiteral(port.NominalDiameter.ToDisplayString()));
                    builderquery.Append(" AND ");
                }
            }

            // Only query for Part SizeId, for valve excluding part size (port configuration) in consideration
            // ignore Part size row id (or SizeId) for valve
            if ((PartToCheck.PartType != "ValveBody") && (!String.IsNullOrEmpty(PartToCheck.PartGuid)))
            {
                builderquery.AppendFormat("{0} in (", HelperUtils.SizeRecordId);
                builderquery.AppendFormat(PnPDatabase.ToSQLLiteral(new Guid(PartToCheck.PartGuid)));
                builderquery.Append(")");
                builderquery.Append(" AND ");
            }
            // The family clause is always appended last with no trailing AND, so the query stays
            // well formed even when no port or size clause came before it. CurrentPartFamilyId
            // must be a GUID string.
            builderquery.AppendFormat("{0} in (", HelperUtils.PartFamilyId);
            builderquery.AppendFormat(PnPDatabase.ToSQLLiteral(new Guid(CurrentPartFamilyId)));
            builderquery.Append(")");
            var parts = Spec.SelectParts(HelperUtils.EngineeringItems, builderquery.ToString());
            using (parts)
            {
                Part existingSpecPart = parts.NextPart();
                if (existingSpecPart != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds parts from Catalog to the Spec
        /// </summary>
        /// <param name="SFO"></param>
        /// <param name="CatalogParts"></param>
        /// <param name="CatalogPath"></param>
        /// <returns></returns>
        public static bool AddCatalogPartsToSpec(ref SpecFileObject SFO, ArrayList CatalogParts, string CatalogPath, out ArrayList specParts, List<OverrideItem> overrides = null)
        {
            // Passes a null target family, so each distinct source catalog family gets its own new
            // family id in the spec.
            specParts = null;
            return AddCatalogPartsToSpec(ref SFO, CatalogParts, CatalogPath, null, out specParts, overrides);
        }

        /// <summary>
        /// AddCatalogPartsToSpecAndPFWrapper
        /// </summary>
        /// <param name="SFO"></param>
        /// <param name="SpecPFW"></param>
        /// <param name="CatalogParts"></param>
        /// <param name="CatalogPath"></param>
        /// <param name="PartFamilyId"></param>
        public static void AddCatalogPartsToSpecAndPFWrapper(ref SpecFileObject SFO, ref PartFamilyWrapper SpecPFW, ArrayList CatalogParts, string CatalogPath, string PartFamilyId)
        {
            // Passing PartFamilyId puts every created spec part into that one family. Each part
            // returned is attached to the wrapper, which is then flagged modified. specParts never
            // contains bolt lengths, so those are not attached.
            ArrayList specParts;
            AddCatalogPartsToSpec(ref SFO, CatalogParts, CatalogPath, PartFamilyId, out specParts);
            foreach (var sp in specParts)
            {
                PartsRepository.Part specPart = sp as PartsRepository.Part;
                SpecPFW.AttachPart(specPart);
                SpecPFW.IsModified = true;
            }
        }

        /// <summary>
        /// GetValveActutatorFromBody: Get the Actuator Part from Valve Body Part. 
        /// </summary>
        /// <param name="valveBody">Valve Body Part object</param>
        /// <returns>The Valve Actuator Part, or null if it cannot find any matching part.</returns>
        public static Part GetValveActuatorPartFromBody(Part valveBody)
        {
            // Returns the actuator for the first map entry whose size range contains the body's
            // nominal diameter, with both ends inclusive. Returns null for a non-valve-body part,
            // a part without a repository, or when no range fits.
            if ((valveBody == null) || (valveBody.PartType != "ValveBody"))
                return null;

            var prep = valveBody.Repository;
            if (prep == null)
                return null;

            // The cast requires PartFamilyId to be stored as a Guid; a DBNull there throws
            // InvalidCastException.
            ValveActuatorMapEntry[] actuatorEntries = prep.SelectValveActuatorMapEntries((Guid)valveBody[HelperUtils.PartFamilyId]);
            List<Guid> actuatorPartIds = new List<Guid>();
            foreach (ValveActuatorMapEntry entry in actuatorEntries)
            {
                if (((valveBody.NominalDiameter.CompareTo(entry.NdFrom)) >= 0) &&
                    ((valveBody.NominalDiameter.CompareTo(entry.NdTo)) <= 0))
                {
                    actuatorPartIds.Add(entry.ActuatorSizeRecordId);
                }
            }

            Part actuatorPart = null;
            if (actuatorPartIds.Count > 0)
            {
                // Only the first matching actuator id is looked up, because the loop breaks after
                // its first iteration.
                foreach (var dpartIds in actuatorPartIds)
                {
                    actuatorPart = prep.FindPart(dpartIds.ToString());
                    break;
                }
            }
            return actuatorPart;
        }

        /// <summary>
        /// AddCatalogPartsToSpec
        /// </summary>
        /// <param name="SFO"></param>
        /// <param name="CatalogPartTDs"></param>
        /// <param name="CatalogPath"></param>
        /// <param name="CurrentPartFamilyGuid"></param>
        /// <param name="specParts"></param>
        /// <returns></returns>
        public static bool AddCatalogPartsToSpec(ref SpecFileObject SFO, ArrayList CatalogPartTDs,
            string CatalogPath, string CurrentPartFamilyGuid, out ArrayList specParts, List<OverrideItem> overrides = null)
        {
            // Works in two passes over the transfer data. The first gives every distinct catalog
            // family a fresh spec family id. The second creates each spec part (an assembled
            // valve, a bolt length the spec lacks, or a plain copy), sets its family ids, applies
            // overrides and long descriptions, and records the catalog file reference. Returns
            // true once any part got through that last stage.
            bool bIsModified = false;
            specParts = new ArrayList();

            // An empty or null list returns false, but specParts is already an empty list, so
            // callers can enumerate it without a null check.
            if (CatalogPartTDs == null || CatalogPartTDs.Count < 1)
            {
                return false;
            }

            if (SFO == null)
            {
                return false;
            }

            PipePartSpecification Spec = SFO.PipePartSpecification;

            if (Spec == null)
            {
                return false;
            }

            Dictionary<Guid, Guid> partFamilyIdPairs = new Dictionary<Guid, Guid>();
            // AutoAccept is turned off so that each AddPart is not committed on its own. It is
            // restored at the end, and the batch is accepted once if it was on.
            bool bOldAutoAccept = Spec.AutoAccept;
            Spec.AutoAccept = false;
            foreach (PartTransferData ptd in CatalogPartTDs)
            {
                var catPart = ptd.CatalogPart;
                // The first pass ignores null parts, bolt lengths and parts with a DBNull family
                // id; those get no entry in the family map.
                if (catPart == null) continue;
                if (catPart.PartType == HelperUtils.StandardBoltLength) continue;

                object value = catPart[HelperUtils.PartFamilyId];
                if (Convert.IsDBNull(value))
                    continue;

                var pfid = (Guid)value;
                // One new id per catalog family keeps sizes of the same family together. Example:
                // catalog parts in families A, A, B map A to new1 and B to new2, so both A parts
                // share new1 in the spec.
                if (!partFamilyIdPairs.ContainsKey(pfid))
                {
                    Guid newPfGuid = Guid.NewGuid();
                    partFamilyIdPairs.Add(pfid, newPfGuid);
                }
            }

            // The long-description style files named in the spec settings are loaded once for the
            // whole batch; an empty path means that description is not regenerated.
            string catalogLDPartFamilyStyle = SFO.PipePartSpecification.SpecSettings.LongDescPartFamilyStyle;
            string catalogLDPartSizeStyle = SFO.PipePartSpecification.SpecSettings.LongDescPartSizeStyle;

            LongDescriptionStyles CatalogLDPartFamilyFormulas = null;
            LongDescriptionStyles CatalogLDPartSizeFormulas = null;

            if (!string.IsNullOrEmpty(catalogLDPartFamilyStyle))
            {
                CatalogLDPartFamilyFormulas = LongDescriptionStyles.FromXmlFile(catalogLDPartFamilyStyle);
            }

            if (!string.IsNullOrEmpty(catalogLDPartSizeStyle))
            {
                CatalogLDPartSizeFormulas = LongDescriptionStyles.FromXmlFile(catalogLDPartSizeStyle);
            }

            bool bWriteStart = false;
            for (int i = 0; i < CatalogPartTDs.Count; ++i)
            {
                PartTransferData ptd = CatalogPartTDs[i] as PartTransferData;

                if (ptd == null)
                {
                    continue;
                }

                // The undo start mark is written on the first non-null transfer entry, so a list
                // of only null entries records no undo step.
                if (!bWriteStart)
                {
                    SFO.UndoRecorder.WriteStartMark("Adding parts to specification");
                    bWriteStart = true;
                }

                PartsRepository.Part specPart = null;
                var catPart = ptd.CatalogPart;
                if (catPart != null)
                {
                    // A transfer entry with an optional actuator, or whose part is a valve body,
                    // becomes one spec valve built from body and actuator by
                    // CreateValveFromValveBobyActuator.
                    if ((ptd.OptionalCatalogPart != null) ||
                        (catPart.PartType == HelperUtils.ValveBody))
                    {
                        var optActPart = ptd.OptionalCatalogPart;

                        specPart = Spec.CreateValveFromValveBobyActuator(catPart, optActPart);
                    }
                    else if (catPart.PartType == HelperUtils.StandardBoltLength)
                    {
                        // A non-string standard or size, such as DBNull, makes the cast throw
                        // InvalidCastException and is treated as empty text. The length and unit
                        // casts below are not guarded this way.
                        string stdBoltStandard = string.Empty;
                        try
                        {
                            stdBoltStandard = (string)catPart[HelperUtils.BoltCompatibleStd];
                        }
                        catch (InvalidCastException)
                        {
                            stdBoltStandard = string.Empty;
                        }

                        string stdBoltSize = string.Empty;
                        try
                        {
                            stdBoltSize = (string)catPart[HelperUtils.BoltSize];
                        }
                        catch (InvalidCastException)
                        {
                            stdBoltSize = string.Empty;
                        }

                        double stdBoltLength = (double)catPart[HelperUtils.StandardLength];
                        string stdBoltLengthUnit = (string)catPart[HelperUtils.LengthUnit];

                        var rows = Spec.FindStandardBoltLengthEntry(stdBoltStandard, stdBoltSize, stdBoltLength, stdBoltLengthUnit);
                        // When the spec already has this bolt length, the entry is skipped
                        // entirely: no new part, no overrides and nothing added to specParts.
                        if (rows.Length > 0)
                        {
                            continue; // bolt length matched, we have no addintional interest
                        }

                        specPart = Spec.NewPartFromCatalogPart(catPart);
                        Spec.AddPart(specPart);
                    }
                    else
                    {
                        specPart = Spec.NewPartFromCatalogPart(catPart);
                        Spec.AddPart(specPart);
                    }

                    // Bolt lengths are not given family ids, are not returned in specParts, and do
                    // not update use priority.
                    if (specPart.PartType != HelperUtils.StandardBoltLength)
                    {
                        //below add creates a wrong PartFamilyGuid by deserializing in the factory. So the correct is will be assigned
                        Guid currentPartFamilyGuidInSpec = (Guid)specPart["PartFamilyId"];
                        Guid newguid;
                        // newguid comes from the TryGetValue out parameter, so it is Guid.Empty
                        // when the part's family was not mapped in the first pass.
                        if (partFamilyIdPairs.TryGetValue(currentPartFamilyGuidInSpec, out newguid))
                        {
                            if (string.IsNullOrEmpty(CurrentPartFamilyGuid))
                            {
                                specPart["PartFamilyId"] = newguid;
                            }
                        }

                        // With no target family, each part takes its mapped new id when there is
                        // one. With a target family, every part is forced into it, stored as the
                        // given string.
                        if (string.IsNullOrEmpty(CurrentPartFamilyGuid))
                        {
                            if (newguid != Guid.Empty)
                                specPart["PartFamilyId"] = newguid;
                        }
                        else
                        {
                            specPart["PartFamilyId"] = CurrentPartFamilyGuid;
                        }

                        // CatalogPartFamilyId keeps the family id the part had in the catalog;
                        // CovertSpec2Catalog reads it back. Any exception setting it is ignored,
                        // and the part is still returned and prioritised.
                        try
                        {
                            specPart["CatalogPartFamilyId"] = currentPartFamilyGuidInSpec;
                        }
                        catch
                        {
                        }
                        specParts.Add(specPart);
                        // Use priority is updated after the family id is final, so the priority
                        // entry refers to the spec family, not the catalog one.
                        Spec.UpdatePartUsePriority(specPart);
                    }
                    try
                    {
                        if (overrides != null && overrides.Count > 0)
                        {
                            // An override whose name is in GetPortProperties is written to every
                            // port, for example EndType set on all ends; any other override goes
                            // to the part. Overrides run before the long descriptions, so the
                            // descriptions reflect the overridden values.
                            foreach(var overrideItem in overrides)
                            {
                                if (GetPortProperties().Contains(overrideItem.Property))
                                {
                                    foreach (var port in specPart.Ports)
                                    {
                                        port[overrideItem.Property] = overrideItem.Value;
                                    }
                                }
                                else
                                    specPart[overrideItem.Property] = overrideItem.Value;
                            }
                        }

                        if (CatalogLDPartFamilyFormulas != null && CatalogLDPartFamilyFormulas.Count > 0)
                        {
                            // Only the first style in each style file is used, and its formula is
                            // chosen by the part's type; a type with no formula keeps the
                            // description it already had.
                            LongDescriptionFormula format = CatalogLDPartFamilyFormulas[0].FindFormulaForPartType(
                              SFO.PartsRepository, specPart.PartType);

                            if (format != null)
                            {
                                string strFormatResult = format.Execute(specPart);
                                specPart[HelperUtils.PartFamilyLongDesc] = strFormatResult;
                            }
                        }

                        if (CatalogLDPartSizeFormulas != null && CatalogLDPartSizeFormulas.Count > 0)
                        {
                            LongDescriptionFormula format = CatalogLDPartSizeFormulas[0].FindFormulaForPartType(
                              SFO.PartsRepository, specPart.PartType);

                            if (format != null)
                            {
                                string strFormatResult = format.Execute(specPart);
                                specPart[HelperUtils.PartSizeLongDesc] = strFormatResult;
                            }
                        }

                        // because the part was modified lets mark it as modified.
                        bIsModified = true;

                        // Add the catalog file reference if the part is not a bolt length
                        if ((specPart.PartType != HelperUtils.StandardBoltLength) &&
                            (!SFO.CatalogFileReferences.Contains(specPart[HelperUtils.CatalogId].ToString())))
                        {
                            // A catalog reference is added once per catalog id, tied to
                            // CatalogPath; bolt lengths never add one.
                            SFO.CatalogFileReferences.Add(new EditorCatalogFileReference(specPart[HelperUtils.CatalogId].ToString(), CatalogPath));
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception in the override, description or reference step is reported,
                        // and the rest of that part's steps are skipped. The part stays in the
                        // spec, and the loop moves on to the next entry.
                        HelperUtils.PrintException(e, true);
                    }
                }
            }

            // Changes are accepted only if the spec auto-accepted before the call; otherwise they
            // stay pending for the caller to accept or discard.
            if (bOldAutoAccept)
            {
                Spec.AcceptChanges();
            }

            Spec.AutoAccept = bOldAutoAccept;

            if (bIsModified)
            {
                // SpecModified is only ever set here, never cleared, so an earlier modified state
                // survives a call that added nothing.
                SFO.SpecModified = true;
            }

            return bIsModified;
        }


        /// <summary>
        /// RemovePartsFromSpec
        /// </summary>
        /// <param name="SFO"></param>
        /// <param name="SpecParts"></param>
        public static void RemovePartsFromSpec(SpecFileObject SFO, List<PartsRepository.Part> SpecParts)
        {
            // Each part is removed in list order through RemovePartFromSpec, including its
            // use-priority cleanup.
            foreach (PartsRepository.Part part in SpecParts)
            {
                RemovePartFromSpec(SFO, part);
            }
        }

        /// <summary>
        /// RemovePartFromSpec
        /// </summary>
        /// <param name="SFO"></param>
        /// <param name="SpecPart"></param>
        public static void RemovePartFromSpec(SpecFileObject SFO, PartsRepository.Part SpecPart)
        {
            if ((SFO == null) || (SpecPart == null))
            {
                return;
            }

            // Type, size and family are read before Delete, so the priority cleanup below works
            // from values taken while the part was still intact.
            PartUsePriorityCollection puCollection = SFO.PipePartSpecification.PartPriorities.PartUsePriorites;
            string partType = SpecPart.PartType;
            NominalDiameter PartSizeNominalDiameter = SpecPart.NominalDiameter;
            string PartFamilyID = SpecPart.PartFamilyID;
            SpecPart.Delete();

            // Only the priority entry for this part type and size is touched; other sizes of the
            // same family keep their references.
            if (puCollection.Contains(partType, PartSizeNominalDiameter))
            {
                //update part use priority for spec only (port family is predicated by class name, end type and size). Build again by click preview.
                PartTypeUsePriority partTypeUsePriority = puCollection[partType, PartSizeNominalDiameter];
                // Matching references are gathered first and removed afterwards, so
                // PartFamilyUseOrder is not changed while it is being enumerated.
                List<SpecPartReference> specRefsRemoved = new List<SpecPartReference>();
                foreach (SpecPartReference specRef in partTypeUsePriority.PartFamilyUseOrder)
                {
                    if (specRef.PartFamilyId == PartFamilyID)
                    {
                        specRefsRemoved.Add(specRef);
                    }
                }

                foreach (SpecPartReference specRef in specRefsRemoved)
                {
                    partTypeUsePriority.PartFamilyUseOrder.Remove(specRef);
                }
            }
        }

        /// <summary>
        /// GetTransferPartsFromQueryResult
        /// </summary>
        /// <param name="res"></param>
        /// <param name="PR"></param>
        /// <returns></returns>
        private static ArrayList GetTransferPartsFromQueryResult(PartQueryResults res, PartsRepository.PartsRepository PR)
        {
            // Wraps each queried part in PartTransferData. Non-catalog parts are flagged false. A
            // valve body gets one entry per in-range actuator, or one with a null actuator. A bolt
            // set is followed by the standard bolt lengths that fit it. boltstds remembers which
            // bolt length lookups were already made, so each set of lengths is added once per
            // result. Any exception stops reading and returns what was gathered so far.
            ArrayList Parts = new ArrayList();
            ArrayList boltstds = new ArrayList();
            try
            {
                PartsRepository.Part part;
                while ((part = res.NextPart()) != null)
                {
                    var cpart = part as CatalogPart;
                    if (cpart == null)
                    {
                        Parts.Add(new PartTransferData(part, false));
                        continue;
                    }

                    if (String.Compare(cpart.PartType, HelperUtils.ValveBody, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        ValveActuatorMapEntry[] actuatorEntries = PR.SelectValveActuatorMapEntries((Guid)cpart["PartFamilyId"]);
                        List<Guid> actuatorPartIds = new List<Guid>();
                        foreach (ValveActuatorMapEntry entry in actuatorEntries)
                        {
                            // The two nested checks make the actuator's size range inclusive at
                            // both ends, as in GetValveActuatorPartFromBody.
                            if ((cpart.NominalDiameter.CompareTo(entry.NdFrom)) >= 0)
                            {
                                if ((cpart.NominalDiameter.CompareTo(entry.NdTo)) <= 0)
                                {
                                    actuatorPartIds.Add(entry.ActuatorSizeRecordId);
                                }
                            }
                        }

                        PartsRepository.Catalog.CatalogPart actuatorPart = null;
                        if (actuatorPartIds.Count > 0)
                        {
                            foreach (var sActuatorId in actuatorPartIds)
                            {
                                actuatorPart = PR.FindPart(sActuatorId.ToString()) as PartsRepository.Catalog.CatalogPart;
                                Parts.Add(new PartTransferData(cpart, actuatorPart, true));
                            }
                        }
                        else
                        {
                            // A body with no fitting actuator is still transferred, paired with a
                            // null actuator.
                            Parts.Add(new PartTransferData(cpart, actuatorPart, true));
                        }
                    }
                    else if (String.Compare(cpart.PartType, HelperUtils.BoltSet, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        Parts.Add(new PartTransferData(cpart, true));

                        PnPRow[] boltlen = null;
                        string bsize = cpart["BoltSize"].SafeToString();
                        string standard = string.Empty;
                        try
                        {
                            standard = (string)cpart["BoltCompatibleStd"];
                        }
                        catch (InvalidCastException)
                        {
                            standard = string.Empty;
                        }


                        // Bolt lengths are looked up from the most specific key to the broadest:
                        // "standard|size", then "|size" for any standard, then "|" for all
                        // lengths. Each key is tried at most once per result. Example: two bolt
                        // sets with the same standard and size; the first adds the lengths, and
                        // the second finds its key already recorded, leaves boltlen null and adds
                        // none.
                        bool doNeedGetWildcard = false;
                        string bolt = string.Format("{0}|{1}", standard, bsize);
                        if (!boltstds.Contains(bolt))
                        {
                            // With an empty standard no exact lookup is made, so boltlen stays
                            // null and the size-only lookup is tried next.
                            if (!string.IsNullOrEmpty(standard))
                            {
                                boltlen = PR.SelectStandardBoltLengthEntry(standard, bsize);
                            }

                            boltstds.Add(bolt);
                            if (boltlen == null || boltlen.Length == 0)
                            {
                                doNeedGetWildcard = true;
                            }
                        }

                        // When "|size" was already tried by an earlier set, doNeedGetWildcard
                        // stays true and control falls through to the all-lengths key.
                        bolt = $"|{bsize}";
                        if (doNeedGetWildcard && !boltstds.Contains(bolt))
                        {
                            boltlen = PR.SelectStandardBoltLengthEntry(bsize);
                            boltstds.Add(bolt);
                            if (boltlen == null || boltlen.Length == 0)
                            {
                                doNeedGetWildcard = true;
                            }
                            else
                            {
                                doNeedGetWildcard = false;
                            }
                        }

                        bolt = $"|";
                        if (doNeedGetWildcard && !boltstds.Contains(bolt))
                        {
                            boltlen = PR.SelectStandardBoltLengthEntry();
                            boltstds.Add(bolt);
                        }

                        // Each row returned is turned into a catalog part through the repository
                        // and transferred right after its bolt set.
                        if (boltlen != null && boltlen.Length > 0)
                        {
                            CatalogPart stdBoltLength = null;
                            foreach (PnPRow row in boltlen)
                            {
                                stdBoltLength = PR.CreatePartFromRow(row) as CatalogPart;
                                Parts.Add(new PartTransferData(stdBoltLength, true));
                            }
                        }
                    }
                    else
                    {
                        Parts.Add(new PartTransferData(cpart, true));
                    }
                }
            }
            catch
            {
            }
            return Parts;
        }

        /// <summary>
        /// GetTransferPartsFromPnPIds
        /// </summary>
        /// <param name="PnPIds"></param>
        /// <param name="PR"></param>
        /// <returns></returns>
        public static ArrayList GetTransferPartsFromPnPIds(PnPRowIdArray PnPIds, PartsRepository.PartsRepository PR)
        {
            // A null repository or an empty or null id list returns an empty list without
            // querying.
            ArrayList Parts = null;

            if ((PR == null) || (PnPIds == null) || (PnPIds.Count == 0))
            {
                return new ArrayList();
            }

            // The query results are disposed when the using block ends, after conversion has read
            // every part.
            var res = PR.SelectParts(HelperUtils.EngineeringItems, null, PnPIds, null);
            using (res)
            {
                Parts = GetTransferPartsFromQueryResult(res, PR);
            }

            return Parts;
        }

        /// <summary>
        /// GetTransferPartsByQuery
        /// </summary>
        /// <param name="partType"></param>
        /// <param name="filter"></param>
        /// <param name="portfilter"></param>
        /// <param name="PR"></param>
        /// <returns></returns>
        public static ArrayList GetTransferPartsByQuery(string partType, string filter, string portfilter, PartsRepository.PartsRepository PR)
        {
            // With a port filter, the filtered query runs first and only collects the ids of the
            // parts it finds. A second query, restricted to those ids and without the port filter,
            // then feeds the conversion. A port filter that matches nothing yields an empty id
            // array, not null.
            PnPRowIdArray portFilterIds = null;
            if (!string.IsNullOrEmpty(portfilter))
            {
                portFilterIds = new PnPRowIdArray();

                PartQueryResults initialQuery = PR.SelectParts(partType, filter, portfilter, null, null);
                var part = initialQuery.NextPart();
                while (part != null)
                {
                    portFilterIds.AddLast(part.PartId);
                    part = initialQuery.NextPart();
                }
                initialQuery.Dispose();
            }

            // Without a port filter, portFilterIds is still null here, and the query is limited by
            // filter alone.
            var res = PR.SelectParts(partType, filter, portFilterIds, null);

            ArrayList Parts = null;
            using (res)
            {
                Parts = GetTransferPartsFromQueryResult(res, PR);
            }
            return Parts;
        }
        /// <summary>
        /// GetSelectedPartsByFamilyGuid
        /// </summary>
        /// <param name="CatalogPartRows"></param>
        /// <param name="PR"></param>
        /// <returns></returns>
        public static List<PartsRepository.Part> GetSelectedPartsByFamilyGuid(ArrayList CatalogPartRows, PartsRepository.PartsRepository PR)
        {
            // Expands the rows to part ids and loads each part with FindPart; ids that find no
            // part are skipped. Any exception returns the parts collected so far.
            List<PartsRepository.Part> Parts = new List<PartsRepository.Part>();
            try
            {
                PnPRowIdArray PnPIds = GetSelectedPartIdsByFamilyGuid(CatalogPartRows, PR);
                if (PnPIds == null)
                {
                    return Parts;
                }

                int iCount = PnPIds.Count;
                if (iCount == 0)
                {
                    return Parts;
                }

                foreach (int partId in PnPIds)
                {
                    var db = PR.Database;
                    var part = PR.FindPart(partId);
                    if (part != null)
                    {
                        Parts.Add(part);
                    }
                }
            }
            catch
            {
            }
            return Parts;
        }

        public static bool GetPartGeomertyImage(Part part, ref Bitmap PreviewImage, ref Bitmap SizeImage)
        {
            // Returns true once a PnP3dACPAdapter for the geometry domain is found and both images
            // were requested; either image may still be null. An empty domain, no content manager,
            // or another kind of adapter leaves both images unchanged and returns false.
            bool bResult = false;
            if (null != part)
            {
                PartGeometry partgeometry = part.Geometry;
                if (null != partgeometry)
                {
                    string domain = partgeometry.Domain;
                    if (string.IsNullOrEmpty(domain))
                    {
                        return bResult;
                    }
                    PnP3dContentManager pm = PnP3dContentManager.getContentManager();
                    if (null != pm)
                    {
                        PnP3dACPAdapter cr = pm.findAdapterByContentDomain(domain) as PnP3dACPAdapter;

                        if (null != cr)
                        {
                            PreviewImage = cr.getPreviewImage(part);
                            // A valve with an ActuatorType value whose geometry name has no
                            // underscore gets its sizing image by name, with the last three
                            // characters replaced by "000". Example: "ABCDEFG123" becomes
                            // "ABCDEFG000". Such a name needs at least three characters.
                            if (part.PartType == HelperUtils.Valve && part.PropertyNames.Contains(HelperUtils.ActuatorType) && part[HelperUtils.ActuatorType] != null)
                            {
                                string geoName =part.Geometry.Name;

                                if (geoName.Contains("_"))
                                {
                                    SizeImage = cr.getSizingImage(part);
                                }
                                else
                                {
                                    string actuatorGeoName = geoName.Substring(0, geoName.Length - 3) + "000";

                                    SizeImage = cr.getSizingImage(actuatorGeoName);
                                }
                            }
                            else
                                SizeImage = cr.getSizingImage(part);
                            bResult = true;
                        }
                    }
                }
            }
            return bResult;
        }

        public static Bitmap GetPipingPartImage(Part part)
        {
            // Follows the same chain as GetPartGeomertyImage, but any adapter type is accepted and
            // only the preview is returned; a break anywhere in the chain returns null.
            if (part == null)
            {
                return null;
            }

            PartGeometry partgeometry = part.Geometry;
            if (partgeometry == null)
            {
                return null;
            }

            string domain = partgeometry.Domain;
            if (string.IsNullOrEmpty(domain))
            {
                return null;
            }

            PnP3dContentManager pm = PnP3dContentManager.getContentManager();
            if (pm == null)
            {
                return null;
            }
            PnP3dContentAdapter cr = pm.findAdapterByContentDomain(domain);
            if (cr == null)
            {
                return null;
            }

            // Retrieve the preview image
            return cr.getPreviewImage(part);
        }

        /// <summary>
        /// GetSelectedPartIds
        /// </summary>
        /// <param name="mCatalogPartRows"></param>
        /// <param name="PR"></param>
        /// <returns></returns>
        public static PnPRowIdArray GetSelectedPartIds(ArrayList CatalogPartRows, PartsRepository.PartsRepository PR)
        {
            // Gathers the MatchedRowIds of normal rows that are CatalogPartRowGeneral, in row
            // order; special rows, rows of other types, and rows without matches add nothing. Any
            // exception returns the ids gathered so far.
            PnPRowIdArray PnPIds = new PnPRowIdArray();

            try
            {
                if ((CatalogPartRows == null) || (PR == null))
                {
                    return PnPIds;
                }

                foreach (CatalogPartRow Row in CatalogPartRows)
                {
                    if (Row.SpecialRowType == SpecialRowType.NORMAL)
                    {
                        CatalogPartRowGeneral gRow = Row as CatalogPartRowGeneral;
                        if (gRow == null)
                        {
                            continue;
                        }

                        if (gRow.MatchedRowIds == null)
                        {
                            continue;
                        }

                        if (gRow.MatchedRowIds.Count == 0)
                        {
                            continue;
                        }

                        foreach (int rowId in (Row as CatalogPartRowGeneral).MatchedRowIds)
                        {
                            PnPIds.AddLast(rowId);
                        }
                    }
                }
            }
            catch
            {
            }
            return PnPIds;
        }

        /// <summary>
        /// GetSelectedPartIdsByFamilyGuid
        /// </summary>
        /// <param name="CatalogPartRows"></param>
        /// <param name="PR"></param>
        /// <returns></returns>
        public static PnPRowIdArray GetSelectedPartIdsByFamilyGuid(ArrayList CatalogPartRows, PartsRepository.PartsRepository PR)
        {
            // A normal row that has a Quantity column is a grouped family row and expands to every
            // part of that family in its class table. Any other normal row adds its own row id.
            // Any exception returns the ids gathered so far.
            PnPRowIdArray PnPIds = new PnPRowIdArray();

            try
            {
                if ((CatalogPartRows == null) || (PR == null))
                {
                    return PnPIds;
                }

                foreach (CatalogPartRow Row in CatalogPartRows)
                {
                    if (Row.SpecialRowType == SpecialRowType.NORMAL)
                    {
                        string className;
                        // Quantity is one of the columns GetGroupCatalogPartsListProperties adds,
                        // which is how grouped rows are told apart here.
                        if (Row.Contains(HelperUtils.Quantity))
                        {
                            className = Row.PropertyValueAsString(HelperUtils.PnPClassName);
                            if (!String.IsNullOrEmpty(className))
                            {
                                PartQueryResults res = PR.SelectPartsByFamilyGuid(className, Row.PropertyValueAsString("PartFamilyId"));
                                using (res)
                                {
                                    PartsRepository.Part part;
                                    while ((part = res.NextPart()) != null)
                                    {
                                        PnPIds.AddLast(part.PartId);
                                    }
                                }
                            }
                        }
                        else
                        {
                            PnPIds.AddLast(Row.RowId());
                        }
                    }
                }
            }
            catch
            {
            }
            return PnPIds;
        }

        /// <summary>
        /// FetchSelectedParts
        /// </summary>
        /// <param name="ClassName"></param>
        /// <param name="PartFamilyId"></param>
        /// <param name="PR"></param>
        /// <returns></returns>
        public static ArrayList FetchSelectedParts(string ClassName, string PartFamilyId, PartsRepository.PartsRepository PR)
        {
            // Returns every part of the family in the class table, in query order.
            ArrayList parts = new ArrayList();
            PartQueryResults res = PR.SelectPartsByFamilyGuid(ClassName, PartFamilyId);
            PartsRepository.Part part;
            while ((part = res.NextPart()) != null)
            {
                parts.Add(part);
            }
            return parts;
        }

        /// <summary>
        /// Returns the first matching part, or null, and disposes the results right after reading
        /// it.
        /// </summary>
        public static Part GetSinglePart(PartsRepository.PartsRepository PR, string partType, string filter)
        {
            Part single = null;

            var res = PR.SelectParts(partType, filter);
            single = res.NextPart();

            res.Dispose();

            return single;
        }

        /// <summary>
        /// GetSelectedPartFamilyIds
        /// </summary>
        /// <param name="mCatalogPartRows"></param>
        /// <returns></returns>
        public static List<PartFamilyIdDesc> GetSelectedPartFamilyIds(CatalogFileObject cfo, ArrayList catRows, bool bGroup = true)
        {
            // Returns one entry per distinct family id, ignoring case, in row order; a null file
            // object gives null and null rows give an empty list. Grouped entries carry the family
            // long description. Ungrouped entries carry the size long description instead, plus
            // the size record guid when FindPart resolves the row.
            if (cfo == null)
            {
                return null;
            }
            // Only the keys of dic matter, as a case-insensitive record of family ids already
            // seen; the stored false is never read.
            Dictionary<string, bool> dic = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            List<PartFamilyIdDesc> partFamilyIds = new List<PartFamilyIdDesc>();
            if (catRows == null)
            {
                return partFamilyIds;
            }

            foreach (CatalogPartRow Row in catRows)
            {
                if (Row.SpecialRowType == SpecialRowType.NORMAL)
                {
                    string idValue = Row.PropertyValueAsString(HelperUtils.PartFamilyId);
                    if (!string.IsNullOrEmpty(idValue) && !dic.ContainsKey(idValue))
                    {
                        string descr = Row.PropertyValueAsString(HelperUtils.PartFamilyLongDesc);
                        dic[idValue] = false;
                        PartFamilyIdDesc pfd = new PartFamilyIdDesc(idValue, descr, Row.ClassName());
                        pfd.IsGroup = bGroup;
                        if (!bGroup)
                        {
                            descr = Row.PropertyValueAsString(HelperUtils.PartSizeLongDesc);
                            pfd.LongDescription = descr;
                            PartsRepository.Part part = cfo.PartsRepository?.FindPart(Row.RowId());
                            if (part != null)
                            {
                                pfd.SizeRecordId = part.PartGuid;
                            }
                        }
                        partFamilyIds.Add(pfd);
                    }
                }
            }
            return partFamilyIds;
        }

        /// <summary>
        /// GetSelectedClassNames
        /// </summary>
        /// <param name="CatalogPartRows"></param>
        /// <returns></returns>
        public static StringCollection GetSelectedClassNames(ArrayList CatalogPartRows)
        {
            // Distinct class names of normal rows, compared case-sensitively by
            // StringCollection.Contains, in the order they first appear. Any exception returns the
            // names gathered so far.
            StringCollection classNames = new StringCollection();
            try
            {
                if (CatalogPartRows == null)
                {
                    return classNames;
                }

                foreach (CatalogPartRow Row in CatalogPartRows)
                {
                    if (Row.SpecialRowType == SpecialRowType.NORMAL)
                    {
                        string className = Row.ClassName();
                        if (!classNames.Contains(className))
                        {
                            classNames.Add(className);
                        }
                    }
                }
            }
            catch
            {
            }
            return classNames;
        }

        /// <summary>
        /// GetRecentFiles
        /// </summary>
        /// <param name="bIsSpec"></param>
        /// <param name="Names"></param>
        /// <param name="Files"></param>
        public static void GetRecentFiles(bool bIsSpec, ref StringCollection Names, ref StringCollection Files)
        {
            // Reads the welcome-screen settings from XML on every call and hands back either the
            // spec lists or the catalog lists through the ref parameters.
            WelcomeScreenSettings welcomeSettings = new WelcomeScreenSettings();
            XmlIO_Helper.ReadWelcomeScreenUserSettingsXML(ref welcomeSettings);
            if (bIsSpec)
            {
                Names = welcomeSettings.RecentSpecNames;
                Files = welcomeSettings.RecentSpecFiles;
            }
            else
            {
                Names = welcomeSettings.RecentCatalogNames;
                Files = welcomeSettings.RecentCatalogFiles;
            }
        }

        /// <summary>
        /// AddRecentFile
        /// </summary>
        /// <param name="bIsSpec"></param>
        /// <param name="Name"></param>
        /// <param name="File"></param>
        public static void AddRecentFile(bool bIsSpec, string Name, string File)
        {
            // Reads the whole settings file, adds the entry and writes the whole file back, so the
            // file holds the merged result.
            WelcomeScreenSettings welcomeSettings = new WelcomeScreenSettings();
            XmlIO_Helper.ReadWelcomeScreenUserSettingsXML(ref welcomeSettings);
            if (bIsSpec)
            {
                welcomeSettings.AddRecentSpecFile(Name, File);
            }
            else
            {
                welcomeSettings.AddRecentCatalogFile(Name, File);
            }

            XmlIO_Helper.WriteWelcomeScreenUserSettingsXML(welcomeSettings);
        }

        /// <summary>
        /// RemoveRecentFile
        /// </summary>
        /// <param name="bIsSpec"></param>
        /// <param name="FilePath"></param>
        public static void RemoveRecentFile(bool bIsSpec, string FilePath)
        {
            WelcomeScreenSettings welcomeSettings = new WelcomeScreenSettings();
            XmlIO_Helper.ReadWelcomeScreenUserSettingsXML(ref welcomeSettings);
            // Removal runs through the same read, change and write cycle as AddRecentFile.
            welcomeSettings.RemoveRecentFile(bIsSpec, FilePath);
            XmlIO_Helper.WriteWelcomeScreenUserSettingsXML(welcomeSettings);
        }

        /// <summary>
        /// ShowWelcomeScreen
        /// </summary>
        /// <returns></returns>
        public static bool ShowWelcomeScreen()
        {
            WelcomeScreenSettings welcomeSettings = new WelcomeScreenSettings();
            XmlIO_Helper.ReadWelcomeScreenUserSettingsXML(ref welcomeSettings);
            // The welcome screen shows unless the user chose not to see it again.
            return !welcomeSettings.DoNotShow;
        }

        /// <summary>
        /// ShowPartsRemoveWarning
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool ShowPartsRemoveWarning(string fileName, Window window, bool isSpec = false)
        {
            // Shows the remove-parts task dialog loaded from the assembly's XAML resources,
            // choosing the spec or catalog variant. A custom button with id 1001 is added, and
            // only choosing it returns true. An empty file name returns false without showing
            // anything.
            const int RemoveButtonId = 1001;

            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            // The dialog key picks the spec or catalog variant defined in Res_TaskDialogs.xaml
            // within this assembly.
            Autodesk.Windows.TaskDialog customTaskDialog = Autodesk.Windows.TaskDialog.CreateFromFile(new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resources/Res_TaskDialogs.xaml", UriKind.Relative), isSpec ? "SpecEditor.RemoveParts" : "CatalogEditor.RemoveParts", null);

            if (isSpec)
            {
                customTaskDialog.MainInstruction = string.Format(Resources.IDS_Remove_Spec_Part_Warning, fileName);
            }
            else
            {
                customTaskDialog.MainInstruction = string.Format(Resources.IDS_Remove_Catalog_Part_Warning, fileName);
            }
           
            TaskDialogButton taskDialogButton = new TaskDialogButton();
            taskDialogButton.ButtonId = RemoveButtonId;
            if (isSpec)
            {
                // "\n" is the third format argument, so the resource text can put a line break
                // inside the button caption.
                taskDialogButton.ButtonText = string.Format(Resources.IDS_RemoveParts_Button_Text, Resources.IDS_Spec, "\n");
            }

            else
            {
                taskDialogButton.ButtonText = string.Format(Resources.IDS_RemoveParts_Button_Text, Resources.IDS_Catalog, "\n");
            }


            customTaskDialog.Buttons.Add(taskDialogButton);
            int iResult;
            if (window == null)
            {
                iResult = customTaskDialog.Show();
            }
            else
            {
                // With a window, its native handle makes it the dialog's owner; without one, the
                // dialog is shown unowned.
                iResult = customTaskDialog.Show(new WindowInteropHelper(window).Handle);
            }

            if (iResult != RemoveButtonId)
            {
                return false;
            }

            return true;
        }

        public static void SaveTaskDialogSettings(string text)
        {
            // Replaces the task dialog settings file under the editor's local app folder;
            // LoadTaskDialogSettings reads the same file name.
            var dir = HelperUtils.GetSpecEditorLocalAppPath();
            string settingPath = Path.Combine(dir, "SpecsAndCatalogsEditor_TaskDialogSettings.xml");
            if (File.Exists(settingPath))
            {
                File.Delete(settingPath);
            }
            File.WriteAllText(settingPath, text);
        }

        public static void LoadTaskDialogSettings()
        {
            var dir = HelperUtils.GetSpecEditorLocalAppPath();
            string settingPath = Path.Combine(dir, "SpecsAndCatalogsEditor_TaskDialogSettings.xml");
            // When the file does not exist, the hideable-dialog settings are left as they are.
            if (File.Exists(settingPath))
            {
                using (StreamReader reader = new StreamReader(settingPath))
                {
                    string text = reader.ReadToEnd();
                    Autodesk.Windows.TaskDialog.HideableDialogSettingsDictionary.Load(text);
                    reader.Close();
                }

            }
        }

        /// <summary>
        /// FromString
        /// </summary>
        /// <param name="strDisplay"></param>
        /// <returns></returns>
        public static NominalDiameter FromString(string strDisplay)
        {
            // First tries the library parser. If that gives no units, accepts a number followed by
            // a lowercase "in" suffix, read in the current culture. Example: "2in" gives
            // NominalDiameter(2.0), while "2IN" or "2mm" give an empty NominalDiameter.
            var stretchND = NominalDiameter.FromDisplayString(null, strDisplay);
            if (!String.IsNullOrEmpty(stretchND.Units))
            {
                return stretchND;
            }

            if (!strDisplay.EndsWith("in", StringComparison.Ordinal))
            {
                return new NominalDiameter();
            }

            // Only the last two characters are cut off, so a space before "in" remains;
            // double.TryParse allows trailing white space by default.
            var strImperialValue = strDisplay.Substring(0, strDisplay.Length - 2);
            double imperalValue;
            if (!double.TryParse(strImperialValue, out imperalValue))
            {
                return new NominalDiameter();
            }

            return new NominalDiameter(imperalValue);
        }

        /// <summary>
        /// GetPropertyDisplayName
        /// </summary>
        /// <param name="PR"></param>
        /// <param name="PropertyName"></param>
        /// <returns></returns>
        public static string GetPropertyDisplayName(PartsRepository.PartsRepository PR, string PropertyName)
        {
            // Property display names default to the EngineeringItems class.
            return GetPropertyDisplayName(PR, HelperUtils.EngineeringItems, PropertyName);
        }

        /// <summary>
        /// GetPropertyDisplayName
        /// </summary>
        /// <param name="PR"></param>
        /// <param name="ClassName"></param>
        /// <param name="PropertyName"></param>
        /// <returns></returns>
        public static string GetPropertyDisplayName(PartsRepository.PartsRepository PR, string ClassName, string PropertyName)
        {
            // Looks for a part property first, then a port property, then the DefaultOperator
            // pseudo-property. Any other name, or a null repository, returns the name unchanged.
            if (PR == null)
            {
                return PropertyName;
            }

            PartProperty p = null;

            p = PR.GetPartProperty(ClassName, PropertyName, false);
            if (p != null)
            {
                return p.DisplayName;
            }

            p = PR.GetPortProperty(ClassName, PropertyName);
            if (p != null)
            {
                return p.DisplayName;
            }

            // need a display name for these to show up correctly even though they are not a real property
            if (String.Compare(PropertyName, HelperUtils.DefaultOperator, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.IDS_PROPERTY_DEFAULTOPERATOR;
            }

            return PropertyName;
        }

        /// <summary>
        /// GetSystemProperties
        /// </summary>
        /// <param name="PR"></param>
        /// <param name="PropertyNames"></param>
        /// <param name="PropertyDisplayNames"></param>
        public static void GetSystemProperties(PartsRepository.PartsRepository PR, ref StringCollection PropertyNames, ref StringCollection PropertyDisplayNames)
        {
            // Appends the id, family id and class name to both collections, with display names
            // equal to the names. Nothing is deduplicated, so calling twice adds duplicates.
            if ((null == PropertyNames) || (null == PropertyDisplayNames))
            {
                return;
            }

            if (PR == null)
            {
                return;
            }

            PropertyNames.Add(PnPDatabase.PnPID);
            PropertyNames.Add("PartFamilyId");
            PropertyNames.Add(HelperUtils.PnPClassName);

            PropertyDisplayNames.Add(PnPDatabase.PnPID);
            PropertyDisplayNames.Add("PartFamilyId");
            PropertyDisplayNames.Add(HelperUtils.PnPClassName);
        }

        public static void GetExpandCatalogPartsListProperties(Dictionary<FilterType, string> FilterDict, ref StringCollection PropertyNames,
            ref StringCollection PortPropertyNames, CatalogFileObject CFO)
        {
            // FilterDict and CFO are not read. PropertyNames receives fixed columns without any
            // duplicate check, while PortPropertyNames only gains port names it does not already
            // hold.
            if (null == PropertyNames)
            {
                return;
            }
            PropertyNames.Add(PnPDatabase.PnPID);
            PropertyNames.Add(HelperUtils.PartFamilyId);
            PropertyNames.Add(HelperUtils.PartCategory);
            PropertyNames.Add(HelperUtils.PnPClassName);
            PropertyNames.Add(HelperUtils.Size);
            PropertyNames.Add(HelperUtils.PartFamilyLongDesc);
            PropertyNames.Add(HelperUtils.PartSizeLongDesc);
            PropertyNames.Add(HelperUtils.IndustryStd);
            PropertyNames.Add(HelperUtils.Material);
            PropertyNames.Add(HelperUtils.MaterialCode);
            var portPropertyList = GetPortProperties();
            foreach (var portproperty in portPropertyList)
            {
                if (!PortPropertyNames.Contains(portproperty))
                {
                   PortPropertyNames.Add(portproperty);
                }
            };
        }

        /// <summary>
        /// A new collection is built on every call, so callers may change it freely. Its Contains
        /// is case-sensitive, which is how AddCatalogPartsToSpec sends overrides to ports.
        /// </summary>
        public static StringCollection GetPortProperties()
        {
            return new StringCollection()
            {
                        HelperUtils.PortName,HelperUtils.NominalDiameter,HelperUtils.NominalUnit,HelperUtils.OuterDiameter,HelperUtils.WallThickness,
                        HelperUtils.EngagementLength,HelperUtils.FlangeThickness,HelperUtils.EndType,HelperUtils.FlangeStd,
                        HelperUtils.GasketStd,HelperUtils.Facing,HelperUtils.PressureClass,HelperUtils.Schedule
            };
        }

        /// <summary>
        /// GetGroupCatalogPartsListProperties
        /// </summary>
        /// <param name="FilterDict"></param>
        /// <param name="PropertyNames"></param>
        /// <param name="PortPropertyNames"></param>
        /// <param name="CFO"></param>
        public static void GetGroupCatalogPartsListProperties(Dictionary<FilterType, string> FilterDict, ref StringCollection PropertyNames,
            ref StringCollection PortPropertyNames, CatalogFileObject CFO)
        {
            // Columns for the grouped, per-family catalog list. The Valves category adds
            // DefaultOperator, and Quantity is what GetSelectedPartIdsByFamilyGuid uses to
            // recognise grouped rows. Port names are appended without a duplicate check.
            if (null == PropertyNames)
            {
                return;
            }
            PropertyNames.Add(HelperUtils.PartFamilyId);
            PropertyNames.Add(HelperUtils.PartCategory);
            PropertyNames.Add(HelperUtils.PnPClassName);

            // TryGetValue is used after ContainsKey, so value is always the stored category here.
            if (FilterDict != null && FilterDict.ContainsKey(FilterType.PartCategory))
            {
                string value = string.Empty;
                FilterDict.TryGetValue(FilterType.PartCategory, out value);
                if (value == HelperUtils.Valves)
                {
                    PropertyNames.Add(HelperUtils.DefaultOperator);
                }
            }
            PropertyNames.Add(HelperUtils.Quantity);
            PropertyNames.Add(HelperUtils.PartFamilyLongDesc);
            PropertyNames.Add(HelperUtils.ShortDescription);
            PropertyNames.Add(HelperUtils.Material);
            PropertyNames.Add(HelperUtils.MaterialCode);
            PropertyNames.Add(HelperUtils.DesignStd);
            PropertyNames.Add(HelperUtils.DesignPressureFactor);
            PropertyNames.Add(HelperUtils.Manufacturer);

            PortPropertyNames.Add(HelperUtils.PortName);
            PortPropertyNames.Add(HelperUtils.NominalUnit);
            PortPropertyNames.Add(HelperUtils.EndType);
            PortPropertyNames.Add(HelperUtils.FlangeStd);
            PortPropertyNames.Add(HelperUtils.GasketStd);
            PortPropertyNames.Add(HelperUtils.Facing);
            PortPropertyNames.Add(HelperUtils.PressureClass);
            PortPropertyNames.Add(HelperUtils.Schedule);
        }

        /// <summary>
        /// GetWallThicknessPreviewListProperties
        /// </summary>
        /// <param name="SFO"></param>
        /// <param name="PropertyNames"></param>
        public static void GetWallThicknessPreviewListProperties(SpecFileObject SFO, ref StringCollection PropertyNames)
        {
            // The columns of the wall thickness preview list; nothing is added when either
            // argument is null.
            if ((null == SFO) || (null == PropertyNames))
            {
                return;
            }

            PropertyNames.Add(PnPDatabase.PnPID);
            PropertyNames.Add("PartFamilyId");
            PropertyNames.Add(HelperUtils.Size);
            PropertyNames.Add(HelperUtils.PartSizeLongDesc);
            PropertyNames.Add(HelperUtils.DesignStd);
            PropertyNames.Add(HelperUtils.PartFamilyLongDesc);
            PropertyNames.Add(HelperUtils.Material);
        }

        /// <summary>
        /// GetWallThicknessPortListProperties
        /// </summary>
        /// <param name="SFO"></param>
        /// <param name="PropertyNames"></param>
        public static void GetWallThicknessPortListProperties(SpecFileObject SFO, ref StringCollection PropertyNames)
        {

            // SFO is not read; only the collection is filled.
            if (null == PropertyNames)
            {
                return;
            }

            PropertyNames.Add(HelperUtils.NominalDiameter);
            PropertyNames.Add(HelperUtils.WallThickness);
            PropertyNames.Add(HelperUtils.PressureClass);
            PropertyNames.Add(HelperUtils.Schedule);
        }

        /// <summary>
        /// Get All Branch Cell Text for Tooltip
        /// </summary>
        /// <param name="textCollection"></param>
        /// <returns></returns>
        public static string GetAllBranchCellText(StringCollection textCollection)
        {
            // Joins the texts with commas for a tooltip. TrimEnd removes every trailing comma,
            // including any that ended the last text. Example: ["A", "B"] gives "A,B"; an empty
            // collection gives "".
            string allString = string.Empty;
            for (int i = 0; i < textCollection.Count; i++)
            {
                allString += textCollection[i] + ",";
            }

            allString = allString.TrimEnd(new[] { ',' });

            return allString;
        }

        /// <summary>
        /// FormatBranchCellText
        /// </summary>
        /// <param name="displayStyle"></param>
        /// <param name="textCollection"></param>
        /// <returns></returns>
        public static string FormatBranchCellText(DisplayBranchCellsStyle displayStyle, StringCollection textCollection)
        {
            // ALL shows up to three texts, one per line, and adds "..." when there are more.
            // IMPLIED shows the first text, with "..." when there are more. Example for ALL with
            // ["a","b","c","d"]: "a\nb\nc...". With ["a","b"]: "a\nb", because the last text gets
            // no newline.
            string retText = string.Empty;
            switch (displayStyle)
            {
                case DisplayBranchCellsStyle.ALL:
                    int last = textCollection.Count - 1;
                    for (int i = 0; i < textCollection.Count; i++)
                    {
                        if (i == 3)
                        {
                            retText += "...";
                            break;
                        }

                        // The third text, or the last one, is written without a newline, so the
                        // "..." or the end of the cell follows it directly.
                        if ((i == 2) || (i == last))
                        {
                            retText += textCollection[i];
                            continue;
                        }

                        retText += textCollection[i] + "\n";
                    }
                    break;
                case DisplayBranchCellsStyle.IMPLIED:
                    if (textCollection.Count == 1)
                    {
                        retText = textCollection[0];
                    }
                    else if (textCollection.Count > 1)
                    {
                        retText = textCollection[0] + "...";
                    }
                    break;
                default:
                    break;
            }

            return retText;
        }

        /// <summary>
        /// GetDefaultCatalogPath
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultCatalogPath()
        {
            // Catalogs, specs and content share the same content root path.
            return PnP3dContentConfig.getContentRootPath();
        }

        /// <summary>
        /// GetFileInfo
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static string GetFileInfo(string filepath)
        {
            // Two lines: the location and the file's last write time in the current culture's
            // format.
            string location = string.Format(Resources.IDS_FRMT_FILELOCATION, filepath);
            string lastSaved = string.Format(Resources.IDS_FRMT_LASTSAVED, File.GetLastWriteTime(filepath).ToString());
            return (location + "\n" + lastSaved);
        }

        /// <summary>
        /// GetDefaultCatalogPathForVersion
        /// </summary>
        /// <param name="originalVersion"> null or empty means current version</param>
        /// <returns></returns>
        public static StringCollection GetDefaultCatalogPathForVersion(string originalVersion)
        {
            // When the version argument names something other than the current content, its
            // bundled subfolder is listed first and the content root second. An empty or current
            // version lists only the root.
            StringCollection paths = new StringCollection();
            string actualPath = PnP3dContentConfig.getContentRootPath();

            if (!string.IsNullOrEmpty(originalVersion) && string.CompareOrdinal(ContentVersion.PLANTCURRENT, originalVersion) != 0)
            {
                // Look for any compatable bundled catalog files for the opened spec version
                paths.Add(Path.Combine(actualPath, ContentVersion.GetSubfolderNameForVersion(originalVersion)));
            }

            // Add the default catalog path
            paths.Add(actualPath);

            return paths;
        }
      

        /// <summary>
        /// GetDefaultSpecPath
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultSpecPath()
        {
            return PnP3dContentConfig.getContentRootPath();
        }

        public static string GetDefaultContentPath()
        {
            return PnP3dContentConfig.getContentRootPath();
        }

        public static StringCollection GetDefaultCatalogs(String origversion)
        {
            // Every catalog file found under each path, searched recursively, in path order.
            StringCollection paths = new StringCollection();

            foreach (string p in GetDefaultCatalogPathForVersion(origversion))
            {
                CollectCatalogsFromFolders(p, paths);
            }

            return paths;
        }

        public static string GetISOSymbolTypeValue(object parentvalue)
        {
            // Parses "NAME=VALUE" pairs separated by commas and returns the first TYPE value.
            // Pairs without exactly one "=" are skipped; names are case-sensitive and not trimmed.
            // Example: "TYPE=X,SKEY=Y" gives "X", while " TYPE=X" with a leading space matches
            // nothing.
            var isoValueArray = parentvalue.SafeToString().Split(',');
            foreach (var iso in isoValueArray)
            {
                var name_value = iso.Split('=');

                if (name_value.Length != 2)
                    continue;

                if (name_value[0] == "TYPE")
                {
                    return name_value[1];
                }
            }
            return string.Empty;
        }

        public static string GetISOSymbolSKEYValue(object parentvalue)
        {
            // Same parsing as GetISOSymbolTypeValue, returning the first SKEY value, or an empty
            // string when none is found.
            var isoValueArray = parentvalue.SafeToString().Split(',');
            foreach (var iso in isoValueArray)
            {
                var name_value = iso.Split('=');

                if (name_value.Length != 2)
                    continue;

                if (name_value[0] == "SKEY")
                {
                    return name_value[1];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// CreateCatalogSupportFolder
        /// </summary>
        /// <param name="ExistingCatalogName"></param>
        /// <param name="NewCatalogName"></param>
        /// <returns></returns>
        public static bool CreateCatalogSupportFolder(string ExistingCatalogName, string NewCatalogName)
        {
            // Puts the new support folder next to the existing catalog's support folder, or under
            // CatalogSupportFolders in the content root when that folder cannot be found. The
            // folder is named after the new catalog without its extension. Any exception returns
            // false.
            try
            {
                string sCatSupportFolPath = string.Empty;
                string sCatSupportParentFolPath = string.Empty;
                if (GetCatalogSupportDirectory(ExistingCatalogName, ref sCatSupportFolPath))
                {
                    sCatSupportParentFolPath = Directory.GetParent(sCatSupportFolPath).FullName;
                }
                else
                {
                    sCatSupportParentFolPath = Path.Combine(GetDefaultCatalogPath(), "CatalogSupportFolders");
                }

                // Directory.CreateDirectory does nothing when the folder already exists, so
                // repeating the call still returns true.
                Directory.CreateDirectory(Path.Combine(sCatSupportParentFolPath, Path.GetFileNameWithoutExtension(NewCatalogName)));
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// copyDirectory
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dst"></param>
        /// <returns></returns>
        public static bool copyDirectory(string src, string dst)
        {
            // Copies a folder tree recursively, overwriting files at the target. A source that
            // does not exist returns false, and any exception at this level returns false.
            if (!Directory.Exists(src))
            {
                return false;
            }

            try
            {
                // An empty dst fails this index and is caught, returning false; otherwise a
                // separator is appended so file names can be concatenated.
                if (dst[dst.Length - 1] != Path.DirectorySeparatorChar)
                {
                    dst += Path.DirectorySeparatorChar;
                }

                if (!Directory.Exists(dst))
                {
                    Directory.CreateDirectory(dst);
                }

                foreach (string file_or_dir in Directory.GetFileSystemEntries(src))
                {
                    if (Directory.Exists(file_or_dir))
                    {
                        copyDirectory(file_or_dir, dst + Path.GetFileName(file_or_dir));
                    }
                    else
                    {
                        File.Copy(file_or_dir, dst + Path.GetFileName(file_or_dir), true);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// CollectCatalogsFromFolders
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="catalogs"></param>
        private static void CollectCatalogsFromFolders(string folder, StringCollection catalogs)
        {
            // Depth-first search for catalog files. The wildcard narrows the candidates, and
            // IsCatalogFile keeps only accepted extensions. An exception, for example from an
            // inaccessible folder, ends the search of that folder silently, while results already
            // added are kept.
            if (!Directory.Exists(folder))
            {
                return;
            }

            try
            {
                string[] tmpCatalogs = Directory.GetFiles(folder, "*.?cat");
                foreach (string tmpCatalog in tmpCatalogs)
                {
                    if (IsCatalogFile(tmpCatalog))
                    {
                        catalogs.Add(tmpCatalog);
                    }
                }

                string[] tmpSubFolders = Directory.GetDirectories(folder);
                foreach (string tmpSubFolder in tmpSubFolders)
                {
                    CollectCatalogsFromFolders(tmpSubFolder, catalogs);
                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// GetLDStylesPath
        /// </summary>
        /// <returns></returns>
        public static string GetLDStylesPath()
        {
            try
            {
                // Returns an empty string when the registry value cannot be read.
                return RegUtils.GetHKLMAcadRegKeyValueString(@"SpecEditor", "LDStylesFolder");
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// GetSpecUpdateSettingsPath
        /// </summary>
        /// <returns></returns>
        public static string GetSpecUpdateSettingsPath()
        {
            try
            {
                // Like GetLDStylesPath, returns an empty string when the registry value cannot be
                // read.
                return RegUtils.GetHKLMAcadRegKeyValueString(@"SpecEditor", "SpecUpdateSettingsFolder");
            }
            catch
            {
            }

            return string.Empty;
        }


        /// <summary>
        /// GetSpecEditorUpdateSetting
        /// </summary>
        /// <returns></returns>
        public static SpecUpdateSettings GetSpecEditorUpdateSetting()
        {
            // Looks for the settings XML in the registry folder, or next to the application when
            // that folder is unset or does not exist. If the file is absent or fails to load, the
            // settings are built from the schema of the spec template, opened read-only through
            // OpenDatabase.
            string sSpecEditorSpecUpdateSettingsFileName = "SpecEditorSpecUpdateSettings.xml";
            string sDirPath = GetSpecUpdateSettingsPath();
            string sFilePath = null;

            if (string.IsNullOrEmpty(sDirPath) || !Directory.Exists(sDirPath))
            {
                sFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sSpecEditorSpecUpdateSettingsFileName);
            }
            else
            {
                sFilePath = Path.Combine(sDirPath, sSpecEditorSpecUpdateSettingsFileName);
            }

            SpecUpdateSettings spSpecUpdateSettings = null;
            if (File.Exists(sFilePath))
            {
                spSpecUpdateSettings = SpecUpdateSettings.LoadFromXml(sFilePath, SettingType.Output);
            }

            if (spSpecUpdateSettings == null)
            {
                spSpecUpdateSettings = SpecUpdateSettings.GetFromDBSchema(PartsRepository.PartsRepository.AttachedRepository(OpenDatabase(GetSpecTemplatePath()), false), SettingType.Output);
            }
            return spSpecUpdateSettings;
        }

        public static string GetSpecTemplatePath()
        {
            // Both template paths come from the vertical environment path in the local machine
            // registry.
            return Path.Combine(RegUtils.GetLocalMachineVerticalEnvPath(), "Pn3DSpecSchema.dcfx");
        }

        public static string GetCatalogTemplatePath()
        {
            return Path.Combine(RegUtils.GetLocalMachineVerticalEnvPath(), "Pn3DCatalogSchema.dcfx");
        }

        /// <summary>
        /// IsFileInAccessMode
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="FA"></param>
        /// <returns></returns>
        public static bool IsFileInAccessMode(string FileName, FileAccess FA)
        {
            // Tries to open the file with the requested access while letting others read and
            // write; an absent file or any exception from the open gives false. The stream is
            // closed at once, so the check holds no lock afterwards.
            if (!File.Exists(FileName))
            {
                return false;
            }

            bool bReturn = true;
            FileStream inputFileStream = null;
            try
            {
                inputFileStream = new System.IO.FileStream(FileName, System.IO.FileMode.Open, FA, FileShare.ReadWrite);
                if (inputFileStream != null)
                {
                    inputFileStream.Close();
                }
            }
            catch (Exception )
            {
                bReturn = false;
            }
            finally
            {
                if (inputFileStream != null)
                {
                    inputFileStream.Close();
                }
            }
            return bReturn;
        }

        /// <summary>
        /// IsCatalogFile
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static bool IsCatalogFile(string FileName)
        {
            // True for the compiled catalog data extension or ".acat", ignoring case; any
            // exception from the path call gives false.
            try
            {
                var ext = Path.GetExtension(FileName);
                bool bReturn = false;
                string sCompliedFile = string.Format(CultureInfo.InvariantCulture, ".{0}", PipePartCatalog.DataFileExtension);
                if (0 == string.Compare(ext, sCompliedFile, StringComparison.OrdinalIgnoreCase))
                {
                    bReturn = true;
                }

                if (0 == string.Compare(ext, ".acat", StringComparison.OrdinalIgnoreCase))
                {
                    bReturn = true;
                }

                return bReturn;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// IsSpecFile
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static bool IsSpecFile(string FileName)
        {
            try
            {
                var ext = Path.GetExtension(FileName);
                bool bReturn = false;
                // True only for the spec package extension, ignoring case.
                string sPspxFile = string.Format(CultureInfo.InvariantCulture, ".{0}", PipePartSpecification.PackageFileExtension);
                if (0 == string.Compare(ext, sPspxFile, StringComparison.OrdinalIgnoreCase))
                {
                    bReturn = true;
                }

                return bReturn;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// IsSpecFilePSPC
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static bool IsSpecFilePSPC(string FileName)
        {
            try
            {
                string ext = Path.GetExtension(FileName);
                bool bReturn = false;
                // True only for the spec data extension, ignoring case; ConvertPSPCtoPSPXext uses
                // this to decide whether to rename.
                string sObsolatedFile = string.Format(CultureInfo.InvariantCulture, ".{0}", PipePartSpecification.DataFileExtension);
                if (0 == string.Compare(ext, sObsolatedFile, StringComparison.OrdinalIgnoreCase))
                {
                    bReturn = true;
                }

                return bReturn;
            }
            catch
            {
                return false;
            }
        }



        /// <summary>
        /// IsFileReadOnly
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static bool IsFileReadOnly(string FileName)
        {
            // A file that does not exist is not read-only. Otherwise these checks run in turn: its
            // own read-only attribute, then the same path with the spec data extension, then for
            // catalogs whether both write opens fail, and for specs whether an already open spec
            // object reports read-only.
            if (File.Exists(FileName))
            {
                if ((File.GetAttributes(FileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    return true;
                }
            }
            else
            {
                return false;
            }

            // Path.ChangeExtension supplies the dot itself, so a data extension stored without one
            // still forms a valid file name.
            string sCompliedFile = Path.ChangeExtension(FileName, PipePartSpecification.DataFileExtension);
            if (File.Exists(sCompliedFile) && ((File.GetAttributes(sCompliedFile) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly))
            {
                return true;
            }

            if (IsCatalogFile(FileName))
            {
                // A catalog counts as read-only only if neither a read-write nor a write-only open
                // succeeds, such as when another process holds it.
                if (!IsFileInAccessMode(FileName, FileAccess.ReadWrite) && !IsFileInAccessMode(FileName, FileAccess.Write))
                {
                    return true;
                }
            }
            else if (IsSpecFile(FileName))
            {
                SpecFileObject SFO = null;
                // bother to do this only once if the spec file already exists
                SFO = SpecFileCollection.GetSpecFileObject(FileName);
                if (null != SFO && SFO.PipePartSpecification.IsReadOnly)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// IsNewFileNameValid
        /// </summary>
        /// <param name="NewFileName"></param>
        /// <returns></returns>
        public static bool IsNewFileNameValid(string NewFileName)
        {
            // Check if the input filepath is already open
            if (SpecFileCollection.Contains(NewFileName) ||
                CatalogFileCollection.Contains(NewFileName))
            {
                // A path already open as a spec or catalog is rejected with an error message box.
                System.Windows.MessageBox.Show(Properties.Resources.IDS_NEW_FILEALREADYOPEN, Properties.Resources.IDS_NEW_INVALID_FILE,
                    MessageBoxButton.OK, MessageBoxImage.Error);

                return false;
            }

            // Create the directory if it doesn't exist
            if (!Directory.Exists(Path.GetDirectoryName(NewFileName)))
            {
                // Creating the directory here means the new file can be saved at once; it happens
                // even though the file itself does not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(NewFileName));
            }

            return true;
        }

        /// <summary>
        /// ConvertPSPCtoPSPXext
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static string ConvertPSPCtoPSPXext(string FileName)
        {
            // A package-extension name comes back unchanged, a data-extension name comes back with
            // the package extension, and anything else gives an empty string. Any exception
            // returns the input unchanged.
            try
            {
                if (IsSpecFile(FileName))
                {
                    return FileName;
                }
                else if (!IsSpecFilePSPC(FileName))
                {
                    return string.Empty;
                }
                else
                {
                    // It is clear to convert from pspc to pspx according to supported file logic above
                    return Path.ChangeExtension(FileName, PipePartSpecification.PackageFileExtension);
                }
            }
            catch
            {
                return FileName;
            }
        }

        /// <summary>
        /// IsValidDINCatalog
        /// </summary>
        /// <param name="PR"></param>
        /// <returns></returns>
        public static bool IsValidDINCatalog(PartsRepository.PartsRepository PR)
        {
            // Treated as DIN only when the WallThicknessMap table has rows; a null repository or
            // database gives false.
            if (PR == null)
            {
                return false;
            }
            PnPDatabase db = PR.Database;
            if (db == null)
            {
                return false;
            }
            // Do the check for wall thickness map as DIN files always support this behaviour
            // Shouldn't really do a query here, since we have to hardcode the table name here
            // which will result in problems if the table changes in future releases.
            if (!db.Tables["WallThicknessMap"].HasRows)
            {
                return false;
            }

            return true;
        }

        public static void DisableMaxmizeAndMinimizBox(Window win)
        {
            // Clears the minimize and maximize bits from the window style, then calls SetWindowPos
            // with SWP_FRAMECHANGED so the frame is redrawn without moving or resizing. The window
            // must already have a native handle; before it is created, WindowInteropHelper.Handle
            // is zero.
            const int GWL_STYLE = -16;
            const int WS_MINIMIZEBOX = 0x00020000;
            const int WS_MAXIMIZEBOX = 0x00010000;
            const int SWP_FRAMECHANGED = 0x0020;
            const int SWP_NOMOVE = 0x0002;
            const int SWP_NOSIZE = 0x0001;
            var hwnd = new WindowInteropHelper(win).Handle;
            var currentStyle = GetWindowLong(hwnd, GWL_STYLE);

            currentStyle &= ~WS_MINIMIZEBOX;

            currentStyle &= ~WS_MAXIMIZEBOX;
            SetWindowLong(hwnd, GWL_STYLE, currentStyle);
            SetWindowPos(hwnd, System.IntPtr.Zero, 0, 0, 0, 0,
                     SWP_FRAMECHANGED | SWP_NOMOVE | SWP_NOSIZE);
        }

        /// <summary>
        /// IsValidPort
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public static bool IsValidPort(Port port)
        {
            // Both nominal and outer diameter must be non-blank, and neither may parse to exactly
            // -1. Text that does not parse as a number passes. Example: "-1" gives false, while
            // "abc" gives true.
            string nd = port[HelperUtils.NominalDiameter].ToString();
            string od = port[HelperUtils.OuterDiameter].ToString();
            if (string.IsNullOrEmpty(nd.Trim()) || string.IsNullOrEmpty(od.Trim()))
            {
                return false;
            }

            double imNd = 0;
            double imOd = 0;
            if (double.TryParse(nd, out imNd) && imNd == -1)
            {
                return false;
            }

            if (double.TryParse(od, out imOd) && imOd == -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Open a DB file as readonly (not touching parts repository in memory)
        /// PnPDatabase.Open not support tempoary database, so extract it manually
        /// </summary>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static PnPDatabase OpenDatabase(String dbname)
        {
            // Only ".dcfx" packages are opened, read-only. The package's "DataCacheFile"
            // relationship must have the expected type; its target part's stream is opened as the
            // database. Any other extension or relationship returns null, and exceptions are
            // reported and return null.
            PnPDatabase retDB = null;
            try
            {
                if (String.Compare(Path.GetExtension(dbname), ".dcfx", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (var document = Package.Open(dbname, FileMode.Open, FileAccess.Read))
                    {
                        PackagePart dataCache = null;
                        Uri dataCacheUri = null;
                        var rel = document.GetRelationship("DataCacheFile");
                        if (rel != null && String.Compare(rel.RelationshipType, "http://schemas.autodesk.com/opc/2006/Project/DataCache", StringComparison.Ordinal) == 0)
                        {
                            // The relationship target is resolved against the package root to get
                            // the part URI.
                            dataCacheUri = PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), rel.TargetUri);
                            dataCache = document.GetPart(dataCacheUri);
                            retDB = PnPDatabase.Open(dbname, dataCache.GetStream());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HelperUtils.PrintException(e, true);
            }

            return retDB;
        }

        /// <summary>
        /// IsPipePartType
        /// </summary>
        /// <param name="db"></param>
        /// <param name="strDerivedTable"></param>
        /// <param name="strBaseTable"></param>
        /// <returns></returns>
        public static bool IsPipePartType(PnPDatabase db, string strDerivedTable, string strBaseTable)
        {
            // True only when both tables exist and the derived table is listed, case-sensitively,
            // among the base table's DerivedTables.
            if (db == null)
            {
                return false;
            }

            if (String.IsNullOrEmpty(strDerivedTable) || String.IsNullOrEmpty(strBaseTable))
            {
                return false;
            }

            if (!db.Tables.Contains(strBaseTable) || !db.Tables.Contains(strDerivedTable))
            {
                return false;
            }

            StringCollection derivedTables = db.Tables[strBaseTable].DerivedTables;
            if (derivedTables == null)
            {
                return false;
            }

            return derivedTables.Contains(strDerivedTable);
        }

        /// <summary>
        /// UpdateLongDescriptions
        /// </summary>
        /// <param name="PR"></param>
        /// <param name="StyleFile"></param>
        /// <param name="PropertyName"></param>
        public static void UpdateLongDescriptions(PartsRepository.PartsRepository PR, string StyleFile, string PropertyName)
        {
            // Regenerates one description property on every engineering item, using the first
            // style in the file and the formula chosen for each part's type; types without a
            // formula keep their value. Any exception stops the update silently, leaving earlier
            // parts already changed.
            try
            {
                if (string.IsNullOrEmpty(StyleFile))
                {
                    return;
                }

                LongDescriptionStyles pCatalogLDStyles = LongDescriptionStyles.FromXmlFile(StyleFile);

                if ((pCatalogLDStyles != null) && (pCatalogLDStyles.Count > 0))
                {
                    PartQueryResults res = PR.SelectParts(HelperUtils.EngineeringItems, null);
                    PartsRepository.Part part;
                    while ((part = res.NextPart()) != null)
                    {
                        LongDescriptionFormula format = pCatalogLDStyles[0].FindFormulaForPartType(PR, part.PartType);
                        if (format != null)
                        {
                            string value = format.Execute(part);
                            part[PropertyName] = value;
                        }
                    }
                    res.Dispose();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Depth-first walk over the visual tree. Enabled TextBoxes are validated, every other
        /// child is searched recursively, including disabled TextBoxes, and the walk stops at the
        /// first invalid box. bHasError actually holds validity: true means valid, and an element
        /// with no children is valid.
        /// </summary>
        public static bool IsAllTextBoxInputValueValid(Visual rootElement)
        {
            bool bHasError = true;
            int childCount = VisualTreeHelper.GetChildrenCount(rootElement);
            //check if all textbox is valid
            for (int i = 0; i < childCount; i++)
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(rootElement, i);
                TextBox tb = childVisual as TextBox;
                if (tb != null && tb.IsEnabled)
                {
                    bHasError = TextBoxValidatingConverter.ValidateInput(tb, tb.Text);
                    if (!bHasError)
                    {
                        break;
                    }
                }
                else
                {
                    bHasError = IsAllTextBoxInputValueValid(childVisual);
                    if (!bHasError)
                    {
                        break;
                    }
                }
            }


            return bHasError;
        }

        /// <summary>
        /// Set PFW unit to catalog unit if exist, in current display unit other wise
        /// </summary>
        /// <param name="pfw"></param>
        public static void SetPFWUnit(ref PartFamilyWrapper pfw)
        {
            // The native unit comes from the first part's LinearUnit; the display unit is the edit
            // unit stored for the family's catalog. When they differ, the properties are converted
            // and the wrapper is marked non-native. Example: native Imperial with a stored Metric
            // edit unit converts to Metric. A family with neither a catalog nor a spec file keeps
            // its current display unit.
            if (pfw == null || pfw.Parts == null || pfw.Parts.Count == 0)
            {
                return;
            }

             Part pt = pfw.Parts[0];
            if (null == pt)
            {
                return;
            }

             pfw.IsInNonNativeUnit = false;
             pfw.NativeUnit = pt.LinearUnit;
            if (null == pfw.PartFamily.CatalogFile && null == pfw.PartFamily.SpecFile)
            {
                return;
            }

            Units dispu = GetEditUnit(pfw.PartFamily);

             // A spec-only family has no stored edit unit, so it displays in its native unit and
             // is not converted.
             pfw.CurrentDisplayUnit = dispu.Equals(Units.NotDefined) ? pfw.NativeUnit : dispu;
            if (dispu != Units.NotDefined && dispu != pt.LinearUnit)
            {
                 pfw.ConvertPropsUnits( pfw.NativeUnit, pfw.CurrentDisplayUnit);
                 pfw.IsInNonNativeUnit = true;
            }
        }

        /// <summary>
        /// Get catalog edit unit by the pf
        /// </summary>
        /// <param name="pf"></param>
        /// <returns></returns>
        private static Units GetEditUnit(PartFamily pf)
        {
            // Only catalog files carry an edit unit; any other family gets NotDefined.
            if (pf.CatalogFile != null)
            {
                return GetEditUnit(pf.CatalogFile.FileName);
            }
            return Units.NotDefined;
        }

        /// <summary>
        /// Get catalog unit setting file path
        /// </summary>
        /// <returns></returns>
        private static string GetCatalogEditUnitFilePath()
        {
            // The settings file lives in the user app data SpecEditor folder, which is created if
            // it does not exist.
            string appDataPath = RegUtils.UserAppDataFolder(@"SpecEditor");
            string filename = "CatalogEditUnit.xml";
            string filepath = Path.Combine(appDataPath, filename);
            string folderPath = Path.GetDirectoryName(filepath);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            return filepath;
        }


        /// <summary>
        /// Get edit unit by catalog path
        /// </summary>
        /// <param name="CatalogPath"></param>
        /// <returns></returns>
        public static Units GetEditUnit(string CatalogPath)
        {
           
            // The unit is stored as the enum's integer text. Example: stored "1" gives (Units)1.
            // An empty path, no settings file, non-numeric text or any exception gives NotDefined.
            Units u = Units.NotDefined;
            if (string.IsNullOrEmpty(CatalogPath))
            {
                return u;
            }

            try
            {
                string filePath = GetCatalogEditUnitFilePath();
                if (File.Exists(filePath))
                {
                    CatalogEditUnitCollection collect = CatalogEditUnitCollection.FromXML(filePath);
                    string unitStr = collect.GetEditUnit(CatalogPath);
                    int result = -1;
                    if (int.TryParse(unitStr, out result))
                    {
                        u = (Units)(result);
                    }
                }

                return u;
            }
            catch (System.Exception)
            {

            }
            return u;
        }

        /// <summary>
        /// Set catalog edit unit setting for specified catalog file
        /// </summary>
        /// <param name="CatalogPath"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static bool SetEditUnit(string CatalogPath, Units unit)
        {
            // Stores the enum's integer text for this catalog path, creating the collection when
            // there is no file yet. Returns true on every path; exceptions while reading or
            // writing are swallowed.
            try
            {
                string tempString = ((int)unit).ToString();
                string filePath = GetCatalogEditUnitFilePath();
                CatalogEditUnitCollection collect = null;
                if (File.Exists(filePath))
                {
                    collect = CatalogEditUnitCollection.FromXML(filePath);
                }
                else
                {
                    collect = new CatalogEditUnitCollection();
                }

                collect.SetItem(CatalogPath, tempString);
                collect.ToXML(filePath);
            }
            catch (System.Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// PrintReminderMsg
        /// </summary>
        /// <param name="propertyName"></param>
        public static void PrintReminderMsg(string propertyName)
        {
            // The message is "<name> <reminder text>"; a null or empty name leaves a leading
            // space.
            string message = "";

            if (!((propertyName == null) || (propertyName == "")))
            {
                message += propertyName;
            }

            message += " " + Resources.IDS_CE_CORRECT_VALUE;
            System.Windows.MessageBox.Show(message, Resources.IDS_CE_REMINDER);
        }

        /// <summary>
        /// GetPartFamilyType
        /// </summary>
        /// <returns></returns>
        public static FamilyType GetPartFamilyType(string domain)
        {
            // Only the exact text "BLK" means block-based; any other domain, including null or
            // empty, is parametric, so eNone is never returned.
            FamilyType retType = FamilyType.eNone;

            if (domain == "BLK")
            {
                retType = FamilyType.eBlockBased;
            }
            else
            {
                retType = FamilyType.eP3dParametric;
            }

            return retType;
        }

        /// <summary>
        /// GetCatalogSupportDirectory
        /// </summary>
        /// <param name="CatalogFilePath"></param>
        /// <param name="SupportDirectoryPath"></param>
        /// <returns></returns>
        public static bool GetCatalogSupportDirectory(string CatalogFilePath, ref string SupportDirectoryPath)
        {
            // Searches the whole content root recursively for folders named like the catalog file
            // without its extension. It prefers the one inside the catalog's own folder, otherwise
            // the first found. Example: catalog Foo in folder F, with F/Foo and G/Foo present,
            // gives F/Foo. The parent paths are compared as exact strings.
            string countInfoFilename = Path.GetFileNameWithoutExtension(CatalogFilePath);
            if (string.IsNullOrEmpty(countInfoFilename))
            {
                return false;
            }
            DirectoryInfo di = new DirectoryInfo(PnP3dContentConfig.getContentRootPath());
            DirectoryInfo[] arrDirInfo = di.GetDirectories(countInfoFilename, SearchOption.AllDirectories);
            if (arrDirInfo.Length < 1)
            {
                return false;
            }
            SupportDirectoryPath = arrDirInfo[0].FullName;
            foreach (DirectoryInfo dr in arrDirInfo)
            {
                string supportDir = dr.Parent.FullName;
                string catalogDir = System.IO.Path.GetDirectoryName(CatalogFilePath);
                if (supportDir == catalogDir)
                {
                    SupportDirectoryPath = dr.FullName;
                    break;
                }
            }
            return true;
        }

        public static void ClearContentFoldersCache()
        {
            // Drops the content folder cache, so later lookups of the content root are recomputed.
            PnP3dContentConfig.clearFoldersCache();
        }

        /// <summary>
        /// Launch CatalogBuilder
        /// </summary>
        public static void StartCatalogBuilder()
        {
            // The builder exe is expected next to the application; when it is absent nothing
            // happens. Arguments "/PRODUCT <product> /LANGUAGE <language>" are passed only when
            // both static fields are set.
            string fileName = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "AutoCADPlant3DCatalogBuilder.exe");
            if (File.Exists(fileName))
            {
                Process prs = new Process();
                prs.StartInfo.FileName = fileName;
                if (!string.IsNullOrEmpty(CurrentProduct) && !string.IsNullOrEmpty(CurrentLang))
                {
                    string verNum = "/PRODUCT " + CurrentProduct + " " + "/LANGUAGE " + CurrentLang;
                    prs.StartInfo.Arguments = verNum;
                }
                prs.StartInfo.UseShellExecute = true;
                prs.Start();
            }
        }

        public static void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            // Every preview wheel event is raised again as a MouseWheel event on the element
            // itself, with the same delta and the sender as source. The preview event is not
            // marked handled, so it still continues on its own route.
            fElement.PreviewMouseWheel += new MouseWheelEventHandler((sender, e) =>
            {
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                fElement.RaiseEvent(eventArg);
            });

        }

        public static void CovertSpec2Catalog(string currentSpecName, string newCatalogName, ref Autodesk.ProcessPower.PnP3dCustomControlLibrary.SnCManager snCManager)
        {
            // Copies every engineering item of the spec into the catalog, one part type at a time
            // in sorted order. A Valve with an actuator family becomes a ValveBody. For each type,
            // only the first part per first-port size record id is added. The spec's pending
            // changes are accepted first, and a spec with no parts returns before the catalog is
            // opened.
            var spec = SpecFileCollection.GetSpecFileObject(currentSpecName);
            var spect = spec.PipePartSpecification;
            var specrepo = (PartsRepository.PartsRepository)spect;
            specrepo.AcceptChanges();
            if (specrepo.SelectParts(HelperUtils.EngineeringItems, string.Empty).NextPart() == null)
            {
                return;
            }

            using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(newCatalogName))
            {
                IOrderedEnumerable<string> types = ((PartsRepository.PartsRepository)spect).GetAvailablePartTypes().Cast<string>().Order() ;

                // Each type advances the progress bar by 100 divided by the number of types.
                // Example: four types give steps of 25.
                var pDialog = new ProgressDialog(ref snCManager, 100d / types.Count());
                pDialog.SetMainOperationText(Properties.Resources.IDS_SPEC_2_CATALOG);
                pDialog.SetSubOperationText(newCatalogName);
                pDialog.Show();

                // ValveBody property names are fetched once, since every converted valve uses
                // them.
                StringCollection valvebodyprops = catalog.GetPartPropertyNames(HelperUtils.ValveBody, false, true);
                foreach (string type in types)
                {
                    var prObjs = specrepo.SelectParts(type, string.Empty);
                    var pnpTable = catalog.Database.Tables[type];
                    var pnpCols = pnpTable.AllColumns;
                    StringCollection pprops = catalog.GetPartPropertyNames(type, false, true);
                    // written holds the size record ids already added for this type. Add returns
                    // false for a repeat, so a later part with the same first-port size record is
                    // not added. A part without ports keeps an empty id, so only one portless part
                    // per type is added.
                    HashSet<String> written = new HashSet<string>();
                    while (true)
                    {
                        var catPart = prObjs.NextPart();
                        if (catPart == null) break;
                        // A Valve row is written as a ValveBody when its ActuatorFamilyId is
                        // neither null nor DBNull.
                        bool isValveBody = type == HelperUtils.Valve && catPart[HelperUtils.ActuatorFamilyId] != null && !Convert.IsDBNull(catPart[HelperUtils.ActuatorFamilyId]);
                        // A Valve with a non-null, non-DBNull ActuatorFamilyId is written as a
                        // ValveBody row and uses the ValveBody property list.
                        var catBody = isValveBody ? catalog.NewPart(HelperUtils.ValveBody) : catalog.NewPart(type);
                        StringCollection classProps = isValveBody ? valvebodyprops : pprops;
                        String sizeRecId = string.Empty;
                        for (int iPort = 0; iPort < catPart.Ports.Count; iPort++)
                        {
                            Port port = catPart.Ports[iPort];
                            if (iPort == 0) { sizeRecId = port[HelperUtils.SizeRecordId].ToString(); }
                            var newport = catBody.NewPort(port.Name);
                            // Port properties are copied by the catalog port's own names, so
                            // spec-only port properties are dropped.
                            foreach (String portprop in newport.PropertyNames)
                            {
                                if (newport.PropertyNames.Contains(portprop))
                                    newport[portprop] = port[portprop];

                            }
                            catBody.Ports.Add(newport);
                        }
                        catBody.Geometry.Domain = catPart.Geometry.Domain;
                        // A valve body keeps all but the last two comma-separated fields of the
                        // geometry definition. Example: "a,b,c,d" gives "a,b". The definition
                        // needs at least three fields, since Aggregate over an empty sequence
                        // throws.
                        catBody.Geometry.Definition = isValveBody ? catPart.Geometry.Definition.Split(",").SkipLast(2).Aggregate((a,b) =>  a + "," + b) : catPart.Geometry.Definition;
                        // A valve body's geometry name keeps its first seven characters and adds
                        // "000", so the name must be at least seven characters long.
                        catBody.Geometry.Name = isValveBody ? catPart.Geometry.Name[..7] + "000" : catPart.Geometry.Name;
                        // Restores the catalog family id recorded by AddCatalogPartsToSpec,
                        // falling back to the spec family id when none was recorded.
                        catBody[HelperUtils.PartFamilyId] = catPart[HelperUtils.CatalogPartFamilyId] is DBNull ? catPart[HelperUtils.PartFamilyId] : catPart[HelperUtils.CatalogPartFamilyId];
                        foreach (string child in classProps)
                        {
                            // Only properties the spec part has and the catalog column allows
                            // writing are copied.
                            if (catPart.PropertyNames.Contains(child) && !pnpCols[child].IsReadOnly)
                            {
                                catBody[child] = catPart[child];
                            }
                        }
                        // PartCategory is copied outside the read-only check, so it is always set.
                        catBody[HelperUtils.PartCategory] = catPart[HelperUtils.PartCategory];
                        if (written.Add(sizeRecId))
                            catalog.AddPart(catBody);

                    }
                    pDialog.ProgressStep();
                }
                pDialog.ProgressStepComplete();
                // Changes are accepted once after all types are written; the using block then
                // disposes the catalog.
                catalog.AcceptChanges();
            }
        }

        /// <summary>
        /// Format a value object from one number format to another.
        /// Invalid number markers are replaced with the "required" text.
        /// </summary>
        /// <param name="obj">the value object to be formatted</param>
        /// <param name="fromFormatInfo">number format the value is stored in</param>
        /// <param name="targetFormatInfo">number format to display the value in</param>
        /// <returns>formatted value string</returns>
        public static string GlobalizationFormat(object obj, NumberFormatInfo fromFormatInfo, NumberFormatInfo targetFormatInfo)
        {
            // When the formatted text is exactly the text of InvalidNumber or InvalidMetricNumber,
            // the "required" text is returned instead, so the grid shows a prompt rather than the
            // marker.
            string formattedNumber = GlobalizationService.Format(obj, fromFormatInfo, targetFormatInfo);

            if (formattedNumber.Equals(Helper.InvalidNumber.ToString()) || formattedNumber.Equals(Helper.InvalidMetricNumber.ToString()))
            {
                formattedNumber = Resources.IDS_NEW_PART_REQUIRED;
            }
            return formattedNumber;
        }
        
        /// <summary>
        /// check if has error content
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="checkInvalidNum">if true, any error makes the control invalid; otherwise errors other than "Invalid Number" make it invalid</param>
        public static bool IsControlValid(DependencyObject parent, bool checkInvalidNum = false)
        {
            // Depth-first check of a control and its descendants. With checkInvalidNum, any
            // validation error fails. Otherwise only errors whose content text differs from the
            // invalid-number message fail. The walk stops at the first failure.
            if (Validation.GetHasError(parent))
            {
                if (checkInvalidNum)
                {
                    return false;
                }
                else
                {
                    ReadOnlyObservableCollection<ValidationError> errors = Validation.GetErrors(parent);
                    if (errors != null)
                    {
                        //if any error other than invalid number happened
                        if (errors.Any(p => ((p.ErrorContent).ToString() != Resources.IDS_INVALID_NUM_MSG)))
                        {
                            return false;
                        }
                    }
                }
            }

            // Children are checked even when the parent itself passes, so an error anywhere below
            // fails the whole control.
            for (int i = 0; i != VisualTreeHelper.GetChildrenCount(parent); ++i)
            {
                if (!IsControlValid(VisualTreeHelper.GetChild(parent, i), checkInvalidNum))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// show MessageBox to warn that property is invalid
        /// </summary>
        /// <param name="mainWindow"></param>
        public static void ShowPropertyInvalidWarning(Window mainWindow)
        {
            // Without an owner window no dialog is shown.
            if (null == mainWindow)
            {
                return ;
            }

            // The dialog is modal to mainWindow and offers only a Close button.
            PnP3dCustomControlLibrary.TaskDialog td = new PnP3dCustomControlLibrary.TaskDialog(Properties.Resources.IDS_PROPERTYINVALID_TITLE,
                Properties.Resources.IDS_PROPERTYINVALID_HEADER, Properties.Resources.IDS_PROPERTYINVALID_CONTENT, MessageBoxImage.Error, TaskDialogCommonButtons.Close);
           td.Show(mainWindow);
        }

        #region Native methods

        /// <summary>
        /// Reads a window's 32-bit style word; DisableMaxmizeAndMinimizBox uses it with GWL_STYLE.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hwnd, int nIndex);

        /// <summary>
        /// Writes the changed style word back; the frame is not redrawn until SetWindowPos runs
        /// with SWP_FRAMECHANGED.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hMenu, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy,
           int uFlags);

        #endregion
        /// <summary>
        /// GlobalizationFormat compares formatted text against the ToString of these two markers.
        /// They are public and mutable, so any change here also changes which text is treated as
        /// invalid.
        /// </summary>
        public static int InvalidNumber = -1000;
        public static int InvalidMetricNumber = -254000;
        /// <summary>
        /// StartCatalogBuilder reads these two fields. While either one is empty, the builder
        /// starts with no arguments.
        /// </summary>
        public static string CurrentProduct = String.Empty;
        public static string CurrentLang = String.Empty;
    }

}
