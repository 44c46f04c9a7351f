/*
 * Builds AutoCAD table entities for iso Table components and maintains table chains already placed
 * in a drawing. AsEntities hands a Table component to GenerateTableEntities, and
 * ApplyEntitySettings passes the component and its entities to ApplyComponentSettings. Each placed
 * table carries an XData tag that holds the table type, the template name and a section type
 * (Default, Shopped or Installed). The separation check reads that tag across an ordered list of
 * tables, and the swap methods either move the first and last tables or exchange their titles and
 * section flags. Row helpers find header, group title and data rows by their cell text, then
 * insert, move or fill rows.
 */
namespace Autodesk.ProcessPower.Iso.Factory
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.AutoCAD.Colors;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.ProcessPower.Iso.Config;
    using Autodesk.ProcessPower.Iso.Core;
    using Util = Autodesk.ProcessPower.Iso.Util;
    using Autodesk.ProcessPower.Iso.Data;
    using AD = Autodesk.AutoCAD.DatabaseServices;
    using Table = Autodesk.ProcessPower.Iso.Data.Table;
    using Drawing = System.Drawing;

    public partial class TableEntityFactory : BaseEntityFactory
    {
        #region Types

        #endregion Types

        #region Member Variables
        private int _ofsCount;
        Point3d _startPoint;
        double _upYOffset;
        bool _needHeaders;
        private List<string> _headerLabels;
        /// <summary>
        /// Starts as null in the constructor.
        /// </summary>
        private List<List<KeyValuePair<TableInfo, List<ObjectId>>>> _combList;
        private List<TableStatus> _combStatus;
        private Dictionary<int, AcadTableRowIndices> _indicesDict;
        private Point3d _topLeft;
        private Point3d _botLeft;
        #endregion Member Variables

        #region Member Properties
        private const string TitleRowStyleName = "_TITLE";
        private const string HeaderRowStyleName = "_HEADER";
        private const string DataRowStyleName = "_DATA";
        /// <summary>
        /// Key of the table style dictionary in an AutoCAD drawing's named object dictionary.
        /// </summary>
        private const string TableStyleEntry = "ACAD_TABLESTYLE";

        public bool TableTemplate { get; set; }
        public bool SuppressOverflow { get; set; }
        public Color ContentColor { get; set; }
        #endregion Member Properties

        #region .ctor
        public TableEntityFactory(Controller controller)
            : base(controller)
        {
            this.TableTemplate = false; 
            this.SuppressOverflow = false;
            this._combList = null;
            this._combStatus = null;
            this._indicesDict = null;
            this._headerLabels = null;
            // Content defaults to cyan, converted from a System.Drawing color into an AutoCAD
            // Color.
            this.ContentColor = Color.FromColor(Drawing.Color.Cyan);
        }
        #endregion .ctor

        #region Implementation of IExportEntityFactory
        [ComponentType(typeof(Table))]
        public override void ApplyEntitySettings(Component component, IEnumerable<DrawingEntity> entities)
        {
            ApplyComponentSettings(component, entities);
        }

        [ComponentType(typeof(Table))]
        public override IEnumerable<DrawingEntity> AsEntities(Component component)
        {
            // Any component that is not an iso Table gives null rather than an empty sequence.
            Table table= component as Table;
            if (table == null)
            {
                return null;
            }

            return this.GenerateTableEntities(this.Database, table);            
        }
        #endregion Implementation of IExportEntityFactory

        #region APIs
        /// <summary>
        /// Fills tss from an ordered chain of tables and returns false if any table cannot belong
        /// to the chain: unreadable XData, a table type or template other than tt and template, or
        /// data rows where the layout forbids them. The first live table decides whether the chain
        /// is separated into sections and which section is on top. The last live table supplies
        /// TableSpacing. Finally the chain is compared with the enabled table types in the
        /// settings.
        /// </summary>
        public bool GetTableSeparationSettingChange(AD.Database db, IEnumerable<AD.ObjectId> orderedIdList, bool tableDirectionDown, TableType tt, IsoTableTemplate template, ref TableSeparationStatus tss)
        {
            if ((db == null) || (orderedIdList == null) || (template == null))
            {
                return false;
            } 

            IsoConfigDefinition s = Controller.Config.Settings;                 
            // Only enabled table types count. Their number (one or two) decides whether the
            // separation setting differs from what is in the drawing.
            List<IsoTableType> ittypes = Util.OnTableTypeGetTableTypes(s.Table, tt).Where((IsoTableType isott) => isott.Enabled).ToList();

            using (AD.Transaction trans = db.TransactionManager.StartTransaction())
            {
                TableType type = tt;
                string templateName = string.Empty;
                TableSectionType tableSectionType = TableSectionType.Default;
                int index = 0;
                Point3d lastTablePosition = new Point3d();
                double lastTableHeight = 0.0;

                foreach (ObjectId id in orderedIdList)
                {
                    // Missing or erased tables are skipped and do not advance index, but
                    // orderedIdList.Count() still includes them.
                    AD.Table table = trans.GetObject(id, AD.OpenMode.ForRead) as AD.Table;
                    if ((table == null) || table.IsErased)
                    {
                        continue;
                    }

                    // ReadTableXData overwrites type, templateName and tableSectionType for every
                    // table, so each comparison below uses the current table's own tag.
                    if (!ReadTableXData(table.XData, ref type, ref templateName, ref tableSectionType, this._log))
                    {
                        return false;
                    }

                    // check if it is valid combination
                    // Case I: different table type or template
                    if ((type != tt) || (string.Compare(template.Name, templateName, StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        return false;
                    }

                    if (index == 0)
                    {
                        // Case II: appended table has data rows already
                        if ((template.LayoutOption == LayoutOption.StackedHeaders) && this.HasDataRows(table))
                        {
                            return false;
                        }

                        // check current status with the first item
                        if (tableSectionType == TableSectionType.Default)
                        {
                            tss.Separated = false;
                        }
                        else
                        {
                            tss.Separated = true;
                            tss.ShopItemsAbove = (tableSectionType == TableSectionType.Shopped);
                        }
                    }

                    if (tss.Separated)
                    {                        
                        // The second-last table's position and height are kept so the expected
                        // position of the last table can be worked out on the next pass.
                        if (index == orderedIdList.Count() - 1 - 1)
                        {
                            // second last
                            lastTablePosition = table.Position;
                            lastTableHeight = table.Height;
                        }
                        else if (index == orderedIdList.Count() - 1)
                        {
                            // last
                            // Case V: combine table: appended tables should have no data rows
                            if ((template.LayoutOption != LayoutOption.StackedTables) && this.HasDataRows(table))
                            {
                                return false;
                            }

                            // TableSpacing is the vertical gap between where GetNextTablePosition
                            // would put a table after the second-last one and where the last table
                            // actually sits. It is an absolute value, so it does not depend on
                            // direction.
                            Point3d nextTablePosition = this.GetNextTablePosition(lastTablePosition, lastTableHeight, tableDirectionDown);
                            tss.TableSpacing = Math.Abs(nextTablePosition.Y - table.Position.Y);
                        }
                    }

                    index++;
                }
            }

            // Separation stays as it is only with one enabled type and an unseparated chain, or
            // with two enabled types and a separated chain. For example, one enabled type with a
            // separated chain gives true, and so do zero or three enabled types.
            tss.SeparationToBeChanged = ((ittypes.Count() != 1) || (tss.Separated)) &&
                                        ((ittypes.Count() != 2) || (!tss.Separated));
            // Reached with Separated true only when two types are enabled, so First() has an
            // element here.
            if ((!tss.SeparationToBeChanged) && (tss.Separated))
            {
                // check the sequence change
                tss.SequenceToBeChanged = ((ittypes.First().TableSectionType == TableSectionType.Installed) && (tss.ShopItemsAbove)) ||
                                          ((ittypes.First().TableSectionType == TableSectionType.Shopped) && (!tss.ShopItemsAbove));
            }
            else
            {
                tss.SequenceToBeChanged = false;
            }
            return true;
        }

        /// <summary>
        /// Makes the first and last tables exchange roles without moving them: titles are swapped
        /// first, then section flags. Needs at least two ids, and stops at the first step that
        /// fails.
        /// </summary>
        private bool SwapTablesData(AD.Database db, IEnumerable<AD.ObjectId> orderedIdList)
        {
            // set validation conditions
            if ((db == null) || (orderedIdList == null) || (orderedIdList.Count() < 2))
            {
                return false;
            }

            // swap titles
            ObjectId id1 = ObjectId.Null;
            ObjectId id2 = ObjectId.Null;
            if (!this.SwapTableTitlesInfo(db, orderedIdList, ref id1, ref id2))
            {
                return false;
            }

            // swap the section flags in XData - Shopped and Installed
            if (!this.UpdateTablesXData(db, orderedIdList, id1, id2))
            {
                return false;
            }

            // done
            return true;
        }

        /// <summary>
        /// Opens the table only for read. The private overload upgrades it to write, and the tag is
        /// kept only because the transaction is committed here.
        /// </summary>
        public bool WriteTableXData(AD.Database db, ObjectId id, TableType tt, string templateName, TableSectionType tst)
        {
            if ((db == null) || (id.IsNull))
            {
                return false;
            }

            using (AD.Transaction trans = db.TransactionManager.StartTransaction())
            {
                AD.Table table = trans.GetObject(id, AD.OpenMode.ForRead) as AD.Table;
                if ((table == null) || (table.IsErased))
                {
                    return false;
                }

                this.WriteTableXData(table, tt, templateName, tst);
                trans.Commit();
            }

            return true;
        }

        private bool WriteTableXData(AD.Table table, TableType tt, string templateName, TableSectionType tst)
        {
            if ((table == null) || (table.IsErased))
            {
                return false;
            }

            // Setting XData needs write access, so the table is upgraded from the read mode it was
            // opened in.
            table.UpgradeOpen();

            // Tag layout: registered app name, table type as its enum name, template name, then
            // section type as a 32-bit integer. The ResultBuffer overload of ReadTableXData is
            // handed this XData for parsing.
            TypedValue[] tvList = new TypedValue[] 
            {
                new TypedValue((int)DxfCode.ExtendedDataRegAppName, TableTemplateRegAppName),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, tt.ToString()),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, templateName),
                new TypedValue((int)DxfCode.ExtendedDataInteger32, (int)tst),
            };
            using (ResultBuffer rb = new ResultBuffer(tvList))
            {
                table.XData = rb;
            }

            return true;
        }

        /// <summary>
        /// Reads the tag inside a transaction that is never committed; nothing is written. Returns
        /// false for a null database, a null id, or a missing or erased table.
        /// </summary>
        public bool ReadTableXData(AD.Database db, ObjectId objId, ref TableType tt, ref string templateName, ref TableSectionType tst, ILogger log = null)
        {
            if ((db == null) || (objId.IsNull))
            {
                return false;
            }
            
            using (AD.Transaction trans = db.TransactionManager.StartTransaction())
            {
                AD.Table table = trans.GetObject(objId, AD.OpenMode.ForRead) as AD.Table;
                if ((table == null) || (table.IsErased))
                {
                    return false;
                }

                return ReadTableXData(table.XData, ref tt, ref templateName, ref tst, log);
            }
        }

        /// <summary>
        /// Flips the section flag of every table in the list, using the sections found on id1 and
        /// id2 as the pair to exchange. Type and template are read back from each table and written
        /// back unchanged.
        /// </summary>
        private bool UpdateTablesXData(AD.Database db, IEnumerable<AD.ObjectId> orderedIdList, ObjectId id1, ObjectId id2)
        {
            // check input parameters
            if ((db == null) || (orderedIdList == null) || (id1.IsNull) || (id2.IsNull))
            {
                return false;
            }

            // get table type and template from 1st table, and sections of two tables
            TableType tt = default(TableType);
            string tempName = string.Empty;
            TableSectionType tst = TableSectionType.Default;
            TableSectionType tstOrg1 = TableSectionType.Default;
            TableSectionType tstOrg2 = TableSectionType.Default;
            // A read-only pass takes both original sections before any table is rewritten.
            // Otherwise rewriting id1 first would change what is later read for id2.
            using (AD.Transaction trans = db.TransactionManager.StartTransaction())
            {
                AD.Table table = trans.GetObject(id1, AD.OpenMode.ForRead) as AD.Table;
                if ((table == null) || (table.IsErased))
                {
                    return false;
                }

                AD.Table table2 = trans.GetObject(id2, AD.OpenMode.ForRead) as AD.Table;
                if ((table2 == null) || (table2.IsErased))
                {
                    return false;
                }
                
                // get info from 1st table
                if (!ReadTableXData(table.XData, ref tt, ref tempName, ref tstOrg1, _log) ||
                    !ReadTableXData(table2.XData, ref tt, ref tempName, ref tstOrg2, _log))
                {
                    return false;
                }
            }

            // swap: others are the same
            using (AD.Transaction trans = db.TransactionManager.StartTransaction())
            {                
                // Any failure returns before Commit, so no flag in this transaction is kept.
                foreach (ObjectId id in orderedIdList)
                {
                    AD.Table table = trans.GetObject(id, AD.OpenMode.ForRead) as AD.Table;
                    if ((table == null) || (table.IsErased))
                    {
                        return false;
                    }

                    // get each't tabletype and template
                    if (!ReadTableXData(table.XData, ref tt, ref tempName, ref tst, _log))
                    {
                        return false;
                    }

                    // swap table section
                    tst = (tst == tstOrg1) ? tstOrg2 : tstOrg1;
                    
                    // update table back to access
                    if (!this.WriteTableXData(table, tt, tempName, tst))
                    {
                        return false;
                    }
                }
                trans.Commit();
            }            

            // done
            return true;
        }

        /// <summary>
        /// The ids of the first and last tables are returned through id1 and id2 for
        /// UpdateTablesXData, even when a later title step fails.
        /// </summary>
        private bool SwapTableTitlesInfo(AD.Database db, IEnumerable<AD.ObjectId> orderedIdList, ref ObjectId id1, ref ObjectId id2)
        {
            // check input parameters
            if ((db == null) || (orderedIdList == null) || (orderedIdList.Count() < 2))
            {
                return false;
            }

            // get 1st and last tables
            id1 = orderedIdList.First();
            id2 = orderedIdList.Last();

            // get index of title row and text of title row
            int titleRowIndex1 = -1;
            int titleRowIndex2 = -1;
            string title1 = string.Empty;
            string title2 = string.Empty;
            if (!this.GetTableTitle(db, id1, ref titleRowIndex1, ref title1) ||
                !this.GetTableTitle(db, id2, ref titleRowIndex2, ref title2))
            {
                return false;
            }

            // swap
            if (!this.SetTableTitle(db, id1, titleRowIndex1, title2))
            {
                return false;
            }
            if (!this.SetTableTitle(db, id2, titleRowIndex2, title1))
            {
                return false;
            }

            // done
            return true;
        }

        /// <summary>
        /// Writes the title into column 0 of the given row. A negative index or an index past the
        /// last row gives false without writing.
        /// </summary>
        private bool SetTableTitle(AD.Database db, ObjectId id, int titleRowIndex, string title)
        {
            if ((db == null) || (id.IsNull) || (titleRowIndex < 0))
            {
                return false;
            }

            using (AD.Transaction trans = db.TransactionManager.StartTransaction())
            {
                AD.Table table = trans.GetObject(id, AD.OpenMode.ForWrite) as AD.Table;
                if ((table == null) || (table.IsErased))
                {
                    return false;
                }
                if (titleRowIndex >= table.Rows.Count)
                {
                    return false;
                }
                SetCellValue(table.Cells[titleRowIndex, 0], title);
                trans.Commit();
            }

            return true;
        }

        /// <summary>
        /// Swaps the positions of exactly two tables; their contents and XData stay as they are.
        /// The last table goes to the first table's original spot, and the first table goes after
        /// it, using the last table's own height plus the stored spacing.
        /// </summary>
        public bool SwapTablesSimple(AD.Database db, IEnumerable<AD.ObjectId> orderedIdList, bool tableDirectionDown, TableSeparationStatus tss)
        {
            // check input parameters
            if ((db == null) || (orderedIdList == null) || (orderedIdList.Count() != 2))
            {
                return false;
            }

            Point3d pTableLeft = new Point3d();
            double tableHeight = 0.0;

            // get position / height info of first table, as the reference
            ObjectId id1 = orderedIdList.First();
            if (!this.GetTablePositionAndHeight(db, id1, ref pTableLeft, ref tableHeight))
            {
                return false;
            }

            // move last table on it (starting point is 1st table's top left position)
            Point3d originalFirstTablePosition = pTableLeft;
            ObjectId id2 = orderedIdList.Last();
            if (!MoveTable(db, id2, originalFirstTablePosition))
            {
                return false;
            }

            // get actual height of last (now first) table
            if (!this.GetTablePositionAndHeight(db, id2, ref pTableLeft, ref tableHeight))
            {
                return false;
            }

            // move first table to position below last (now first) table
            tableHeight += tss.TableSpacing;
            pTableLeft = this.GetNextTablePosition(originalFirstTablePosition, tableHeight, tableDirectionDown);
            if (!MoveTable(db, id1, pTableLeft))
            {
                return false;
            }

            // done
            return true;
        }

        /// <summary>
        /// Exchanges titles and section flags between the first and last tables while leaving every
        /// table where it is; compare SwapTablesSimple, which moves the tables instead.
        /// </summary>
        public bool SwapTablesNonSimple(AD.Database db, IEnumerable<AD.ObjectId> orderedIdList)
        {
            // check input parameters
            if ((db == null) || (orderedIdList == null) || (orderedIdList.Count() < 2))
            {
                return false;
            }

            // swap contents
            if (!this.SwapTablesData(db, orderedIdList))
            {
                return false;
            }

            // done
            return true;
        }
        #endregion APIs

        #region Implementation
        /// <summary>
        /// A row is a header if at least two non-empty cells are seen before the first cell without
        /// content, and no cell seen is a data-column or group-title value. An empty-string cell
        /// does not count but does not stop the scan. A cell without content ends the scan with
        /// false unless two non-empty cells were already found.
        /// </summary>
        private bool IsHeaderRow(AD.Table table, int rowIndex)
        {
            if ((table == null) || (rowIndex < 0) || (rowIndex >= table.Rows.Count))
            {
                return false;
            }

            IsoConfigDefinition iso = this.Controller.Config.Settings;

            int cntNonEmpty = 0;
            for (int i = 0; i < table.Columns.Count; ++i)
            {
                if ((table.Cells[rowIndex, i].Contents == null) || (table.Cells[rowIndex, i].Contents.Count == 0))
                {
                    break;
                }

                string strCellValue = table.Cells[rowIndex, i].Contents[0].Value.ToString();
                if (IsDataColumn(iso, strCellValue) || IsGroupTitle(iso, strCellValue))
                {
                    return false;
                }
                // In a one-column table, any row after row 0 that passed the checks above counts
                // as a header.
                if (table.Columns.Count == 1)
                {
                    return rowIndex > 0;
                }

                cntNonEmpty += (string.IsNullOrEmpty(strCellValue) ? 0 : 1);
                if (cntNonEmpty > 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the three indices to -1, then scans rows top to bottom. Returns true once a data
        /// row is found. With no data row it returns true, except for StackedTables, which gives
        /// false. With StackedHeaders a header row is accepted only after a matching group title
        /// has been seen.
        /// </summary>
        public bool GetRowIndices(AD.Table table, IEnumerable<IsoLabel> labels, LayoutOption lo, 
                                  ref int headerRowIndex, ref int groupTitleRowIndex, ref int dataRowIndex)
        {
            if (table == null)
            {
                return false;
            }

            headerRowIndex = -1;
            groupTitleRowIndex = -1;
            dataRowIndex = -1;

            IsoConfigDefinition iso = this.Controller.Config.Settings;

            // search row index for group/header/data
            bool fGroup = false;
            for (int r = 0; r < table.Rows.Count; ++r)
            {
                // check header row
                if ((headerRowIndex == -1) && (((lo != LayoutOption.StackedHeaders) || fGroup) && (IsHeaderRow(table, r))))
                {
                    headerRowIndex = r;
                    continue;
                }

                // check group title / data rows
                for (int c = 0; c < table.Columns.Count; ++c)
                {
                    if ((table.Cells[r, c].Contents == null) || (table.Cells[r, c].Contents.Count == 0))
                    {
                        continue;
                    }

                    // group title in a single merged cell
                    string strCellValue = table.Cells[r, c].Contents[0].Value.ToString();
                    
                    // Find out the group title first, in case the iso labels are same as data labels. Ambiguous check!!
                    if ((lo != LayoutOption.StackedTables) && (IsGroupTitle(iso, strCellValue)))
                    {
                        // The group title matches only if its parsed parts equal the labels in
                        // count and order, ignoring case. For example, labels A and B match a
                        // title parsed into "a" and "b", but not "b" and "a".
                        IEnumerable<string> groupTitles = ParseLabel(strCellValue);
                        if (groupTitles.Count() != labels.Count())
                        {
                            continue;
                        }

                        bool fMatch = true;
                        for (int y = 0; y < groupTitles.Count(); y++)
                        {
                            if (string.Compare(groupTitles.ElementAt(y), labels.ElementAt(y).Name, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                fMatch = false;
                                break;
                            }
                        }
                        if (!fMatch)
                        {
                            continue;
                        }

                        // The scan of the row continues after a match, so a later matching cell in
                        // the same row sets the same index again.
                        fGroup = true;
                        groupTitleRowIndex = r;
                    }
                    // Data row
                    // group existence; data row is the one having value in first data column: ref AddColumnName / ParseLabel
                    else if (((lo == LayoutOption.StackedTables) || fGroup) && (IsDataColumn(iso, strCellValue)))
                    {
                        dataRowIndex = r;
                        return true;
                    }
                }
            }

            return (lo != LayoutOption.StackedTables) ? true : false;
        }

        /// <summary>
        /// Returns false for a bad row index, or when a cell with no content is met before a match.
        /// Otherwise returns true with colIndex set to the matching column, or to -1 when no cell's
        /// single parsed label equals col.Label (ignoring case).
        /// </summary>
        public bool FindColInAcadTable(AD.Table table, IsoTableColumn col, int dataRowIndex, ref int colIndex)
        {
            // get labels at row of dataRowIndex from table, and compare
            if ((table == null) || (dataRowIndex < 0) || (dataRowIndex >= table.Rows.Count))
            {
                return false;
            }

            for (int i = 0; i < table.Columns.Count; ++i)
            {
                if ((table.Cells[dataRowIndex, i].Contents == null) || (table.Cells[dataRowIndex, i].Contents.Count == 0))
                {
                    // no data here
                    return false;
                }
                string strCellValue = table.Cells[dataRowIndex, i].Contents[0].Value.ToString();

                // merged cell?
                IEnumerable<string> values = ParseLabel(strCellValue);
                // Cells that parse into more than one label (merged labels) or none are skipped.
                if ((values == null) || (values.Count() != 1))
                {
                    continue;
                }

                string value = values.First();
                if (string.Compare(col.Label, value, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    colIndex = i;
                    return true;
                }
            }
            colIndex = -1;
            return true;
        }

        /// <summary>
        /// Collects every row whose cells, scanned left to right up to the first cell with no
        /// content, include a data-column value. With single set, it returns as soon as the first
        /// such row is found. Gives an empty list when none match, and null only for a null table.
        /// </summary>
        public IEnumerable<int> GetDataRowIndices(AD.Table table, bool single)
        {
            if (table == null)
            {
                return null;
            }

            List<int> dataRows = new List<int>();

            IsoConfigDefinition iso = this.Controller.Config.Settings;

            for (int r = 0; r < table.Rows.Count; ++r)
            {
                for (int c = 0; c < table.Columns.Count; ++c)
                {
                    if ((table.Cells[r, c].Contents == null) || (table.Cells[r, c].Contents.Count == 0))
                    {
                        break;
                    }
                    
                    string value = table.Cells[r, c].Contents[0].Value.ToString();
                    if (IsDataColumn(iso, value))
                    {
                        dataRows.Add(r);                        
                        if(!single)
                        {
                            break;
                        }
                        return dataRows;
                    }                    
                }
            }

            return dataRows;
        }

        /// <summary>
        /// Returns the row index where the group now starts, or -1. When both the group title and
        /// the data row exist, the whole block moves; for example, title at 3 and data at 5 moves 3
        /// rows. Otherwise two new rows are inserted: the title and a data row copied from the
        /// table's first data row.
        /// </summary>
        public int UpdateTableGroups(AD.Table table, int toIndex, int groupTitleRowIndex, int dataRowIndex, string groupTitle)
        {            
            if ((table == null) || (toIndex == -1) || (toIndex == groupTitleRowIndex))
            {
                return -1;
            }

            // if both group title and data rows exist, move them in one go. Otherwise, insert two rows then
            bool fBoth = ((groupTitleRowIndex != -1) && (dataRowIndex != -1));
            int totalGroupRows = fBoth ? (dataRowIndex - groupTitleRowIndex + 1) : 2;
            if (fBoth)
            {                
                return TableMoveRows(table, toIndex, groupTitleRowIndex, totalGroupRows);
            }

            // insert first - no fromIndex
            int indexNewGroup = TableInsertRows(table, toIndex, -1, totalGroupRows);
            if (indexNewGroup == -1)
            {
                return -1;
            }

            // set group title
            SetCellValue(table.Cells[indexNewGroup, 0], groupTitle);
            
            // copy from first data row only
            IEnumerable<int> dataRows = GetDataRowIndices(table, true);
            // The title row is already inserted when this check fails, so a -1 here leaves the new
            // rows in the table.
            if ((dataRows == null) || (dataRows.Count() == 0))
            {
                return -1;
            }
            int indexData = dataRows.First();
            for (int i = 0; i < table.Columns.Count; ++i)
            {
                // The second inserted row (indexNewGroup + 1) gets the values from the first data
                // row found anywhere in the table.
                CopyCellValue(table.Cells[indexNewGroup + totalGroupRows - 1, i], table.Cells[indexData, i]);
            }

            // done
            return indexNewGroup;
        }

        /// <summary>
        /// Makes sure the cell has at least one content entry even when nothing is written. A value
        /// whose text is empty leaves an existing value as it is. Any exception from the write is
        /// caught here and not reported.
        /// </summary>
        private static void SetCellValue(AD.Cell cell, object value)
        {
            if ((cell == null) || (cell.Contents == null))
            {
                return;
            }            

            // add a content
            if (cell.Contents.Count == 0)
            {
                cell.Contents.Add();
            }

            // set value
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return;
            }
            try
            {
                // this is a trick: manually overwrite cell value and it will re-eval and mark 0x4 (Value)
                // Hard code 0x0: value changed. mark as not changed.
                CellStates? savedCellState = cell.State;
                cell.State = CellStates.None;

                // change
                cell.Contents[0].Value = value;

                // restore
                cell.State = savedCellState;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies only the first content value. A source without content leaves the destination
        /// untouched.
        /// </summary>
        private static void CopyCellValue(AD.Cell dstCell, AD.Cell srcCell)
        {
            if ((srcCell == null) || (dstCell == null))
            {
                return;
            }
            if ((srcCell.Contents == null) || (srcCell.Contents.Count == 0))
            {
                return;
            }

            SetCellValue(dstCell, srcCell.Contents[0].Value);
        }

        public static int TableInsertRows(AD.Table table, int toIndex, int fromIndex, int rows)
        {
            return TableMultiInsert(table, true, toIndex, fromIndex, rows);
        }

        public static int TableInsertColumns(AD.Table table, int toIndex, int fromIndex, int cols)
        {
            return TableMultiInsert(table, false, toIndex, fromIndex, cols);
        }

        /// <summary>
        /// Inserts num rows or columns one at a time. Each insertion goes just after the index
        /// TableInsert returned last time, and the source index follows the previous new index.
        /// Returns the index of the first insertion, or -1 when num is zero or less, or when any
        /// step fails; rows inserted before a failure stay. For example, num 2 at toIndex 4, where
        /// TableInsert returns 4, gives 4, and the second insertion targets 5.
        /// </summary>
        private static int TableMultiInsert(AD.Table table, bool row, int toIndex, int fromIndex, int num)
        {
            int newIndex = -1;
            int fromCurrentIndex = -1;
            for (int i = 0; i < num; ++i )
            {
                toIndex = TableInsert(table, row, toIndex, fromIndex, false, ref newIndex);
                if (i == 0)
                {
                    fromCurrentIndex = toIndex;
                }
                toIndex = toIndex + 1;
                
                if (newIndex == -1)
                {
                    return -1;
                }

                fromIndex = newIndex + 1;
            }
            return fromCurrentIndex;
        }

        /// <summary>
        /// Same as the row version, with the flag set to move columns instead of rows.
        /// </summary>
        public static int TableMoveColumns(AD.Table table, int toIndex, int fromIndex, int cols)
        {
            return TableMultiMove(table, false, toIndex, fromIndex, cols);
        }        
        #endregion Implemnetation
    }
}
