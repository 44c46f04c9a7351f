/*
 * Builds one combined report table from several plant classes. Each selected class is queried with
 * its own row filters and sort order, joined through PnPDataLinks to PnPDrawings, and the
 * per-class tables are merged row by row on the PnPID key, plus the drawing PnPID when that column
 * exists. AddClassDefinition and AddColumnInfo fill the ordered class list and AddDrawing fills
 * the drawing-guid list; GetDataTable reads both, so they must be called before it. Result columns
 * are renamed with their table name and captioned with localized names, and an optional
 * ACP_ClassOrder column records which selected class a row came from. The node types below form a
 * tree whose nodes fetch children and tables lazily from their parent view and rebuild a table
 * when the database has been written since it was cached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ReportCreatorUtils.Database;
using Autodesk.ProcessPower.ReportCreatorUtils.Resources;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    // Inside this namespace the plain name would find the utility class or the Resources namespace first.
    using ReportCreatorUtils = Autodesk.ProcessPower.ReportCreatorUtils.Resources.ReportCreatorUtils;

    public class MultiClassDataView : SimpleDataView
    {
        /// <summary>
        /// Ordered list of selected classes, each with its per-property filter and sort settings.
        /// Position matters: GetDataTable numbers the classes from 1 in this order, and the first
        /// class's table becomes the base that later tables merge into. IsClassSelected keeps class
        /// names unique here.
        /// </summary>
        readonly List<KeyValuePair<ClassDefinition, ColumnFilters>> m_selectedClasses = new List<KeyValuePair<ClassDefinition, ColumnFilters>>();
        /// <summary>
        /// Drawing guids that restrict every class query. When the collection is empty, no drawing
        /// filter is applied and both joins are left outer joins, so rows without a drawing are
        /// kept.
        /// </summary>
        readonly System.Collections.Specialized.StringCollection m_selectedDrawings = new System.Collections.Specialized.StringCollection();
        /// <summary>
        /// When true, every result row gets an ACP_ClassOrder value holding the 1-based position of
        /// the class it came from.
        /// </summary>
        readonly bool m_addClassOrderColumn;

        private const string ACPClassOrderColumn = "ACP_ClassOrder";

        public MultiClassDataView(PlantDatabase database, bool readOnlyMode, bool addClassOrderColumn)
            : base(database, readOnlyMode)
        {
            m_addClassOrderColumn = addClassOrderColumn;
        }

        public override PelberaDataTable GetDataTable()
        {
            PelberaDataTable pelberaDataTable = null;

            // classOrder is the position of the class being processed. pipeOrder and pipeBendOrder
            // remember where Pipe and PipeBendGroup sit in the list, so that bend rows can be
            // renumbered after the loop.
            int classOrder = 0;
            int pipeOrder = 0;
            int pipeBendOrder = 0;
            
            foreach (var selectedClass in m_selectedClasses)
            {
                try
                {
                    classOrder++;
                    ClassDefinition pipeClsDef = null;
                    ClassDefinition pipeBendClsDef = null;
                    // For PipeBendGroup, the Pipe and PipeBend classes derived from its base class
                    // supply the real columns used below. If a lookup throws, the empty catch
                    // swallows it and pipeBendOrder is not recorded, so the renumbering after the
                    // loop is skipped.
                    if (0 == string.Compare(selectedClass.Key.Name, "PipeBendGroup", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            pipeClsDef = selectedClass.Key.BaseClass.GetDerivedClassDefinition("Pipe");
                            pipeBendClsDef = selectedClass.Key.BaseClass.GetDerivedClassDefinition("PipeBend");
                            pipeBendOrder = classOrder;
                        }
                        catch
                        {
                        }
                    }
                    else if (0 == string.Compare(selectedClass.Key.Name, "Pipe", StringComparison.OrdinalIgnoreCase))
                    {
                        pipeOrder = classOrder;
                    }

                    // The class view is disposed once its rows have been copied into
                    // classDataTable.
                    using (PnPDataView classView = GetClassDataView(selectedClass.Key, selectedClass.Value))
                    {
                        PelberaDataTable classDataTable = GetDataTable(classView, true);

                        foreach (var pair in classView.DescribeResults())
                        {
                            PnPColumn column = pair.Value;
                            PnPTable table = column.Table;
                            // Only columns found both in their source table and in the class
                            // result table are renamed and captioned.
                            if (table.Columns.Contains(column.Name) && classDataTable.Columns.Contains(column.Name))
                            {
                                if (null != pipeClsDef)
                                {
                                    // If this is a "PipeBendGroup" class, we better replace the
                                    // computed column with the real one, because the computed column is not 'calculatable'
                                    PropertyDefinition propDef = pipeClsDef.GetProperty(column.Name);
                                    // Pipe's property is preferred; PipeBend is consulted only
                                    // when Pipe has no property of that name.
                                    if (null == propDef && null != pipeBendClsDef)
                                    {
                                        propDef = pipeBendClsDef.GetProperty(column.Name);
                                    }

                                    if (null != propDef)
                                    {
                                        column = propDef.Column;
                                        table = column.Table;
                                    }
                                }
                                
                                // The replacement column was found under the same name, so this
                                // lookup by name still hits the column of the class result table.
                                DataColumn datacolumn = classDataTable.Columns[column.Name];
                                string columnNamePrefix = string.Empty;
                                string columnDisplayNamePrefix = string.Empty;
                                // Example: column Size from a non-base table Pipe becomes
                                // Pipe_Size, with a caption of the localized class name, an
                                // underscore and the localized property name. Principal-base
                                // columns keep their plain name and get only the property caption.
                                if (!table.IsPrincipalBase)
                                {
                                    // Do not add the table prefix for the PnPBase columns!
                                    columnNamePrefix = table.Name;
                                    columnDisplayNamePrefix = Database.GetLocalizedClassDisplayName(table);
                                }
                                datacolumn.ColumnName = string.IsNullOrEmpty(columnNamePrefix) ? datacolumn.ColumnName : columnNamePrefix + "_" + datacolumn.ColumnName;

                                var propertyDisplayName = Database.GetLocalizedPropertyDisplayName(table, column);
                                datacolumn.Caption = string.IsNullOrEmpty(columnDisplayNamePrefix) ? propertyDisplayName : string.Format("{0}_{1}", columnDisplayNamePrefix, propertyDisplayName);
                            }
                        }

                        if (m_addClassOrderColumn)
                        {
                            // Every row of this class gets the same value, for example 2 for the
                            // second selected class. If Merge later matches one of these rows with
                            // a row from a later class, the value is overwritten with that later
                            // class's number.
                            DataColumn classOrderColumn = classDataTable.Columns.Add(ACPClassOrderColumn, typeof(int));
                            foreach (DataRow row in classDataTable.Rows)
                            {
                                row[classOrderColumn] = classOrder;
                            }
                        }

                        // The first class's table becomes the result object itself; every later
                        // class is merged into it.
                        if (null == pelberaDataTable)
                        {
                            pelberaDataTable = classDataTable;
                        }
                        else
                        {
                            // Rows are matched on PnPID, plus PnPDrawings.PnPID when that column
                            // exists. An object returned by two class queries therefore ends up as
                            // one row, with the later class's values winning in shared columns.
                            System.Collections.Specialized.StringCollection primaryKeys = new System.Collections.Specialized.StringCollection();
                            primaryKeys.Add(PnPDatabase.PnPID);
                            if (classDataTable.Columns.Contains("PnPDrawings.PnPID"))
                            {
                                primaryKeys.Add("PnPDrawings.PnPID");
                            }
                            Merge(pelberaDataTable, classDataTable, primaryKeys);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure for any class, including inside Merge, is wrapped with
                    // FailedToGenerateViewData and stops the whole build.
                    throw new ReportCreatorUtilsException(ErrorCode.FailedToGenerateViewData, string.Format(ReportCreatorUtils.Msg_FailedToGenerateViewData, ex.Message), ex);
                }
            }

            try
            {
                // This applies only when both Pipe and PipeBendGroup were selected. Rows carrying
                // PipeBendGroup's number get Pipe's number instead. Example: Pipe first (1) and
                // PipeBendGroup third (3) turns every 3 into 1. Errors here are ignored and leave
                // the numbers as they were.
                if (m_addClassOrderColumn && pipeOrder > 0 && pipeBendOrder > 0 && null != pelberaDataTable)
                {
                    // The DataColumnCollection name indexer returns null when no such column
                    // exists, hence the check below.
                    DataColumn colClassOrder = pelberaDataTable.Columns[ACPClassOrderColumn];
                    if (null != colClassOrder)
                    {
                        foreach (DataRow row in pelberaDataTable.Rows)
                        {
                            if ((int)row[colClassOrder] == pipeBendOrder)
                            {
                                row[colClassOrder] = pipeOrder;
                            }
                        }
                    }
                }
            }
            catch
            {
            }            
                                    
            // Runs after the loop. If no class is selected, pelberaDataTable is still null here and
            // the loop throws.
            ClassDefinition drawingsClsDef = Database.GetDrawingsClassDefinition();
            // Drawing columns get the Drawings resource text, an underscore and the drawing
            // property's display name as their caption. When the drawing class has no property of
            // that name, the raw property name is used instead.
            foreach (DataColumn dataColumn in pelberaDataTable.Columns)
            {
                if (dataColumn.ColumnName.StartsWith("PnPDrawings", StringComparison.Ordinal))
                {
                    // Length + 1 drops the prefix and the one separator character after it; for
                    // example, PnPDrawings_Title yields Title.
                    string propertyName = dataColumn.ColumnName.Substring("PnPDrawings".Length + 1);
                    var propDef = drawingsClsDef.GetProperty(propertyName);
                    string propDisplayName = propDef != null ? propDef.DisplayName : propertyName;
                    dataColumn.Caption = String.Format("{0}_{1}", ReportCreatorUtils.Drawings, propDisplayName);
                }
            }

            return pelberaDataTable;
        }

        /// <summary>
        /// An unknown class name throws ClassDefinitionNotFound. A class whose name is already
        /// selected is left untouched together with its existing filters; otherwise the class is
        /// appended with an empty filter set.
        /// </summary>
        public void AddClassDefinition(string classDefName)
        {
            ClassDefinition clsDef = Database.GetClassDefinition(classDefName);
            if (clsDef == null)
            {
                string errDesc = string.Format(ReportCreatorUtils.ClassDefinitionNotFound, clsDef);
                throw new ReportCreatorUtilsException(ErrorCode.ClassDefinitionNotFound, errDesc);
            }

            if (IsClassSelected(clsDef))
            {
                return;
            }

            ColumnFilters columnInfos = new ColumnFilters();
                
            KeyValuePair<ClassDefinition, ColumnFilters> pair = new KeyValuePair<ClassDefinition, ColumnFilters>(clsDef, columnInfos);
            m_selectedClasses.Add(pair);
        }

        /// <summary>
        /// Records the filter and sort order for one property of a class, selecting the class first
        /// if it is not yet in the list. An existing setting for the same property is replaced. An
        /// unknown class name throws ClassDefinitionNotFound, and an unknown property throws
        /// ClassDefinitionColumnNotFound.
        /// </summary>
        public void AddColumnInfo(string classDefName, ColumnInfo colInfo)
        {
            ClassDefinition clsDef = Database.GetClassDefinition(classDefName);
            if (clsDef == null)
            {
                string errDesc = string.Format(ReportCreatorUtils.ClassDefinitionNotFound, clsDef);
                throw new ReportCreatorUtilsException(ErrorCode.ClassDefinitionNotFound, errDesc);
            }

            PropertyDefinition property = clsDef.GetProperty(colInfo.ColumnName);
            if (property == null)
            {
                string errDesc = string.Format(ReportCreatorUtils.ClassDefinitionColumnNotFound, colInfo.ColumnName);
                throw new ReportCreatorUtilsException(ErrorCode.ClassDefinitionColumnNotFound, errDesc);
            }

            if (IsClassSelected(clsDef))
            {
                foreach (var pair in m_selectedClasses)
                {
                    // Class names are compared with ==, which is ordinal and case-sensitive, the
                    // same rule IsClassSelected uses.
                    if (pair.Key.Name == clsDef.Name)
                    {
                        ColumnFilters columnInfos = pair.Value;
                        if (columnInfos.ContainsKey(property))
                            columnInfos[property] = colInfo;
                        else
                            columnInfos.Add(property, colInfo);
                    }
                }
            }
            else
            {
                ColumnFilters columnInfos = new ColumnFilters();
                columnInfos.Add(property, colInfo);
                
                KeyValuePair<ClassDefinition, ColumnFilters> pair = new KeyValuePair<ClassDefinition, ColumnFilters>(clsDef, columnInfos);
                m_selectedClasses.Add(pair);
            }
        }

        public void AddDrawing(string drawingId)
        {
            if (string.IsNullOrEmpty(drawingId))
            {
                throw new ArgumentException(ReportCreatorUtils.NullOrEmptyParameter, "drawingId");
            }

            // Duplicates are ignored. StringCollection.IndexOf compares case-sensitively, so guids
            // that differ only in letter case are both kept.
            if (m_selectedDrawings.IndexOf(drawingId) == -1)
            {
                m_selectedDrawings.Add(drawingId);
            }
        }

        /// <summary>
        /// Returns the live collection, so changes made through it alter the drawing filter of
        /// later queries.
        /// </summary>
        public System.Collections.Specialized.StringCollection SelectedDrawings
        {
            get { return m_selectedDrawings; }
        }

        public bool IsValid
        {
            get
            {
                // Only a view with at least one selected class can produce a table.
                return (m_selectedClasses.Count > 0);
            }
        }

        /// <summary>
        /// Builds one query per class. The class table is joined on its PnPID to RowId of a
        /// PnPDataLinks-to-PnPDrawings join, which is itself joined on DwgId = PnPID. Both joins
        /// are inner joins when drawings are selected and left outer joins otherwise. The query
        /// also carries the class's row filter and sort items, and selects all class properties
        /// plus every drawing property.
        /// </summary>
        PnPDataView GetClassDataView(ClassDefinition clsDef, ColumnFilters columnInfos)
        {
            string filterString = null;
            bool useInnerJoin = (null != m_selectedDrawings && m_selectedDrawings.Count > 0);
            if (useInnerJoin)
            {
                // Example: guids a and b give " PnPDrawingGuid IN ('a','b')". Any single quote
                // inside a guid is doubled so that it stays inside its literal.
                filterString = " PnPDrawingGuid IN (";
                bool firstValue = true;
                foreach (string guidString in m_selectedDrawings)
                {
                    if (firstValue)
                    {
                        firstValue = false;
                    }
                    else
                    {
                        filterString += ",";
                    }

                    filterString += "'" + guidString.Replace("'", "''") + "'";
                }

                filterString += ")";
            }

            List<PnPSortItem> orderByList = new List<PnPSortItem>();

            string rowsFilterString = string.Empty;

            // Filters of all properties are joined with " and ", and properties without a filter
            // add nothing. Each property with a sort order adds one sort item, in the collection's
            // enumeration order.
            if (null != columnInfos && columnInfos.Count > 0)
            {
                bool firstPart = true;
                foreach (var pair in columnInfos)
                {
                    if (!string.IsNullOrEmpty(pair.Value.Filter))
                    {
                        if (firstPart)
                        {
                            firstPart = false;
                        }
                        else
                        {
                            rowsFilterString += " and ";
                        }
                        
                        rowsFilterString += ColumnInfo.BuildColumnFilterString(pair.Key.Name, pair.Value.Filter, true);
                    }

                    if (pair.Value.SortOrder != SortOrderType.None)
                    {
                        // A SortOrder other than Ascending or Descending leaves SortDirection at
                        // its default value.
                        PnPSortItem sortItem = default(PnPSortItem);
                        sortItem.SortColumn = pair.Key.Name;

                        if (pair.Value.SortOrder == SortOrderType.Ascending)
                        {
                            sortItem.SortDirection = ListSortDirection.Ascending;
                        }
                        else if (pair.Value.SortOrder == SortOrderType.Descending)
                        {
                            sortItem.SortDirection = ListSortDirection.Descending;
                        }

                        orderByList.Add(sortItem);
                    }
                }
            }

            // Get Drawings information
            PnPTableQuerySpecification drawingSpec = new PnPTableQuerySpecification("PnPDrawings");

            // The guid filter applies only to the PnPDrawings side. Combined with the inner joins,
            // it drops class rows that are not linked to a selected drawing.
            if (!String.IsNullOrEmpty(filterString))
            {
                drawingSpec.Filter = filterString;
            }

            PnPTableQuerySpecification classSpecification = new PnPTableQuerySpecification(clsDef.Name);

            PnPQuerySpecification querySpec = null;
            PnPEqualJoinQuerySpecification linkSpec = new PnPEqualJoinQuerySpecification();
            linkSpec.RightQuerySpecification = drawingSpec;
            linkSpec.LeftQuerySpecification = new PnPTableQuerySpecification("PnPDataLinks");

            linkSpec.RightJoinColumns = new System.Collections.Specialized.StringCollection();
            linkSpec.RightJoinColumns.Add(PnPDatabase.PnPID);
            linkSpec.LeftJoinColumns = new System.Collections.Specialized.StringCollection();
            linkSpec.LeftJoinColumns.Add("DwgId");
            // With no drawings selected, the left outer joins keep class rows that have no data
            // link or drawing; their drawing columns are empty.
            linkSpec.JoinOperation = useInnerJoin ? JoinType.InnerJoin : JoinType.LeftOuterJoin;

            PnPEqualJoinQuerySpecification pnpQuery = new PnPEqualJoinQuerySpecification();
            pnpQuery.RightJoinColumns = new System.Collections.Specialized.StringCollection();
            pnpQuery.RightJoinColumns.Add("RowId");
            pnpQuery.LeftJoinColumns = new System.Collections.Specialized.StringCollection();
            pnpQuery.LeftJoinColumns.Add(PnPDatabase.PnPID);
            pnpQuery.LeftQuerySpecification = classSpecification;
            pnpQuery.RightQuerySpecification = linkSpec;
            pnpQuery.JoinOperation = useInnerJoin ? JoinType.InnerJoin : JoinType.LeftOuterJoin;
            querySpec = pnpQuery;

            PnPQueryDefinition queryDef = new PnPQueryDefinition();
            queryDef.QuerySpecification = querySpec;

            if (orderByList.Count > 0)
            {
                queryDef.OrderBy = orderByList;
            }

            if (!String.IsNullOrEmpty(rowsFilterString))
            {
                queryDef.Filter = rowsFilterString;
            }

            // Drawing properties are added in the qualified form PnPDrawings.Name, which keeps
            // them apart from class properties that have the same name.
            System.Collections.Specialized.StringCollection selectColletion = clsDef.PropertiesNames;
            System.Collections.Specialized.StringCollection drawingProperties = Database.GetDrawingsClassDefinition().PropertiesNames;
            if (drawingProperties != null)
            {
                foreach (string propName in drawingProperties)
                {
                    selectColletion.Add(String.Format("{0}.{1}", "PnPDrawings", propName));
                }
            }

            queryDef.SelectList = selectColletion;

            try
            {
                // An error while creating the query or the view is wrapped as
                // FailedToGenerateViewData.
                return new PnPDataView(new PnPQuery(Database.PnPDatabase, queryDef));
            }
            catch (Exception ex)
            {
                throw new ReportCreatorUtilsException(ErrorCode.FailedToGenerateViewData, string.Format(ReportCreatorUtils.Msg_FailedToGenerateViewData, ex.Message), ex);
            }
        }

        /// <summary>
        /// Matches on class name alone, case-sensitively, so two definitions with the same name
        /// count as one.
        /// </summary>
        bool IsClassSelected(ClassDefinition clsDef)
        {
            foreach (var pair in m_selectedClasses)
            {
                if (pair.Key.Name == clsDef.Name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Upserts srcTable into destTable. Missing columns are added with the source data type,
        /// and every destination column is made writable so existing rows can be updated. Each
        /// source row then either overwrites the first destination row matching its key values or
        /// is appended as a new row. Only source columns are written, so destination columns the
        /// source lacks keep their values, or stay DBNull on new rows.
        /// </summary>
        static void Merge(PelberaDataTable destTable, PelberaDataTable srcTable, System.Collections.Specialized.StringCollection primaryKeys)
        {
            foreach (DataColumn colSrc in srcTable.Columns)
            {
                if (!destTable.Columns.Contains(colSrc.ColumnName))
                {
                    DataColumn colDest = new DataColumn(colSrc.ColumnName, colSrc.DataType);
                    destTable.Columns.Add(colDest);
                }
            }

            foreach (DataColumn col in destTable.Columns)
            {
                col.ReadOnly = false;
            }

            foreach (DataRow srcRow in srcTable.Rows)
            {
                string criteria = string.Empty;

                // Builds a DataTable.Select expression from the key columns present in the source.
                // Example: keys K1 = 42 and K2 = 7 give "([K1]=42) and ([K2]=7)". Non-numeric
                // values are wrapped in quotes, and DBNull becomes "[K1] IS NULL".
                foreach (string primaryKey in primaryKeys)
                {
                    if (srcTable.Columns.Contains(primaryKey))
                    {
                        object value = srcRow[primaryKey];

                        string convertedValue;
                        if (null == value || value == DBNull.Value)
                        {
                            convertedValue = string.Format("[{0}] IS NULL", primaryKey);
                        }
                        else if (IsNumeric(value.GetType()))
                        {
                            convertedValue = string.Format("[{0}]={1}", primaryKey, srcRow[primaryKey]);
                        }
                        else
                        {
                            convertedValue = string.Format("[{0}]='{1}'", primaryKey, srcRow[primaryKey]);
                        }

                        criteria = string.IsNullOrEmpty(criteria) ? convertedValue : string.Format("({0}) and ({1})", criteria, convertedValue);
                    }
                }

                // An empty criteria string selects every row, in which case the first destination
                // row is the one overwritten.
                DataRow[] destRows = destTable.Select(criteria);
                if (destRows != null && destRows.Length != 0)
                {
                    DataRow destRow = destRows[0];
                    foreach (DataColumn srcCol in srcTable.Columns)
                    {
                        destRow[srcCol.ColumnName] = srcRow[srcCol.ColumnName];
                    }
                }
                else
                {
                    DataRow destRow = destTable.NewRow();

                    foreach (DataColumn srcCol in srcTable.Columns)
                    {
                        destRow[srcCol.ColumnName] = srcRow[srcCol.ColumnName];
                    }

                    destTable.Rows.Add(destRow);
                }
            }
        }

        /// <summary>
        /// Values of these CLR types are written unquoted in the Select expression; any other type,
        /// for example Guid or String, is quoted.
        /// </summary>
        static bool IsNumeric(Type dataType)
        {
            List<Type> numericDataTypes = new List<Type>
                           {
                               typeof(Byte), 
                               typeof(Decimal), 
                               typeof(Double),
                               typeof(Int16), 
                               typeof(Int32), 
                               typeof(Int64), 
                               typeof(SByte),
                               typeof(Single), 
                               typeof(UInt16), 
                               typeof(UInt32), 
                               typeof(UInt64)
                           };

            return numericDataTypes.Contains(dataType);
        }
    }

    public class NodeViewCollection : System.Collections.ObjectModel.Collection<NodeView>
    {
        public NodeViewCollection()
            : base()
        {
        }
    }

    /// <summary>
    /// Base node of a tree owned by a HierarchicalDataView. The child list is fetched from that
    /// view once and then kept. The data table is kept until the database reports a write newer
    /// than the last sync time.
    /// </summary>
    public abstract class NodeView
    {
        protected HierarchicalDataView m_parentDataView;
        private NodeView m_baseNode;
        private NodeViewCollection m_childNodes;
        private PelberaDataTable m_pelberaDataTable;
        /// <summary>
        /// Time of the last table creation or hand-out, recorded as UtcNow and compared against
        /// Database.GetLastWriteTime().
        /// </summary>
        private DateTime m_dataTableSyncTime;

        public abstract string Name
        {
            get;
        }

        public abstract string DisplayName
        {
            get;
        }

        internal NodeView(HierarchicalDataView parentDataView, NodeView baseNode, PelberaDataTable pelberaDataTable)
        {
            if (null == parentDataView)
            {
                throw new ArgumentNullException("parentDataView");
            }

            m_parentDataView = parentDataView;
            m_baseNode = baseNode;
            m_pelberaDataTable = pelberaDataTable;

            // A table passed in at construction counts as fresh from now. Without one, the sync
            // time stays DateTime.MinValue until the first GetDataTable call.
            if (null != m_pelberaDataTable)
            {
                m_dataTableSyncTime = DateTime.UtcNow;
            }
        }

        public NodeView BaseNode
        {
            get
            {
                return m_baseNode;
            }
        }

        public bool IsRoot
        {
            get
            {
                return null == m_baseNode;
            }
        }

        public NodeViewCollection GetChildNodes()
        {
            // Children are requested only on the first call and are never refreshed, unlike the
            // data table.
            if (null == m_childNodes)
            {
                m_childNodes = m_parentDataView.GetChildNodes(this);
            }

            return m_childNodes;
        }

        public PelberaDataTable GetDataTable()
        {
            try
            {
                // The cached table is disposed and rebuilt once the database has been written
                // after the last sync. The sync time is reset on every successful call, even when
                // the cache is reused.
                if (null != m_pelberaDataTable && m_parentDataView.Database.GetLastWriteTime() > m_dataTableSyncTime)
                {
                    // Cahce's expired
                    m_pelberaDataTable.Dispose();
                    m_pelberaDataTable = null;
                }

                if (null == m_pelberaDataTable)
                {
                    m_pelberaDataTable = m_parentDataView.PrepareDataTable(this);
                }

                m_dataTableSyncTime = DateTime.UtcNow;
                return m_pelberaDataTable;
            }
            catch (ReportCreatorUtilsException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ReportCreatorUtilsException(ErrorCode.FailedToGenerateViewData, string.Format(ReportCreatorUtils.Msg_FailedToGenerateViewData, ex.Message), ex);
            }
        }

        public List<int> GetRowIds()
        {
            // Because GetDataTable raises only ReportCreatorUtilsException, every failure there
            // turns into a null result here, as does a missing table. Errors raised by
            // pelberaTable.GetRowIds itself are not caught.
            try
            {
                PelberaDataTable pelberaTable = GetDataTable();
                if (null == pelberaTable)
                {
                    return null;
                }

                return pelberaTable.GetRowIds();
            }
            catch (ReportCreatorUtilsException)
            { }

            return null;
        }
    }

    /// <summary>
    /// Tree node for one database table; its base node can only be another class node.
    /// </summary>
    internal class ClassNodeView : NodeView
    {
        private PnPTable m_pnpTable;

        internal ClassNodeView(HierarchicalDataView parentDataView, ClassNodeView baseClass, PelberaDataTable pelberaDataTable, PnPTable table)
            : base(parentDataView, baseClass, pelberaDataTable)
        {
            m_pnpTable = table;
        }

        public override string Name
        {
            get
            {
                return (null != m_pnpTable) ? m_pnpTable.Name : string.Empty;
            }
        }

        public override string DisplayName
        {
            get
            {
                // The display name falls back from the localized class string, to the table's
                // display-name attribute, to Name. A PnPException skips the remaining lookups and
                // falls back to Name.
                string displayName = null;
                if (null != m_pnpTable)
                {
                    try
                    {
                        if (null != m_parentDataView.Database.StringTablesManager)
                        {
                            displayName = m_parentDataView.Database.StringTablesManager.GetClassLocalizedString(m_pnpTable.Name);
                        }

                        if (string.IsNullOrEmpty(displayName))
                        {
                            displayName = m_pnpTable.GetTableAttributeValue(PnPDatabase.DisplayNameAttribute);
                        }
                    }
                    catch (PnPException)
                    { }
                }

                return !string.IsNullOrEmpty(displayName) ? displayName : Name;
            }
        }

        internal PnPTable PnPTable
        {
            get
            {
                return m_pnpTable;
            }

            set
            {
                m_pnpTable = value;
            }
        }
    }    

    /// <summary>
    /// Tree node for one grouping level, carrying its level index and the name and display name
    /// supplied by the parent view.
    /// </summary>
    internal class LevelNodeView : NodeView
    {
        private readonly string m_name;
        private readonly string m_displayName;

        private readonly int m_levelIndex = -1;

        internal LevelNodeView(HierarchicalDataView parentDataView, LevelNodeView baseView, PelberaDataTable pelberaDataTable, int levelIndex, string name, string displayName)
            : base(parentDataView, baseView, pelberaDataTable)
        {
            m_levelIndex = levelIndex;
            m_name = name;
            m_displayName = displayName;
        }

        public override string Name
        {
            get { return m_name; }
        }

        public override string DisplayName
        {
            get { return m_displayName; }
        }

        internal int LevelIndex
        {
            get
            {
                return m_levelIndex;
            }
        }
    }

    internal class ReportNodeView : NodeView
    {
        private ProjectReportsDataView.ReportInfo m_reportInfo;

        internal ReportNodeView(HierarchicalDataView parentDataView, ReportNodeView baseView, PelberaDataTable pelberaDataTable, ProjectReportsDataView.ReportInfo reportProjectItem)
            : base(parentDataView, baseView, pelberaDataTable)
        {
            m_reportInfo = reportProjectItem;
        }

        public override string Name
        {
            get
            {
                if (null != m_reportInfo)
                {
                    return m_reportInfo.Name;
                }

                // Without report info, the root node is named "Project Reports" and every other
                // node has an empty name.
                return (null == BaseNode) ? "Project Reports" : string.Empty;
            }
        }

        public override string DisplayName
        {
            get
            {
                string displayName = null;
                // Localization is skipped for an empty name, and an empty localized result falls
                // back to Name.
                if (null != m_parentDataView.Database.StringTablesManager && !string.IsNullOrEmpty(Name))
                {
                    displayName = m_parentDataView.Database.StringTablesManager.GetReportLocalizedString(Name);
                }

                return !string.IsNullOrEmpty(displayName) ? displayName : Name;
            }
        }

        internal ProjectReportsDataView.ReportInfo ReportInfo
        {
            get
            {
                return m_reportInfo;
            }
        }
    }	
}
