/*
 * Reads part data from a parts repository and shapes it for catalog list views, combo boxes and
 * exports. The main path runs from a public FetchRowArray overload into the private one. That
 * overload calls FetchRowsFromType for each part type, which builds a select list, a query
 * definition and, when filters are given, a map of part ids by part family before reading each row
 * into a CatalogPartRow. Other helpers resolve column header grids, valve operator size choices,
 * wall thickness choices and lookups, duplication checks and port property names.
 * FetchDefaultOperators and GetWallThicknesses build lookup caches on first use and hand them back
 * by reference so that callers can reuse them across calls.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PnPCommonMgd;
using Autodesk.ProcessPower.PnPHIGControls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using static Autodesk.ProcessPower.DataObjects.PnPDatabase;
using static Autodesk.ProcessPower.PartsRepository.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Stateless helper class; every member is static, and caching is done only through the ref
    /// parameters that callers pass in.
    /// </summary>
    public class CatalogHelper
    {
        /// <summary>
        /// Returns the column's key, taken from the header Tag; gives null when the header is not a
        /// GridViewColumnHeader or has no Tag.
        /// </summary>
        public static string GetColumnName(GridViewColumn gridViewColumn)
        {
            return (gridViewColumn.Header as GridViewColumnHeader)?.Tag?.ToString();
        }

        /// <summary>
        /// Finds the Grid inside the header's templated "colHeaderLabel" Label and returns it, or
        /// null when any step of the lookup fails.
        /// </summary>
        public static Grid getColumnHeaderGrid(GridViewColumn gridViewColumn)
        {
            if (gridViewColumn == null)
            {
                return null;
            }
            GridViewColumnHeader gridViewColumnHeader = gridViewColumn.Header as GridViewColumnHeader;
            if (gridViewColumnHeader == null)
            {
                return null;
            }

            Grid grid = null;
            // FindName only resolves once the header template has been applied, so before that
            // this yields null and the method returns null.
            var Label = gridViewColumnHeader.Template?.FindName("colHeaderLabel", gridViewColumnHeader);
            if (Label != null)
            {
                Label label = Label as Label;
                if (label != null)
                {
                    // The Grid may be the Label's direct content; otherwise the first Grid among
                    // the Label's visual descendants is used.
                    Grid theGrid = label.Content as Grid;
                    if (theGrid == null)
                    {
                        theGrid = label.FindVisualChilds<Grid>().FirstOrDefault();
                    }
                    if (theGrid != null)
                    {
                        grid = theGrid;
                        // Copying the header Tag onto the grid lets code that only holds the grid
                        // recover the same column key that GetColumnName reads.
                        grid.Tag = gridViewColumnHeader.Tag;
                    }
                }
            }
            return grid;
        }
        /// <summary>
        /// Short form with no port filter and no port columns; it asks for the invalid-filter
        /// placeholder row and leaves custom properties out.
        /// </summary>
        public static CatalogListViewData FetchRowArray(
            Autodesk.ProcessPower.PartsRepository.PartsRepository PR, String sFileName, String sClassName,
            String sOrderby, String sFilter, StringCollection PropertyNames, bool bGroup)
        {
            // The empty StringCollection for port property names makes GetPortCountToDisplay
            // return 0, so no port columns are shown.
            return FetchRowArray(PR, sFileName, sClassName, sOrderby, sFilter, string.Empty, PropertyNames, new StringCollection(), true, bGroup, false);
        }
        /// <summary>
        /// Form with port filter and port columns; it always asks for the placeholder row when
        /// nothing matches.
        /// </summary>
        public static CatalogListViewData FetchRowArray(
            Autodesk.ProcessPower.PartsRepository.PartsRepository PR, String sFileName, String sClassName,
            String sOrderby, String sFilter, string sPortFilter, StringCollection PropertyNames, StringCollection PortPropertyNames,
            bool bGroup, bool bIncludeCustomProps = false)
        {
            return FetchRowArray(PR, sFileName, sClassName, sOrderby, sFilter, sPortFilter, PropertyNames, PortPropertyNames, true, bGroup, bIncludeCustomProps);
        }

        /// <summary>
        /// Builds the rows for one part type. It returns null for a missing type, repository or
        /// database, and an empty list when a filter is given but no part passes it. With bGroup
        /// each row stands for a part family; without it each row is one part, with port columns.
        /// </summary>
        public static List<CatalogPartRow> FetchRowsFromType(string partType, Autodesk.ProcessPower.PartsRepository.PartsRepository pr, string filter, string portFilter, StringCollection propertyNames, StringCollection portPropertyNames, int portCount, bool bGroup, bool bIncludeCustomProps = false)
        {
            if (string.IsNullOrEmpty(partType) || pr == null)
            {
                return null;
            }
            PnPDatabase database = pr.Database;
            if (database == null)
            {
                return null;
            }

            List<CatalogPartRow> resultRows = new List<CatalogPartRow>();

            // The select list is a copy of propertyNames plus extra columns, so the caller's
            // collection is not changed here.
            StringCollection selectList = GetSelectionList(database, partType, propertyNames, portPropertyNames, bGroup, bIncludeCustomProps);
            // No filter text goes into the query itself; filtering is applied later through the
            // rowLimitIds set passed to the data view.
            PnPQueryDefinition pnpQueryDef = CreatePnPQueryDefinition(partType, null, propertyNames, selectList);
            PnPQuery pnpQuery = new PnPQuery(database, pnpQueryDef);

            Dictionary<string, PnPRowIdArray> partIds = new Dictionary<string, PnPRowIdArray>();

            PnPRowIdArray rowLimitIds = null;
            // Only a part or port filter triggers the per-family id lookup; with neither, partIds
            // stays empty and the data view is not limited.
            if (!string.IsNullOrEmpty(filter) || !string.IsNullOrEmpty(portFilter))
            {
                partIds = GetGroupPartIds(pr, partType, filter, portFilter);
                if (partIds.Count > 0)
                {
                    // Flattens every family's matching ids into one limit set. For example,
                    // families A:{3,5} and B:{9} give rowLimitIds {3,5,9}.
                    foreach (PnPRowIdArray ids in partIds.Values)
                    {
                        foreach (int id in ids)
                        {
                            if (rowLimitIds == null) { rowLimitIds = new PnPRowIdArray(); }
                            rowLimitIds.AddLast(id);
                        }
                    }
                }
                else
                {
                    // No part passed the filters, so this type gets no rows at all, not even
                    // unfiltered ones.
                    return resultRows;
                }
            }

            PnPDataView tempDataView = null;
            if (bGroup)
            {
                // Grouped view: the query groups by PartFamilyId only when the Quantity column was
                // asked for (see CreatePnPQueryDefinition).
                tempDataView = new PnPDataView(pnpQuery, null, rowLimitIds);
            }
            else
            {
                // Ungrouped view comes from the repository and carries up to portCount sets of
                // port columns for each row.
                tempDataView = pr.CreateDataView(partType, selectList, portPropertyNames, null, null, portCount, rowLimitIds, true);
            }
            foreach (PnPRowView tempRow in tempDataView)
            {
                CatalogPartRowGeneral cpr = new CatalogPartRowGeneral();
                cpr.Row = tempRow;
                if (bGroup)
                {
                    // partIds is non-empty only when a filter was applied. In that case a grouped
                    // row whose family was filtered out is skipped, and a kept row records which
                    // part ids in its family matched.
                    if (partIds.Count > 0)
                    {
                        string partFamilyId = tempRow["PartFamilyId"]?.ToString();
                        PnPRowIdArray matchedRowIds;
                        if (string.IsNullOrEmpty(partFamilyId) || !partIds.TryGetValue(partFamilyId, out matchedRowIds))
                        {
                            // A row without a PartFamilyId cannot be matched to the filtered
                            // families and is dropped.
                            continue;
                        }
                        cpr.MatchedRowIds = matchedRowIds;
                    }
                }
                else
                {
                    // In the ungrouped view a row is a single part, so its matched ids are just
                    // its own RowId.
                    PnPRowIdArray singleRowIds = new PnPRowIdArray();
                    singleRowIds.AddLast(tempRow.RowId);
                    cpr.MatchedRowIds = singleRowIds;
                }
                if (bGroup)
                {
                    // Port views are attached only to grouped rows; ungrouped rows already hold
                    // their port data as columns from CreateDataView.
                    cpr.AddPortViews(pr, tempRow);
                }
                if (bIncludeCustomProps)
                {
                    // The type's custom properties are looked up again for every row; the same set
                    // is also added to the select list in GetSelectionList.
                    var customProps = Helper_Column.GetTypeCustomProps(database, partType, bGroup);
                    cpr.AddAdditionalData(customProps.ToArray(), tempRow, true);
                }
                resultRows.Add(cpr);
            }

            return resultRows;
        }

        /// <summary>
        /// Gathers rows for every available part type into one CatalogListViewData. It returns null
        /// when the repository, its database or the property list is missing, or when the property
        /// list is empty.
        /// </summary>
        private static CatalogListViewData FetchRowArray(
            Autodesk.ProcessPower.PartsRepository.PartsRepository PR, String sFileName, String sClassName,
            String sOrderby, String sFilter, string sPortFilter, StringCollection PropertyNames, StringCollection PortPropertyNames,
            bool bIncludeSpecialRows, bool bGroup, bool bIncludeCustomProps = false)
        {
            ArrayList RowArray = new ArrayList();

            #region Validation
            if (PR == null)
            {
                return null;
            }
            if (PR.Database == null)
            {
                return null;
            }
            if (PropertyNames == null)
            {
                return null;
            }
            if (PropertyNames.Count == 0)
            {
                return null;
            }
            #endregion

            //pre-process the PropertyNames list, for "add-on" columns "Quantity" and "EInstanceId"
            PreProcessPropList(ref PropertyNames);

            var availCategories = PR.GetAvailablePartCategories();
            // One port count is worked out from all categories and used for every part type, so
            // all rows share the same number of port columns.
            int portCount = GetPortCountToDisplay(PortPropertyNames, availCategories);

            PnPQuery pnpQuery = null;
            PnPDataView tempDataView = null;
            // Types are handled in name order, so the combined row list is ordered first by type
            // name and then by each view's own order.
            foreach (string text in PR.GetAvailablePartTypes().Cast<string>().OrderBy(p => p))
            {
                var rowarray = FetchRowsFromType(text, PR, sFilter, sPortFilter, PropertyNames, PortPropertyNames, portCount, bGroup, bIncludeCustomProps);
                // FetchRowsFromType returns null for a type that cannot be queried; the
                // null-conditional call skips such types.
                rowarray?.ForEach(r => { RowArray.Add(r); });
            }

            // When nothing matched across all types, a single placeholder row marked
            // eInvalidFilters is added so the view can show that state.
            if (RowArray.Count == 0 & bIncludeSpecialRows)
            {
                CatalogPartRow cpr = new CatalogPartRowGeneral();
                cpr.SpecialRowType = SpecialRowType.eInvalidFilters;
                RowArray.Add(cpr);
            }

            // pnpQuery and tempDataView are still null at this point, so the result keeps no
            // shared query or view; each row holds its own data.
            CatalogListViewData dataGridCollection = new CatalogListViewData(RowArray, PropertyNames, PortPropertyNames, tempDataView, pnpQuery, bGroup);
            dataGridCollection.PortCount = portCount;
            pnpQuery = null;
            tempDataView = null;
            return dataGridCollection;
        }

        /// <summary>
        /// Builds one data view over all engineering items for export. It reads visible part
        /// properties and port properties, and optionally restricts the view to RowIds. Any
        /// exception is printed and turns into a null return.
        /// </summary>
        public static PnPDataView FetchCatalogDataForExport(Autodesk.ProcessPower.PartsRepository.Catalog.PipePartCatalog PR,
            PnPRowIdArray RowIds, string filters, string portFilters)
        {
            PnPDataView dataView = null;
            try
            {
                if (PR == null)
                {
                    return null;
                }
                PnPDatabase db = PR.Database;
                if (db == null)
                {
                    return null;
                }

                // This table spec is used only by the plain query path further down.
                PnPTableQuerySpecification spec = new PnPTableQuerySpecification(HelperUtils.EngineeringItems, null);

                StringCollection propNames = new StringCollection();
                StringCollection partselectProps = new StringCollection();
                StringCollection selectProps = new StringCollection();
                // Hidden properties and names already collected are skipped, so each visible part
                // property appears once.
                foreach (string pname in PR.GetPartPropertyNames(HelperUtils.EngineeringItems, false))
                {
                    Autodesk.ProcessPower.PartsRepository.PartProperty pprop = PR.GetPartProperty(HelperUtils.EngineeringItems, pname, false);
                    if (pprop == null || pprop.IsHidden)
                    {
                        continue;
                    }
                    if (propNames.Contains(pname))
                    {
                        continue;
                    }
                    propNames.Add(pname);
                }

                // Both names now point to the same collection, so the removals and the PnPID
                // addition below apply to propNames as well.
                partselectProps = propNames;

                // Port property names are passed to CreateDataView separately, which is why they
                // are taken out of the part select list.
                selectProps = PR.GetPortPropertyNames(HelperUtils.EngineeringItems);

                foreach (string portprop in selectProps)
                {
                    if (propNames.Contains(portprop))
                    {
                        partselectProps.Remove(portprop);
                    }
                    else
                    {
                        partselectProps.Remove(portprop);
                    }
                }

                // PnPID is added to every select list, even when it is hidden, so that each
                // exported row keeps its id.
                if (!propNames.Contains(PnPDatabase.PnPID))
                {
                    propNames.Add(PnPDatabase.PnPID);
                }
                if (!partselectProps.Contains(PnPDatabase.PnPID))
                {
                    partselectProps.Add(PnPDatabase.PnPID);
                }
                var allcats = PR.GetAvailablePartCategories();
                // selectProps is the full set of engineering item port properties. When it is
                // non-empty the count is 2, or 4 when a "fittings" or "valves" category exists.
                int portCount = GetPortCountToDisplay(selectProps, allcats);
                if (portCount > 0)
                {
                    string type = HelperUtils.EngineeringItems;
                    // An empty RowIds means export everything that matches the filters; otherwise
                    // only the listed ids are kept.
                    if (RowIds.Count > 0)
                        dataView = PR.CreateDataView(type, partselectProps, selectProps, filters, portFilters, portCount, RowIds, false);
                    else
                        dataView = PR.CreateDataView(type, partselectProps, selectProps, filters, portFilters, portCount);
                }
                else
                {
                    // No grouping and no sorting, with the filter applied as the query filter;
                    // Prepare must run before the query is wrapped in a data view.
                    PnPQueryDefinition queryDef = new PnPQueryDefinition(
                        propNames, spec, new List<PnPDerivedProperty>(), filters, new StringCollection(), new List<PnPSortItem>());
                    PnPQuery query = new PnPQuery(db, queryDef);
                    query.Prepare();
                    // The plain query path applies the part filters; it only narrows by RowIds when
                    // any are given.
                    if (RowIds.Count < 1)
                        dataView = new PnPDataView(query);
                    else
                        dataView = new PnPDataView(query, null, RowIds);
                }
            }
            catch (Exception exc)
            {
                // The exception is reported and swallowed, so callers see only a null return.
                HelperUtils.PrintException(exc, true);
                return null;
            }

            return dataView;
        }

        /// <summary>
        /// Builds an ungrouped, unsorted query over one part type table unless the Quantity column
        /// is asked for. In that case rows are grouped by PartFamilyId and the aggregate columns
        /// from GetDerivedpropList are added.
        /// </summary>
        private static PnPQueryDefinition CreatePnPQueryDefinition(string type, string sFilter, StringCollection PropertyNames, StringCollection allSelectProps)
        {
            //no group
            List<PnPSortItem> sortList = new List<PnPSortItem>();

            StringCollection groupList = null;
            // Quantity is what turns on grouping; without it each part row comes back on its own
            // and the derived list is null.
            if (PropertyNames.Contains(HelperUtils.Quantity))
            {
                groupList = new StringCollection();
                groupList.Add("PartFamilyId");
            }

            List<PnPDerivedProperty> derivedList = GetDerivedpropList(PropertyNames);

            PnPTableQuerySpecification querySource = new PnPTableQuerySpecification(type, null);

            return new PnPQueryDefinition(allSelectProps, querySource, derivedList, sFilter, groupList, sortList);
        }
        /// <summary>
        /// Adds the SizeMin, SizeMax and SizeUnit columns that go with Quantity, but only when none
        /// of the three is already present; if any one is there, none is added.
        /// </summary>
        private static void PreProcessPropList(ref StringCollection PropertyNames)
        {
            if (PropertyNames.Contains(HelperUtils.Quantity)
                && !PropertyNames.Contains("SizeMin")
                && !PropertyNames.Contains("SizeMax")
                && !PropertyNames.Contains("SizeUnit"))
            {
                PropertyNames.Add("SizeMin");
                PropertyNames.Add("SizeMax");
                PropertyNames.Add("SizeUnit");
            }
        }
        /// <summary>
        /// Defines the columns computed per part family group: a row count as Quantity, the min and
        /// max nominal diameter, and the max nominal unit. It returns null when Quantity is not
        /// asked for.
        /// </summary>
        private static List<PnPDerivedProperty> GetDerivedpropList(StringCollection PropertyNames)
        {
            List<PnPDerivedProperty> derivedList = null;
            if (PropertyNames.Contains(HelperUtils.Quantity))
            {
                derivedList = new List<PnPDerivedProperty>();
                // An empty column name on the count aggregate counts the rows in each family
                // group.
                derivedList.Add(new PnPDerivedProperty(HelperUtils.Quantity, new PnPAggregateFunction(AggregateType.TypeColumnCount, string.Empty)));
                derivedList.Add(new PnPDerivedProperty("SizeMin", new PnPAggregateFunction(AggregateType.TypeColumnMin, HelperUtils.NominalDiameter)));
                derivedList.Add(new PnPDerivedProperty("SizeMax", new PnPAggregateFunction(AggregateType.TypeColumnMax, HelperUtils.NominalDiameter)));
                derivedList.Add(new PnPDerivedProperty("SizeUnit", new PnPAggregateFunction(AggregateType.TypeColumnMax, HelperUtils.NominalUnit)));
            }
            return derivedList;
        }

        /// <summary>
        /// Maps each part family id to the ids of its parts that pass sFilter and then, for
        /// reducing families, the port filter. Keys are compared ignoring case.
        /// </summary>
        private static Dictionary<string, PnPRowIdArray> GetGroupPartIds(
            Autodesk.ProcessPower.PartsRepository.PartsRepository PR, string sClassName, string sFilter, string sPortFilter)
        {
            // Case-insensitive keys, so family ids that differ only in letter case share one
            // entry; FetchRowsFromType's TryGetValue lookups rely on this comparer too.
            Dictionary<string, PnPRowIdArray> partIds = new Dictionary<string, PnPRowIdArray>(StringComparer.OrdinalIgnoreCase);
            // First pass uses only the part filter; the port filter is passed as null here.
            using (Autodesk.ProcessPower.PartsRepository.PartQueryResults partResults = PR.SelectParts(sClassName, sFilter, null, null, null))
            {
                Autodesk.ProcessPower.PartsRepository.Part currentPart = partResults.NextPart();
                while (currentPart != null)
                {
                    string famId = currentPart.PartFamilyID;
                    PnPRowIdArray rowIds;
                    if (!partIds.TryGetValue(famId, out rowIds))
                    {
                        rowIds = new PnPRowIdArray();
                        partIds[famId] = rowIds;
                    }
                    rowIds.AddLast(currentPart.PartId);
                    currentPart = partResults.NextPart();
                }
            }
            //if sPortFilter is provided, we need to check the filtered parts against the port filter
            //and remove the ones that don't pass the port filter
            if (partIds.Count == 0 || string.IsNullOrEmpty(sPortFilter))
            {
                return partIds;
            }

            HashSet<int> portFilterPassIds = new HashSet<int>();
            // Second pass uses both filters; only the ids it returns count as passing the port
            // filter.
            using (Autodesk.ProcessPower.PartsRepository.PartQueryResults partResults = PR.SelectParts(sClassName, sFilter, sPortFilter, null, null))
            {
                Autodesk.ProcessPower.PartsRepository.Part currentPart = partResults.NextPart();
                while (currentPart != null)
                {
                    portFilterPassIds.Add(currentPart.PartId);
                    currentPart = partResults.NextPart();
                }
            }
            // The keys are copied to a list because entries are removed or replaced inside the
            // loop, which the dictionary's own enumerator would not allow.
            var tempFlist = partIds.Keys.ToList<string>();
            foreach (var tempfam in tempFlist)
            {
                PnPRowIdArray allIds = partIds[tempfam];
                // Counts how many of this family's ids also passed the port filter.
                int portPassNo = allIds.Count(id => portFilterPassIds.Contains(id));
                if (portPassNo == allIds.Count)
                {
                    //all good
                    continue;
                }
                else
                {
                    //check to see if partfamilyId is reducing
                    if (!PR.IsReducingPartFamily(sClassName, tempfam))
                    {
                        //no need to change. port filter will automatically take care of it today
                        //but this kind of code will break when we upgrade to building datasets at the beginning
                        //instead of assembling it finally at the end of performing filter
                        //and then we will consider a part like above as not passing the filter
                        // and we want to make sure we still show it
                        continue;
                    }
                    // For a reducing family, none passing removes the family. Some passing keeps
                    // only those ids; for example, ids {10,11,12} with only 11 passing become
                    // {11}.
                    if (portPassNo == 0)
                    {
                        partIds.Remove(tempfam);
                    }
                    else
                    {
                        partIds[tempfam] = new PnPRowIdArray(allIds.Where(id => portFilterPassIds.Contains(id)));
                    }
                }
            }
            return partIds;
        }

        /// <summary>
        /// Builds the columns to select for one type from a copy of PropertyNames. It adds the
        /// additional catalog columns, optional custom properties, and then ShortDescription for
        /// ungrouped rows or the port columns for grouped rows.
        /// </summary>
        private static StringCollection GetSelectionList(PnPDatabase db, string type, StringCollection PropertyNames, StringCollection PortPropertyNames, bool bGroup, bool bIncludeCustomProps)
        {
            StringCollection selectList;
            StringCollection totalSelectProps = new StringCollection();
            foreach (string name in PropertyNames)
            {
                // The copy keeps the caller's PropertyNames unchanged while names are added below.
                totalSelectProps.Add(name);
            }
            selectList = totalSelectProps;

            foreach (string name in Helper_Column.CatalogAdditionalColumns)
            {
                if (!selectList.Contains(name))
                {
                    selectList.Add(name);
                }
            }

            //also add props from category configuration file
            if (bIncludeCustomProps)
            {
                var customProps = Helper_Column.GetTypeCustomProps(db, type, bGroup);
                foreach (string prop in customProps)
                {
                    if (!selectList.Contains(prop))
                    {
                        selectList.Add(prop);
                    }
                }
            }

            if (!bGroup)
            {
                // Only ungrouped rows select ShortDescription, and the port columns are left out
                // here because CreateDataView receives them separately.
                selectList.Add(HelperUtils.ShortDescription);
            }
            else
            {
                // Grouped queries read port properties as ordinary columns; names already present
                // are skipped.
                foreach (string portprop in PortPropertyNames)
                {
                    if (!selectList.Contains(portprop))
                    {
                        selectList.Add(portprop);
                    }
                }
            }

            return selectList;
        }
        /// <summary>
        /// Returns how many port column sets to show: 0 with no port properties, 4 when the
        /// categories contain "fittings" or "valves" (case-sensitive), else 2. For example,
        /// categories {"pipes","valves"} with any port property give 4.
        /// </summary>
        private static int GetPortCountToDisplay(StringCollection PortPropertyNames, StringCollection alltypes)
        {
            int portcount = 0;
            if (PortPropertyNames == null || PortPropertyNames.Count == 0)
            {
                return portcount;
            }

            portcount = 2;
            if (alltypes.Contains("fittings") || alltypes.Contains("valves"))
            {
                portcount = 4;
            }

            return portcount;
        }

        //Find the default operator sizes, return in an array, and select the first item
        public static CatalogComboItem FetchDefaultOperators(String ClassName, Guid PartFamilyGuid, Autodesk.ProcessPower.PartsRepository.PartsRepository PR,
            ref Dictionary<Guid, LinkedList<Autodesk.ProcessPower.PartsRepository.ValveActuatorMapEntry>> memap,
            ref Dictionary<Guid, LinkedList<Autodesk.ProcessPower.PartsRepository.Part>> partmap,
            ref Dictionary<Guid, Autodesk.ProcessPower.PartsRepository.Part> actuatormap)
        {
            // Builds the list of actuator sizes that fit a valve body family. It returns a combo
            // with an empty list for any class other than "ValveBody" or for a repository that is
            // not a PipePartCatalog. The three maps are built only when passed as null and are
            // handed back through ref, so later calls can reuse them.
            StringCollection tempArray = new StringCollection();
            CatalogComboItem comboItem = new CatalogComboItem(tempArray);

            if( ClassName != "ValveBody")
                return comboItem;

            PipePartCatalog pipePr = PR as PipePartCatalog;
            if(null == pipePr)
                return comboItem;

            if(null == memap)
            {
                // Groups every valve/actuator map entry by valve body family id, keeping the order
                // in which the repository returns them.
                Autodesk.ProcessPower.PartsRepository.ValveActuatorMapEntry[] ventries = PR.SelectValveActuatorMapEntries();
                memap = new Dictionary<Guid, LinkedList<Autodesk.ProcessPower.PartsRepository.ValveActuatorMapEntry>>();
                foreach (Autodesk.ProcessPower.PartsRepository.ValveActuatorMapEntry entry in ventries)
                {
                    if (!memap.ContainsKey(entry.ValveBodyFamilyId))
                    { 
                        memap[entry.ValveBodyFamilyId] = new LinkedList<Autodesk.ProcessPower.PartsRepository.ValveActuatorMapEntry>();
                    }
                    memap[entry.ValveBodyFamilyId].AddLast(entry);
                }
            }

            if( partmap == null )
            {
                partmap = new Dictionary<Guid, LinkedList<Autodesk.ProcessPower.PartsRepository.Part>>();
                // Indexes all parts of this class by their PartFamilyId. Only the first call that
                // finds the map null runs this query, so reused maps must come from the same
                // class.
                Autodesk.ProcessPower.PartsRepository.PartQueryResults r = pipePr.SelectParts(ClassName, null);
                Autodesk.ProcessPower.PartsRepository.Part p = null;
                while((p = r.NextPart()) != null)
                {
                    Guid ff = (Guid)p["PartFamilyId"];
                    if (!partmap.ContainsKey(ff))
                        partmap[ff] = new LinkedList<Autodesk.ProcessPower.PartsRepository.Part>();
                    partmap[ff].AddLast(p);
                }
                r.Dispose();
            }

            if (actuatormap == null )
            {
                actuatormap = new Dictionary<Guid, Autodesk.ProcessPower.PartsRepository.Part>();
                Autodesk.ProcessPower.PartsRepository.PartQueryResults r = pipePr.SelectParts("ValveActuator", null);
                Autodesk.ProcessPower.PartsRepository.Part p = null;
                while((p = r.NextPart()) != null)
                {
                    // Indexes actuators by SizeRecordId, which is the key the map entries refer to
                    // through ActuatorSizeRecordId.
                    Guid ff = (Guid)p["SizeRecordId"];
                    actuatormap[ff] = p;
                }
                r.Dispose();
            }

            LinkedList<Autodesk.ProcessPower.PartsRepository.ValveActuatorMapEntry> resultEntries = null;

            // A family with no map entries goes straight to the "* No Operators Found *" fallback.
            if(memap.TryGetValue(PartFamilyGuid, out resultEntries))
            {
                foreach (Autodesk.ProcessPower.PartsRepository.ValveActuatorMapEntry entry in resultEntries)
                {
                    LinkedList<Autodesk.ProcessPower.PartsRepository.Part> parts = null;
                    bool dontuse = false;
                    // An entry is used only if every part size in the family lies within its
                    // NdFrom..NdTo range. For example, parts at 2 and 4 with a range of 1 to 3
                    // reject the entry because 4 is above 3. A family with no parts in partmap
                    // accepts every entry.
                    if (partmap.TryGetValue(PartFamilyGuid, out parts))
                    {
                        foreach (Autodesk.ProcessPower.PartsRepository.Part p in parts)
                        {
                            if (p.NominalDiameter.CompareTo(entry.NdFrom) >= 0 && p.NominalDiameter.CompareTo(entry.NdTo) <= 0)
                            {
                                continue;
                            }
                            dontuse = true;
                            break;
                        }
                    }
                    if (dontuse)
                    {
                        continue;
                    }
                    Autodesk.ProcessPower.PartsRepository.Part partInfo = null;
                    string sizeString = string.Empty;
                    // An actuator missing from the map still adds an entry, as an empty string.
                    if (actuatormap.TryGetValue(entry.ActuatorSizeRecordId, out partInfo))
                    {
                        sizeString = partInfo[HelperUtils.PartSizeLongDesc] as string;
                    }
                    tempArray.Add(sizeString);
                }
                // Entries existed but none covered every size in the family, so the list shows "*
                // Varies *".
                if(tempArray.Count == 0)
                    tempArray.Add("* Varies *");
            }

            if (tempArray.Count == 0)
                tempArray.Add("* No Operators Found *");
            comboItem.ItemsCollection = tempArray;
            // The list always has at least one item here, so the first one can be selected safely.
            comboItem.SelectedItem = tempArray[0];

            return comboItem;
        }

        /// <summary>
        /// Makes one row for each port of a part for a wall thickness editor. It returns null for a
        /// missing or empty property list. Ports whose nominal diameter was already seen are
        /// dropped, so each size gets one row.
        /// </summary>
        public static CatalogListViewData FetchPortRowsForWallThickness(CatalogFileObject CFO, Autodesk.ProcessPower.PartsRepository.Part part,
            Autodesk.ProcessPower.PartsRepository.PortCollection PC, StringCollection PropertyNames, StringCollection RequiredMatchPropertyNames)
        {
            CatalogListViewData dataTable = null;

            if (PropertyNames == null)
            {
                return dataTable;
            }
            if (PropertyNames.Count == 0)
            {
                return dataTable;
            }

            ArrayList Rows = new ArrayList();
            ArrayList usedProps = new ArrayList();

            foreach (Autodesk.ProcessPower.PartsRepository.Port P in PC)
            {
                bool bAdd = true;
                ArrayList value2 = new ArrayList();
                Dictionary<string, object> Values = new Dictionary<string, object>();

                for (int j = 0; j < PropertyNames.Count; j++)
                {
                    String PropertyName = PropertyNames[j];
                    Object Val = null;
                    // A property whose value on the port is null is left out of that row's values
                    // entirely, not stored as null.
                    object val1 = P[PropertyName];
                    if (val1 != null)
                    {
                        if (PropertyName == HelperUtils.NominalDiameter)
                        {
                            double val = -1.0;
                            // TryParse sets val to 0 when the text does not parse, so the -1.0
                            // start value never remains; an unparsable size becomes 0 with the
                            // port's unit.
                            double.TryParse(val1.ToString(), out val);
                            object un = P[HelperUtils.NominalUnit];
                            if (un == null)
                            {
                                Val = new Autodesk.ProcessPower.PartsRepository.NominalDiameter(string.Empty, val);
                            }
                            else
                            {
                                Val = new Autodesk.ProcessPower.PartsRepository.NominalDiameter(un.ToString(), val);
                            }

                            // ArrayList.Contains relies on NominalDiameter's Equals to decide
                            // whether this size was already seen; if so, the whole port row is
                            // dropped.
                            if (usedProps.Contains(Val))
                            {
                                bAdd = false;
                            }
                            else
                            {
                                usedProps.Add(Val);
                            }
                        }
                        else if (PropertyName == HelperUtils.WallThickness)
                        {
                            // The wall thickness cell becomes a combo of choices, not a plain
                            // value.
                            Val = FetchWallThicknesses(P, part, CFO, RequiredMatchPropertyNames);
                        }
                        else
                        {
                            Val = val1.ToString();
                        }
                        Values.Add(PropertyName, Val);
                        value2.Add(Val);
                    }
                }

                if (bAdd)
                {
                    CatalogPartRowPorts Row = new CatalogPartRowPorts();
                    Row.PropertyNameValues = Values;
                    Rows.Add(Row);
                }
            }

            // No port columns, query or data view are attached, because these rows carry their
            // values in PropertyNameValues.
            dataTable = new CatalogListViewData(Rows, PropertyNames, new StringCollection(), null, null, false);

            return dataTable;
        }

        /// <summary>
        /// Builds a combo of distinct wall thicknesses valid for a port's nominal diameter and the
        /// other match properties. The port's current thickness is selected when it has one, else
        /// the first choice. A port with no nominal diameter gets an empty combo.
        /// </summary>
        public static object FetchWallThicknesses(
            Autodesk.ProcessPower.PartsRepository.Port P, Autodesk.ProcessPower.PartsRepository.Part part, CatalogFileObject CFO, StringCollection RequiredMatchPropertyNames)
        {
            Autodesk.ProcessPower.PartsRepository.NominalDiameter portNominalDiameter = P.NominalDiameter;
            if (portNominalDiameter.IsNull)
            {
                return new CatalogComboItem(new StringCollection());
            }

            List<KeyValuePair<string, object>> paramNameValuePair = new List<KeyValuePair<string, object>>();

            foreach (String prop in RequiredMatchPropertyNames)
            {
                // Nominal diameter is passed to the lookup as its own argument, so it is skipped
                // among the match pairs.
                if (string.Compare(prop, HelperUtils.NominalDiameter, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    continue;
                }

                object val = null;
                // The port's value takes priority; the part's value is used only when the port
                // lacks that property. Properties null on both are left out of the match.
                if (P.PropertyNames.Contains(prop))
                {
                    val = P[prop];
                }
                else if (part.PropertyNames.Contains(prop))
                {
                    val = part[prop];
                }

                if (val == null)
                {
                    continue;
                }

                KeyValuePair<string, object> nameValue = new KeyValuePair<string, object>(prop, val);
                paramNameValuePair.Add(nameValue);
            }

            KeyValuePair<double, string>[] thicknesses = null;
            try
            {
                // Any failure in the lookup leaves thicknesses null, which gives an empty or
                // current-value-only list.
                thicknesses = CFO.PipePartCatalog.WallThicknessMappingTable.SelectDistinctThicknesses(portNominalDiameter, paramNameValuePair.ToArray());
            }
            catch (Exception)
            {
                //default assignment already done
            }

            StringCollection selections = new StringCollection();

            if (thicknesses != null)
            {
                foreach (KeyValuePair<double, string> thicknessvalue in thicknesses)
                {
                    selections.Add(thicknessvalue.Key.ToString());
                }
            }

            CatalogComboItem comboItem = null;
            object wallThickness = P[HelperUtils.WallThickness];
            if (wallThickness != null && !string.IsNullOrEmpty(wallThickness.ToString()))
            {
                // The current thickness is added even when the table does not list it, so the
                // existing value stays selectable.
                if (!selections.Contains(wallThickness.ToString()))
                {
                    selections.Add(wallThickness.ToString());
                }
                comboItem = new CatalogComboItem(selections, wallThickness.ToString());
            }
            else if (selections.Count > 0)
            {
                comboItem = new CatalogComboItem(selections, selections[0]);
            }
            else
            {
                comboItem = new CatalogComboItem(selections);
            }

            if (comboItem != null)
            {
                // Choices are sorted as double values, not as text, after the selection is set.
                comboItem.Sort(false, typeof(double));
            }
            return comboItem;
        }

        /// <summary>
        /// Looks up a single wall thickness and its length unit for a port. It builds an index of
        /// the WallThicknessMap table once and keeps it in wtindex for later calls. It returns (-1,
        /// "") when the table is missing, a key value cannot be read, or no row matches.
        /// </summary>
        public static KeyValuePair<double, string> GetWallThicknesses(
            Autodesk.ProcessPower.PartsRepository.Port port, Autodesk.ProcessPower.PartsRepository.Part part,
            CatalogFileObject CFO, StringCollection RequiredMatchPropertyNames,
            ref Dictionary<ArrayList, KeyValuePair<double, string>> wtindex)
        {
            #region Body

            if (wtindex == null)
            {
                // Without the table there is nothing to index; wtindex stays null, so later calls
                // check again.
                if (!CFO.PartsRepository.Database.Tables.Contains("WallThicknessMap"))
                    return new KeyValuePair<double, string>(-1, string.Empty);

                // Keys are lists of values in RequiredMatchPropertyNames order, compared by
                // element through ArrayOfObjectsComparer. Later calls must pass the same names in
                // the same order, because the index is not rebuilt.
                wtindex = new Dictionary<ArrayList, KeyValuePair<double, string>>(ArrayOfObjectsComparer.Default);
                foreach (Autodesk.ProcessPower.DataObjects.PnPRow row in CFO.PartsRepository.Database.Tables["WallThicknessMap"].Select(null, null, false))
                {
                    try
                    {
                        ArrayList arryKey = new ArrayList();
                        foreach (string param in RequiredMatchPropertyNames)
                        {
                            arryKey.Add(row[param]);
                        }

                        // A later row with the same key values overwrites an earlier one, so the
                        // last matching row wins.
                        wtindex[arryKey] = new KeyValuePair<double, string>((double)row["WallThickness"], (string)row["LengthUnit"]);
                    }
                    catch (Exception)
                    {
                        //ignore - row may not hold value in wall thickness column if data unavailable
                    }
                }
            }

            ArrayList KeySegments = new ArrayList();

            foreach (String String in RequiredMatchPropertyNames)
            {
                try
                {
                    // The indexer is expected to throw for a name the port lacks; the part is then
                    // tried, and if both throw the key is left short.
                    KeySegments.Add(port[String]);
                }
                catch
                {
                    try
                    {
                        KeySegments.Add(part[String]);
                    }
                    catch
                    {
                        break;
                    }
                }
            }

            KeyValuePair<double, string> WallThickness;

            // A short key means some match value was missing, so no lookup is attempted and the -1
            // result is returned.
            if (KeySegments.Count != RequiredMatchPropertyNames.Count || !wtindex.TryGetValue(KeySegments, out WallThickness))
            {
                WallThickness = new KeyValuePair<double, string>(-1, string.Empty);
            }

            return WallThickness;

            #endregion
        }

        /// <summary>
        /// True only when every non-null selected row shares one PartFamilyId; false for a null or
        /// empty list or when two families differ. A list of only null rows returns true.
        /// </summary>
        public static bool CanDuplicateSelectedPartFamily(ArrayList SelectedItems)
        {
            if (SelectedItems == null || SelectedItems.Count == 0)
            {
                return false;
            }

            string familyId = string.Empty;
            foreach (CatalogPartRow row in SelectedItems)
            {
                if (row == null)
                {
                    continue;
                }
                // The first non-null row sets the family that every later row must match.
                if (string.IsNullOrEmpty(familyId))
                {
                    familyId = row.PropertyValue("PartFamilyId").ToString();
                }
                else if (familyId != row.PropertyValue("PartFamilyId").ToString())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Matches names that start with S or s followed by digits, then one character and a word,
        /// such as "S1.NominalDiameter" or "S2.EndType".
        /// </summary>
        public static Regex PortPropertyNameRegex = new Regex(@"^[Ss][0-9]+.\w+$");
        /// <summary>
        /// Strips the "S1." port prefix, in any case, and leaves other names unchanged. For
        /// example, "S1.NominalDiameter" becomes "NominalDiameter" while "S2.NominalDiameter" stays
        /// as given.
        /// </summary>
        public static string ParsePortPropertyName(string propname)
        {
            if (PortPropertyNameRegex.IsMatch(propname))
            {
                string[] val = propname.Split('.');
                // Only a name that splits into exactly two parts on '.' is changed, so a name with
                // extra dots is returned as is.
                if (val != null && val.Length == 2)
                {
                    if (string.Compare(val[0], "S1", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        propname = val[1];
                    }
                }
            }
            return propname;
        }
    }


}
