/*
 * Turns the results of plant database queries into report tables. Derived views build a
 * PnPDataView, often narrowed with JoinWithDrawings and FilteredObjectIds, and pass it to
 * GetDataTable. GetDataTable copies the view's columns and rows into a PelberaDataTable, choosing
 * which columns to keep, marking read-only ones and attaching picklists. While copying it can add
 * a nozzle owner tag column (when TryCreateNozzleTools has set up NozzleTools beforehand) and a
 * numeric SizeValue column parsed from a string Size column, and it can rewrite nominal diameters
 * into the project standard's units. The database, read-only flag, filter ids, nozzle tools and
 * lazily created project properties are held per instance and shared by every table load.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.ReportCreatorUtils.Resources;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    /// Manages the data retrieved from the database. The externally accessible method are not thread safe.
    /// </summary>
    public abstract class DataView
    {
        /// <summary>
        /// Stores the database and read-only flag and throws ArgumentNullException for a null
        /// database. Without filter ids, FilteredObjectIds returns null and derived views query
        /// every matching object.
        /// </summary>
        protected DataView(PlantDatabase database, bool readOnlyMode)
        {
            if (database == null)
                throw new ArgumentNullException("database");

            m_database = database;
            m_readOnlyMode = readOnlyMode;
        }

        /// <summary>
        /// Same as the other constructor, but also keeps the array reference of object ids that
        /// FilteredObjectIds later turns into a PnPRowIdArray. A null or empty array means no
        /// filtering.
        /// </summary>
        protected DataView(PlantDatabase database, bool readOnlyMode, int[] filteredObjectIds)
        {
            if (database == null)
                throw new ArgumentNullException("database");

            m_database = database;
            m_readOnlyMode = readOnlyMode;
            m_filteredObjectIds = filteredObjectIds;
        }

        /// <summary>
        /// Loads a table from the database.
        /// </summary>
        /// <param name="queryDef">Query that will return a recordset.</param>
        /// <param name="includeAllColumns">If <code>true</code> all columns will be returned otherwise only user visible columns.</param>
        /// <returns>Table generated from the Recordset.</returns>
        protected PelberaDataTable GetDataTable(PnPDataView pnpDataView, bool includeAllColumns)
        {
            // Passing null selected columns means all columns when includeAllColumns is true, and
            // every user-visible column otherwise.
            return GetDataTableInternal(pnpDataView, includeAllColumns, null);
        }

        /// <summary>
        /// Loads a table from the database.
        /// </summary>
        /// <param name="queryDef">Query that will return a recordset.</param>
        /// <param name="selectedColumns">Only these colums will be loaded into the table.</param>
        /// <returns>Table generated from the Recordset.</returns>
        protected PelberaDataTable GetDataTable(PnPDataView pnpDataView, StringCollection selectedColumns)
        {
            // With includeAllColumns false, a null or empty collection falls back to all
            // user-visible columns. Otherwise the names are matched against the full column names
            // of the view (column.Name), not the undecorated ones.
            return GetDataTableInternal(pnpDataView, false, selectedColumns);
        }

        /// <summary>
        /// Joins the results of the query with the PnPDrawings table.
        /// </summary>
        /// <param name="leftQuerySpec">The query.</param>
        /// <returns>The modified query.</returns>
        protected static PnPQuerySpecification JoinWithDrawings(PnPQuerySpecification leftQuerySpec, string drawingFilter)
        {
            // Add linkage to drawings
            PnPEqualJoinQuerySpecification projectDrawingQuerySpec = new PnPEqualJoinQuerySpecification();
            // The optional filter is set on PnPDrawings only, so it limits which drawings count as
            // linked; an empty filter keeps all drawings.
            PnPTableQuerySpecification drawingsQuerySpec = new PnPTableQuerySpecification("PnPDrawings");
            if (!string.IsNullOrEmpty(drawingFilter))
                drawingsQuerySpec.Filter = drawingFilter;
            // Inner join of PnPDataLinks.DwgId with PnPDrawings.PnPID, giving one row per data
            // link to a matching drawing.
            projectDrawingQuerySpec.RightQuerySpecification = drawingsQuerySpec;
            projectDrawingQuerySpec.LeftQuerySpecification = new PnPTableQuerySpecification("PnPDataLinks");
            projectDrawingQuerySpec.RightJoinColumns = new StringCollection();
            projectDrawingQuerySpec.RightJoinColumns.Add(PnPDatabase.PnPID);
            projectDrawingQuerySpec.LeftJoinColumns = new StringCollection();
            projectDrawingQuerySpec.LeftJoinColumns.Add("DwgId");
            projectDrawingQuerySpec.JoinOperation = JoinType.jtInner;

            // Add linkage to selected class
            PnPEqualJoinQuerySpecification objQuerySpec = new PnPEqualJoinQuerySpecification();
            objQuerySpec.RightJoinColumns = new StringCollection();
            objQuerySpec.RightJoinColumns.Add("RowId");
            objQuerySpec.LeftJoinColumns = new StringCollection();
            objQuerySpec.LeftJoinColumns.Add(PlantDatabase.PnPID);
            // Inner join of the caller's PnPID with PnPDataLinks.RowId keeps only objects with at
            // least one link to a matching drawing. An object linked several times appears once
            // per link, which GetDataTableInternal collapses by RowId.
            objQuerySpec.JoinOperation = JoinType.jtInner;
            objQuerySpec.LeftQuerySpecification = leftQuerySpec;
            objQuerySpec.RightQuerySpecification = projectDrawingQuerySpec;

            return objQuerySpec;
        }

        /// <summary>
        /// Convert List to a PnPRowIdArray.
        /// </summary>
        /// <param name="list">List of Ids.</param>
        /// <returns>PnPRowIdArray.</returns>
        protected static PnPRowIdArray ListToPnPRowIdArray(List<int> list)
        {
            // A null list yields an empty array rather than null, and the ids keep their list
            // order.
            PnPRowIdArray PnPRowIds = new PnPRowIdArray();

            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    PnPRowIds.AddLast(list[i]);
                }
            }
            return PnPRowIds;
        }
        internal void AcceptChanges(PnPRowIdArray rows)
        {
            // Null or empty arrays are skipped, so the database is only asked to accept changes
            // when there are rows.
            if ((!object.ReferenceEquals(rows, null)) && (!rows.Count.Equals(0)))
                Database.PnPDatabase.AcceptChanges(rows);
        }


        #region Nominal Diameter Map Support

        /// <summary>
        /// Rewrites a row's nominal diameter into the alternative unit system when the subclass
        /// says its units need it. Apply reads the original values from the PnPRowView and writes
        /// the converted pair into the PelberaDataRow, so it must run after the row's columns have
        /// been copied.
        /// </summary>
        private abstract class NominalDiameterMapper
        {
            /// <summary>
            /// Receives the row's non-empty NominalUnit string and decides whether the size is
            /// converted.
            /// </summary>
            public abstract bool NeedsAlternate(string units);

            public void Apply(PelberaDataRow dataRow, PnPRowView rowView)
            {
                string unitsFieldName = "NominalUnit";
                string origUnits = rowView[unitsFieldName] as string;
                // Rows with a null or empty unit are left as copied.
                if (null == origUnits)
                    return;
                if (origUnits.Length.Equals(0))
                    return;

                if (NeedsAlternate(origUnits))
                {
                    string sizeFieldName = "NominalDiameter";
                    // The unboxing cast requires NominalDiameter to hold a double; a DBNull or any
                    // other type throws InvalidCastException.
                    double origSize = (double)rowView[sizeFieldName];

                    NominalDiameter origND = new NominalDiameter(origUnits, origSize);
                    // Both the converted value and its units are written, so NominalDiameter and
                    // NominalUnit stay consistent in the output row.
                    NominalDiameter altND = origND.GetAlternativeND(null);
                    dataRow[sizeFieldName] = altND.Value;
                    dataRow[unitsFieldName] = altND.Units;
                }
            }

            /// <summary>
            /// Case-insensitive substring test of the units against NominalDiameter.Metric through
            /// HasUnitString.
            /// </summary>
            protected static bool IsMetricUnits(string val)
            {
                return HasUnitString(val, NominalDiameter.Metric);
            }
        }

        /// <summary>
        /// Chosen for Imperial project standards; converts only rows whose units contain the metric
        /// marker.
        /// </summary>
        private class ImperialNominalDiameterMapper : NominalDiameterMapper
        {
            public override bool NeedsAlternate(string units)
            {
                return IsMetricUnits(units);
            }
        }

        /// <summary>
        /// Chosen for Metric project standards; converts every row whose units do not contain the
        /// metric marker.
        /// </summary>
        private class MetricNominalDiameterMapper : NominalDiameterMapper
        {
            public override bool NeedsAlternate(string units)
            {
                return !IsMetricUnits(units);
            }
        }

        /// <summary>
        /// Chosen for MixedMetric project standards; it converts the same rows as the imperial
        /// mapper, those whose units contain the metric marker.
        /// </summary>
        private class MixedMetricNominalDiameterMapper : NominalDiameterMapper
        {
            public override bool NeedsAlternate(string units)
            {
                return IsMetricUnits(units);
            }
        }

        #endregion

        #region Nozzle Tools

        /// <summary>
        /// NozzleTools implements the Nozzle Normal Editing columns determined by looking at
        /// the project data catalogs. There should be exactly one class with "Nozzle" in its
        /// class hierarchy. Once that class is determined, there
        /// should be exactly one relationship to an overall owner of the nozzle (usually a tower,
        /// pump, vessel, or exchanger.)
        /// This code hopes to find that relationship and will simply not add any extra NNE
        /// columns if the information does not allow for it.
        /// </summary>
        protected class NozzleTools
        {
            static readonly string kPnPID = "PnPID";
            static readonly string kTag = "Tag";

            private PlantDatabase m_db;
            private string m_ownedName;
            private string m_ownerName;
            /// <summary>
            /// Maps the PnPID returned by the ownership query to the owner's tag. It is built on
            /// the first GetNozzleOwnerTag call and then reused for the life of this instance.
            /// </summary>
            private Dictionary<long, string> m_ownerMap;

            /// <summary>
            /// Private so that instances only come from Create, which checks that both tables exist
            /// first.
            /// </summary>
            private NozzleTools(PlantDatabase db, string ownerName, string ownedName)
            {
                m_db = db;
                m_ownerName = ownerName;
                m_ownedName = ownedName;
            }

            /// <summary>
            /// returns an instance if there is enough information in the project were this
            /// work, otherwise returns null.
            /// </summary>
            /// <param name="db"></param>
            /// <param name="ownerName">the table that owns other items ( tower, pump, etc )</param>
            /// <param name="ownedName">the data type that is owned ( nozzle )</param>
            /// <returns></returns>
            public static NozzleTools Create(PlantDatabase db, string ownerName, string ownedName)
            {
                // Returns null when db or either name is missing, when the PnPDatabase or its
                // tables are null, or when either named table is absent. Callers treat null as "no
                // owner tag column".
                NozzleTools result = null;

                if (db != null && !string.IsNullOrEmpty(ownerName) &&
                    !string.IsNullOrEmpty(ownedName))
                {
                    PnPDatabase pnpDb = db.PnPDatabase;
                    if (pnpDb != null)
                    {
                        PnPTables tables = pnpDb.Tables;
                        if (tables != null && tables.Contains(ownerName) && tables.Contains(ownedName))
                            result = new NozzleTools(db, ownerName, ownedName);
                    }
                }

                return result;
            }

            public PelberaDataColumn CreateOwnerTagColumn()
            {
                PnPDatabase pnpDb = m_db.PnPDatabase;

                string columnLabel = null;
                // The owned table name becomes part of the column name; its localized class name
                // is used only for the caption.
                string columnName = m_ownedName;
                try
                {
                    PnPTable ownedTableData = pnpDb.Tables[columnName];
                    columnLabel = m_db.GetLocalizedClassDisplayName(ownedTableData);
                }
                catch { }      // not preventing label assignment if this fails.
                if (string.IsNullOrEmpty(columnLabel))
                    columnLabel = m_ownedName;


                string ownerLabel = null;
                string ownerName = m_ownerName;
                try
                {
                    // A new PnPTable is built from the owner name just for the label lookup; if
                    // this or the lookup throws, the raw owner name is used.
                    PnPTable ownerTableData = new PnPTable(ownerName);
                    ownerLabel = m_db.GetLocalizedClassDisplayName(ownerTableData);
                }
                catch { }      // not preventing label assignment if this fails.
                if (string.IsNullOrEmpty(ownerLabel))
                    ownerLabel = m_ownerName;

                string propertyName = kTag;
                string propLabel = null;
                try
                {
                    propLabel = m_db.StringTablesManager.GetClassPropertyLocalizedString(ownerName, propertyName);
                }
                catch { }      // not preventing label assignment if this fails.
                if (string.IsNullOrEmpty(propLabel))
                    propLabel = propertyName;

                // Example: owned Nozzle and owner Equipment give the column name
                // Nozzle_Equipment_Tag, with a caption built the same way from the localized
                // labels. Each label falls back to its raw name when it is empty or its lookup
                // throws. The column is read-only because its values come from the ownership map.
                return new PelberaDataColumn(string.Format("{0}_{1}_{2}", columnName, ownerName, propertyName), typeof(string))
                {
                    Caption = string.Format("{0}_{1}_{2}", columnLabel, ownerLabel, propLabel),
                    ReadOnly = true
                };
            }

            public object GetNozzleOwnerTag(PnPRowView rowView)
            {
                // Rows without a PnPID, or whose PnPID is not in the map, get DBNull.
                if (rowView.IsNull(kPnPID))
                    return DBNull.Value;

                // The unboxing cast assumes PnPID is stored as a long.
                long pnpId = (long)rowView[kPnPID];
                if (m_ownerMap == null)
                    m_ownerMap = InitOwnerMap();
                if (m_ownerMap.ContainsKey(pnpId))
                    return m_ownerMap[pnpId];
                return DBNull.Value;
            }

            private Dictionary<long, string> InitOwnerMap()
            {
                Dictionary<long, string> map = new Dictionary<long, string>();

                try
                {
                    // Follows the AssetOwnership relationship from the owned table (role Owned) to
                    // the owner table (role Owner).
                    PnPRelationshipQuerySpecification rqs = new PnPRelationshipQuerySpecification(
                        new StringCollection() { "AssetOwnership" },
                        "Owned",
                        "Owner",
                        new PnPTableQuerySpecification(m_ownedName),
                        new PnPTableQuerySpecification(m_ownerName));

                    // Selects the owner's Tag, qualified by table name, together with PnPID; the
                    // same qualified name is used to read the value back.
                    string xxxTag = string.Format("{0}.{1}", m_ownerName, kTag);
                    PnPQueryDefinition qd = new PnPQueryDefinition(
                        new StringCollection() { xxxTag, kPnPID },
                        rqs);

                    using (PnPQuery query = new PnPQuery(m_db.PnPDatabase, qd))
                    using (PnPDataView rownViews = new PnPDataView(query))
                    {
                        foreach (PnPRowView rowView in rownViews)
                        {
                            long pnpId = (long)rowView[kPnPID];
                            // Dictionary.Add throws on a repeated PnPID. The outer catch then ends
                            // the loop, and only the entries added so far are returned.
                            map.Add(pnpId, rowView[xxxTag] as string);
                        }
                    }
                }
                catch { }
                return map;
            }

            public bool IsNozzleTable(PnPTable table)
            {
                // True when the table is of the owned kind according to IsKindOf;
                // GetDataTableInternal uses this to decide whether the owner tag column is added.
                return table.IsKindOf(m_ownedName);
            }
        }

        #endregion

        #region Generic Size Tools

        /// <summary>
        /// Builds the SizeValue column and fills it with the number extracted from each row's Size
        /// value.
        /// </summary>
        protected static class SizeTools
        {
            public static PelberaDataColumn CreateSizeValueColumn(PlantDatabase db)
            {
                string name = "SizeValue";
                string label = null;
                try
                {
                    // The label comes from the class string table under the key SizeValue; if the
                    // lookup throws or returns empty, the resource text is used.
                    label = db.StringTablesManager.GetClassLocalizedString(name);
                }
                catch { }      // not preventing label assignment if this fails.

                if (string.IsNullOrEmpty(label))
                    label = Resources.ReportCreatorUtils.SizeValueColumnName;

                return new PelberaDataColumn(name, typeof(double))
                {
                    Caption = label,
                    ReadOnly = true
                };
            }

            public static double GetSizeValue(PnPRowView rowView)
            {
                // NaN marks "no usable number"; GetDataTableInternal stores it as DBNull.
                double result = double.NaN;

                object val = rowView["Size"];
                if (val != null)
                {
                    string origValue = val.ToString();
                    double parsedVal;
                    // A DBNull Size becomes an empty string through ToString and so also yields
                    // NaN. NumberExtractor decides what text counts as a number; only its success
                    // flag and value are used.
                    if (!string.IsNullOrEmpty(origValue) && NumberExtractor.GetDoubleValue(out parsedVal, origValue))
                    {
                        result = parsedVal;
                    }
                }

                return result;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the database.
        /// </summary>
        public PlantDatabase Database
        {
            get
            {
                return m_database;
            }
        }

        /// <summary>
        /// Gets the object Ids as a PnPRowIdArray. If object Ids are null
        /// the method returns null.
        /// </summary>
        /// <returns>Array of objects Ids</returns>
        internal PnPRowIdArray FilteredObjectIds
        {
            get
            {
                PnPRowIdArray list = null;
                // Null is returned for both a null and an empty array, so callers treat both as
                // "no filter". A new PnPRowIdArray is built on every access.
                if (null != m_filteredObjectIds && m_filteredObjectIds.Length > 0)
                {
                    list = new PnPRowIdArray();
                    foreach (int id in m_filteredObjectIds)
                    {
                        list.AddLast(id);
                    }
                    return list;
                }

                return list;
            }
        }

        /// <summary>
        /// Gets the read-only mode.
        /// </summary>
        public bool ReadOnlyMode
        {
            get { return m_readOnlyMode; }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Loads a table from the database.
        /// </summary>
        /// <param name="queryDef">Query that will return a recordset.</param>
        /// <param name="includeAllColumns">If <code>true</code> all columns will be returned otherwise only user visible columns.</param>
        /// <param name="selectedColumns">Only these colums will be loaded into the table if they are not null or empty otherwise all columns will be loaded.</param>
        /// <returns>Table generated from the Recordset.</returns>
        private PelberaDataTable GetDataTableInternal(PnPDataView pnpDataView, bool includeAllColumns, StringCollection selectedColumns)
        {
            if (null == pnpDataView)
                throw new ArgumentNullException("pnpDataView");

            // Get the list of the column names of the table.
            PelberaDataTable dataTable = new PelberaDataTable(pnpDataView.GetListName(null));
            // BeginLoadData suspends notifications, index maintenance and constraints until the
            // matching EndLoadData at the end of this method.
            dataTable.BeginLoadData();

            // If only user visible columns are requested and there's not table
            // specified all user visible columns should be added.
            bool loadAllUserVisibleColumns = false;
            // There are three selection modes. If includeAllColumns is true, every column is kept.
            // Otherwise a null or empty selectedColumns means user-visible columns only, and a
            // non-empty one means only the listed names.
            if (false == includeAllColumns)
            {
                if ((null == selectedColumns) || (0 == selectedColumns.Count))
                    loadAllUserVisibleColumns = true;
            }


            #region Column Cache

            // Holds the first output column whose undecorated name matches each key; a null entry
            // means no such column was loaded. The later sections use it to decide whether nominal
            // diameter mapping and SizeValue apply.
            Dictionary<string, PelberaDataColumn> columnCache = new Dictionary<string, PelberaDataColumn>
            {
                { "NominalDiameter", null },
                { "NominalUnit", null },
                { "Size", null },
                { "SizeValue", null },
            };

            // Collects every table in the results, including tables whose columns were all
            // excluded, so the nozzle check sees all of them.
            HashSet<PnPTable> tableCache = new HashSet<PnPTable>();

            #endregion

            // Add the columns to the table
            string dataLinksDwgIdColumnName = string.Empty;
            // DescribeResults pairs each result column with its source table; each column passes
            // through the filters below before an output column is created.
            foreach (KeyValuePair<PnPTable, PnPColumn> kvpPnp in pnpDataView.DescribeResults())
            {
                PnPColumn column = kvpPnp.Value;
                PnPTable pnpTable = kvpPnp.Key;

                tableCache.Add(pnpTable);
                
                string columnName = PlantDatabase.GetUndecoratedColumnName(column.Name);
                // Remembers the full name of the data-link DwgId column even when that column is
                // left out of the output, so each row can still carry its drawing id.
                if (pnpTable.Name == "PnPDataLinks" && columnName.Equals("DwgId"))
                {
                    dataLinksDwgIdColumnName = column.Name;
                }

                // If all columns are not requested and the user did not
                // specify a group/class of columns.
                if (false == includeAllColumns)
                {
                    // If all user visible columns of the table is to be populated the column should be added
                    // only if it is a user visible column of the table. else the column should be excluded.
                    if (loadAllUserVisibleColumns)
                    {
                        // In user-visible mode, only PnID is shown from PnPDrawings and nothing
                        // from PnPDataLinks; other tables keep only their user-visible columns.
                        if (pnpTable.Name == "PnPDrawings")
                        {
                            // Only these should be included.
                            if (!columnName.Equals("PnID"))
                                continue;
                        }
                        else if (pnpTable.Name == "PnPDataLinks")
                        {
                            continue;
                        }
                        else if (!PlantDatabase.IsColumnUserVisible(pnpTable, column))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // If the user did not want this column ignore the column.
                        if (!selectedColumns.Contains(column.Name))
                            continue;
                    }
                }

                // Is this a read-only column?
                PelberaDataColumn dataColumn = new PelberaDataColumn(column.Name, column.ColumnType);
                dataColumn.Caption = Database.GetLocalizedPropertyDisplayName(pnpTable, column);
                // A column is read-only in read-only mode, for tag columns, or when the schema
                // marks it read-only. Picklists are attached only to editable columns and only
                // when non-empty.
                dataColumn.ReadOnly = m_readOnlyMode || Database.IsTagColumn(column) || PlantDatabase.IsColumnReadOnly(pnpTable, column);
                if (false == dataColumn.ReadOnly)
                {
                    PicklistItemCollection pickListValues = Database.GetPickListValues(column);
                    if ((null != pickListValues) && (0 < pickListValues.Count))
                        dataColumn.Picklist = pickListValues;
                }
                dataTable.Columns.Add(dataColumn);

                // Keys are undecorated names, so a Size column from any joined table can fill the
                // Size slot, and the first one added wins.
                if (columnCache.ContainsKey(columnName) && columnCache[columnName] == null)
                    columnCache[columnName] = dataColumn;
            }

            #region Nominal Diameter Mapping

            // Create the map if the needed data has been loaded into the table successfully
            NominalDiameterMapper dataMapper = null;
            // Conversion is attempted only when both nominal diameter columns are in the output.
            // CreateNominalDiameterMapper throws ReportCreatorUtilsException for an unusable
            // project standard, which stops the whole load.
            if ((columnCache["NominalDiameter"] != null) &&
                (columnCache["NominalUnit"] != null))
            {
                dataMapper = CreateNominalDiameterMapper();
            }
            #endregion
            #region Nozzle Owner Tag

            PelberaDataColumn nozzleOwnerTagColumn = null;
            // NozzleTools exists only after a successful TryCreateNozzleTools call; otherwise no
            // owner tag column is added.
            NozzleTools nozzleTools = GetNozzleTools();
            if (nozzleTools != null)
            {
                DataColumnCollection dataColumns = dataTable.Columns;
                // At most one owner tag column is added, because the loop stops at the first
                // nozzle table. If a column of that name already exists it is not added again, but
                // nozzleOwnerTagColumn still carries the name, so the existing column gets filled
                // per row.
                foreach (PnPTable pnpTable in tableCache)
                {
                    if (nozzleTools.IsNozzleTable(pnpTable))
                    {
                        nozzleOwnerTagColumn = nozzleTools.CreateOwnerTagColumn();
                        if (dataColumns.Contains(nozzleOwnerTagColumn.ColumnName))
                            break;

                        dataColumns.Add(nozzleOwnerTagColumn);
                        break;
                    }
                }
            }
            #endregion
            #region Generic Size Param


            PelberaDataColumn sizeColumn = columnCache["Size"];
            PelberaDataColumn sizeValueColumn = columnCache["SizeValue"];
            // SizeValue is added only when a string Size column is present and the query did not
            // already supply SizeValue.
            if (sizeColumn != null && sizeValueColumn == null && sizeColumn.DataType == typeof(string))
            {
                sizeValueColumn = SizeTools.CreateSizeValueColumn(Database);
                if (sizeValueColumn != null)
                    dataTable.Columns.Add(sizeValueColumn);
            }

            #endregion


            // Load data from the recordset to the table.
            HashSet<int> rowIds = new HashSet<int>();
            for (int i = 0; i < pnpDataView.Count; i++)
            {
                PnPRowView rowView = (PnPRowView)pnpDataView[i];

                // Pipe and PipeBend rows that belong to a PipeBendGroup through the Part role are
                // left out. Any exception in this check, including from reading ClassName, is
                // ignored and the row is kept.
                try
                {
                    // Take care of OO/pipebend
                    string className = rowView.ClassName;    // PIM-5968: wrapped in try/catch because this was failing for
                                                             // tables here that don't have a PnPClass property on them,
                                                             // such as PnPPipeBendProperties
    
                    if (String.Compare(className, "Pipe", StringComparison.OrdinalIgnoreCase) == 0 ||
                        String.Compare(className, "PipeBend", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        PnPRelationshipType pnpPipeBendGroupType = m_database.PnPDatabase.RelationshipTypes["PipeBendGroupRelationship"];
                        if (pnpPipeBendGroupType != null && 
                            pnpPipeBendGroupType.HasRelatedRows(new KeyValuePair<string, int>("Part", rowView.RowId), "PipeBendGroup"))
                            continue;
                    }
                }
                catch { }
    
                // Repeated RowIds, which the drawing join produces for objects linked more than
                // once, are dropped, and the first occurrence is kept.
                if (false == rowIds.Contains(rowView.RowId))
                {
                    rowIds.Add(rowView.RowId);
                    PelberaDataRow dataRow = dataTable.NewRow() as PelberaDataRow;
                    dataRow.RowId = rowView.RowId;
                    // DwgId is set only when the view contained the PnPDataLinks DwgId column;
                    // Convert.ToInt32 throws if that value is DBNull.
                    if (!string.IsNullOrEmpty(dataLinksDwgIdColumnName))
                        dataRow.DwgId = Convert.ToInt32(rowView[dataLinksDwgIdColumnName]);
                    
                    //for each column add items to the selection.
                    foreach (PelberaDataColumn dataColumn in dataTable.Columns)
                    {
                        string columnName = dataColumn.ColumnName;
                        // The added owner tag and SizeValue columns are handled before the IsNull
                        // check because rowView has no values of its own for them.
                        if (nozzleOwnerTagColumn != null && columnName == nozzleOwnerTagColumn.ColumnName)
                        {
                            dataRow[columnName] = nozzleTools.GetNozzleOwnerTag(rowView);
                        }
                        else if (sizeValueColumn != null && columnName == sizeValueColumn.ColumnName)
                        {
                            double val = SizeTools.GetSizeValue(rowView);
                            dataRow[columnName] = (double.IsNaN(val)) ? (object)DBNull.Value : val;
                        }
                        else if (rowView.IsNull(columnName))
                            dataRow[columnName] = DBNull.Value;
                        else
                            dataRow[columnName] = rowView[columnName];
                    }

                    // Runs after the copy so that the converted diameter and units overwrite the
                    // copied ones.
                    if (dataMapper != null)
                    {
                        dataMapper.Apply(dataRow, rowView);
                    }

                    dataTable.Rows.Add(dataRow);
                }
            }

            dataTable.EndLoadData();

            return dataTable;
        }

        private NominalDiameterMapper CreateNominalDiameterMapper()
        {
            // The project standard selects the mapper by case-insensitive substring. Imperial
            // without Metric gives the imperial mapper, MixedMetric gives the mixed mapper, and
            // Metric gives the metric mapper. The MixedMetric test comes before the Metric test
            // because MixedMetric also contains Metric. A standard that is empty, that has both
            // Imperial and Metric, or that has neither ends in ReportCreatorUtilsException.
            string projectStandard = ProjectProperties.GetPropertyValue("Project_Standard");
            string dbName = Database.PnPDatabase.Name;
            NominalDiameterMapper mapper = null;
            string errMsg = null;

            if (projectStandard.Length <= 0)
            {
                errMsg = string.Format(Resources.ReportCreatorUtils.Msg_ProjectStandard_InvalidLength, projectStandard.Length, dbName);
            }
            else if (HasImperial(projectStandard))
            {
                if (HasMetric(projectStandard))
                {
                    errMsg = string.Format(Resources.ReportCreatorUtils.Msg_ProjectStandard_ImperialInvalid, projectStandard, dbName);
                }
                else
                {
                    mapper = new ImperialNominalDiameterMapper();
                }
            }
            else if (HasMixedMetric(projectStandard))
            {
                if (HasImperial(projectStandard))
                {
                    errMsg = string.Format(Resources.ReportCreatorUtils.Msg_ProjectStandard_MixedMetricInvalid, projectStandard, dbName);
                }
                else
                {
                    mapper = new MixedMetricNominalDiameterMapper();
                }
            }
            else if (HasMetric(projectStandard))
            {
                if (HasImperial(projectStandard))
                {
                    errMsg = string.Format(Resources.ReportCreatorUtils.Msg_ProjectStandard_MetricInvalid, projectStandard, dbName);
                }
                else
                {
                    mapper = new MetricNominalDiameterMapper();
                }
            }
            else
            {
                errMsg = string.Format(Resources.ReportCreatorUtils.Msg_ProjectStandard_UnexpectedValue, projectStandard, dbName);
            }

            if (errMsg != null)
                throw new ReportCreatorUtilsException(errMsg);

            return mapper;
        }

        /// <summary>
        /// Must be called before GetDataTable for the owner tag column to appear. If Create throws,
        /// the exception is ignored and the previous value stays; a null result from Create clears
        /// it.
        /// </summary>
        public void TryCreateNozzleTools(PlantDatabase db, string ownerName, string ownedName)
        {
            try
            {
                m_nozzleTools = NozzleTools.Create(db, ownerName, ownedName);
            }
            catch { }
        }

        private static bool HasImperial(string val)
        {
            return HasUnitString(val, "Imperial");
        }

        private static bool HasMetric(string val)
        {
            return HasUnitString(val, "Metric");
        }

        private static bool HasMixedMetric(string val)
        {
            return HasUnitString(val, "MixedMetric");
        }

        /// <summary>
        /// Case-insensitive substring search using the invariant culture; val must not be null.
        /// </summary>
        private static bool HasUnitString(string val, string unit)
        {
            return val.IndexOf(unit, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        private NozzleTools GetNozzleTools()
        {
            return m_nozzleTools;
        }

        private ProjectProperties ProjectProperties
        {
            get
            {
                // Created on first use and reused for later mapper lookups.
                if (m_projProps == null)
                    m_projProps = new ProjectProperties(Database);
                return m_projProps;
            }
        }
        #endregion

        #region Private Data

        private PlantDatabase m_database;
        private int[] m_filteredObjectIds;
        /// <summary>
        /// The initializer is always overwritten by both constructors.
        /// </summary>
        private bool m_readOnlyMode = true;
        /// <summary>
        /// Stays null until TryCreateNozzleTools gets a non-null result from Create.
        /// </summary>
        private NozzleTools m_nozzleTools = null;
        private ProjectProperties m_projProps = null;
        #endregion
    }
}
