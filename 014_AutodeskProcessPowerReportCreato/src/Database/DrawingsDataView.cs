/*
 * Builds one query over the PnPDrawings table from the column filters and drawing GUIDs that
 * callers collect, runs it and returns the rows as a table whose captions carry a drawings prefix.
 * AddColumnsInfo and AddDrawing only add to state held in fields; nothing here removes entries.
 * They must be called before GetDataTable, which reads that state through PrepareDataTable each
 * time it runs. Any entries added later show up only in the next GetDataTable call.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ReportCreatorUtils.Resources;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    /// Provides Drawing Information from a Database
    /// </summary>
    public class DrawingsDataView : SimpleDataView
    {
        /// <summary>
        /// Drawings class definition, fetched once in the constructor. AddColumnsInfo uses it to
        /// resolve column names, and PrepareDataTable uses it for the output column list.
        /// </summary>
        private readonly ClassDefinition m_dwgsTable;
        /// <summary>
        /// Keyed by property definition, so each drawing column holds at most one filter and sort
        /// entry.
        /// </summary>
        private readonly ColumnFilters m_columnFilters = new ColumnFilters();
        private readonly System.Collections.Specialized.StringCollection m_selectedDrawings
            = new System.Collections.Specialized.StringCollection();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="database"></param>
        public DrawingsDataView(PlantDatabase database)
            : base(database, true)
        {
            m_dwgsTable = Database.GetDrawingsClassDefinition();
        }

        /// <summary>
        ///  Prepares the data table and sets the caption of each column from the display name
        ///  found in the drawings class definition.
        /// </summary>
        /// <returns></returns>
        public override PelberaDataTable GetDataTable()
        {
            // A null table is passed straight back without captions being set.
            PelberaDataTable dt = PrepareDataTable();
            if (dt == null)
            {
                return dt;
            }

            ClassDefinition dwgClassDefinition = this.Database.GetDrawingsClassDefinition();

            foreach (System.Data.DataColumn column in dt.Columns)
            {
                // Columns with no matching property definition fall back to their raw column name
                // as the display name.
                PropertyDefinition propertyDefinition = dwgClassDefinition.GetProperty(column.ColumnName);
                string displayName = (propertyDefinition != null) ? propertyDefinition.DisplayName : column.ColumnName;

                // The caption is the Drawings resource string, an underscore, then the display
                // name.
                column.Caption = string.Format("{0}_{1}", Resources.ReportCreatorUtils.Drawings, displayName);
            }
            return dt;
        }

        /// <summary>
        ///  Adds the selected filters on this view 
        /// </summary>
        /// <param name="columnInfos"></param>
        /// <param name="isSourceDwgs"></param>
        public void AddColumnsInfo(List<ColumnInfo> columnInfos, bool isSourceDwgs)
        {
            #region Argument check
            if (columnInfos == null)
            {
                throw new System.ArgumentNullException("columnInfos");
            }
            #endregion Argument check

            // Columns the class definition does not know are skipped silently unless isSourceDwgs
            // is true. When it throws, entries added earlier in the same list stay in the filters.
            // Dictionary.Add throws if a column already has an entry, including one added by an
            // earlier call.
            foreach (ColumnInfo info in columnInfos)
            {
                PropertyDefinition propertyDefinition = m_dwgsTable.GetProperty(info.ColumnName);
                if (propertyDefinition != null)
                {
                    m_columnFilters.Add(propertyDefinition, info);
                }
                else if (isSourceDwgs)
                {
                    string msg = string.Format(Resources.ReportCreatorUtils.ClassDefinitionColumnNotFound,
                        info.ColumnName);
                    throw new ReportCreatorUtilsException(ErrorCode.ClassDefinitionColumnNotFound, msg);
                }
            }
        }

        /// <summary>
        ///  Add a Drawings GUID, outputs only that
        /// </summary>
        /// <param name="drawingId"></param>
        public void AddDrawing(string drawingId)
        {
            if (string.IsNullOrEmpty(drawingId))
            {
                throw new System.ArgumentException(Resources.ReportCreatorUtils.NullOrEmptyParameter, "drawingId");
            }

            // Exact-match duplicates are skipped, so adding the same GUID twice puts it in the
            // query only once.
            if (m_selectedDrawings.IndexOf(drawingId) == -1)
            {
                m_selectedDrawings.Add(drawingId);
            }
        }

        private PelberaDataTable PrepareDataTable()
        {
            PnPTableQuerySpecification tableQuerySpec = new PnPTableQuerySpecification("PnPDrawings");

            List<PnPSortItem> sortItems = new List<PnPSortItem>();
            string filter = "";

            // Column filters are joined with "and", each wrapped in parentheses with the
            // identifier from ToSQLIdentifier. For example, filters "= 'Bob'" on Author and "<>
            // 'Void'" on Status give "(Author = 'Bob') and (Status <> 'Void')". A column can add a
            // sort item even when its filter is empty.
            if ((m_columnFilters != null) && (m_columnFilters.Count > 0))
            {
                bool firstFilter = true;
                foreach (KeyValuePair<PropertyDefinition, ColumnInfo> pair in m_columnFilters)
                {
                    if (!string.IsNullOrEmpty(pair.Value.Filter))
                    {
                        if (firstFilter)
                        {
                            firstFilter = false;
                        }
                        else
                        {
                            filter += " and ";
                        }

                        filter += ColumnInfo.BuildColumnFilterString(pair.Key.Name, pair.Value.Filter, true);
                    }
                    if (pair.Value.SortOrder != SortOrderType.None)
                    {
                        PnPSortItem sortItem = new PnPSortItem();
                        sortItem.SortColumn = pair.Key.Name;

                        if (pair.Value.SortOrder == SortOrderType.Ascending)
                        {
                            sortItem.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
                        }
                        else if (pair.Value.SortOrder == SortOrderType.Descending)
                        {
                            sortItem.SortDirection = System.ComponentModel.ListSortDirection.Descending;
                        }

                        // Sort items follow the dictionary's enumeration order, which sets the
                        // ORDER BY precedence.
                        sortItems.Add(sortItem);
                    }
                }
            }

            // Selected GUIDs are ORed together and then ANDed as one parenthesized group after the
            // column filters. With the example above plus g1 and g2, the result ends with "and
            // (PnPDrawingGuid='g1' or PnPDrawingGuid='g2')".
            if ((m_selectedDrawings != null) && (m_selectedDrawings.Count > 0))
            {
                string drawings = "";
                bool firstDwg = true;
                foreach (string dwg in m_selectedDrawings)
                {
                    if (!firstDwg)
                    {
                        drawings += " or ";
                    }
                    else
                    {
                        firstDwg = false;
                    }

                    // Doubling single quotes keeps a GUID containing ' inside its literal: a'b
                    // becomes 'a''b'.
                    drawings += "PnPDrawingGuid='" + dwg.Replace("'", "''") + "'";
                }


                if (!string.IsNullOrEmpty(filter))
                {
                    filter = filter + " and (" + drawings + ")";
                }
                else
                {
                    filter = drawings;
                }
            }

            PnPQueryDefinition queryDef = new PnPQueryDefinition();
            queryDef.QuerySpecification = tableQuerySpec;

            // OrderBy and Filter are set only when non-empty, so with no filters and no drawings
            // the query returns every drawing unsorted.
            if (sortItems.Count > 0)
            {
                queryDef.OrderBy = sortItems;
            }

            if (!string.IsNullOrEmpty(filter))
            {
                queryDef.Filter = filter;
            }

            // Restricts the output table to the property names of the drawings class definition.
            StringCollection colNames = m_dwgsTable.PropertiesNames;

            try
            {
                PnPDataView dataView = new PnPDataView(new PnPQuery(Database.PnPDatabase, queryDef));

                return GetDataTable(dataView, colNames);
            }
            catch (System.Exception ex)
            {
                string msg = string.Format(Resources.ReportCreatorUtils.Msg_FailedToGenerateViewData, ex.Message);
                throw new ReportCreatorUtilsException(ErrorCode.FailedToGenerateViewData, msg, ex);
            }
        }
    }
}
