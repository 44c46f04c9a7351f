/*
 * Turns a table model into drawing entities and reads the markers stored in AutoCAD extended data
 * on template tables and hatch areas. It also parses bracket-style labels in cell text to find
 * configured groups and data columns, and tracks a shrinking rectangle that generated tables are
 * placed into. GenerateTableEntities hands each TableInfo to CreateAcadTables. The placement
 * helpers share _topLeft and _botLeft: InitTableArea must set them first, then RecalcTableArea
 * narrows them and RepositionAcadTable reads them. _indicesDict maps each sub-table index to its
 * row range in the current AutoCAD table, and RecalcTableArea uses it to choose where output
 * resumes after a table is cut.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AcadTable = Autodesk.AutoCAD.DatabaseServices.Table;
using Table = Autodesk.ProcessPower.Iso.Data.Table;

namespace Autodesk.ProcessPower.Iso.Factory
{
    public partial class TableEntityFactory : BaseEntityFactory
    {
        #region Methods

        #region GenerateTableEntities

        /// <summary>
        /// Builds the entity list for one model table. Without templates, the list holds a single
        /// placeholder. With templates, each TableInfo is processed in sequence, and the previous
        /// info's type is passed along with a flag that is true only for the first info.
        /// </summary>
        public IEnumerable<DrawingEntity> GenerateTableEntities(Database db, Table table)
        {
            if (db == null || table == null)
            {
                // The exception carries no parameter name, so a caller cannot tell from it whether
                // db or table was null.
                throw new ArgumentNullException();
            }

            List<DrawingEntity> entitylist = new List<DrawingEntity>();
            // In non-template mode the result always holds exactly one ModelEntity, which wraps a
            // new, empty AutoCAD table with the value 0.
            if (!TableTemplate)
            {
                // model entity : dummy entity
                AcadTable dummy = new AcadTable();
                entitylist.Add(new ModelEntity(table, dummy, 0));
                return entitylist;
            }

            SymbolService border = Controller.Symbol;

            _startPoint = table.Start.Point;

            // Reset on every call so that offset counting starts fresh for each table model.
            _ofsCount = -1;
            bool first = true;
            // A nonzero MaxHeight counts as "already created". This original value is kept so that
            // per-info overrides can be undone below.
            bool table_created = !Util.FuzzyZero(table.MaxHeight);
            bool table_created_old = table_created;
            double maxheight = table.MaxHeight;
            TableType prev_tty = TableType.Undefined;

            for (int i = 0; i < table.TableInfos.Count(); i++)
            {
                TableInfo tableInfo = table.TableInfos.ElementAt(i);
                Point3d start = table.Start.Point;
                // A positive Order forces table_created for this one call only. An Order of zero
                // or less clears the upward offset before the call.
                if (tableInfo.Order > 0)
                {
                    table_created = true;
                }
                else
                {
                    _upYOffset = 0.0;
                }

                CreateAcadTables(table, db, tableInfo, entitylist, start, first, table_created, tableInfo.Order, prev_tty);
                prev_tty = tableInfo.Type;
                first = false;
                // Restores the flag after any nonzero Order, so an override never leaks into the
                // next TableInfo.
                if (tableInfo.Order != 0)
                {
                    table_created = table_created_old;
                }
            }
            // Returns null instead of an empty list when no entity was produced, so callers must
            // check for null.
            return entitylist.Count == 0 ? null : entitylist;
        }

        #endregion

        /// <summary>
        /// Reads the flow direction of a table style. The result is Up only when the style is
        /// readable and its FlowDirection is Up. A null id, an id without a database, or any other
        /// direction gives Down.
        /// </summary>
        public static TableDirection GetTableDirectionFromTableStyle(ObjectId tableStyleId)
        {
            if (tableStyleId.IsNull)
            {
                return TableDirection.Down;
            }
            Database db = tableStyleId.Database;
            if (db == null)
            {
                return TableDirection.Down;
            }
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                TableStyle tablestyle = (TableStyle)trans.GetObject(tableStyleId, OpenMode.ForRead);
                if (tablestyle != null && tablestyle.FlowDirection == FlowDirection.Up)
                {
                    return TableDirection.Up;
                }
            }
            return TableDirection.Down;
        }

        /// <summary>
        /// Looks through the data-list configurations for the table type and returns the first
        /// composite list's group whose label set matches. groupname is written only on success and
        /// is left unchanged when the method returns false.
        /// </summary>
        public bool GetGroupName(IsoConfigDefinition config, IEnumerable<string> labels, TableType tabletype, ref string groupname, bool dispName = false)
        {
            if (config == null)
            {
                throw new ArgumentNullException();
            }

            IEnumerable<IsoDataListConfig> datalists = Util.OnTableTypeFindDataListConfigs(config, tabletype);
            if (datalists == null)
            {
                return false;
            }
            foreach (IsoDataListConfig list in datalists)
            {
                IsoCompositeDataListConfig compositelist = list as IsoCompositeDataListConfig;
                if (compositelist != null && compositelist.Groups != null)
                {
                    IsoGeneralDataListConfig group = null;
                    if (GetGroupFromCompositeDataList(compositelist, labels, out group))
                    {
                        // dispName chooses between the group's display name and its internal name.
                        groupname = dispName ? group.DispName : group.Name;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Convenience overload: the labels are first taken from the enclosures in the text. Text
        /// without any enclosed label returns false before the configuration is searched.
        /// </summary>
        public bool GetGroupName(IsoConfigDefinition config, string text, TableType tabletype, ref string groupname, bool dispName = false)
        {
            if (config == null)
            {
                throw new ArgumentNullException();
            }

            IEnumerable<string> labels = ParseLabel(text);
            if (labels.Count() == 0)
            {
                return false;
            }

            return GetGroupName(config, labels, tabletype, ref groupname, dispName);
        }

        public bool GetGroupFromCompositeDataList(IsoCompositeDataListConfig list, IEnumerable<string> labels, out IsoGeneralDataListConfig group)
        {
            group = null;
            if (list == null || labels == null)
            {
                throw new ArgumentNullException();
            }

            // A group matches when it has as many labels as given and every group label name
            // appears among the given labels, compared case-insensitively with the invariant
            // culture. Order is ignored, so labels "Qty","Size" match a group labelled
            // "size","QTY".
            group = list.Groups.Where(g => g.Labels.Count == labels.Count() && g.Labels.All(label => labels.Contains(label.Name, StringComparer.InvariantCultureIgnoreCase))).FirstOrDefault();
            return group != null;
        }

        /// <summary>
        /// Walks the xdata values as a small state machine and fills only the ref outputs it finds.
        /// It returns false only when parsing throws. Otherwise it returns true, even if no
        /// application name or string appears, and then tabletype keeps the value passed in.
        /// </summary>
        public static bool ReadTableXData(ResultBuffer xdata, ref TableType tabletype, ref string templateName, ref TableSectionType tst, ILogger log)
        {
            if (xdata == null)
            {
                throw new ArgumentNullException();
            }

            TypedValue[] values = xdata.AsArray();

            bool valid = false;
            bool parsedTableType = false;
            try
            {
                foreach (TypedValue val in values)
                {
                    // Any application name enables parsing; the name itself is not checked. A
                    // later application name does not reset the already-parsed type.
                    if (val.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                    {
                        valid = true;
                    }
                    else if (valid && !parsedTableType && val.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                    {
                        // this is the table type
                        TableType tabletypeFromVal = (TableType)Enum.Parse(typeof(TableType), val.Value.ToString(), true);
                        // Enum.Parse ignores case and throws for an unknown name. The catch below
                        // turns that into a logged false, and outputs set earlier keep their
                        // values.
                        tabletype = tabletypeFromVal;
                        parsedTableType = true;
                    }
                    else if (valid && parsedTableType && val.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                    {
                        // this is the template name
                        templateName = val.Value.ToString();
                    }
                    else if (valid && parsedTableType && val.TypeCode == (int)DxfCode.ExtendedDataInteger32)
                    {
                        // this is the table section type
                        tst = (TableSectionType)int.Parse(val.Value.ToString(), CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (log != null)
                {
                    log.MessageFormat(LogLevel.Error, Resources.TableXDataParseError, ex.Message);
                }
                return false;
            }
            return true;
        }

        public static bool GetTableTypeFromTableXData(ResultBuffer xdata, ILogger log, ref TableType tabletype)
        {
            string templateName = string.Empty;
            TableSectionType tst = default(TableSectionType);
            // Only this wrapper reports success. The two below ignore the result and return their
            // defaults when parsing fails.
            return ReadTableXData(xdata, ref tabletype, ref templateName, ref tst, log);
        }

        public static string GetTemplateNameFromTableXData(ResultBuffer xdata, ILogger log)
        {
            TableType tabletype = default(TableType);
            string templateName = string.Empty;
            TableSectionType tst = default(TableSectionType);
            ReadTableXData(xdata, ref tabletype, ref templateName, ref tst, log);
            // Returns an empty string when no template name follows the table type or parsing
            // fails. When several strings follow the type, the last one wins.
            return templateName;
        }

        public static TableSectionType GetTableSectionTypeFromTableXData(ResultBuffer xdata, ILogger log)
        {
            TableType tabletype = default(TableType);
            string templateName = string.Empty;
            TableSectionType tst = default(TableSectionType);
            ReadTableXData(xdata, ref tabletype, ref templateName, ref tst, log);
            return tst;
        }

        /// <summary>
        /// Collects the table types that a hatch area refers to, in first-seen order and without
        /// duplicates. Every string after an application name counts as a type. Returns null on a
        /// parse error and an empty list when no type is found.
        /// </summary>
        public static IEnumerable<TableType> GetTableTypesFromAreaXData(ResultBuffer xdata, ILogger log)
        {
            if (xdata == null)
            {
                throw new ArgumentNullException();
            }

            TypedValue[] values = xdata.AsArray();

            bool valid = false;
            List<TableType> tabletypes = new List<TableType>();
            try
            {
                foreach (TypedValue val in values)
                {
                    // An application name of "Validation", in any case, ends the scan. Types
                    // collected before it are still returned.
                    if (val.TypeCode == (int)DxfCode.ExtendedDataRegAppName && val.Value.ToString().Equals("Validation", StringComparison.OrdinalIgnoreCase))
                    {
                        // not valid area:
                        // validation rule area
                        break;
                    }
                    else if (val.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                    {
                        valid = true;
                    }
                    else if (valid && val.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                    {
                        // this is the table type
                        TableType tabletype = (TableType)Enum.Parse(typeof(TableType), val.Value.ToString(), true);
                        if (!tabletypes.Contains(tabletype))
                        {
                            tabletypes.Add(tabletype);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (log != null)
                {
                    log.MessageFormat(LogLevel.Error, Resources.TableXDataParseError, ex.Message);
                }
                return null;
            }

            return tabletypes;
        }

        /// <summary>
        /// Chooses model space or paper space of the database and scans that block record.
        /// </summary>
        public static void GetTableTemplateDicts(Database db, Dictionary<ObjectId, IEnumerable<TableType>> polylineDict, Dictionary<TableType, List<ObjectId>> tableDict, ILogger log, bool bCheckIntegrity = true, string layerName = null, bool bModel = true)
        {
            ObjectId btrId;
            if (bModel)
            {
                btrId = SymbolUtilityServices.GetBlockModelSpaceId(db);
            }
            else
            {
                btrId = SymbolUtilityServices.GetBlockPaperSpaceId(db);
            }
            GetTableTemplateDictsInBTR(btrId, polylineDict, tableDict, log, bCheckIntegrity, layerName);
        }

        /// <summary>
        /// Scans one block record. Template tables are grouped by the table type in their xdata,
        /// with several tables allowed per type. Hatches are keyed by id with the table types they
        /// reference. Both dictionaries are appended to, not cleared, so repeated calls accumulate.
        /// </summary>
        public static void GetTableTemplateDictsInBTR(ObjectId btrId, Dictionary<ObjectId, IEnumerable<TableType>> polylineDict, Dictionary<TableType, List<ObjectId>> tableDict, ILogger log, bool bCheckIntegrity = true, string layerName = null)
        {
            if (btrId.IsNull || polylineDict == null || tableDict == null)
            {
                throw new ArgumentNullException();
            }
            bool changelayer = true;
            if (string.IsNullOrEmpty(layerName))
            {
                // An empty or null layer name turns off the optional move of template tables to
                // another layer.
                changelayer = false;
            }
            Database db = btrId.Database;
            // ObjectClass is compared for equality, so only objects whose class is exactly Table
            // or Hatch are examined.
            RXClass tableclass = RXObject.GetClass(typeof(AcadTable));
            RXClass hatchclass = RXObject.GetClass(typeof(Hatch));
            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                BlockTableRecord msbtr = tr.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                LayerTable layertbl = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                if (layertbl == null)
                {
                    return;
                }
                // A requested layer that does not exist is ignored silently, and tables stay on
                // their current layer.
                if (changelayer && !layertbl.Has(layerName))
                {
                    changelayer = false;
                }

                // iterate on the database for each table
                // and determine a table's type only once per table
                foreach (ObjectId entId in msbtr)
                {
                    if (entId.ObjectClass == tableclass)
                    {
                        AcadTable table = tr.GetObject(entId, OpenMode.ForRead) as AcadTable;
                        TableType tabletype = default(TableType);
                        // The xdata buffer is disposed after reading. Tables without xdata or with
                        // an unreadable type are skipped entirely.
                        using (ResultBuffer xdata = table.XData)
                        {
                            if (table == null || xdata == null)
                            {
                                continue;
                            }

                            if (!GetTableTypeFromTableXData(xdata, log, ref tabletype))
                            {
                                continue;
                            }
                        }
                        if (tableDict.ContainsKey(tabletype))
                        {
                            // Several template tables can share a type; each id is appended to
                            // that type's list.
                            tableDict[tabletype].Add(table.ObjectId);
                        }
                        else
                        {
                            List<ObjectId> tablelist = new List<ObjectId>();
                            tablelist.Add(table.ObjectId);
                            tableDict.Add(tabletype, tablelist);
                        }
                        if (changelayer)
                        {
                            // The table was opened for read, so it must be upgraded before its
                            // layer can be written.
                            table.UpgradeOpen();
                            table.Layer = layerName;
                        }
                    }
                    else if (entId.ObjectClass == hatchclass)
                    {
                        Hatch hatch = tr.GetObject(entId, OpenMode.ForRead) as Hatch;
                        IEnumerable<TableType> tabletypes = null;
                        using (ResultBuffer xdata = hatch.XData)
                        {
                            if (hatch == null || xdata == null)
                            {
                                continue;
                            }
                            tabletypes = GetTableTypesFromAreaXData(xdata, log);
                        }
                        // Hatches are added only when they list at least one type. An id already
                        // present from an earlier call keeps its earlier types.
                        if (tabletypes != null && tabletypes.Count() != 0 && !polylineDict.ContainsKey(hatch.ObjectId))
                        {
                            polylineDict.Add(hatch.ObjectId, tabletypes);
                        }
                    }
                }
                // The commit keeps any layer changes made above. Without it, closing the
                // open-close transaction would discard them.
                tr.Commit();
            }

            // validate template integrity
            if (polylineDict.Count == 0 || tableDict.Count == 0)
            {
                if (log != null)
                {
                    log.Message(LogLevel.Warning, Resources.TableTemplatesNotFoundError);
                    return;
                }
            }
            // Every type that an area refers to needs at least one template table. A missing type
            // is logged once per referring area, so the same type can be reported several times.
            if (bCheckIntegrity)
            {
                foreach (KeyValuePair<ObjectId, IEnumerable<TableType>> kvp in polylineDict)
                {
                    foreach (TableType tabletype in kvp.Value)
                    {
                        if (!tableDict.ContainsKey(tabletype) && log != null)
                        {
                            log.MessageFormat(LogLevel.Error, Resources.TableTemplateNotFoundError, tabletype.ToString());
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Returns each substring between a left and a right enclosure, scanning left to right.
        /// With enclosures written here as brackets, "Size [NPS] [Qty]" gives NPS then Qty. The +1
        /// offset treats each enclosure as one character wide.
        /// </summary>
        public IEnumerable<string> ParseLabel(string text)
        {
            List<string> labels = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return labels;
            }
            int firstleftenclosureindex = text.IndexOf(LabelLeftEnclosure);
            int firstrightenclosureindex = text.IndexOf(LabelRightEnclosure);
            // The loop ends when either enclosure is missing, or when a right enclosure sits at
            // the very start of the remaining text.
            while (firstleftenclosureindex >= 0 && firstrightenclosureindex > 0)
            {
                // A right enclosure before the next left one stops parsing. "a]b[c]" therefore
                // yields nothing, although "[c]" follows.
                if (firstleftenclosureindex >= firstrightenclosureindex)
                {
                    return labels;
                }
                // Contents are taken verbatim: "[]" gives an empty label, and "[a[b]" gives "a[b"
                // because only the first left enclosure is used.
                string label = text.Substring(firstleftenclosureindex + 1, firstrightenclosureindex - firstleftenclosureindex - 1);
                labels.Add(label);
                if (firstrightenclosureindex == text.Length - 1)
                {
                    return labels;
                }
                // The text is cut after the consumed right enclosure, so the next search starts in
                // what remains.
                text = text.Substring(firstrightenclosureindex + 1);
                firstleftenclosureindex = text.IndexOf(LabelLeftEnclosure);
                firstrightenclosureindex = text.IndexOf(LabelRightEnclosure);
            }
            return labels;
        }

        /// <summary>
        /// Splits text into a title, which is the trimmed text before the first left enclosure, and
        /// the labels after it. groupTitle is written even when no label is found and false is
        /// returned, but labels is replaced only on success.
        /// </summary>
        public bool ParseGroupTitle(string text, ref string groupTitle, ref List<string> labels)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            int firstleftenclosureindex = text.IndexOf(LabelLeftEnclosure);
            if (firstleftenclosureindex < 0)
            {
                return false;
            }
            groupTitle = text.Substring(0, firstleftenclosureindex).Trim();
            IEnumerable<string> labellist = ParseLabel(text.Substring(firstleftenclosureindex));
            if (labellist.Count() == 0)
            {
                return false;
            }
            labels.Clear();
            labels.AddRange(labellist);
            return true;
        }

        /// <summary>
        /// Finds the group whose labels equal the parsed labels in the same order, ignoring case
        /// with ordinal comparison. This differs from GetGroupFromCompositeDataList, which ignores
        /// order. The parsed title plays no part, and the first match in Groups order wins.
        /// </summary>
        public IsoGeneralDataListConfig ParseGroupTitle(IsoCompositeDataListConfig datalist, string text)
        {
            if (datalist == null || datalist.Groups == null || string.IsNullOrEmpty(text))
            {
                return null;
            }
            string title = string.Empty;
            List<string> labels = new List<string>();
            if (!ParseGroupTitle(text, ref title, ref labels))
            {
                return null;
            }
            bool labelsequal;
            foreach (IsoGeneralDataListConfig group in datalist.Groups)
            {
                if (group.Labels.Count == labels.Count)
                {
                    labelsequal = true;
                    for (int i = 0; i < labels.Count; i++)
                    {
                        if (string.Compare(group.Labels.ElementAt(i).Name, labels[i], StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            labelsequal = false;
                            break;
                        }
                    }
                    if (labelsequal)
                    {
                        return group;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Text counts as a group title only if it holds at least one enclosed label and one of
        /// those labels is a header label.
        /// </summary>
        public bool IsGroupTitle(IsoConfigDefinition config, string text)
        {
            IEnumerable<string> labels = ParseLabel(text);
            if (labels.Count() == 0)
            {
                return false;
            }
            return IsGroupTitle(config, labels);
        }

        public bool IsGroupTitle(IsoConfigDefinition config, IEnumerable<string> labels)
        {
            // InitHeaderLabels must succeed to fill _headerLabels. If it fails, nothing is treated
            // as a group title.
            if (!InitHeaderLabels(config))
            {
                return false;
            }
            foreach (string str in labels)
            {
                // A single header label among many is enough, compared case-insensitively with the
                // invariant culture.
                if (_headerLabels.Contains(str, StringComparer.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A data column holds exactly one enclosed label that is not a header label. "[Qty]"
        /// qualifies when Qty is not a header label, and "[A][B]" never does.
        /// </summary>
        public bool IsDataColumn(IsoConfigDefinition config, string text)
        {
            IEnumerable<string> labels = ParseLabel(text);
            return labels.Count() == 1 && !IsGroupTitle(config, labels);
        }

        /// <summary>
        /// Returns the first TableInfo whose inclusive sub-table range First..Last contains index,
        /// or null. An info is tested when GetSubTableIndices returns true or at least reports that
        /// indices exist.
        /// </summary>
        public TableInfo OnSubTableIndexFindTableInfo(Table table, int index)
        {
            if (table == null)
            {
                throw new ArgumentNullException();
            }

            foreach (TableInfo info in table.TableInfos)
            {
                SubTableIndices indices = new SubTableIndices();
                bool hasIndices = false;
                if (GetSubTableIndices(table, info, ref indices, ref hasIndices) || hasIndices)
                {
                    if (indices.First <= index && indices.Last >= index)
                    {
                        return info;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sets up the placement rectangle: top-left at the info's start point and bottom-left
        /// MaxHeight below it, both with Z set to 0.
        /// </summary>
        private void InitTableArea(TableInfo tableInfo)
        {
            _topLeft = new Point3d(tableInfo.StartPoint.X, tableInfo.StartPoint.Y, 0.0);
            _botLeft = new Point3d(tableInfo.StartPoint.X, tableInfo.StartPoint.Y - tableInfo.MaxHeight, 0.0);
        }

        /// <summary>
        /// Uses up height from the rectangle: downward tables from the top, upward tables from the
        /// bottom. The corners are moved even when the result is false. Example: top 100, bottom
        /// 40, placing 50 downward leaves top 50, which is valid; a second 50 leaves top 0, below
        /// 40, so the result is false unless SuppressOverflow is set.
        /// </summary>
        private bool RecalcTableArea(double height, bool down)
        {
            if (down)
            {
                _topLeft = new Point3d(_topLeft.X, _topLeft.Y - height, 0.0);
            }
            else
            {
                _botLeft = new Point3d(_botLeft.X, _botLeft.Y + height, 0.0);
            }
            return SuppressOverflow || _topLeft.Y >= _botLeft.Y;
        }

        /// <summary>
        /// Fits one generated table into the remaining area. When the whole table fits, it returns
        /// true. Otherwise it cuts the table at the first row that overflows, records in ts where
        /// output must resume, and returns false. When not even the first row fits, it erases the
        /// table.
        /// </summary>
        private bool RecalcTableArea(AcadTable acadtable, Table table, SubTableIndices indices, TableStatus ts)
        {
            if (acadtable == null || table == null || ts == null)
            {
                throw new ArgumentNullException();
            }

            double tableheight = acadtable.Height;
            bool bDown = acadtable.FlowDirection == FlowDirection.Down;
            Point3d prev_topleft = _topLeft;
            Point3d prev_botleft = _botLeft;
            if (RecalcTableArea(tableheight, bDown))
            {
                // build up: overall area is still OK
                // down: overall table area is not yet exhausted
                return true;
            }
            // The failed full-height attempt already moved a corner, so both corners are restored
            // before measuring how much space is left.
            _topLeft = prev_topleft;
            _botLeft = prev_botleft;
            double ydiff = _topLeft.Y - _botLeft.Y;
            tableheight = 0.0;
            int realindex = -1;
            // Adds up row heights until the space is exceeded, and tableheight ends as the height
            // of the rows that fit. Example: rows of 10, 10 and 10 with 25 left give 20 and a cut
            // at row 2.
            for (int i = 0; i < acadtable.Rows.Count; i++)
            {
                tableheight += acadtable.Rows[i].Height;
                if (tableheight > ydiff)
                {
                    tableheight -= acadtable.Rows[i].Height;
                    // When the first row already overflows, realindex stays -1 and the whole table
                    // is erased below.
                    if (i == 0)
                    {
                        // build up: table does not fit into table area
                        // down: full table (including header) is already moved
                        //       down via RepositionAcadTable, following tables are placed
                        //       below
                        break;
                    }
                    // first index that doesn't fit into the table area
                    // Commit: delete rows starting with realIndex until the end
                    // SubTableData adjusted in accordance with subtable it belongs 
                    // to
                    realindex = i;
                    break;
                }
            }
            if (realindex != -1)
            {
                // Finds the sub-table whose row range contains the cut row. Its key tells which
                // sub-table output resumes in.
                foreach (KeyValuePair<int, AcadTableRowIndices> pair in _indicesDict)
                {
                    AcadTableRowIndices rowIndices = pair.Value;
                    if (realindex >= rowIndices.Start && realindex <= rowIndices.End)
                    {
                        if (!rowIndices.HasData)
                        {
                            // The cut is in a sub-table without data rows. At or after its blank
                            // row, output resumes with the next sub-table; otherwise this
                            // sub-table restarts from the beginning.
                            if (rowIndices.HasBlankRow && realindex >= rowIndices.BlankRow)
                            {
                                // Table Block Row
                                // determine next subtable
                                ts.SubTableIndex = pair.Key + 1;
                                ts.SubTableDataIndex = 0;
                            }
                            else
                            {
                                ts.SubTableIndex = pair.Key;
                                ts.SubTableDataIndex = 0;
                            }
                        }
                        else
                        {
                            // Counts the data rows that were kept. Zero or fewer means the cut
                            // fell in the header, so the sub-table restarts.
                            int rows = realindex - rowIndices.FirstData;
                            if (rows <= 0)
                            {
                                // not exhausted the data 
                                ts.SubTableIndex = pair.Key;
                                ts.SubTableDataIndex = 0;
                            }
                            else
                            {
                                SubTable st = table.SubTables.ElementAt(pair.Key);
                                if (st.Data != null)
                                {
                                    if (rowIndices.HasBlankRow && realindex >= rowIndices.BlankRow)
                                    {
                                        // determine next subtable
                                        ts.SubTableIndex = pair.Key + 1;
                                        ts.SubTableDataIndex = 0;
                                    }
                                    else
                                    {
                                        // Each kept row holds NumDataColumns elements. Example:
                                        // first data row 4, cut at row 7, and 2 columns gives 3 ×
                                        // 2 = 6, so output resumes 6 elements past
                                        // SubTableFirstData.
                                        int elementsready = rows * st.NumDataColumns;
                                        ts.SubTableIndex = pair.Key;
                                        ts.SubTableDataIndex = pair.Value.SubTableFirstData + elementsready;
                                    }
                                }
                                else
                                {
                                    // no more data
                                    ts.SubTableIndex = pair.Key + 1;
                                    ts.SubTableDataIndex = 0;
                                }
                            }
                        }
                        // Uses up only the height of the kept rows. The rows from the cut onward
                        // are then deleted, so they are output again through ts.
                        RecalcTableArea(tableheight, bDown);
                        int delcount = acadtable.Rows.Count - realindex;
                        if (delcount > 0)
                        {
                            acadtable.DeleteRows(realindex, delcount);
                        }
                        // table placement
                        return false;
                    }
                }
            }
            else
            {
                // erase the entire table
                acadtable.Erase();
                return false;
            }
            // Reached when the cut row lies in no recorded sub-table range. Then no row is deleted
            // and ts is unchanged.
            return false;
        }

        /// <summary>
        /// Places a table at the corner that matches its flow: downward tables at the top-left
        /// corner and upward tables at the bottom-left corner of the remaining area.
        /// </summary>
        private void RepositionAcadTable(AcadTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException();
            }
            if (table.FlowDirection == FlowDirection.Down)
            {
                table.Position = _topLeft;
                return;
            }
            table.Position = _botLeft;
        }

        /// <summary>
        /// Counts the cells in one row, across all table columns, whose first content parses as a
        /// data column. A row index outside the table gives 0, and so do empty cells.
        /// </summary>
        private int CountTableTemplateDataColumns(AcadTable acadtable, int rowIndex)
        {
            if (acadtable == null)
            {
                throw new ArgumentNullException();
            }
            if (rowIndex < 0 || rowIndex >= acadtable.Rows.Count)
            {
                return 0;
            }
            int count = 0;
            IsoConfigDefinition config = Controller.Config.Settings;
            for (int i = acadtable.Cells.LeftColumn; i <= acadtable.Cells.RightColumn; i++)
            {
                Cell cell = acadtable.Cells[rowIndex, i];
                if (cell.Contents != null && cell.Contents.Count != 0)
                {
                    // Only the first content item of a cell is examined. Any further content in
                    // the same cell is ignored.
                    string text = cell.Contents[0].Value.ToString();
                    if (IsDataColumn(config, text))
                    {
                        count++;
                    }
                }
            }
            if (count != 0)
            {
                return count;
            }
            return 0;
        }

        #endregion
    }
}
