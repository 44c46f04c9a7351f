/*
 * Builds tables from the model's data or as placeholder templates in a drawing, switching between
 * the two through the TableTemplate flag. In data mode ProcessIsoModel orders the enabled table
 * types. Each type becomes a TableInfo plus a run of SubTables filled from the model's aggregated
 * DataTables, and the finished Table is added to the model as a component. The
 * GenerateTableTemplate(s) entry points set the flag, fit placeholder tables into a hatch area of
 * a drawing, tag them with XData, and clear the flag again on the regeneration path.
 * UpdateTableConfigurationFromTableTemplates goes the other way: it reads such tables back to
 * rewrite scheme positions, spacing, order, enabled types and column schemes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data;
using System.Text;

using AcdbMgd = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Factory;
using Autodesk.ProcessPower.Iso.Properties;

namespace Autodesk.ProcessPower.Iso.Generator
{
    /// <summary>
    /// TableGenerator
    /// </summary>
    public class TableGenerator : IsoModelFilter
    {
        /// <summary>
        /// Prefix that GetNextCombinationName looks for when numbering combinations. A name counts
        /// only when it starts with this prefix and the rest parses as an integer, so COMB1 and
        /// COMB3 lead to COMB4, while COMBX is ignored.
        /// </summary>
        private const string CombinationBase = "COMB";
        /// <summary>
        /// Joins the prefix and the number with nothing between them; GetNextCombinationName
        /// applies it with the invariant culture.
        /// </summary>
        private const string CombinationFormat = "{0}{1}";

        /// <summary>
        /// TableTemplate: Given a set of encloseing table frame, generate a set of table based on config settings
        /// </summary>
        public bool TableTemplate { get; set; }

        /// <summary>
        /// ContentColor
        /// </summary>
        public Color ContentColor { get; set; }
        /// <summary>
        /// ForceGenerate
        /// </summary>
        public bool ForceGenerate { get; set; }

        /// <summary>
        /// TableGenerator
        /// </summary>
        /// <param name="controller"></param>
        public TableGenerator(Controller controller)
            : base(controller)
        {
            // Starts in data mode. Only the template entry points switch TableTemplate on, and
            // most helpers below branch on it.
            TableTemplate = false;
            // Default colour handed to the TableEntityFactory when GenerateTableTemplateInBTR
            // builds template tables; callers may replace it before generating.
            this.ContentColor = Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.Cyan);
        }

        /// <summary>
        /// ProcessIsoModel
        /// </summary>
        /// <param name="isomodel"></param>
        /// <returns></returns>
        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            // The trace object lives for the whole method, so its scope closes on every return
            // path and on exceptions.
            using (new IsoTrace(this.Controller, MethodBase.GetCurrentMethod()))
            {
                if (null == isomodel)
                {
                    throw new ArgumentNullException();
                }

                // A model without components is passed through unchanged and gets no table
                // component.
                if (isomodel.Components.Count() == 0)
                {
                    return isomodel;
                }

                // Check parameters
                IsoConfigDefinition config = isomodel.Controller.Config.Settings;
                IsoTableConfig tableConfig = config.Table;
                Vector3d normal = config.View.Direction;
                // Only enabled table types take part; disabled ones are dropped here and never
                // reach ordering or layout.
                IEnumerable<IsoTableType> tabletypes = tableConfig.TableTypes
                   .Where<IsoTableType>(tabletype => { return tabletype.Enabled; });
                if (null == tabletypes || tabletypes.Count() == 0)
                {
                    // With no enabled type there is nothing to lay out, so the error is logged and
                    // the model is returned as it came in.
                    this._log.Message(LogLevel.Error, Resources.TableTypeNotConfiguredError);
                    return isomodel;
                }

                IsoDataConfig isodataconfig = config.Data;

                // Check if we want to show the continuous indexes
                if (null != isodataconfig.AggregatedLists)
                {
                    IEnumerable<IsoDataListConfig> aggregatedLists = isodataconfig.AggregatedLists;
                    foreach (IsoDataListConfig list in aggregatedLists)
                    {
                        // A single aggregated list asking for continuous indexing is enough to
                        // turn on UpdateLastIndex for the controller's data while tables are
                        // built. The matching loop after CreateTable turns it back off, so the two
                        // loops must stay on either side of generation.
                        if (list.Index.ContinuousIndexing)
                        {
                            isomodel.Controller.Data.UpdateLastIndex = true;
                        }
                    }
                }

                // The enabled types are copied into a list so the filter runs once. No area entity
                // is passed, so the table is placed from the scheme start points rather than
                // fitted into a rectangle.
                Table table = GenerateTable(isomodel, config, new List<IsoTableType>(tabletypes), normal);
                if (null != table)
                {
                    // AllowOverflow comes from the table configuration and is set before
                    // CreateTable wraps the Table in a component. A null result from GenerateTable
                    // means no component is added.
                    table.AllowOverflow = tableConfig.AllowOverflow;
                    CreateTable(isomodel, table);
                }

                // Check if we want to show the continuous indexes
                if (null != isodataconfig.AggregatedLists)
                {
                    IEnumerable<IsoDataListConfig> aggregatedLists = isodataconfig.AggregatedLists;
                    foreach (IsoDataListConfig list in aggregatedLists)
                    {
                        if (list.Index.ContinuousIndexing)
                        {
                            // Clears the flag set before generation, so later work on the data no
                            // longer updates the last index.
                            isomodel.Controller.Data.UpdateLastIndex = false;
                        }
                    }
                }
                return isomodel;
            }
        }

        /// <summary>
        /// GetOrderedTableTypes
        /// </summary>
        /// <param name="tableConfig"></param>
        /// <param name="tabletypes"></param>
        /// <returns></returns>
        private IEnumerable<IsoTableType> GetOrderedTableTypes(IsoTableConfig tableConfig, IEnumerable<IsoTableType> tabletypes)
        {
            // Throws on null inputs. A table type whose scheme cannot be resolved makes the whole
            // ordering null, which GenerateTable reports as an unconfigured scheme.
            if (null == tableConfig || null == tabletypes)
            {
                throw new ArgumentNullException();
            }

            List<IsoTableType> tabletypesRet = new List<IsoTableType>();
            // Types are sorted by Order, then split into two blocks: first those whose scheme
            // names an existing combination, then all others. Within each block the non-Down types
            // come first and the Down types follow, each keeping the sorted order. Example: A(Up,
            // combined), B(Down, combined), C(Up), D(Down) gives A, B, C, D. Sorted as B(Down,
            // combined), A(Up, combined) instead, the result is still A, B, C, D.
            List<IsoTableType> tabletypesRem = new List<IsoTableType>(tabletypes.OrderBy((tt) => tt.Order));
            // Position where the next non-Down combined type is inserted. It grows by one each
            // time, so non-Down types keep their sorted order ahead of every Down type already
            // appended.
            int combinationGroupInsertIndex = 0;
            // The index only advances when the current type stays in the remaining list. RemoveAt
            // shifts the next type into the same slot, which is why a removal is followed by
            // continue without incrementing.
            for (int i = 0; i < tabletypesRem.Count; )
            {
                var tabletype = tabletypesRem[i];
                var scheme = TableEntityFactory.OnIsoTableTypeGetScheme(tableConfig, tabletypesRem[i]);
                if (null == scheme)
                {
                    return null;
                }

                if (!String.IsNullOrEmpty(scheme.CombinationName))
                {
                    IsoTableCombination tableCombination = TableEntityFactory.FindTableCombination(tableConfig, scheme.CombinationName);
                    if (null != tableCombination)
                    {
                        if (scheme.TableDirection == TableDirection.Down)
                        {
                            tabletypesRet.Add(tabletype);
                        }
                        else
                        {
                            tabletypesRet.Insert(combinationGroupInsertIndex++, tabletype);
                        }
                        tabletypesRem.RemoveAt(i);
                        continue;
                    }
                }
                i++;
            }
            // The second pass starts inserting non-Down types right after the whole combined
            // block. Uncombined non-Down types therefore land after all combined types and before
            // any uncombined Down type, which is appended at the end.
            combinationGroupInsertIndex = tabletypesRet.Count;
            foreach (var tabletype in tabletypesRem)
            {
                var scheme = TableEntityFactory.OnIsoTableTypeGetScheme(tableConfig, tabletype);
                if (null == scheme)
                {
                    return null;
                }

                if (scheme.TableDirection == TableDirection.Down)
                {
                    tabletypesRet.Add(tabletype);
                }
                else
                {
                    tabletypesRet.Insert(combinationGroupInsertIndex++, tabletype);
                }
            }
            return tabletypesRet;
        }

        /// <summary>
        /// Generate table
        /// </summary>
        /// <param name="isomodel"></param>
        /// <param name="config"></param>
        /// <param name="tabletypes"></param>
        /// <param name="normal"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        private Table GenerateTable(IsoModel isomodel, IsoConfigDefinition config, IEnumerable<IsoTableType> tabletypes, 
            Vector3d normal, AcdbMgd.Entity rect = null, double tableheight = 0.0, Point3d ptStart = default(Point3d))
        {
            IsoTableConfig tableConfig = config.Table;

            // The order dictionary numbers table types within their scheme. A null ordering from
            // GetOrderedTableTypes also leads here, to a null dictionary and the logged error.
            IEnumerable<IsoTableType> tabletypesOrdered = GetOrderedTableTypes(tableConfig, tabletypes);
            IDictionary<IsoTableType, int> schemeOrderDict = (null == tabletypesOrdered) ? null : GetOrderDict(tabletypesOrdered, tableConfig.TableSchemes);
            if (null == schemeOrderDict)
            {
                this._log.Message(LogLevel.Error, Resources.TableSchemeNotConfiguredError);
                return null;
            }

            // One Table collects the TableInfos and SubTables of every ordered type, all using the
            // view direction as normal.
            Table table = new Table(normal);
            bool tableGenerated = false;
            for (int i = 0; i < tabletypesOrdered.Count(); i++)
            {
                IsoTableType tabletype = tabletypesOrdered.ElementAt(i);

                TableScheme scheme = TableEntityFactory.OnIsoTableTypeGetScheme(tableConfig, tabletype);
                if (null == scheme)
                {
                    // A type without a scheme is logged and skipped, with no TableInfo added; the
                    // remaining types are still processed.
                    this._log.MessageFormat(LogLevel.Error, Resources.TableSchemeNotFoundError, tabletype.SchemeName);
                    continue;
                }

                // moreTables is true when the next type in order has a larger number in the order
                // dictionary than the current one. GetOrderDict gives a lone type -1 and a scheme
                // group 0, 1, 2. Example: X=0, Y=1, Z=-1 in that order gives true for X and false
                // for Y and Z, and a lone -1 followed by a group's 0 also gives true.
                bool moreTables = false;
                if (i < (tabletypesOrdered.Count() - 1) &&
                    schemeOrderDict[tabletypesOrdered.ElementAt(i + 1)] > schemeOrderDict[tabletype])
                {
                    moreTables = true;
                }

                // Add the subtables to the tables
                tableGenerated = GenerateTable(table, isomodel, config, tabletype, scheme, schemeOrderDict[tabletype], moreTables, rect,tableheight, ptStart);

                // When a type fails after its TableInfo was added, the last info carries its name
                // and is marked Bad, unless another info of the same TableType under a different
                // name exists. A failure before the info was added leaves an earlier type's info
                // last; its name does not match, so nothing is marked.
                if (!tableGenerated &&  null != table.TableInfos && table.TableInfos.Count() > 0)
                {
                    var last = table.TableInfos.Last();
                    if(last.Name == tabletype.Name &&
                       !table.TableInfos.Any<TableInfo>(ti => ti.Name != last.Name && ti.Type == last.Type))
                    {
                        table.TableInfos.Last().Bad = true;
                    }
                }
            }
            // The table is returned even when some or all types failed; failures show only through
            // log messages, Bad flags and NoData subtables.
            return table;
        }

        /// <summary>
        /// GetOrderDict
        /// </summary>
        /// <param name="tabletypes"></param>
        /// <param name="tableschemes"></param>
        /// <returns></returns>
        private Dictionary<IsoTableType, int> GetOrderDict(IEnumerable<IsoTableType> tabletypes, IEnumerable<TableScheme> tableschemes)
        {
            if (null == tabletypes || null == tableschemes)
            {
                throw new ArgumentNullException();
            }

            // For each scheme, the types using it are numbered in input order. The first match is
            // stored as -1; when a second match appears, the first is renumbered 0 and the second
            // gets 1, the third 2, and so on. Example: scheme S used by X and Y, and scheme T used
            // only by Z, gives X=0, Y=1, Z=-1. Types whose SchemeName matches no scheme get no
            // entry.
            var orderDict = new Dictionary<IsoTableType, int>();
            foreach (TableScheme scheme in tableschemes)
            {
                int order = -1;
                IsoTableType firstTT = null;
                foreach (IsoTableType tt in tabletypes)
                {
                    if (tt.SchemeName == scheme.Name)
                    {
                        if (null == firstTT)
                        {
                            firstTT = tt;
                        }
                        else if (null != firstTT && order == 0)
                        {
                            // Reached only for the second match, when order has just become 0
                            // after the first match was stored as -1.
                            orderDict[firstTT] = order++;
                        }
                        orderDict.Add(tt, order++);
                    }
                }
            }
            return orderDict;
        }

        /// <summary>
        /// GenerateSubTables
        /// </summary>
        /// <param name="table"></param>
        /// <param name="config"></param>
        /// <param name="tabletype"></param>
        /// <param name="scheme"></param>
        /// <param name="order"></param>
        /// <param name="moreTables"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        private bool GenerateTable(
            Table table,
            IsoModel isomodel,
            IsoConfigDefinition config,
            IsoTableType tabletype,
            TableScheme scheme,
            int order,
            bool moreTables = false,
            AcdbMgd.Entity rect = null,
            double tableheight = 0.0,
            Point3d ptStart = default(Point3d))
        {
            // Initialize TableInfo
            IsoTableConfig tableConfig = config.Table;
            // Table-wide placement and overflow settings are read again for each type until the
            // table has subtables, so the first type that gets as far as adding subtables fixes
            // them. A failure here stops this type before its TableInfo is created.
            if (table.SubTables.Count() == 0)
            {
                if (!ParseBasicTableConfigurations(table, tableConfig, scheme, rect, tableheight, ptStart))
                {
                    return false;
                }
            }

            // Find template
            IsoTableTemplate template = FindTemplate(tableConfig, scheme);
            // A missing template is logged with the scheme name and stops this type before any
            // TableInfo is added.
            if (null == template)
            {
                this._log.MessageFormat(LogLevel.Error, Resources.TableTemplateNotFoundError, scheme.Name);
                return false;
            }

            // Creates and appends the TableInfo. FillDataIntoTable expects that info to be the
            // last one in the table, so these two calls must stay in this order.
            if (!ParseBasicTableSchemeConfigurations(table, tableConfig, tabletype, scheme, template, order, moreTables, rect))
            {
                return false;
            }

            if (!FillDataIntoTable(table, isomodel, tabletype, scheme, config, template, order,rect))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parse table info basic configurations for the table and the associated scheme
        /// </summary>
        /// <param name="table"></param>
        /// <param name="config"></param>
        /// <param name="scheme"></param>
        /// <param name="rect"></param>
        /// <param name="tableheight"></param>
        /// <param name="ptStart"></param>
        /// <returns></returns>
        private bool ParseBasicTableConfigurations(Table table,
            IsoTableConfig config,
            TableScheme scheme,
            AcdbMgd.Entity rect = null,
            double tableheight = 0.0,
            Point3d ptStart = default(Point3d))
        {
            // The scheme's start point and its table start point must each hold exactly two
            // values, X and Y. A missing array or one of another length is logged as a format
            // error.
            if (null == scheme.StartPoint || scheme.StartPoint.Count() != 2)
            {
                this._log.MessageFormat(LogLevel.Error, Resources.FormatError, (null == scheme.StartPoint) ? string.Empty : scheme.StartPoint.ToString());
                return false;
            }

            if (null == scheme.TableStartPoint || scheme.TableStartPoint.Count() != 2)
            {
                this._log.MessageFormat(LogLevel.Error, Resources.FormatError, (null == scheme.TableStartPoint) ? string.Empty : scheme.TableStartPoint.ToString());
                return false;
            }

            // In template mode the table starts at the point and height that GetNewTableHeight
            // computed for the area. Otherwise it starts at the scheme's start point with a
            // MaxHeight of 0. In both cases End starts equal to Start.
            if (this.TableTemplate)
            {
                table.Start.Point = ptStart;
                table.End.Point = table.Start.Point;
                table.MaxHeight = tableheight;
            }
            else
            {
                Point2d p = new Point2d(scheme.StartPoint);
                table.Start.Point = new Point3d(p.X, p.Y, 0);
                table.End.Point = (Point3d)table.Start;
                table.MaxHeight = 0;
            }

            // An overflow sheet is only prepared when an overflow label configuration exists. Its
            // prefix, suffix, option, separator, digit count and start number are passed straight
            // through; otherwise OverflowSheet is set to null.
            if (null != config.OverflowSheetLabelConfig)
            {
                IsoAutoLabelingConfig labelConfig = config.OverflowSheetLabelConfig;
                table.OverflowSheet = new OverflowSheet(labelConfig.Prefix,
                                                        labelConfig.Suffix,
                                                        labelConfig.AutoLabelOption,
                                                        labelConfig.Separator,
                                                        labelConfig.NumberOfDigits,
                                                        labelConfig.StartFrom);
            }
            else
            {
                table.OverflowSheet = null;
            }
            return true;
        }

        /// <summary>
        /// FindTemplate
        /// </summary>
        /// <param name="config"></param>
        /// <param name="scheme"></param>
        /// <returns></returns>
        private IsoTableTemplate FindTemplate(IsoTableConfig config, TableScheme scheme)
        {
            if (null == scheme || null == config)
            {
                return null;
            }

            // Returns null instead of throwing on null input. The lookup goes through the first
            // configured scheme with the same TableType, which need not be the passed scheme
            // itself. It then matches the template against the passed scheme's TemplateName with
            // an exact, case-sensitive comparison.
            IEnumerable<TableScheme> schemes = config.TableSchemes.Where<TableScheme>(s => (s.TableType == scheme.TableType));
            if (schemes.Count() == 0)
            {
                return null;
            }

            TableScheme matchedScheme = schemes.First();
            if (null == matchedScheme.Templates)
            {
                return null;
            }

            IEnumerable<IsoTableTemplate> templates = matchedScheme.Templates.Where<IsoTableTemplate>(t => (t.Name == scheme.TemplateName));
            if (templates.Count() == 0)
            {
                return null;
            }

            return templates.First();
        }

        /// <summary>
        /// Get the total width of the table
        /// </summary>
        /// <returns></returns>
        private double GetTableWidth(AcdbMgd.Entity rect = null)
        {
            // No area entity, as in data mode, gives width 0. Otherwise the width is the X span of
            // the entity's extents; for example MinPoint.X 10 and MaxPoint.X 160 give 150.
            if (null == rect)
            {
                return 0;
            }

            AcdbMgd.Extents3d e = rect.GeometricExtents;
            return (e.MaxPoint.X - e.MinPoint.X);
        }

        private IsoTableLayout FindTableLayout(IsoTableConfig config, TableScheme scheme)
        {
            if (null == config || null == scheme)
            {
                throw new ArgumentNullException();
            }

            // Matches the scheme's layout name case-insensitively in the invariant culture and
            // returns null when no layout has that name; null arguments throw.
            return config.TableLayouts.FirstOrDefault(tl => (String.Compare(tl.Name, scheme.TableLayoutName, StringComparison.InvariantCultureIgnoreCase) == 0));
        }

        /// <summary>
        /// ParseBasicTableSchemeConfigurations
        /// </summary>
        /// <param name="table"></param>
        /// <param name="config"></param>
        /// <param name="tabletype"></param>
        /// <param name="scheme"></param>
        /// <param name="template"></param>
        /// <param name="order"></param>
        /// <param name="moreTables"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        private bool ParseBasicTableSchemeConfigurations(Table table,
            IsoTableConfig config,
            IsoTableType tabletype,
            TableScheme scheme,
            IsoTableTemplate template,
            int order,
            bool moreTables = false,
            AcdbMgd.Entity rect = null)
        {
            // Parse the table info content without data
            TableInfo tableInfo = new TableInfo();
            // The TableInfo is filled entirely from the table type, its scheme and the template.
            // ExportToFile and its ExportFileNaming are read without checks, so a scheme has to
            // supply both.
            tableInfo.Type = scheme.TableType;
            tableInfo.Name = tabletype.Name;
            tableInfo.SchemeName = tabletype.SchemeName;
            tableInfo.TemplateName = scheme.TemplateName;
            tableInfo.Title = tabletype.Title;
            tableInfo.Order = order;
            tableInfo.Bad = false;
            tableInfo.Direction = scheme.TableDirection;
            tableInfo.ExportFileType = scheme.ExportToFile.ExportFileType;
            tableInfo.ExportFileNamePrefix = scheme.ExportToFile.ExportFileNaming.Prefix;
            tableInfo.ExportFileNameSuffix = scheme.ExportToFile.ExportFileNaming.Suffix;

            // SingleTable is false only for a pipeline, weld or overrun list whose template uses
            // the Complex layout. Example: WELD_LIST with SemiComplex gives true, WELD_LIST with
            // Complex gives false, and any other type with Complex gives true.
            tableInfo.SingleTable = (
                (scheme.TableType != TableType.PIPELINE_LIST &&
                scheme.TableType != TableType.WELD_LIST &&
                scheme.TableType != TableType.OVERRUN_LIST) ||
                (template.LayoutOption != LayoutOption.Complex)
                );
            tableInfo.AutoWidth = scheme.AutoWidth.Use;
            tableInfo.MoreTables = moreTables;
            // Template tables are never combined. In data mode the scheme must name an existing
            // combination. Without one the method stops before the TableInfo is added, so this
            // type yields no info and no subtables.
            if (this.TableTemplate)
            {
                tableInfo.CombinedHeight = 0.0;
                tableInfo.Combined = false;
            }
            else
            {
                IsoTableCombination tableCombination = TableEntityFactory.FindTableCombination(config, scheme.CombinationName);
                if (null == tableCombination)
                {
                    _log.Message(LogLevel.Information, "Cannot find the combination for table templates.");
                    return false;
                }

                // Past the null check the combination exists, so the info is marked combined and
                // takes the combination's height and the scheme's combination name.
                tableInfo.CombinedHeight = (null == tableCombination) ? 0.0 : tableCombination.CombinedHeight;
                tableInfo.Combined = (null != tableCombination);
                tableInfo.CombinationName = ((tableInfo.Combined) ? scheme.CombinationName : String.Empty);
            }
            // In template mode only the first table starts at the scheme's start point; that is
            // order -1 for a lone type or 0 for the first of a scheme group. Later tables of a
            // group start at the origin. The table start point always comes from the scheme.
            if (this.TableTemplate)
            {
                if (order <= 0)
                {
                    Point2d p = new Point2d(scheme.StartPoint);
                    tableInfo.StartPoint = new Point3d(p.X, p.Y, 0.0);
                }
                else
                {
                    tableInfo.StartPoint = Point3d.Origin;
                }

                Point2d tp = new Point2d(scheme.TableStartPoint);
                tableInfo.TableStartPoint = new Point3d(tp.X, tp.Y, 0.0);
            }
            else
            {
                // In data mode both points are taken straight from the two-element scheme arrays,
                // with Z set to 0.
                tableInfo.StartPoint = new Point3d(scheme.StartPoint[0], scheme.StartPoint[1], 0.0);
                tableInfo.TableStartPoint = new Point3d(scheme.TableStartPoint[0], scheme.TableStartPoint[1], 0.0);
            }
            tableInfo.LayoutOption = template.LayoutOption;
            // The grouping row type, the height limit and the outer and inner spacing are copied
            // from the scheme unchanged. UpdateTableSpacingAndSequences is one place that writes
            // the spacing values into the scheme.
            tableInfo.BlankRowType = scheme.Grouping.RowType;
            tableInfo.MaxHeight = scheme.MaxHeight;
            tableInfo.Spacing = scheme.Spacing;
            tableInfo.InternalSpacing = scheme.InternalSpacing;

            // The layout is required and must define row styles, and each configured row style
            // becomes a TableRowStyle keyed by row type. If either is missing the error is logged
            // and the info is discarded.
            IsoTableLayout tableLayout = FindTableLayout(config, scheme);
            if (null == tableLayout)
            {
                this._log.MessageFormat(LogLevel.Error, Resources.TableLayoutNotFound,
                    scheme.TableType.ToString());
                return false;
            }

            tableInfo.StyleName = tableLayout.StyleName;
            if (null != tableLayout.RowStyles)
            {
                List<TableRowStyle> rowStyles = new List<TableRowStyle>();
                foreach (IsoTableRowStyle tableRowStyle in tableLayout.RowStyles)
                {
                    rowStyles.Add(new TableRowStyle(tableRowStyle.RowType, tableRowStyle.StyleName));
                }
                tableInfo.SetRowStyles(rowStyles);
            }
            else
            {
                this._log.MessageFormat(LogLevel.Error, Resources.TableRowStyleNotFound,
                    scheme.TableType.ToString());
                return false;
            }

            // Add table info
            table.AddTableInfo(tableInfo);
            return true;
        }

        /// <summary>
        /// GetDataTable
        /// </summary>
        /// <param name="isomodel"></param>
        /// <param name="tableName"></param>
        /// <param name="config"></param>
        /// <param name="dataLists"></param>
        /// <returns></returns>
        private DataTable GetAggregatedDataTable(IsoModel isomodel,
            string tableName,
            IsoTableConfig config,
            IEnumerable<IsoDataListConfig> dataLists)
        {
            // Template tables hold placeholder labels rather than model data, so no DataTable is
            // looked up; this is also what lets the model be null in template mode.
            if (TableTemplate)
            {
                return null;
            }

            if (null == isomodel)
            {
                throw new ArgumentNullException();
            }

            var dataLinks = config.DataLinks;
            // The link is found by comparing its table name with the table type's name, ignoring
            // case. The link names the data list whose DataTable the model keeps in
            // AggregatedLists, keyed by that list configuration object. Each missing step is
            // logged and yields null.
            IsoTableDataLink dataLink = dataLinks.FirstOrDefault(link => (String.Compare(link.TableName, tableName, true) == 0));
            if (null == dataLink)
            {
                _log.MessageFormat(LogLevel.Error, Resources.MissingDataLink, tableName);
                return null;
            }
            IsoDataListConfig dataListConfig = dataLists.FirstOrDefault(list => (String.Compare(list.Name, dataLink.DataListName, true) == 0));
            if (null == dataListConfig)
            {
                _log.MessageFormat(LogLevel.Error, Resources.MissingDataList, tableName);
                return null;
            }

            var tables = isomodel.AggregatedLists;
            if (!tables.ContainsKey(dataListConfig))
            {
                _log.MessageFormat(LogLevel.Error, Resources.TableNotExist, tableName);
                return null;
            }
            return tables[dataListConfig];
        }

        /// <summary>
        /// GetGroupList
        /// </summary>
        /// <param name="dataTbl"></param>
        /// <param name="hierachy"></param>
        /// <returns></returns>
        private IEnumerable<string> GetGroupHeaderList(IsoConfigDefinition config,
            DataTable dataTbl,
            string group,
            LayoutOption layoutOption,
            IsoDataListConfig listConfig,
            IsoTableType tabletype)
        {
            IEnumerable<string> header = null;
            // In template mode the groups come from configuration instead of data. Pipeline, weld
            // and overrun lists get one header per group of the composite data list. Other types
            // get a single empty header, so the caller runs its group loop once.
            if (TableTemplate)
            {
                if (null == listConfig)
                {
                    return null;
                }

                var tableScheme = TableEntityFactory.OnIsoTableTypeGetScheme(config.Table, tabletype);
                if (null == tableScheme)
                {
                    return null;
                }

                var headerList = new List<string>();
                switch (tableScheme.TableType)
                {
                    case TableType.PIPELINE_LIST:
                    case TableType.WELD_LIST:
                    case TableType.OVERRUN_LIST:
                        var compoListConfig = listConfig as IsoCompositeDataListConfig;
                        if (null == compoListConfig || null == compoListConfig.Groups)
                        {
                            return null;
                        }

                        foreach (IsoGeneralDataListConfig group1 in compoListConfig.Groups)
                        {
                            headerList.Add(group1.Name);
                        }
                        break;
                    default:
                        headerList.Add(String.Empty);
                        break;
                }
                header = headerList;
            }
            else
            {
                // In data mode a missing DataTable yields null. For Complex and SemiComplex
                // layouts the group column must exist; otherwise a warning is logged and null
                // returned. For Simple layouts the column is read without this check.
                if (null == dataTbl)
                {
                    return null;
                }
                else if (layoutOption == LayoutOption.Complex || layoutOption == LayoutOption.SemiComplex)
                {
                    if (!dataTbl.Columns.Contains(group))
                    {
                        _log.MessageFormat(LogLevel.Warning,
                            Resources.MissingCompTypeInfo, tabletype.Name);
                        return null;
                    }
                }
                // The headers are the distinct values of the group column. Example: rows with
                // groups A, B, A give the headers A and B, and each header later becomes one group
                // of subtables.
                header = dataTbl.AsEnumerable().Select(row => row.Field<string>(group)).Distinct<string>();
            }
            return header;
        }

        /// <summary>
        /// GetHeaderName
        /// </summary>
        /// <param name="tableScheme"></param>
        /// <param name="label"></param>
        /// <param name="header"></param>
        /// <returns></returns>
        private bool GetHeaderName(TableScheme tableScheme,
            string label,
            ref string header)
        {
            if (null == tableScheme || null == tableScheme.ColumnMappings)
            {
                throw new ArgumentNullException();
            }

            // Looks up the column mapping by label, ignoring case, and writes its HeaderName into
            // header. When nothing matches, false is returned and header keeps whatever value it
            // already had. Throws when the scheme or its mappings are null.
            var column = tableScheme.ColumnMappings.Where(col => (String.Compare(col.Label, label, true) == 0));
            if (column.Count() == 0)
            {
                return false;
            }
            header = column.First().HeaderName;
            return true;
        }

        /// <summary>
        /// GetDataTableColums
        /// </summary>
        /// <param name="tableScheme"></param>
        /// <param name="dataTbl"></param>
        /// <param name="template"></param>
        /// <param name="orderedSchemeCols"></param>
        /// <param name="tableWidth"></param>
        /// <param name="columnStyles"></param>
        /// <param name="columnWidths"></param>
        /// <param name="columnHeaders"></param>
        /// <param name="columnAlignments"></param>
        /// <returns></returns>
        private IEnumerable<int> GetDataTableColumns(
            TableScheme tableScheme,
            DataTable dataTbl,
            IsoTableTemplate template,
            Collection<IsoTableColumn> orderedSchemeCols,
            double tableWidth,
            List<TableRowStyle> columnStyles,
            List<Double> columnWidths,
            List<string> columnHeaders,
            List<string> columnAlignments)
        {
            if (null == tableScheme || null == tableScheme.ColumnMappings ||
                null == columnStyles || null == columnWidths || null == columnHeaders)
            {
                throw new ArgumentNullException();
            }

            // Returns one entry per kept scheme column, parallel to the widths, headers and
            // alignments appended to the caller's lists. Each entry is the matching DataTable
            // column index, a running index in template mode, or -1 when no DataTable column
            // matches. Example: scheme columns title, QTY and DESC, where DESC has no mapping,
            // give two entries.
            List<int> dataTblCols = new List<int>();
            int column = 0;
            bool match = false;
            int templateColIndex = 0;
            string header = string.Empty;
            foreach (IsoTableColumn col in orderedSchemeCols)
            {
                // A non-title column whose label has no mapping is left out entirely, so it adds
                // no width, header, alignment or index. Title columns skip the mapping lookup.
                if (!col.Title && !GetHeaderName(tableScheme, col.Label, ref header))
                {
                    _log.MessageFormat(LogLevel.Warning, Resources.TableHeaderNameNotFoundError, col.Label);
                    continue;
                }

                // Add widths for calculating column widths
                columnWidths.Add(col.RelativeWidth);
                // Title columns get an empty header text; in template mode FillData writes the
                // table type's title into their cells instead.
                columnHeaders.Add((col.Title) ? String.Empty : col.HeaderDisplayName);
                columnAlignments.Add(col.Alignment);

                if (TableTemplate)
                {
                    dataTblCols.Add(templateColIndex++);
                    match = true;
                }
                else
                {
                    for (int i = 0; i < dataTbl.Columns.Count; i++)
                    {
                        // The DataTable column is matched against the mapping's header name,
                        // ignoring case, and the first match wins.
                        if (String.Compare(dataTbl.Columns[i].ColumnName, header, true) == 0)
                        {
                            dataTblCols.Add(i);
                            match = true;
                            break;
                        }
                    }
                }
                // Unmatched columns stay at -1 and FillData writes them as empty cells. A column
                // style is only recorded for matched columns, at the column's position among kept
                // columns; that count includes the unmatched ones.
                if (!match)
                {
                    dataTblCols.Add(-1);
                }
                else if (!String.IsNullOrEmpty(col.StyleName))
                {
                    columnStyles.Add(new TableRowStyle(RowType.Data, col.StyleName, column));
                }
                column++;
                match = false;
            }
            // Only in template mode are the relative widths scaled to the area width; in data mode
            // they stay relative.
            if (TableTemplate)
            {
                AdjustTableColumnWidths(columnWidths, tableWidth);
            }
            return dataTblCols;
        }

        /// <summary>
        /// Indicates if the title row should be visible
        /// </summary>
        /// <param name="tableScheme"></param>
        /// <param name="orderedSchemeCols"></param>
        /// <returns></returns>
        private bool TitleRowVisible(TableScheme tableScheme,
            Collection<IsoTableColumn> orderedSchemeCols)
        {
            if (null == tableScheme || null == orderedSchemeCols)
            {
                throw new ArgumentNullException();
            }

            // The separate title row is shown only when the scheme asks for it and no column is a
            // title column; any title column hides the row.
            if (!tableScheme.TitleVisible)
            {
                return false;
            }
            foreach (IsoTableColumn col in orderedSchemeCols)
            {
                if (col.Title)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// FillTableData
        /// </summary>
        /// <param name="tableConfig"></param>
        /// <param name="tabletype"></param>
        /// <param name="dataTbl"></param>
        /// <param name="dataTblCols"></param>
        /// <param name="numCols"></param>
        /// <param name="group"></param>
        /// <param name="groupType"></param>
        /// <param name="orderedSchemeCols"></param>
        /// <param name="dataRowCount"></param>
        /// <returns></returns>
        private IEnumerable<string> FillData(IsoTableConfig tableConfig,
            IsoTableType tabletype,
            DataTable dataTbl,
            IEnumerable<int> dataTblCols,
            int numCols,
            string group,
            string groupType,
            Collection<IsoTableColumn> orderedSchemeCols,
            ref int dataRowCount)
        {
            // Template mode produces exactly one row. Each non-title column gets its label wrapped
            // in the factory's enclosure characters through DataLabelFormat, and each title column
            // gets the table type's title.
            List<string> datatable = null;
            if (TableTemplate)
            {
                int numSchCols = orderedSchemeCols.Count;
                datatable = new List<string>(numSchCols);
                foreach (IsoTableColumn col in orderedSchemeCols)
                {
                    if (!col.Title)
                    {
                        datatable.Add(
                            String.Format(TableEntityFactory.DataLabelFormat, TableEntityFactory.LabelLeftEnclosure,
                            col.Label, TableEntityFactory.LabelRightEnclosure));
                    }
                    else
                    {
                        datatable.Add(tabletype.Title);
                    }
                }
                dataRowCount = 1;
            }
            else
            {
                // In data mode only rows whose group column equals groupType are taken. The result
                // is row-major with numCols cells per row, so the cell for row j and column i sits
                // at j * numCols + i; for example numCols 3, row 2 and column 1 give 7.
                IEnumerable<DataRow> dataRows = dataTbl.AsEnumerable().Where<DataRow>(row => (row.Field<string>(group) == groupType));
                int entries = dataRows.Count() * numCols;
                datatable = new List<string>(entries);
                // Every slot is pre-filled with empty text so the loop below can assign by
                // position.
                for (int j = 0; j < entries; j++)
                {
                    datatable.Add(String.Empty);
                }
                int i = 0;
                // numCols equals the number of entries in dataTblCols, so i always stays below
                // numCols.
                foreach (int col in dataTblCols)
                {
                    for (int j = 0; j < dataRows.Count(); j++)
                    {
                        int pos = j * numCols + i;
                        if (col == -1)
                        {
                            datatable[pos] = String.Empty;
                        }
                        else
                        {
                            datatable[pos] = dataRows.ElementAt(j)[col].ToString();
                        }
                    }
                    i++;
                }
                // dataRowCount reports how many rows were taken, so the caller can size the
                // subtable.
                dataRowCount = dataRows.Count();
            }

            // When the output setting ForceUpcase is on, every non-empty cell is upper-cased with
            // the current culture, placeholder labels in template mode included.
            if (this.Controller.Config.Settings.Output.ForceUpcase)
            {
                for (int i = 0; i < datatable.Count; i++)
                {
                    if (!String.IsNullOrEmpty(datatable[i]))
                    {
                        datatable[i] = datatable[i].ToUpper();
                    }
                }
            }
            return datatable;
        }

        /// <summary>
        /// GetGroupTitle
        /// </summary>
        /// <param name="listConfig"></param>
        /// <param name="groupType"></param>
        /// <returns></returns>
        private string GetGroupTitle(IsoDataListConfig listConfig, string groupType)
        {
            // Template mode builds a placeholder title from the group of the composite data list
            // whose name matches, ignoring case. The title is the group name, one space, then each
            // label wrapped in the enclosure characters with nothing between them. No matching
            // group gives an empty string, a non-composite list gives null, and a null list
            // throws.
            if (TableTemplate)
            {
                if (null == listConfig)
                {
                    throw new ArgumentNullException();
                }

                var compoListConfig = listConfig as IsoCompositeDataListConfig;
                if (null == compoListConfig || null == compoListConfig.Groups)
                {
                    return null;
                }
                foreach (IsoGeneralDataListConfig group in compoListConfig.Groups)
                {
                    if (string.Compare(group.Name, groupType, true) == 0)
                    {
                        var title = new StringBuilder();
                        title.Append(group.Name);
                        title.Append(" ");
                        foreach (var label in group.Labels)
                        {
                            title.Append(TableEntityFactory.LabelLeftEnclosure);
                            title.Append(label.Name);
                            title.Append(TableEntityFactory.LabelRightEnclosure);
                        }
                        return title.ToString();
                    }
                }
                return string.Empty;
            }

            // In data mode the group value itself is the title.
            return groupType;
        }

        /// <summary>
        /// Judge if the table is a single and first table and the layout is not complex 
        /// </summary>
        /// <param name="tableScheme"></param>
        /// <param name="layoutOption"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        private bool HeaderVisible(TableScheme tableScheme, LayoutOption layoutOption,		
            int order)
        {

            // Complex layouts never show the column header here; their group subtables show it
            // instead. In template mode the tables after the first (order above 0) keep the header
            // only for the Simple layout. Example: template mode, order 1 and SemiComplex give
            // false.
            bool headerVisible = tableScheme.HeaderVisible && layoutOption != LayoutOption.Complex;

            if (TableTemplate)
            {
                if (order <= 0)
                {
                    return headerVisible;
                }
                // in template mode single table is shown only for the first table
                return (
                    //layout is simple
                    (layoutOption == LayoutOption.Simple) ? headerVisible : false);
            }
            else
            {
                return headerVisible;
            }
        }
        private string OnGroupNameFindBOMGroupDisplayName(IsoCompositeDataListConfig dl, string groupName)
        {
            if (null == dl)
            {
                return string.Empty;
            }
            // Looks the group up by name, ignoring case in the invariant culture, and returns its
            // display name. A null list or an unknown group gives an empty string, the latter with
            // an information message.
            var group = dl.Groups.FirstOrDefault(grp => string.Compare(grp.Name, groupName, StringComparison.InvariantCultureIgnoreCase) == 0);
            if (null == group)
            {
                _log.MessageFormat(LogLevel.Information, "Group name not found: {0}", groupName);
                return string.Empty;
            }
            return group.DispName;
        }

        private SubTable FillFirstSubTable(List<SubTable> subTables,
            SubTable subTable,
            IsoTableType tabletype,
            LayoutOption layoutOption,
            TableScheme tableScheme,
            Collection<IsoTableColumn> schemeCols,
            int order,
            int numCols,
            IEnumerable<double> columnWidths,
            IEnumerable<string> columnHeaders,
            IEnumerable<TableRowStyle> columnStyles,
            IEnumerable<string> columnAlignments)
        {
            // The first subtable of a type carries only the title and header rows, with no data;
            // it is added only when at least one of those rows is visible.
            subTable.GroupName = string.Empty;
            subTable.TableTypeName = tabletype.Name;
            subTable.Title = tabletype.Title;
            subTable.TitleVisible = TitleRowVisible(tableScheme, schemeCols);
            subTable.HeaderVisible = HeaderVisible(tableScheme, layoutOption, order);
            int rows = (subTable.TitleVisible ? 1 : 0) + (subTable.HeaderVisible ? 1 : 0);
            if (rows != 0)
            {
                // Blank rows before the first group are added only for non-Simple layouts, and not
                // for later tables in template mode. Example: a visible title and header (2 rows)
                // with one blank row configured give BlankRowStartIndex 2 and NumRows 3. With zero
                // blank rows the index is -1 and NumRows stays 2.
                if (layoutOption == LayoutOption.Simple ||
                    (TableTemplate && order > 0))
                {
                    subTable.BlankRowStartIndex = -1;
                    subTable.NumRows = rows;
                }
                else
                {
                    subTable.BlankRowStartIndex = (tableScheme.Grouping.BlankRowsBeforeFirstGroup == 0) ? -1 : rows;
                    subTable.NumRows = rows + ((subTable.BlankRowStartIndex == -1) ? 0 : tableScheme.Grouping.BlankRowsBeforeFirstGroup);
                }
                subTable.NumColumns = numCols;
                subTable.SetColumnWidths(columnWidths);
                // Headers are passed only when the header row is visible; otherwise null is set.
                subTable.SetColumnHeaders((subTable.HeaderVisible) ? columnHeaders : null);
                subTable.SetColumnAlignments(columnAlignments);

                subTable.SetData(null);
                subTables.Add(subTable);
                // Once the heading subtable is stored, the group data needs a fresh subtable,
                // which gets the same column styles. When no heading row was visible, the original
                // subtable is returned untouched and the group data goes into it.
                subTable = new SubTable();
                subTable.SetColumnStyles(columnStyles);
                return subTable;// return the fresh subTable
            }
            return subTable; // return same subTable
        }
        private void FillSubsequentSubTable(List<SubTable> subTables,
            SubTable subTable,
            LayoutOption layoutOption,
            string groupType,
            string groupDispName,
            IsoTableConfig tableConfig,
            IsoDataListConfig listConfig,
            IsoTableType tabletype,
            DataTable dataTbl,
            IEnumerable<int> dataTblCols,
            TableScheme tableScheme,
            Collection<IsoTableColumn> schemeCols,
            string group,
            Collection<IsoTableColumn> orderedSchemeCols,
            IsoTableTemplate template,
            int order,
            int numCols,
            int groupTypeCount,
            IEnumerable<string> groupHeaders,
            IEnumerable<double> columnWidths,
            IEnumerable<string> columnHeaders,
            IEnumerable<TableRowStyle> columnStyles,
            IEnumerable<string> columnAlignments)
        {
            subTable.GroupName = groupType;
            subTable.GroupDispName = groupDispName;
            subTable.TableTypeName = tabletype.Name;
            // In the Simple layout the heading subtable already shows the title and header, so
            // group subtables show neither. Other layouts give every group its own title row, plus
            // a header row unless the layout is SemiComplex.
            if (layoutOption == LayoutOption.Simple)
            {
                subTable.TitleVisible = false;
                subTable.HeaderVisible = false;
            }
            else
            {
                subTable.Title = GetGroupTitle(listConfig, groupType);
                subTable.TitleVisible = true;
                subTable.HeaderVisible = tableScheme.HeaderVisible && layoutOption != LayoutOption.SemiComplex;
            }

            int dataRows = 0;
            // FillData returns the row-major cells and passes back the number of data rows through
            // dataRows.
            IEnumerable<string> data = FillData(tableConfig, tabletype, dataTbl, dataTblCols, numCols,
                group, groupType, orderedSchemeCols, ref dataRows);
            subTable.SetColumnHeaders((subTable.HeaderVisible) ? columnHeaders : null);
            subTable.SetColumnWidths(columnWidths);
            subTable.SetColumnAlignments(columnAlignments);

            subTable.SetData(data);

            subTable.NumDataColumns = numCols;
            // The row count is the data rows plus one each for a visible title and a visible
            // header. Example: 4 data rows with a title and no header give 5.
            subTable.NumRows = dataRows +
                ((subTable.TitleVisible) ? 1 : 0) +
                ((subTable.HeaderVisible) ? 1 : 0);
            // Blank rows after a group are added for non-Simple layouts, except after the last
            // group, which is recognised when groupTypeCount equals the last header index.
            // Example: NumRows 5 with two blank rows between groups gives BlankRowStartIndex 5 and
            // NumRows 7.
            if (template.LayoutOption != LayoutOption.Simple &&
                groupTypeCount != groupHeaders.Count() - 1)
            {
                subTable.BlankRowStartIndex = (0 == tableScheme.Grouping.BlankRowsBetweenGroups) ? -1 : subTable.NumRows;
                if (subTable.BlankRowStartIndex != -1)
                {
                    subTable.NumRows += tableScheme.Grouping.BlankRowsBetweenGroups;
                }
            }
            subTable.NumColumns = numCols;

            subTables.Add(subTable);
        }

        private bool FillGroupDataIntoSubTables(
            IsoTableConfig tableConfig,
            IsoDataListConfig listConfig,
            LayoutOption layoutOption,
            IsoTableTemplate template,
            string groupType,
            string groupDispName,
            List<SubTable> subTables,
            IsoTableType tabletype,
            TableScheme tableScheme,
            DataTable dataTbl,
            double tableWidth,
            int order,
            string group,
            IEnumerable<string> groupHeaders,
            ref int groupTypeCount)
        {
            // The style, width, header and alignment lists are built fresh for every group,
            // because a Complex layout may use a different column scheme per group.
            List<TableRowStyle> columnStyles = new List<TableRowStyle>();
            List<Double> columnWidths = new List<Double>();
            List<string> columnHeaders = new List<string>();
            List<string> columnAlignments = new List<string>();

            // Find column scheme
            int colSchemeIndex = 0;
            // Only the Complex layout chooses a column scheme by group. The others pass a null
            // group, for which FindColumnScheme returns index 0.
            if (layoutOption != LayoutOption.Complex)
                colSchemeIndex = FindColumnScheme(template.ColumnSchemes, null);
            else
                colSchemeIndex = FindColumnScheme(template.ColumnSchemes, groupType);

            Collection<IsoTableColumn> schemeCols = template.ColumnSchemes[colSchemeIndex].Columns;

            // The scheme's columns are copied into a new collection, and that copy is what
            // GetDataTableColumns and FillData receive as orderedSchemeCols.
            Collection<IsoTableColumn> orderedSchemeCols = new Collection<IsoTableColumn>();
            foreach (IsoTableColumn col in schemeCols)
            {
                orderedSchemeCols.Add(col);
            }


            // Find index of columns that need to be stuffed and add column width
            IEnumerable<int> dataTblCols = GetDataTableColumns(tableScheme, dataTbl, template, orderedSchemeCols,
                       tableWidth, columnStyles, columnWidths, columnHeaders, columnAlignments);

            // Fill in data
            int numCols = dataTblCols.Count();
            SubTable subTable = new SubTable();
            subTable.SetColumnStyles(columnStyles);
            // The heading subtable is built only for the first group of this type, while the list
            // passed in is still empty.
            if (subTables.Count == 0)
            {
                subTable = FillFirstSubTable(subTables, subTable, tabletype, layoutOption, tableScheme, schemeCols, order,
                    numCols, columnWidths, columnHeaders, columnStyles, columnAlignments);
            }

            // Group subtables are always added in data mode. In template mode they are added only
            // for the Simple layout or for the first table (order 0 or below), so later non-Simple
            // template tables get just the heading subtable.
            if (!TableTemplate || layoutOption == LayoutOption.Simple || order <= 0) // no subsequent tables for simple tables in template mode
            {
                FillSubsequentSubTable(subTables, subTable, layoutOption, groupType, groupDispName, tableConfig, listConfig, tabletype,
                    dataTbl, dataTblCols, tableScheme, schemeCols, group, orderedSchemeCols, template, order,
                    numCols, groupTypeCount, groupHeaders, columnWidths, columnHeaders, columnStyles, columnAlignments);
                // A Simple template table needs only one placeholder data row. Returning false
                // ends the caller's group loop after this group and leaves groupTypeCount
                // unchanged.
                if (TableTemplate && layoutOption == LayoutOption.Simple)
                {
                    return false;
                }
            }
            // groupTypeCount counts the groups processed so far and feeds the last-group check for
            // blank rows in FillSubsequentSubTable.
            groupTypeCount++;
            return true;
        }

        /// <summary>
        /// FillDataIntoTable
        /// </summary>
        /// <param name="table"></param>
        /// <param name="tabletype"></param>
        /// <param name="tableScheme"></param>
        /// <param name="config"></param>
        /// <param name="template"></param>
        /// <param name="order"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        private bool FillDataIntoTable(Table table, IsoModel isomodel, IsoTableType tabletype,
            TableScheme tableScheme, IsoConfigDefinition config, IsoTableTemplate template, int order,
            AcdbMgd.Entity rect = null)
        {
            IsoTableConfig tableConfig = config.Table;
            IEnumerable<IsoDataListConfig> dataLists = this.Controller.Config.Settings.Data.AggregatedLists;

            // In template mode the DataTable is always null, and that is accepted. In data mode a
            // missing table stops this type after its TableInfo was already added, which lets
            // GenerateTable mark that info Bad.
            DataTable dataTbl = GetAggregatedDataTable(isomodel, tabletype.Name, tableConfig, dataLists);
            if (null == dataTbl && !TableTemplate)
            {
                this._log.Message(LogLevel.Error, Resources.DataTableNotFound);
                return false;
            }

            IsoTableLayout tableLayout = FindTableLayout(tableConfig, tableScheme);
            if (null == tableLayout)
            {
                this._log.MessageFormat(LogLevel.Error, Resources.MissingTableLayout, tabletype.Name);
                return false;
            }

            // Check template columns
            if (null == template.ColumnSchemes || template.ColumnSchemes.Count == 0 ||
                template.ColumnSchemes.FirstOrDefault().Columns == null ||
                template.ColumnSchemes.FirstOrDefault().Columns.Count == 0)
            {
                this._log.MessageFormat(LogLevel.Error, Resources.MissingColumnSchemes, tableScheme.Name);
                return false;
            }
            // The group column's name is the text of DataColumns.GroupTitle; it is used both to
            // list the groups and to filter rows per group.
            string groupTitle = DataColumns.GroupTitle.ToString();
            int groupTypeCount = 0;
            LayoutOption layout = template.LayoutOption;
            // The data list configuration is only needed in template mode, where group headers and
            // group titles are built from it instead of from data.
            IsoDataListConfig dataListConfig = (TableTemplate) ? Util.OnTableTypeFindDataListConfig(config, tabletype.Name) : null;
            List<SubTable> subTables = new List<SubTable>();

            // Get group list
            IEnumerable<string> groupHeaders = GetGroupHeaderList(config, dataTbl, groupTitle, layout, dataListConfig, tabletype);
            if (null == groupHeaders)
            {
                // Without group headers no group subtables are built; the type still ends up with
                // one placeholder subtable below.
                _log.Message(LogLevel.Warning, Resources.TableGroupHeadersNotFoundError);

            }
            else 
            {
                double tableWidth = GetTableWidth(rect);
                // The composite list for the scheme's table type supplies the display names. When
                // that list is not composite the cast gives null and every display name is empty.
                IsoCompositeDataListConfig compoDataListConfig = Util.OnTableTypeFindDataListConfig(config, tableScheme.TableType) as IsoCompositeDataListConfig;
                foreach (string groupType in groupHeaders)
                {
                    string dispName = OnGroupNameFindBOMGroupDisplayName(compoDataListConfig, groupType);
                    if (!FillGroupDataIntoSubTables(tableConfig, dataListConfig, layout, template, groupType, dispName, subTables, tabletype, tableScheme,
                        dataTbl, tableWidth, order, groupTitle, groupHeaders, ref groupTypeCount))
                    {
                        break;
                    }
                }
            }
            // A type that produced no subtables gets one empty subtable flagged NoData, so its
            // TableInfo always spans at least one subtable.
            if (subTables.Count == 0)
            {
                SubTable emptySubTable = new SubTable();
                emptySubTable.NoData = true;
                subTables.Add(emptySubTable);
            }

            // The TableInfo added for this type is the last one. Its range is computed before
            // AddSubTables, from the current subtable count: with 5 subtables already present and
            // 3 new ones, FirstSubTable is 5 and LastSubTable 7.
            TableInfo tableInfo = table.TableInfos.ElementAt(table.TableInfos.Count() - 1);
            tableInfo.FirstSubTable = table.SubTables.Count();
            tableInfo.LastSubTable = tableInfo.FirstSubTable + subTables.Count - 1;
            table.AddSubTables(subTables);
            return true;
        }

        // For the given group type selects the most suitable column scheme index
        private int FindColumnScheme(IEnumerable<IsoColumnScheme> columnSchemes, string groupType)
        {
            // Throws on a null or empty scheme collection and returns 0 for an empty group.
            // Otherwise the first non-default scheme that lists the group wins. Failing that, the
            // result is the index of the last scheme flagged Default, or 0 when none is. Example:
            // S0 default, S1 for group A and S2 for group B give 2 for group B and 0 for group C.
            // Groups listed on a default scheme are not examined.
            if (null == columnSchemes)
                throw new ArgumentNullException();

            if (columnSchemes.Count() == 0)
                throw new ArgumentException();

            if (string.IsNullOrEmpty(groupType))
                return 0;

            int defaultSchemeIndex = 0;
            for (int i = 0; i < columnSchemes.Count(); i++)
            {
                if (columnSchemes.ElementAt(i).Default)
                {
                    defaultSchemeIndex = i;
                }
                else
                {
                    IsoColumnScheme schemeConfig = columnSchemes.ElementAt(i);
                    if (schemeConfig.Groups != null)
                    {
                        foreach (IsoColumnGroup group in schemeConfig.Groups)
                        {
                            if (null != group && group.Name == groupType)
                            {
                                return i;
                            }
                        }
                    }
                }
            }
            return defaultSchemeIndex;
        }

        /// <summary>
        /// Create the table entitity
        /// </summary>
        /// <param name="isomodel"></param>
        /// <param name="table"></param>
        private void CreateTable(IsoModel isomodel, Table table)
        {
            // The table reaches the drawing only as a component added to the model; this method
            // draws nothing itself.
            IsoComponent comp = new IsoComponent(table);
            isomodel.Add(comp);
        }

        /// <summary>
        /// AdjustTableColumnWidths
        /// </summary>
        /// <param name="columnWidths"></param>
        /// <param name="tableWidth"></param>
        private void AdjustTableColumnWidths(List<double> columnWidths, double tableWidth)
        {
            // Scales the relative widths in place so they add up to tableWidth. Example: widths 1,
            // 2 and 1 (sum 4) with a table width of 200 give factor 50 and widths 50, 100 and 50.
            // A sum near zero, or one already equal to the target within tolerance, leaves the
            // widths untouched.
            double widths = 0.0;
            foreach (var width in columnWidths)
            {
                widths += width;
            }
            if (Util.FuzzyZero(widths) || Util.FuzzyEqual(widths, tableWidth))
            {
                return;
            }

            double factor = tableWidth / widths;
            for (int i = 0; i < columnWidths.Count; i++)
            {
                columnWidths[i] *= factor;
            }
        }

        /// <summary>
        /// Check if the table is in a certain area.
        /// </summary>
        /// <param name="areaTTArray"></param>
        /// <param name="tableTTArray"></param>
        /// <returns></returns>
        private bool TableInArea(IEnumerable<TableType> areaTTArray, IEnumerable<TableType> tableTTArray)
        {
            if (null == areaTTArray || null == tableTTArray)
            {
                throw new ArgumentNullException();
            }
            // True when at least one table type allowed in the area appears among the table's
            // types; null lists throw.
            return areaTTArray.Any(areaTT => tableTTArray.Contains(areaTT));
        }

        /// <summary>
        /// GetNewTableHeight
        /// </summary>
        /// <param name="db"></param>
        /// <param name="td"></param>
        /// <param name="spacing"></param>
        /// <param name="rect"></param>
        /// <param name="startPt"></param>
        /// <returns></returns>
        private double GetNewTableHeight(AcdbMgd.Database db,
            TableDirection td, double spacing, AcdbMgd.Entity rect, ref Point3d startPt)
        {
            if (null == db || null == rect)
            {
                throw new ArgumentNullException();
            }

            bool entitiesExist = false;
            // yEndRef starts at the area's bottom for Down and at its top for Up. It then moves
            // past tables already in model space whose XData type is allowed in the area; tables
            // are matched by type only, not by position.
            double yEndRef = ((TableDirection.Down == td) ? rect.GeometricExtents.MinPoint.Y : rect.GeometricExtents.MaxPoint.Y);
            using (var trans = db.TransactionManager.StartTransaction())
            {
                IEnumerable<TableType> areaTTArray = null;
                using (var rb = rect.XData)
                {
                    // An area without XData has no table-type list, so the whole area is
                    // available, starting at its top-left corner.
                    if (null == rb)
                    {
                        startPt = new Point3d(rect.GeometricExtents.MinPoint.X, rect.GeometricExtents.MaxPoint.Y, 0.0);
                        return (rect.GeometricExtents.MaxPoint.Y - rect.GeometricExtents.MinPoint.Y);
                    }
                    areaTTArray = TableEntityFactory.GetTableTypesFromAreaXData(rb, _log);

                }
                var blockTable = trans.GetObject(db.BlockTableId, AcdbMgd.OpenMode.ForRead) as AcdbMgd.BlockTable;
                AcdbMgd.BlockTableRecord space = trans.GetObject(blockTable[AcdbMgd.BlockTableRecord.ModelSpace], AcdbMgd.OpenMode.ForRead) as AcdbMgd.BlockTableRecord;
                foreach (AcdbMgd.ObjectId id in space)
                {
                    // Only table entities are opened; the class check on the ObjectId avoids
                    // opening any other object.
                    if (id.ObjectClass != RXObject.GetClass(typeof(AcdbMgd.Table)))
                    {
                        continue;
                    }
                    AcdbMgd.DBObject dbobj = trans.GetObject(id, AcdbMgd.OpenMode.ForRead);
                    AcdbMgd.Table table = dbobj as AcdbMgd.Table;
                    using (var rb = table.XData)
                    {
                        if (null == rb)
                        {
                            continue;
                        }
                        var tableTypes = new List<TableType>();
                        // PIPELINE_LIST is only the starting value for the ref parameter; the
                        // XData read overwrites it, or the table is skipped.
                        var tableType = TableType.PIPELINE_LIST;
                        if (false == TableEntityFactory.GetTableTypeFromTableXData(rb, _log, ref tableType))
                        {
                            continue;
                        }
                        tableTypes.Add(tableType);
                        if (TableInArea(areaTTArray, tableTypes))
                        {
                            // For an Up table, existing tables that flow Down pull the limit down
                            // to the lowest of their bottoms. For a Down table, existing tables
                            // that flow any other way push it up to the highest of their tops.
                            if (table.FlowDirection == AcdbMgd.FlowDirection.Down)
                            {
                                if (TableDirection.Up == td && yEndRef > table.GeometricExtents.MinPoint.Y)
                                {
                                    yEndRef = table.GeometricExtents.MinPoint.Y;
                                    entitiesExist = true;
                                }
                            }
                            else if (TableDirection.Down == td)
                            {
                                if (yEndRef < table.GeometricExtents.MaxPoint.Y)
                                {
                                    yEndRef = table.GeometricExtents.MaxPoint.Y;
                                    entitiesExist = true;
                                }
                            }
                        }
                    }
                }
            }
            // Spacing is kept only when an existing table moved the limit.
            spacing = (entitiesExist) ? spacing : 0;

            // Example with an area from Y 0 to 100 and spacing 5. Up, with a Down-flowing table
            // whose bottom is at 60, starts at Y 55 with height 55. Down, with a table whose top
            // is at 30, starts at the top, Y 100, with height 65.
            if (TableDirection.Up == td)
            {
                startPt = new Point3d(rect.GeometricExtents.MinPoint.X, yEndRef - spacing, 0.0);
                return (yEndRef - spacing - rect.GeometricExtents.MinPoint.Y);
            }
            else
            {
                startPt = new Point3d(rect.GeometricExtents.MinPoint.X, rect.GeometricExtents.MaxPoint.Y, 0.0);
                return (rect.GeometricExtents.MaxPoint.Y - yEndRef - spacing);
            }
        }

        /// <summary>
        /// Get tableTemplateName
        /// </summary>
        /// <param name="tr"></param>
        /// <param name="tableIds"></param>
        /// <returns></returns>
        private string GetTableTemplateName(AcdbMgd.Transaction tr, IEnumerable<AcdbMgd.ObjectId> tableIds)
        {
            if (null == tr || null == tableIds)
            {
                throw new ArgumentNullException();
            }

            // Returns the first non-empty template name found in the tables' XData, in list order,
            // or an empty string when no table has one. A table that cannot be opened ends the
            // search with an error.
            for (int i = 0; i < tableIds.Count(); i++)
            {
                AcdbMgd.Table table = (AcdbMgd.Table)tr.GetObject(tableIds.ElementAt(i), AcdbMgd.OpenMode.ForRead);
                if (null == table)
                {
                    _log.Message(LogLevel.Error, Resources.TableOpenError);
                    return string.Empty;
                }
                using (AcdbMgd.ResultBuffer rb = table.XData)
                {
                    string templateName = TableEntityFactory.GetTemplateNameFromTableXData(rb, _log);
                    if (!String.IsNullOrEmpty(templateName))
                    {
                        return templateName;
                    }
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// Read table template entity from db database, with config info for tabletype tt
        /// </summary>
        /// <param name="db"></param>
        /// <param name="config"></param>
        /// <param name="tt"></param>
        /// <param name="hatch"></param>
        /// <returns></returns>
        public Table ReadTableTemplateFromConfig(AcdbMgd.Database db, IsoConfigDefinition config, TableType tt, AcdbMgd.Entity hatch)
        {
            if (null == db || null == config || null == hatch)
            {
                throw new ArgumentNullException();
            }

            // Collects the configured table types for tt. Only enabled ones are used, and the
            // first enabled one decides the scheme.
            IEnumerable<IsoTableType> tts = Util.OnTableTypeGetTableTypes(config.Table, tt);
            if (null == tts || tts.Count() == 0)
            {
                _log.MessageFormat(LogLevel.Error, Resources.TableTypeNotFound, tt.ToString());
                return null;
            }

            IEnumerable<IsoTableType> enabledTTs = tts.Where<IsoTableType>(tabletype => { return tabletype.Enabled; });
            if (enabledTTs.Count() == 0)
            {
                _log.MessageFormat(LogLevel.Error, Resources.TableTypeNotFound, tt.ToString());
                return null;
            }

            IsoTableConfig tableConfig = config.Table;
            TableScheme scheme = TableEntityFactory.OnIsoTableTypeGetScheme(tableConfig, enabledTTs.First());
            if (scheme == null)
            {
                _log.MessageFormat(LogLevel.Error, Resources.TableSchemeNotFoundError, enabledTTs.First().SchemeName);
                return null;
            }

            Point3d startPt = Point3d.Origin;
            IsoTableLayout tableLayout = FindTableLayout(config.Table, scheme);
            if (null == tableLayout)
            {
                this._log.MessageFormat(LogLevel.Error, Resources.TableLayoutNotFound,
                    scheme.TableType.ToString());
                return null;
            }

            AcdbMgd.ObjectId tableStyleId = TableEntityFactory.GetTableStyleId(db, tableLayout.StyleName);
            if (tableStyleId.IsNull)
            {
                _log.MessageFormat(LogLevel.Error, Resources.TableStyleIdNotFound, tableLayout.StyleName);
                return null;
            }
            // The scheme's direction is overwritten from the table style before the height is
            // computed, because GetNewTableHeight depends on it.
            scheme.TableDirection = TableEntityFactory.GetTableDirectionFromTableStyle(tableStyleId);
            var tableHeight = GetNewTableHeight(db, scheme.TableDirection, scheme.Spacing, hatch, ref startPt);
            // The model passed here is null, so this must run with TableTemplate set; in data mode
            // GetAggregatedDataTable throws on a null model. The area entity and the computed
            // height and start point make the table fit the area.
            return GenerateTable(null, config, enabledTTs, Vector3d.ZAxis, hatch, tableHeight, startPt);
        }

        /// <summary>
        /// Update table entity xdata information
        /// </summary>
        /// <param name="tr"></param>
        /// <param name="acadtable"></param>
        /// <param name="tt"></param>
        /// <param name="templateName"></param>
        /// <param name="tst"></param>
        /// <returns></returns>
        private bool UpdateTableEntity(AcdbMgd.Transaction tr, AcdbMgd.Table acadtable, TableType tt, string templateName, TableSectionType tst)
        {
            if (null == tr || null == acadtable)
            {
                throw new ArgumentNullException();
            }

            TableEntityFactory tef = new TableEntityFactory(this.Controller);
            IsoConfigDefinition config = this.Controller.Config.Settings;
            // Header labels for tt are loaded first, so IsDataColumn can recognise placeholder
            // labels in the cells.
            tef.InitHeaderLabels(config, tt);

            // Check the table size
            for (int i = acadtable.Cells.TopRow; i <= acadtable.Cells.BottomRow; i++)
            {
                for (int j = acadtable.Cells.LeftColumn; j <= acadtable.Cells.RightColumn; j++)
                {
                    AcdbMgd.Cell cell = acadtable.Cells[i, j];
                    // Only the first content of each non-empty cell is checked; cells holding a
                    // data label are locked and marked as linked.
                    if (null == cell.Contents || cell.Contents.Count == 0)
                    {
                        continue;
                    }

                    AcdbMgd.CellContent cellcontent = cell.Contents.First<AcdbMgd.CellContent>();
                    string cellcontenttext = cellcontent.Value.ToString();
                    if (tef.IsDataColumn(config, cellcontenttext))
                    {
                        cell.State = AcdbMgd.CellStates.ContentLocked | AcdbMgd.CellStates.Linked;
                    }
                }
            }

            // Set XData in each table entity          
            AcdbMgd.DBObject obj = tr.GetObject(acadtable.ObjectId, AcdbMgd.OpenMode.ForWrite);
            // The new buffer replaces any existing XData. It holds the application name, the table
            // type, the template name and the section type as an integer, in that order.
            using (AcdbMgd.ResultBuffer rb = new AcdbMgd.ResultBuffer())
            {
                rb.Add(new AcdbMgd.TypedValue((int)AcdbMgd.DxfCode.ExtendedDataRegAppName, TableEntityFactory.TableTemplateRegAppName));
                rb.Add(new AcdbMgd.TypedValue((int)AcdbMgd.DxfCode.ExtendedDataAsciiString, tt.ToString()));
                rb.Add(new AcdbMgd.TypedValue((int)AcdbMgd.DxfCode.ExtendedDataAsciiString, templateName));
                rb.Add(new AcdbMgd.TypedValue((int)AcdbMgd.DxfCode.ExtendedDataInteger32, (int)tst));

                obj.XData = rb;
            }
            // The object was opened for write only to set XData and is downgraded again
            // afterwards. The method always returns true.
            obj.DowngradeOpen();
            return true;
        }

        /// <summary>
        /// Generate table-template
        /// </summary>
        /// <param name="db"></param>
        /// <param name="table"></param>
        /// <param name="tt"></param>
        /// <param name="tableheight"></param>
        /// <param name="bModel"></param>
        /// <returns></returns>
        public IEnumerable<AcdbMgd.ObjectId> GenerateTableTemplate(AcdbMgd.Database db, Table table, TableType tt, ref double tableheight, bool bModel = true)
        {
            // bModel picks model space or paper space as the target block.
            AcdbMgd.ObjectId btrId = (bModel) ? AcdbMgd.SymbolUtilityServices.GetBlockModelSpaceId(db) :
                AcdbMgd.SymbolUtilityServices.GetBlockPaperSpaceId(db);
            return GenerateTableTemplateInBTR(btrId, table, tt, ref tableheight);
        }
        /// <summary>
        /// Generate table templates in specific BlockTableRecord
        /// </summary>
        /// <param name="btrId"></param>
        /// <param name="table"></param>
        /// <param name="tt"></param>
        /// <param name="tableheight"></param>
        /// <returns></returns>
        public IEnumerable<AcdbMgd.ObjectId> GenerateTableTemplateInBTR(AcdbMgd.ObjectId btrId, Table table, TableType tt, ref double tableheight)
        {
            // The factory is put in template mode with this generator's ContentColor and builds
            // entities for the whole Table; a null result returns null.
            TableEntityFactory tef = new TableEntityFactory(this.Controller);
            tef.TableTemplate = true;
            tef.ContentColor = this.ContentColor;
            AcdbMgd.Database db = btrId.Database;
            IEnumerable<DrawingEntity> drawingEntities = tef.GenerateTableEntities(db, table);
            if (null == drawingEntities)
            {
                return null;
            }

            List<AcdbMgd.ObjectId> entities = new List<AcdbMgd.ObjectId>();
            int subTableIdx = 0;
            using (AcdbMgd.OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                AcdbMgd.BlockTableRecord btr = tr.GetObject(btrId, AcdbMgd.OpenMode.ForWrite) as AcdbMgd.BlockTableRecord;
                tableheight = 0;
                foreach (DrawingEntity drawingEntity in drawingEntities)
                {
                    AcdbMgd.Entity entity = drawingEntity.Entity;
                    AcdbMgd.Table acadtable = entity as AcdbMgd.Table;
                    if (null == acadtable || acadtable.IsErased)
                    {
                        continue;
                    }
                    // The first table with rows adds twice the minimum height of its first row,
                    // and every table then adds its minimum table height. Example: a first row of
                    // 3 and tables of 20 and 15 give 6 + 20 + 15 = 41.
                    if (Util.FuzzyZero(tableheight) && acadtable.Rows != null && acadtable.Rows.Count != 0)
                    {
                        double mrh = acadtable.Rows[0].MinimumHeight;
                        tableheight += 2*mrh;
                    }
                    tableheight += acadtable.MinimumTableHeight;

                    // Each table is appended to the block and registered with the transaction so
                    // it is committed with the others.
                    AcdbMgd.ObjectId entityId = btr.AppendEntity(acadtable);
                    acadtable.SetDatabaseDefaults();
                    tr.AddNewlyCreatedDBObject(acadtable, true);
                    entities.Add(entityId);

                    IsoTableConfig TableConfiguration = this.Controller.Config.Settings.Table;
                    TableScheme scheme = Util.OnTableTypeGetScheme(TableConfiguration, tt);
                    if (scheme != null)
                    {
                        // Section types come from the enabled types of the scheme. None throws.
                        // One is used for every table. With two, the entity at the last position
                        // of the generated list gets the second type and the rest get the first.
                        // More than two is an error that returns null before Commit.
                        IEnumerable<IsoTableType> schemeTabletypes = TableConfiguration.TableTypes.Where<IsoTableType>(t => (t.Enabled && (t.SchemeName == scheme.Name)));
                        if (schemeTabletypes.Count() == 0)
                        {
                            throw new InvalidOperationException();
                        }
                        TableSectionType tst = TableSectionType.None;
                        if (schemeTabletypes.Count() == 1)
                        {
                            tst = schemeTabletypes.First().TableSectionType;
                        }
                        else if (schemeTabletypes.Count() == 2)
                        {
                            int index = (subTableIdx == (drawingEntities.Count() - 1)) ? 1 : 0;
                            tst = schemeTabletypes.ElementAt(index).TableSectionType;
                        }
                        else
                        {
                            _log.Message(Data.LogLevel.Error, Resources.TableTypeCountError);
                            return null;
                        }
                        UpdateTableEntity(tr, acadtable, tt, scheme.TemplateName, tst);
                    }
                    else
                    {
                        _log.MessageFormat(Data.LogLevel.Error, Resources.TableSchemeOnTableTypeNotFoundError, tt);
                    }
                    subTableIdx++;
                }
                tr.Commit();
            }
            return entities;
        }

        /// <summary>
        /// Generate table templates in model space
        /// </summary>
        /// <param name="db"></param>
        /// <param name="hatchId"></param>
        /// <param name="config"></param>
        /// <param name="tt"></param>
        /// <returns></returns>
        public IEnumerable<AcdbMgd.ObjectId> GenerateTableTemplates(AcdbMgd.Database db, AcdbMgd.ObjectId hatchId, IsoConfigDefinition config, TableType tt)
        {
            if (null == db || hatchId.IsNull || null == config)
            {
                throw new ArgumentNullException();
            }

            // Template tables are tagged with XData under this application name, so the name is
            // registered first; if that fails the method returns null.
            var regappid = Util.AddRegAppId(db, TableEntityFactory.TableTemplateRegAppName);
            if (AcdbMgd.ObjectId.Null == regappid)
            {
                return null;
            }
            if (null == _log)
            {
                _log = this.Controller.Log.GetLogger(this.GetType());
            }

            // Everything below runs in template mode.
            TableTemplate = true;

            Dictionary<AcdbMgd.ObjectId, IEnumerable<TableType>> areaDict = new Dictionary<AcdbMgd.ObjectId, IEnumerable<TableType>>();
            Dictionary<TableType, List<AcdbMgd.ObjectId>> tableDict = new Dictionary<TableType, List<AcdbMgd.ObjectId>>();
            // Collects the drawing's existing areas and template tables, keyed by area and by
            // table type.
            TableEntityFactory.GetTableTemplateDicts(db, areaDict, tableDict, _log, true, null, true);

            // Analyse if we need to regenerate the table(s)
            Pair<IsoTableTemplate>? tblTemplatePair = GetIsoTableTemplatesByTableType(db, tt, tableDict);
            // regen is false only when a template pair exists, both layouts match and
            // ForceGenerate is off, so the pair always has a value in this branch.
            bool regen = IsRegenNeeded(tblTemplatePair);
            if (!regen)
            {
                List<AcdbMgd.ObjectId> orderedIdList = null;
                // A successful in-place update returns the reordered ids and keeps the existing
                // tables. Otherwise the tables of this type are removed and regenerated.
                if (UpdateTableTemplates(db, tt, tableDict, tblTemplatePair.Value, out orderedIdList))
                {
                    return orderedIdList;
                }
            }
            RemoveTableTemplates(db, tt);

            double tableheight = 0.0;
            IEnumerable<AcdbMgd.ObjectId> entities = null;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                AcdbMgd.Entity hatch = tr.GetObject(hatchId, AcdbMgd.OpenMode.ForRead) as AcdbMgd.Entity;
                // The area is read inside the same transaction as the generation. That transaction
                // is committed only when entities were created and aborted otherwise.
                Table table = ReadTableTemplateFromConfig(db, config, tt, hatch);
                if (null != table)
                {
                    entities = GenerateTableTemplate(db, table, tt, ref tableheight);
                }
                if (null != entities)
                {
                    tr.Commit();
                }
                else
                {
                    tr.Abort();
                }
            }
            TableTemplate = false;
            return entities;
        }

        /// <summary>
        /// UpdateTableAreaRectangle
        /// </summary>
        /// <param name="tr"></param>
        /// <param name="rect"></param>
        /// <param name="tt"></param>
        /// <param name="tableheight"></param>
        /// <returns></returns>
        private bool UpdateTableAreaRectangle(AcdbMgd.Transaction tr, AcdbMgd.Entity rect, TableType tt, double tableheight)
        {
            if (null == tr || null == rect)
            {
                throw new ArgumentNullException();
            }

            // Only hatches are tagged; any other area entity returns false.
            AcdbMgd.Hatch hatch = rect as AcdbMgd.Hatch;
            if (null == hatch)
            {
                return false;
            }
            rect.UpgradeOpen();
            // The table type name is appended to the existing XData, or a new buffer is started
            // with the application name and the type. The buffer is assigned back and then
            // disposed.
            AcdbMgd.ResultBuffer rb = rect.XData;
            if (null == rb)
            {
                rb = new AcdbMgd.ResultBuffer(
                    new AcdbMgd.TypedValue((int)AcdbMgd.DxfCode.ExtendedDataRegAppName, TableEntityFactory.TableTemplateRegAppName),
                    new AcdbMgd.TypedValue((int)AcdbMgd.DxfCode.ExtendedDataAsciiString, tt.ToString()));
            }
            else
            {
                rb.Add(new AcdbMgd.TypedValue((int)AcdbMgd.DxfCode.ExtendedDataAsciiString, tt.ToString()));
            }

            rect.XData = rb;
            rb.Dispose();
            rect.DowngradeOpen();
            return true;
        }

        /// <summary>
        /// Generate table-template
        /// </summary>
        /// <param name="db"></param>
        /// <param name="rectId"></param>
        /// <param name="config"></param>
        /// <param name="tt"></param>
        /// <returns></returns>
        public IEnumerable<AcdbMgd.ObjectId> GenerateTableTemplate(AcdbMgd.Database db, AcdbMgd.ObjectId rectId, IsoConfigDefinition config, TableType tt)
        {
            if (null == db || rectId.IsNull || null == config)
            {
                throw new ArgumentNullException();
            }

            var regappid = Util.AddRegAppId(db, TableEntityFactory.TableTemplateRegAppName);
            if (AcdbMgd.ObjectId.Null == regappid)
            {
                return null;
            }
            if (null == _log)
            {
                _log = this.Controller.Log.GetLogger(this.GetType());
            }

            TableTemplate = true;

            Dictionary<AcdbMgd.ObjectId, IEnumerable<TableType>> areaDict = new Dictionary<AcdbMgd.ObjectId, IEnumerable<TableType>>();
            Dictionary<TableType, List<AcdbMgd.ObjectId>> tableDict = new Dictionary<TableType, List<AcdbMgd.ObjectId>>();
            TableEntityFactory.GetTableTemplateDicts(db, areaDict, tableDict, _log, true, null, true);

            // Analyse if we need to regenerate the table(s)
            Pair<IsoTableTemplate>? tblTemplatePair = GetIsoTableTemplatesByTableType(db, tt, tableDict);
            bool regen = IsRegenNeeded(tblTemplatePair);
            if (false == regen)
            {
                List<AcdbMgd.ObjectId> orderedIdList = null;
                if (UpdateTableTemplates(db, tt, tableDict, tblTemplatePair.Value, out orderedIdList))
                {
                    return orderedIdList;
                }
            }
            RemoveTableTemplates(db, tt);

            double tableheight = 0.0;
            IEnumerable<AcdbMgd.ObjectId> entities = null;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                AcdbMgd.Entity rect = tr.GetObject(rectId, AcdbMgd.OpenMode.ForRead) as AcdbMgd.Entity;
                Table table = ReadTableTemplateFromConfig(db, config, tt, rect);
                if (null != table)
                {
                    entities = GenerateTableTemplate(db, table, tt, ref tableheight);
                }
                // Unlike GenerateTableTemplates, this variant also records the table type in the
                // area's XData. The commit happens when the area was tagged or tables were made,
                // and generation has already run before this check.
                bool commit = UpdateTableAreaRectangle(tr, rect, tt, tableheight) || (null != entities);
                if (commit)
                {
                    tr.Commit();
                }
                else
                {
                    tr.Abort();
                }
            }
            TableTemplate = false;
            return entities;
        }

        /// <summary>
        /// Represent a box of the table
        /// </summary>
        /// <param name="tableDict"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        private Dictionary<TableType, AcdbMgd.Extents3d> GetTableExtentsDict(IDictionary<TableType,
            List<AcdbMgd.ObjectId>> tableDict, AcdbMgd.Database db)
        {
            if (null == tableDict || null == db)
            {
                throw new ArgumentNullException();
            }

            var dict = new Dictionary<TableType, AcdbMgd.Extents3d>();
            using (var tr = db.TransactionManager.StartTransaction())
            {
                foreach (KeyValuePair<TableType, List<AcdbMgd.ObjectId>> kvp in tableDict)
                {
                    // For each table type the extents of all its tables are merged into one box;
                    // types with no tables get no entry.
                    AcdbMgd.Extents3d ext = new AcdbMgd.Extents3d();
                    if (kvp.Value.Count == 0)
                    {
                        continue;
                    }

                    for (int i = 0; i < kvp.Value.Count; i++)
                    {
                        AcdbMgd.Table detailTable = (AcdbMgd.Table)tr.GetObject(kvp.Value.ElementAt(i), AcdbMgd.OpenMode.ForRead);
                        if(detailTable != null)
                        {
                            ext.AddExtents(detailTable.GeometricExtents);
                        }
                    }
                    dict.Add(kvp.Key, ext);
                }
            }
            return dict;
        }

        
        /// <summary>
        /// Get next free combination name, query in table configuration (tableConfig) 
        /// </summary>
        /// <param name="tableConfig"></param>
        /// <returns></returns>
        private string GetNextCombinationName(IsoTableConfig tableConfig)
        {
            if (null == tableConfig || null == tableConfig.Combinations)
            {
                throw new ArgumentNullException();
            }

            // Takes the highest number found after the prefix and adds one; with no numbered
            // combination the result ends in 1.
            int index = 0;
            foreach (IsoTableCombination comb in tableConfig.Combinations)
            {
                if (comb.Name.IndexOf(CombinationBase) == 0)
                {
                    int combIndex = 0;
                    if (Util.TryParseInvariant(comb.Name.Substring(CombinationBase.Length), out combIndex))
                    {
                        if (index < combIndex)
                        {
                            index = combIndex;
                        }
                    }
                }
            }

            index += 1;
            return String.Format(CultureInfo.InvariantCulture, CombinationFormat, CombinationBase, index);
        }

        /// <summary>
        /// UpdateTableCombinationName
        /// </summary>
        /// <param name="tableConfig"></param>
        /// <param name="tts"></param>
        /// <param name="scheme"></param>
        /// <param name="combIndex"></param>
        /// <param name="combTableTypes"></param>
        /// <param name="combined"></param>
        /// <returns></returns>
        private bool UpdateTableCombinationName(IsoTableConfig tableConfig,
            IEnumerable<TableType> tts, //{TableType1, TableTyp2}
            TableScheme scheme,
            int combIndex,
            IEnumerable<IsoTableType> combTableTypes,
            ref bool combined)
        {
            if (null == tableConfig || null == tableConfig.Combinations || null == tts ||
                null == scheme || null == combTableTypes)
            {
                throw new ArgumentNullException();
            }

            // Return false if validation fails
            if (combIndex >= tableConfig.Combinations.Count)
            {
                // When combIndex is past the configured combinations, the next free name is
                // computed and looked up. If it is not found, the method returns false and leaves
                // the scheme unchanged.
                string combName = GetNextCombinationName(tableConfig);
                if (null == TableEntityFactory.FindTableCombination(tableConfig, combName))
                {
                    return false;
                }
            }

            // The scheme joins the combination at combIndex, and combined is set so the caller
            // moves on to the next combination for the next area. tts and combTableTypes are only
            // checked for null.
            scheme.CombinationName = tableConfig.Combinations[combIndex].Name;
            combined = true;
            return true;
        }

        /// <summary>
        /// UpdateTableMaxHeight
        /// </summary>
        /// <param name="db"></param>
        /// <param name="scheme"></param>
        /// <param name="idPL"></param>
        /// <param name="tableIds"></param>
        /// <returns></returns>
        private bool UpdateTableMaxHeight(AcdbMgd.Database db, TableScheme scheme,
            AcdbMgd.ObjectId idPL, IEnumerable<AcdbMgd.ObjectId> tableIds)
        {
            using (var trans = db.TransactionManager.StartTransaction())
            {
                AcdbMgd.Hatch areaPL = (AcdbMgd.Hatch)trans.GetObject(idPL, AcdbMgd.OpenMode.ForRead);
                if (null == areaPL)
                {
                    return false;
                }

                // The area's extents give the scheme's start point, its top-left corner, and its
                // height limit. Example: a hatch from X 0 to 200 and Y 0 to 120 gives StartPoint
                // (0, 120) and MaxHeight 120. Both are set even when no table id follows.
                scheme.StartPoint = new Point2d(
                    areaPL.GeometricExtents.MinPoint.X,
                    areaPL.GeometricExtents.MaxPoint.Y).ToArray();
                scheme.MaxHeight = areaPL.GeometricExtents.MaxPoint.Y - areaPL.GeometricExtents.MinPoint.Y;

                if (tableIds.Count() == 0)
                {
                    return false;
                }

                AcdbMgd.Table table = (AcdbMgd.Table)trans.GetObject(tableIds.First(), AcdbMgd.OpenMode.ForRead);
                if (null == table)
                {
                    return false;
                }
                // The first table decides the direction: a table that flows Up gives
                // TableDirection.Down, and any other flow gives Up. Its position becomes the table
                // start point.
                scheme.TableDirection = (AcdbMgd.FlowDirection.Up == table.FlowDirection) ? TableDirection.Down : TableDirection.Up;

                scheme.TableStartPoint = new Point2d(table.Position.X, table.Position.Y).ToArray();
            }
            return true;
        }

        /// <summary>
        /// UpdateTableSpacingAndSequences
        /// </summary>
        /// <param name="tableConfig"></param>
        /// <param name="tts"></param>
        /// <param name="extentsDict"></param>
        /// <param name="tableDict"></param>
        /// <param name="db"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        private bool UpdateTableSpacingAndSequences(IsoTableConfig tableConfig,
            IEnumerable<TableType> tts,
            IDictionary<TableType, AcdbMgd.Extents3d> extentsDict,
            IDictionary<TableType, List<AcdbMgd.ObjectId>> tableDict,
            AcdbMgd.Database db,
            ref uint order)
        {
            if (null == tableConfig || null == tts || null == extentsDict || null == tableDict || null == db)
            {
                throw new ArgumentNullException();
            }

            // Up tables are processed before Down tables, so within an area the Up types receive
            // their order numbers first.
            TableDirection[] tableDirectionArray = new TableDirection[] { TableDirection.Up, TableDirection.Down };
            foreach (var tableDirection in tableDirectionArray)
            {
                // Up tables are visited from the highest bottom edge downward, Down tables from
                // the lowest bottom edge upward. Only types in this area whose scheme has the
                // current direction take part.
                var sortedDict = (tableDirection == TableDirection.Up) ?
                    extentsDict.OrderByDescending(ede => ede.Value.MinPoint.Y) :
                    extentsDict.OrderBy(ede => ede.Value.MinPoint.Y);
                int i = 0;
                AcdbMgd.Extents3d lastTableExtents = new AcdbMgd.Extents3d();
                foreach (KeyValuePair<TableType, AcdbMgd.Extents3d> kvp in sortedDict)
                {
                    if (!tts.Contains(kvp.Key))
                    {
                        continue;
                    }
                    TableScheme scheme = Util.OnTableTypeGetScheme(tableConfig, kvp.Key);
                    if (null == scheme || scheme.TableDirection != tableDirection)
                    {
                        continue;
                    }

                    if (i == 0)
                    {
                        // The first table measures its spacing from the area: Up from the scheme's
                        // start Y, Down from the start Y minus MaxHeight, which is the area's
                        // bottom.
                        double yStart = scheme.StartPoint[1] -
                            ((tableDirection == TableDirection.Up) ? 0.0 : scheme.MaxHeight);
                        lastTableExtents.AddPoint(new Point3d(scheme.StartPoint[0], yStart, 0.0));
                    }

                    // Spacing is the gap to the previous table or to the area edge, clamped at 0.
                    // Example for Up: an area top of 120 and a first table top of 115 give 5; a
                    // next table top of 80 below a bottom of 90 gives 10.
                    var spacing = (tableDirection == TableDirection.Up) ?
                        (lastTableExtents.MinPoint.Y - kvp.Value.MaxPoint.Y) : (kvp.Value.MinPoint.Y - lastTableExtents.MaxPoint.Y);
                    if (spacing < 0)
                    {
                        spacing = 0;
                    }

                    scheme.Spacing = spacing;
                    lastTableExtents = kvp.Value;
                    i++;

                    IEnumerable<IsoTableType> tabletypes = Util.OnTableTypeGetTableTypes(tableConfig, kvp.Key).Where<IsoTableType>(
                        tt => { return tt.Enabled; });
                    if (null == tabletypes)
                    {
                        _log.MessageFormat(LogLevel.Error, Resources.TableTypesNotFoundError, kvp.Key);
                        continue;
                    }

                    // Each enabled type of this table type takes the next order number. order is
                    // passed by ref, so numbering continues across areas.
                    for (int ttIndex = 0; ttIndex < tabletypes.Count(); ttIndex++)
                    {
                        tabletypes.ElementAt(ttIndex).Order = order++;
                    }

                    if (!tableDict.ContainsKey(scheme.TableType))
                    {
                        _log.MessageFormat(LogLevel.Error, Resources.TableTypesNotFoundError, kvp.Key);
                        continue;
                    }

                    var idList = tableDict[scheme.TableType];
                    // A single table has no gap between sections, so InternalSpacing becomes 0.
                    // With only one enabled type the existing value is kept.
                    if (idList.Count == 1)
                    {
                        scheme.InternalSpacing = 0;
                        continue;
                    }
                    if (tabletypes.Count() == 1)
                    {
                        continue;
                    }

                    // InternalSpacing is the gap between the tables of the first and the last
                    // enabled section types, read from each table's section type in XData; tables
                    // of other sections are ignored.
                    var firstTst = tabletypes.First().TableSectionType;
                    var lastTst = tabletypes.Last().TableSectionType;
                    double[] tstLimitVal = new double[] { 0, 0 };
                    for (int ii = 0; ii < tstLimitVal.Count(); ii++)
                    {
                        tstLimitVal[ii] = (tableDirection == TableDirection.Up) ? Double.MaxValue : Double.MinValue;
                    }
                    using (AcdbMgd.Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        foreach (AcdbMgd.ObjectId id in idList)
                        {
                            if(id.IsErased)
                                continue;
                            AcdbMgd.Table detailTable = (AcdbMgd.Table)trans.GetObject(id, AcdbMgd.OpenMode.ForRead);
                            if (null == detailTable) continue;
                            TableSectionType tst = TableSectionType.None;
                            using (AcdbMgd.ResultBuffer rb = detailTable.XData)
                            {
                                tst = TableEntityFactory.GetTableSectionTypeFromTableXData(rb, _log);
                            }
                            int pair = 0;
                            if (tst == firstTst)
                            {
                                pair = 0;
                            }
                            else if (tst == lastTst)
                            {
                                pair = 1;
                            }
                            else
                            {
                                continue;
                            }

                            // For Up, the first section contributes its position minus its height
                            // and the last section its position, each keeping the lowest value.
                            // Down keeps the highest of position plus height and of position.
                            // Example for Up: a first-section table at Y 100 with height 30 gives
                            // 70, and a last-section table at Y 60 gives a spacing of 10.
                            if (tableDirection == TableDirection.Up)
                            {
                                double yValue = detailTable.Position.Y - ((pair == 0) ? detailTable.MinimumTableHeight : 0.0);
                                if (tstLimitVal[pair] > yValue)
                                {
                                    tstLimitVal[pair] = yValue;
                                }
                            }
                            else if (tableDirection == TableDirection.Down)
                            {
                                double yValue = detailTable.Position.Y + ((pair == 0) ? detailTable.MinimumTableHeight : 0.0);
                                if (tstLimitVal[pair] < yValue)
                                {
                                    tstLimitVal[pair] = yValue;
                                }
                            }
                        }
                        if (tableDirection == TableDirection.Up)
                        {
                            scheme.InternalSpacing = tstLimitVal[0] - tstLimitVal[1];
                        }
                        else if (tableDirection == TableDirection.Down)
                        {
                            scheme.InternalSpacing = tstLimitVal[1] - tstLimitVal[0];
                        }
                        // A negative result, or one above MaxHeight, is reset to 0.
                        if (scheme.InternalSpacing < 0 || scheme.InternalSpacing > scheme.MaxHeight)
                        {
                            scheme.InternalSpacing = 0;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// UpdateTableConfigurationFromTableTemplates
        /// </summary>
        public void UpdateTableConfigurationFromTableTemplates()
        {
            IsoConfigDefinition config = this.Controller.Config.Settings;
            // Reads the template drawing held by the controller. Without one, an error naming the
            // configured drawing template file is logged.
            AcdbMgd.Database db = this.Controller.Symbol.Template;
            if (null == db)
            {
                _log.MessageFormat(LogLevel.Error, Resources.TableOpenDrawingTemplateError,
                    config.Files.DrawingTemplate);
                return;
            }
            UpdateTableConfigurationFromTableTemplates(config.Table, db);
        }

        /// <summary>
        ///  UpdateTableConfigurationFromTableTemplates
        /// </summary>
        /// <param name="tableConfig"></param>
        /// <param name="db"></param>
        private void UpdateTableConfigurationFromTableTemplates(IsoTableConfig tableConfig, AcdbMgd.Database db)
        {
            if (null == tableConfig || null == tableConfig.TableTypes ||
                null == tableConfig.Combinations || null == db)
            {
                throw new ArgumentNullException();
            }

            Dictionary<AcdbMgd.ObjectId, IEnumerable<TableType>> areaDict = new Dictionary<AcdbMgd.ObjectId, IEnumerable<TableType>>();
            Dictionary<TableType, List<AcdbMgd.ObjectId>> tableDict = new Dictionary<TableType, List<AcdbMgd.ObjectId>>();
            TableEntityFactory.GetTableTemplateDicts(db, areaDict, tableDict, _log, true, null, true);
            // Without areas or template tables every table type is disabled, so data mode later
            // finds no enabled type.
            if (tableDict.Count == 0 || areaDict.Count == 0) // No template and tables exist
            {
                foreach (IsoTableType tabletype in tableConfig.TableTypes)
                {
                    tabletype.Enabled = false;
                }
                return;
            }

            // Analyze every configuration setting
            var tableDictExtents = GetTableExtentsDict(tableDict, db);
            // Extents are computed once for all table types and shared by every area. combIndex
            // advances only after an area whose scheme joined a combination, and order numbers
            // continue across all areas.
            int combIndex = 0;
            uint order = 1;
            List<IsoTableType> enabledTabletypes = new List<IsoTableType>();
            foreach (KeyValuePair<AcdbMgd.ObjectId, IEnumerable<TableType>> kvp in areaDict)
            {
                // An area lists the table types it accepts; only the schemes of those types are
                // examined.
                IEnumerable<TableScheme> schemes = tableConfig.TableSchemes.Where<TableScheme>(
                    scheme => kvp.Value.Contains(scheme.TableType));
                if (schemes.Count() == 0)
                {
                    continue;
                }

                List<IsoTableType> combTableTypes = new List<IsoTableType>();
                bool combined = false;
                foreach (TableScheme scheme in schemes)
                {
                    if (tableDict.ContainsKey(scheme.TableType))
                    {
                        // For each scheme with tables, this sets height and start point from the
                        // area and first table, the enabled section types, and for pipeline lists
                        // the group order from the group titles. Section settings must run before
                        // the enabled types are collected below, because they decide which types
                        // are enabled.
                        UpdateTableMaxHeight(db, scheme, kvp.Key, tableDict[scheme.TableType]);
                        UpdateTableSectionsSettings(db, scheme, tableConfig, tableDict[scheme.TableType]);

                        if (scheme.TableType == TableType.PIPELINE_LIST)
                        {
                            UpdateDataListConfig(db, tableDict[scheme.TableType], scheme.TableDirection == TableDirection.Up);
                        }

                        // combTableTypes gathers, across all schemes of the area, the enabled
                        // types whose scheme name matches, ignoring case.
                        combTableTypes.AddRange(tableConfig.TableTypes.Where(tt => (
                            String.Compare(tt.SchemeName, scheme.Name, true) == 0 && tt.Enabled)));

                        UpdateTableCombinationName(tableConfig, kvp.Value, scheme, combIndex, combTableTypes, ref combined);
                    }
                }

                for (int i = 0; i < combTableTypes.Count; i++)
                {
                    combTableTypes[i].Enabled = true;
                }

                if (UpdateTableSpacingAndSequences(tableConfig, kvp.Value, tableDictExtents, tableDict, db, ref order))
                {
                    if (combined)
                    {
                        combIndex++;
                    }
                    enabledTabletypes.AddRange(combTableTypes);
                }
            }
            // After all areas, template names, directions and column schemes are rebuilt from the
            // table cells.
            UpdateTemplateSettings(tableConfig, tableDict, db);
        }

        /// <summary>
        /// UpdateDataListConfig
        /// </summary>
        /// <param name="db"></param>
        /// <param name="ids"></param>
        /// <param name="down"></param>
        private void UpdateDataListConfig(AcdbMgd.Database db, IEnumerable<AcdbMgd.ObjectId> ids, bool down)
        {
            if (null == db || null == ids)
            {
                throw new ArgumentNullException();
            }

            TableEntityFactory tef = new TableEntityFactory(Controller);
            IsoConfigDefinition config = this.Controller.Config.Settings;
            // Only data lists of the pipeline list type are reordered; a null result ends without
            // changes.
            IEnumerable<IsoDataListConfig> listConfigs = Util.OnTableTypeFindDataListConfigs(config, TableType.PIPELINE_LIST);
            if (null == listConfigs)
            {
                return;
            }

            string compKeyword = string.Empty;
            var labels = new List<string>();
            IsoGeneralDataListConfig grouptSortingConfig = null;
            var newGroups = new List<IsoGeneralDataListConfig>();
            SortedDictionary<double, List<AcdbMgd.ObjectId>> ySortedPLList = new SortedDictionary<double, List<AcdbMgd.ObjectId>>();
            using (var tr = db.TransactionManager.StartTransaction())
            {
                foreach (AcdbMgd.ObjectId id in ids)
                {
                    AcdbMgd.Table table = (AcdbMgd.Table)tr.GetObject(id, AcdbMgd.OpenMode.ForRead);
                    if(table == null || table.IsErased)
                        continue;
                    // Tables are keyed by Y position, negated when down is true so the ascending
                    // SortedDictionary yields the highest table first. Example: tables at Y 50 and
                    // 80 with down give keys -50 and -80, so the table at 80 comes first. Tables
                    // at the same Y share one list.
                    double yValue = table.Position.Y * ((down) ? -1 : 1);
                    List<AcdbMgd.ObjectId> list;
                    if (!ySortedPLList.ContainsKey(yValue))
                    {
                        list = new List<AcdbMgd.ObjectId>();
                        ySortedPLList.Add(yValue, list);
                    }
                    else
                    {
                        list = ySortedPLList[yValue];
                    }
                    list.Add(id);
                }

                // Each composite list is handled on its own. Its groups are rebuilt in the order
                // their titles appear, table by table and cell by cell in row-major order.
                foreach (IsoDataListConfig config1 in listConfigs)
                {
                    IsoCompositeDataListConfig compoUsersListConfig = config1 as IsoCompositeDataListConfig;
                    if (null == compoUsersListConfig)
                    {
                        continue;
                    }

                    foreach (KeyValuePair<double, List<AcdbMgd.ObjectId>> kvp in ySortedPLList)
                    {
                        foreach (AcdbMgd.ObjectId id in kvp.Value)
                        {
                            AcdbMgd.Table table = tr.GetObject(id, AcdbMgd.OpenMode.ForRead) as AcdbMgd.Table;
                            for (int row = table.Cells.TopRow; row <= table.Cells.BottomRow; row++)
                            {
                                for (int col = table.Cells.LeftColumn; col <= table.Cells.RightColumn; col++)
                                {
                                    if (null == table.Cells[row, col].Contents || table.Cells[row, col].Contents.Count == 0)
                                    {
                                        continue;
                                    }

                                    string cellcontenttext = table.Cells[row, col].Contents[0].Value.ToString();
                                    // A group title cell is split into a keyword and its labels;
                                    // the keyword becomes the group's display name.
                                    if (tef.IsGroupTitle(config, cellcontenttext) &&
                                        tef.ParseGroupTitle(cellcontenttext, ref compKeyword, ref labels))
                                    {
                                        if (!tef.GetGroupFromCompositeDataList(compoUsersListConfig, labels, out grouptSortingConfig))
                                        {
                                            // An unknown single label is skipped. Several labels
                                            // that match no single group are merged from the
                                            // per-label groups: filters are joined as (f1) OR
                                            // (f2), names are joined with +, and each label is
                                            // added once. Example: groups GA with X=1 and GB with
                                            // X=2 give the filter (X=1) OR (X=2) and the name
                                            // GA+GB.
                                            if (labels.Count == 1)
                                            {
                                                continue;
                                            }
                                            bool bAbort = false;
                                            grouptSortingConfig = null;
                                            IsoGeneralDataListConfig filterConfig;
                                            for (int i = 0; i < labels.Count; i++)
                                            {
                                                if (!tef.GetGroupFromCompositeDataList(compoUsersListConfig, new string[] { labels[i] }, out filterConfig))
                                                {
                                                    bAbort = true;
                                                    break;
                                                }
                                                if (i == 0)
                                                {
                                                    grouptSortingConfig = filterConfig;
                                                }
                                                else
                                                {
                                                    grouptSortingConfig.RowFilter.Filter =
                                                        String.Format("({0}) OR ({1})",
                                                            grouptSortingConfig.RowFilter.Filter, filterConfig.RowFilter.Filter);
                                                    grouptSortingConfig.Name =
                                                        String.Format("{0}+{1}",
                                                            grouptSortingConfig.Name, filterConfig.Name);
                                                }
                                                if (null == grouptSortingConfig.Labels.FirstOrDefault<IsoLabel>((l => String.Compare(l.Name, labels[i], StringComparison.InvariantCultureIgnoreCase) == 0))) 
                                                {
                                                    IsoLabel compLabel = new IsoLabel();
                                                    compLabel.Name = labels[i];

                                                    grouptSortingConfig.Labels.Add(compLabel);
                                                }
                                            }

                                            // If any one label has no group, the whole title is
                                            // skipped.
                                            if (bAbort)
                                            {
                                                continue;
                                            }
                                        }

                                        grouptSortingConfig.DispName = compKeyword;

                                        // Reset the sorting order
                                        newGroups.Add(grouptSortingConfig);
                                        compoUsersListConfig.Groups.Remove(grouptSortingConfig);
                                    }
                                }
                            }
                        }
                    }

                    // Sort the groups
                    if (newGroups.Count != 0)
                    {
                        // The groups are replaced by the ones found, in title order, so a group
                        // whose title appears in no table is not put back. newGroups is then
                        // cleared so the next list starts empty. When no title was found the list
                        // keeps its groups.
                        compoUsersListConfig.Groups.Clear();
                        foreach (IsoGeneralDataListConfig sort in newGroups)
                        {
                            compoUsersListConfig.Groups.Add(sort);
                        }
                        newGroups.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// UpdateTableSectionsSettings
        /// </summary>
        /// <param name="db"></param>
        /// <param name="scheme"></param>
        /// <param name="tableConfig"></param>
        /// <param name="ids"></param>
        private void UpdateTableSectionsSettings(AcdbMgd.Database db, TableScheme scheme,
            IsoTableConfig tableConfig, List<AcdbMgd.ObjectId> ids)
        {
            if (null == db || null == scheme || null == tableConfig || null == ids)
            {
                throw new ArgumentNullException();
            }
            // Collects the distinct section types stored in the tables' XData, in the order the
            // tables are listed.
            List<TableSectionType> tsts = new List<TableSectionType>();
            using (var tr = db.TransactionManager.StartTransaction())
            {
                foreach (AcdbMgd.ObjectId id in ids)
                {
                    AcdbMgd.Table table = tr.GetObject(id, AcdbMgd.OpenMode.ForRead) as AcdbMgd.Table;
                    using (AcdbMgd.ResultBuffer rb = table.XData)
                    {
                        if (null == table || table.IsErased || null == rb)
                        {
                            continue;
                        }
                        TableSectionType tst = TableEntityFactory.GetTableSectionTypeFromTableXData(rb, _log);
                        if (!tsts.Contains(tst))
                        {
                            tsts.Add(tst);
                        }
                    }
                }
            }

            IEnumerable<IsoTableType> schemerTypes = tableConfig.TableTypes.Where<IsoTableType>(t => (t.SchemeName == scheme.Name));
            // Every type of the scheme is disabled first, so only section types actually found in
            // the drawing end up enabled.
            foreach (IsoTableType tabletype in schemerTypes)
            {
                tabletype.Enabled = false;
            }

            // Walking the found sections backwards and moving each matching type to the front
            // leaves them at the head of TableTypes in the order they were found. Example: with S1
            // then S2 found, S2 moves to the front, then S1, giving S1, S2. A section without a
            // matching type is logged and skipped.
            for (int i = tsts.Count - 1; i >= 0; i--)
            {
                IsoTableType tabletype = tableConfig.TableTypes.FirstOrDefault(
                    t => (t.SchemeName == scheme.Name && t.TableSectionType == tsts[i]));
                if (null == tabletype)
                {
                    _log.MessageFormat(LogLevel.Error, Resources.TableSectionTypeNotFoundError, tsts[i].ToString(), scheme.Name);
                    continue;
                }
                tabletype.Enabled = true;
                tableConfig.TableTypes.Remove(tabletype);
                tableConfig.TableTypes.Insert(0, tabletype);
            }
        }

        /// <summary>
        /// GetColumnScheme
        /// </summary>
        /// <param name="template"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        private IsoColumnScheme GetColumnScheme(IsoTableTemplate template, string groupName)
        {
            if (null == template || null == template.ColumnSchemes)
            {
                throw new ArgumentNullException();
            }
            Collection<IsoColumnScheme> schemes = template.ColumnSchemes;
            IsoColumnScheme schemeSearch = null;
            // With no group name, the first default scheme is returned as it is, its columns kept.
            if (String.IsNullOrEmpty(groupName))
            {
                schemeSearch = schemes.FirstOrDefault<IsoColumnScheme>((colsch) => colsch.Default);
            }
            if (null != schemeSearch)
            {
                return schemeSearch;
            }

            // Otherwise the scheme listing the group is reused, or a new one is added to the
            // template: tied to the group when a name is given, or marked Default when not. The
            // reused or new scheme has its columns cleared so the caller can refill it.
            var newScheme = schemes.Where<IsoColumnScheme>((colsch) => colsch.Groups != null && colsch.Groups.Any<IsoColumnGroup>((grp) => grp.Name == groupName));
            if (0 == newScheme.Count())
            {
                schemeSearch = new IsoColumnScheme();
                if (!String.IsNullOrEmpty(groupName))
                {
                    IsoColumnGroup group = new IsoColumnGroup();
                    group.Name = groupName;
                    schemeSearch.Groups.Add(group);
                    schemeSearch.Default = false;
                }
                else
                {
                    schemeSearch.Default = true;
                }
                template.ColumnSchemes.Add(schemeSearch);
            }
            else
            {
                schemeSearch = newScheme.First<IsoColumnScheme>();
            }
            schemeSearch.Columns.Clear();
            return schemeSearch;
        }

        /// <summary>
        /// Sync Table Template with associated configuration settings in Table table.
        /// </summary>
        /// <param name="tr"></param>
        /// <param name="objId"></param>
        /// <param name="template"></param>
        /// <param name="tabletype"></param>
        /// <param name="groupName"></param>
        public bool UpdateTemplateSettingsForSingleTable(AcdbMgd.Transaction tr, AcdbMgd.ObjectId objId,
            IsoTableTemplate template, TableType tabletype, ref string groupName)
        {
            AcdbMgd.Table acadTable = (AcdbMgd.Table)tr.GetObject(objId, AcdbMgd.OpenMode.ForRead);
            if (null == acadTable)
            {
                _log.Message(LogLevel.Error, Resources.TableOpenError);
                return false;
            }

            TableEntityFactory tef = new TableEntityFactory(this.Controller);
            IsoConfigDefinition config = this.Controller.Config.Settings;
            // Header labels are loaded for the type, so group titles and data labels can be
            // recognised in the cells.
            tef.InitHeaderLabels(config, tabletype);

            IsoColumnScheme scheme = null;
            // Cells are read row by row; bCol records whether a data label has been met in the
            // current row.
            for (int i = acadTable.Cells.TopRow; i <= acadTable.Cells.BottomRow; i++)
            {
                bool bCol = false;
                for (int j = acadTable.Cells.LeftColumn; j <= acadTable.Cells.RightColumn; j++)
                {
                    if (null == acadTable.Cells[i, j].Contents || acadTable.Cells[i, j].Contents.Count == 0)
                    {
                        continue;
                    }

                    string cellcontenttext = acadTable.Cells[i, j].Contents[0].Value.ToString();
                    // In non-Simple layouts a group title cell selects or creates the column
                    // scheme for that group and ends the scan of that row. groupName is passed by
                    // ref, so later tables of the same type start with the last group. In the
                    // Simple layout the default scheme is taken at the first non-empty cell.
                    if (template.LayoutOption != LayoutOption.Simple)
                    {
                        if (tef.IsGroupTitle(config, cellcontenttext) &&
                            tef.GetGroupName(config, cellcontenttext, tabletype, ref groupName, false))
                        {
                            scheme = GetColumnScheme(template, groupName);
                            break;
                        }
                    }
                    else if (null == scheme)
                    {
                        scheme = GetColumnScheme(template, String.Empty);
                    }

                    if (tef.IsDataColumn(config, cellcontenttext))
                    {
                        bCol = true;
                        // A data label met before any scheme falls back to the default scheme,
                        // with a warning.
                        if (null == scheme)
                        {
                            _log.MessageFormat(LogLevel.Warning, Resources.TableColumnSchemeNotFoundError, cellcontenttext);
                            scheme = GetColumnScheme(template, String.Empty);
                            if (null == scheme)
                            {
                                _log.MessageFormat(LogLevel.Error, Resources.TableColumnSchemeNotFoundError, cellcontenttext);
                                return false;
                            }
                        }
                        // A data label further right than the columns collected so far gets one
                        // title column in front of it. Example: with LeftColumn 0, a first label
                        // at column 1 and no columns yet, a title column is added and then the
                        // label column.
                        if (j > scheme.Columns.Count + acadTable.Cells.LeftColumn)
                        {
                            IsoTableColumn newcol = new IsoTableColumn();
                            newcol.Title = true;
                            scheme.Columns.Add(newcol);
                        }
                        IsoTableColumn col = new IsoTableColumn();
                        // The column label is the cell text with the enclosure characters trimmed
                        // from both ends.
                        col.Label = cellcontenttext.Trim(new char[] { TableEntityFactory.LabelLeftEnclosure, TableEntityFactory.LabelRightEnclosure });
                        scheme.Columns.Add(col);
                    }
                    else if (bCol)
                    {
                        // After the first data label in a row, every cell that is not a data label
                        // counts as a title column.
                        IsoTableColumn newcol = new IsoTableColumn();
                        newcol.Title = true;
                        scheme.Columns.Add(newcol);
                    }
                }
                // Non-Complex layouts stop at the first row that produced columns; Complex layouts
                // read every row to collect each group's scheme.
                if (template.LayoutOption != LayoutOption.Complex && scheme != null && scheme.Columns.Count != 0)
                {
                    break;
                }
            }
            // Ensures at least one column scheme is Default by flagging the first one when none
            // is.
            if (template.ColumnSchemes.Count >= 1)
            {
                if (false == template.ColumnSchemes.Any<IsoColumnScheme>(sch => sch.Default))
                {
                    template.ColumnSchemes.First().Default = true;
                }
            }
            return true;
        }
        private void UpdateTemplateSettings(IsoTableConfig tableConfig,
            Dictionary<TableType, List<AcdbMgd.ObjectId>> tableDict, AcdbMgd.Database db)
        {
            if (null == tableConfig || null == tableDict || null == db)
            {
                throw new ArgumentNullException();
            }

            using (var tr = db.TransactionManager.StartTransaction())
            {
                foreach (KeyValuePair<TableType, List<AcdbMgd.ObjectId>> kvp in tableDict)
                {
                    TableType tabletype = kvp.Key;
                    List<AcdbMgd.ObjectId> objIds = kvp.Value;
                    string groupName = string.Empty;
                    // A table type without a scheme, or whose template name matches no template,
                    // ends the whole update, and the types not yet reached stay unchanged.
                    TableScheme scheme = Util.OnTableTypeGetScheme(tableConfig, tabletype);
                    if (null == scheme)
                    {
                        _log.MessageFormat(LogLevel.Error, Resources.TableSchemeOnTableTypeNotFoundError, tabletype.ToString());
                        return;
                    }
                    // The template is chosen by the name stored in the tables' XData, ignoring
                    // case, and becomes the scheme's TemplateName.
                    string templateName = GetTableTemplateName(tr, objIds);
                    IEnumerable<IsoTableTemplate> schematemplate = scheme.Templates.Where<IsoTableTemplate>(
                        temp => { return (String.Compare(temp.Name, templateName, StringComparison.OrdinalIgnoreCase) == 0); });
                    if (schematemplate.Count() == 0)
                    {
                        _log.MessageFormat(LogLevel.Error, Resources.TableTemplateNotFoundError, scheme.Name);
                        return;
                    }
                    IsoTableTemplate template = schematemplate.First();
                    scheme.TemplateName = template.Name;
                    // The column schemes are cleared and rebuilt from the tables. The old ones are
                    // kept aside and restored if no table yields a scheme.
                    List<IsoColumnScheme> tmpScheme = template.ColumnSchemes.ToList<IsoColumnScheme>();
                    template.ColumnSchemes.Clear();
                    bool dirGot = false;
                    foreach (AcdbMgd.ObjectId objId in objIds)
                    {
                        if (UpdateTemplateSettingsForSingleTable(tr, objId, template, tabletype, ref groupName))
                        {
                            if (false == dirGot)
                            {
                                AcdbMgd.Table acadTable = (AcdbMgd.Table)tr.GetObject(objId, AcdbMgd.OpenMode.ForRead);
                                if (acadTable != null && !acadTable.IsErased)
                                {
                                    // The first table read successfully sets the direction: a
                                    // table that flows Down gives TableDirection.Up, and any other
                                    // flow gives Down.
                                    scheme.TableDirection = (AcdbMgd.FlowDirection.Down == acadTable.FlowDirection) ?
                                        TableDirection.Up : TableDirection.Down;
                                    dirGot = true;
                                }
                            }
                        }
                    }
                    if (0 == template.ColumnSchemes.Count)
                    {
                        foreach (IsoColumnScheme sch in tmpScheme)
                        {
                            template.ColumnSchemes.Add(sch);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remove table templates from specified database.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tt"></param>
        /// <param name="bModel"></param>
        public bool RemoveTableTemplates(AcdbMgd.Database db, TableType tt, bool bModel = true)
        {
            if (null == db)
            {
                return false;
            }

            using (var tr = db.TransactionManager.StartTransaction())
            {
                // Erases every table in model or paper space whose XData names table type tt.
                // Tables without XData or without a readable type are left in place. Returns false
                // only for a null database.
                AcdbMgd.BlockTable table = tr.GetObject(db.BlockTableId, AcdbMgd.OpenMode.ForRead) as AcdbMgd.BlockTable;
                AcdbMgd.BlockTableRecord space = tr.GetObject(table[bModel ? AcdbMgd.BlockTableRecord.ModelSpace :
                    AcdbMgd.BlockTableRecord.PaperSpace], AcdbMgd.OpenMode.ForRead) as AcdbMgd.BlockTableRecord;
                foreach (AcdbMgd.ObjectId id in space)
                {
                    if (id.ObjectClass != RXObject.GetClass(typeof(AcdbMgd.Table)))
                    {
                        continue;
                    }
                    AcdbMgd.DBObject dbobj = tr.GetObject(id, AcdbMgd.OpenMode.ForRead);
                    AcdbMgd.Table table1 = dbobj as AcdbMgd.Table;
                    if (null == table1 || table1.IsErased)
                    {
                        continue;
                    }

                    using (AcdbMgd.ResultBuffer rb = table1.XData)
                    {
                        if (null == rb)
                        {
                            continue;
                        }

                        // tt2 is overwritten by the XData read, which keeps tt itself intact for
                        // the comparison.
                        TableType tt2 = tt;
                        if (false == TableEntityFactory.GetTableTypeFromTableXData(rb, _log, ref tt2))
                        {
                            continue;
                        }

                        if (tt2 != tt)
                        {
                            continue;
                        }

                        // The table was opened for read during the scan, so it is upgraded before
                        // being erased.
                        table1.UpgradeOpen();
                        table1.Erase();
                    }
                }
                tr.Commit();
            }
            return true;
        }

        /// <summary>
        /// UpdateTableTemplates
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tt"></param>
        /// <param name="tableDict"></param>
        /// <param name="tblTemplatePair"></param>
        /// <param name="orderedIdList"></param>
        /// <returns></returns>
        public bool UpdateTableTemplates(
            AcdbMgd.Database db,
            TableType tt,
            Dictionary<TableType, List<AcdbMgd.ObjectId>> tableDict,
            Pair<IsoTableTemplate> tblTemplatePair,
            out List<AcdbMgd.ObjectId> orderedIdList)
        {
            orderedIdList = null;

            if (null == db || null == tableDict || tableDict.Count == 0)
            {
                return false;
            }

            TableEntityFactory tef = new TableEntityFactory(Controller);
            IsoConfigDefinition config = this.Controller.Config.Settings;
            tef.InitHeaderLabels(config, tt);

            // The layout of First, the template read from the drawing, picks the update routine.
            // When called from the generation methods, both templates of the pair share a layout.
            if (tblTemplatePair.First.LayoutOption == LayoutOption.Simple)
            {
                return UpdateTableTemplatesSimple(db, tt, tableDict, tblTemplatePair, tef, out orderedIdList);
            }
            else if (tblTemplatePair.First.LayoutOption == LayoutOption.SemiComplex)
            {
                return UpdateTableTemplatesSemiComplex(db, tt, tableDict, tblTemplatePair, tef, out orderedIdList);
            }
            return UpdateTableTemplatesComplex(db, tt, tableDict, tblTemplatePair, tef, out orderedIdList);
        }

        /// <summary>
        /// OnSeparationStatusChange
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tt"></param>
        /// <param name="objIds"></param>
        /// <param name="orderedIdList"></param>
        /// <param name="tableDirectionDown"></param>
        /// <param name="template"></param>
        /// <param name="tef"></param>
        /// <param name="tss"></param>
        /// <returns></returns>
        private bool OnSeparationStatusChange(
            AcdbMgd.Database db,
            TableType tt,
            IEnumerable<AcdbMgd.ObjectId> objIds,
            List<AcdbMgd.ObjectId> orderedIdList,
            bool tableDirectionDown,
            IsoTableTemplate template,
            TableEntityFactory tef,
            TableSeparationStatus tss)
        {
            if (null == db || null == objIds || 0 == objIds.Count() ||
                null == orderedIdList || 0 == orderedIdList.Count() ||
                null == template || null == tef)
            {
                return false;
            }

            // Check the format again if entities are separated or number of tables changed
            if (tss.SeparationToBeChanged)
            {
                // A separation change takes precedence; a sequence change is only handled when no
                // separation change is pending. Each is routed by layout.
                if (template.LayoutOption == LayoutOption.Simple)
                {
                    if (false == tef.OnSeparationChangeSimple(db, tt, orderedIdList, tableDirectionDown, tss))
                    {
                        return false;
                    }
                }
                else if (template.LayoutOption == LayoutOption.SemiComplex)
                {
                    if (false == tef.OnSeparationChangeSemiComplex(db, tt, orderedIdList, tableDirectionDown, tss))
                    {
                        return false;
                    }
                }
                else
                {
                    if (false == tef.OnSeparationChangeComplex(db, tt, orderedIdList, tableDirectionDown, tss))
                    {
                        return false;
                    }
                }
            }
            else if (tss.SequenceToBeChanged)
            {
                if (template.LayoutOption == LayoutOption.Simple)
                {
                    if (false == tef.SwapTablesSimple(db, orderedIdList, tableDirectionDown, tss))
                    {
                        return false;
                    }
                }
                else if (template.LayoutOption == LayoutOption.SemiComplex ||
                    template.LayoutOption == LayoutOption.Complex)
                {
                    if (false == tef.SwapTablesNonSimple(db, orderedIdList))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            // Neither change pending counts as success.
            return true;
        }

        /// <summary>
        /// GetTableSeparationStatus
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tableDict"></param>
        /// <param name="tt"></param>
        /// <param name="template"></param>
        /// <param name="tef"></param>
        /// <param name="idList"></param>
        /// <param name="orderedIdList"></param>
        /// <param name="tableDirectionDown"></param>
        /// <param name="tss"></param>
        /// <returns></returns>
        private bool GetTableSeparationStatus(
            AcdbMgd.Database db,
            Dictionary<TableType, List<AcdbMgd.ObjectId>> tableDict,
            TableType tt,
            IsoTableTemplate template,
            TableEntityFactory tef,
            out List<AcdbMgd.ObjectId> idList,
            out List<AcdbMgd.ObjectId> orderedIdList,
            out bool tableDirectionDown,
            out TableSeparationStatus tss)
        {
            // The out values are set first so callers see defaults even on failure: no ids, a
            // downward direction and an empty status.
            idList = null;
            orderedIdList = null;
            tableDirectionDown = true;
            tss = new TableSeparationStatus();

            if (null == db || null == tableDict || tableDict.Count == 0)
            { 
                return false;
            }

            // All ids of type tt are taken; the factory orders them and reports whether the tables
            // run downward.
            idList = tableDict.Where(kvp => kvp.Key == tt).SelectMany(kvp => kvp.Value).ToList();
            if (0 == idList.Count)
            {
                return false;
            }
            orderedIdList =
                TableEntityFactory.GetOrderedTableIdList(db, idList, ref tableDirectionDown);

            if (null == orderedIdList || orderedIdList.Count == 0)
            {
                return false;
            }
            if (false == tef.GetTableSeparationSettingChange(db, orderedIdList, tableDirectionDown, tt, template, ref tss))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// UpdateTableTemplatesSimple
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tt"></param>
        /// <param name="tableDict"></param>
        /// <param name="tblTemplatePair"></param>
        /// <param name="tef"></param>
        /// <param name="orderedIdList"></param>
        /// <returns></returns>
        private bool UpdateTableTemplatesSimple(
            AcdbMgd.Database db,
            TableType tt,
            Dictionary<TableType, List<AcdbMgd.ObjectId>> tableDict,
            Pair<IsoTableTemplate> tblTemplatePair,
            TableEntityFactory tef,
            out List<AcdbMgd.ObjectId> orderedIdList)
        {
            orderedIdList = null;

            if (null == db || null == tableDict || 0 == tableDict.Count || null == tef)
            {
                return false;
            }

            // The new template's default column scheme must have columns. It is applied to every
            // table of the type before any separation or sequence change.
            IsoColumnScheme colSchemeNew = tblTemplatePair.Second.ColumnSchemes.FirstOrDefault<IsoColumnScheme>(cs => cs.Default);
            if (null == colSchemeNew || null == colSchemeNew.Columns || 0 == colSchemeNew.Columns.Count)
            {
                return false;
            }

            List<AcdbMgd.ObjectId> idList = null;
            bool tableDirectionDown = true;
            TableSeparationStatus tss;
            IsoTableTemplate templateNew = tblTemplatePair.Second;
            if (false == GetTableSeparationStatus(db, tableDict, tt, templateNew, tef, out idList, out orderedIdList, out tableDirectionDown, out tss))
            {
                return false;
            }

            foreach (AcdbMgd.ObjectId id in idList)
            {
                if (false == tef.UpdateSimpleTable(db, id, colSchemeNew))
                {
                    return false;
                }
            }

            if (false == OnSeparationStatusChange(db, tt, idList, orderedIdList, tableDirectionDown, templateNew, tef, tss))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// UpdateTableTemplatesSemiComplex
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tt"></param>
        /// <param name="tableDict"></param>
        /// <param name="tblTemplatePair"></param>
        /// <param name="tef"></param>
        /// <param name="orderedIdList"></param>
        /// <returns></returns>
        private bool UpdateTableTemplatesSemiComplex(
            AcdbMgd.Database db,
            TableType tt,
            Dictionary<TableType, List<AcdbMgd.ObjectId>> tableDict,
            Pair<IsoTableTemplate> tblTemplatePair,
            TableEntityFactory tef,
            out List<AcdbMgd.ObjectId> orderedIdList)
        {
            orderedIdList = null;

            if (null == db || null == tableDict || 0 == tableDict.Count || null == tef)
            {
                return false;
            }

            IsoTableTemplate templateNew = tblTemplatePair.Second;
            IsoColumnScheme colSchemeNew = templateNew.ColumnSchemes.FirstOrDefault<IsoColumnScheme>(cs => cs.Default);
            if (null == colSchemeNew || null == colSchemeNew.Columns || 0 == colSchemeNew.Columns.Count)
            {
                return false;
            }

            IsoConfigDefinition config = this.Controller.Config.Settings;
            IsoCompositeDataListConfig compoDataListConfig = Util.OnTableTypeFindDataListConfig(config, tt) as IsoCompositeDataListConfig;
            if (null == compoDataListConfig || null == compoDataListConfig.Groups)
            {
                return false;
            }

            List<AcdbMgd.ObjectId> idList = null;
            bool tableDirectionDown = true;
            TableSeparationStatus tss;
            
            if (false == GetTableSeparationStatus(db, tableDict, tt, templateNew, tef, out idList, out orderedIdList, out tableDirectionDown, out tss))
            {
                return false;
            }

            using (var tr = db.TransactionManager.StartTransaction())
            {
                int colIndex = 0;
                int foundColIndex = -1;
                int titleRowIndex = -1;
                int firstRowIndex = -1;
                int lastRowIndex = -1;
                int newColIndex = -1;
                LayoutOption layoutOption = templateNew.LayoutOption;
                // Only the first table of the type is edited, opened for write. Its width is
                // remembered and restored after columns and rows are rearranged.
                AcdbMgd.Table acadTable = tr.GetObject(idList[0], AcdbMgd.OpenMode.ForWrite) as AcdbMgd.Table;
                if (null == acadTable || acadTable.IsErased)
                {
                    return false;
                }

                double tableWidth = acadTable.Width;
                // rowIndex starts one row above the first group title and then moves to the last
                // row of each group in turn.
                int rowIndex = tef.GetFirstGroupTitleRowIndex(db, idList[0]);
                if (rowIndex == -1)
                {
                    return false;
                }
                rowIndex--;

                foreach (IsoGeneralDataListConfig group in compoDataListConfig.Groups)
                {
                    if (!tef.GetRowIndices(acadTable, group.Labels, layoutOption, ref titleRowIndex, ref firstRowIndex, ref lastRowIndex))
                    {
                        return false;
                    }

                    // A group whose rows do not start right after the previous group is moved
                    // there together with its title. Example: a first title at row 3 gives
                    // rowIndex 2; group A at rows 3 to 5 is in place and rowIndex becomes 5, so
                    // group B is expected at row 6.
                    int expectedRowIndex = rowIndex + 1;
                    if (expectedRowIndex != firstRowIndex)
                    {
                        string groupTitle = GetGroupTitle(compoDataListConfig, group.Name);
                        if (tef.UpdateTableGroups(acadTable, expectedRowIndex, firstRowIndex, lastRowIndex, groupTitle) == -1)
                        {
                            return false;
                        }
                    }

                    // A group whose rows were not found counts as two rows.
                    int groupRows = (firstRowIndex != -1 && lastRowIndex != -1) ? lastRowIndex - firstRowIndex + 1 : 2;
                    rowIndex += groupRows;
                }

                colIndex = 0;
                foundColIndex = -1;
                IEnumerable<int> dataRowIndices = tef.GetDataRowIndices(acadTable, false);
                if (null == dataRowIndices || dataRowIndices.Count() == 0)
                {
                    return false;
                }

                int lastColIndex = -1;
                int dataRowIndex = dataRowIndices.First();
                // The columns of the new default scheme are looked up in the first data row in
                // order. A column already at its target index stays, others are moved there, and
                // lastColIndex ends at the last placed column. titleRowIndex is the value left by
                // the last group lookup.
                foreach (IsoTableColumn col in colSchemeNew.Columns)
                {
                    if (!tef.FindColInAcadTable(acadTable, col, dataRowIndex, ref foundColIndex))
                    {
                        return false;
                    }

                    if (foundColIndex == colIndex)
                    {
                        lastColIndex = foundColIndex;
                        colIndex++;
                    }
                    else
                    {
                        if (tef.UpdateColInAcadTable(acadTable, col, foundColIndex, colIndex, titleRowIndex, dataRowIndex, ref newColIndex))
                        {
                            lastColIndex = newColIndex;
                        }
                        else
                        {
                            return false;
                        }
                        colIndex++;
                    }
                }

                if (!tef.UpdateDataRowContents(acadTable, dataRowIndex, dataRowIndices))
                {
                    return false;
                }

                // Rows after the last group and columns after the last placed column are removed,
                // then the original width is restored before committing.
                tef.DeleteExcessiveRowsAndColumns(acadTable, rowIndex, lastColIndex);
                acadTable.Width = tableWidth;
                tr.Commit();
            }

            if (false == OnSeparationStatusChange(db, tt, idList, orderedIdList, tableDirectionDown, templateNew, tef, tss))
            {
                return false;
            }
            return true;
        }

        private bool UpdateTableTemplatesComplex(
            AcdbMgd.Database db,
            TableType tt,
            Dictionary<TableType, List<AcdbMgd.ObjectId>> tableDict,
            Pair<IsoTableTemplate> tblTemplatePair,
            TableEntityFactory tef,
            out List<AcdbMgd.ObjectId> orderedIdList)
        {
            orderedIdList = null;

            if (null == db || null == tableDict || 0 == tableDict.Count || null == tef)
            {
                return false;
            }
            IsoConfigDefinition config = this.Controller.Config.Settings;
            IsoCompositeDataListConfig compoDataListConfig = Util.OnTableTypeFindDataListConfig(config, tt) as IsoCompositeDataListConfig;
            if (null == compoDataListConfig || null == compoDataListConfig.Groups)
            {
                return false;
            }

            List<AcdbMgd.ObjectId> idList = null;
            bool tableDirectionDown = true;
            TableSeparationStatus tss;
            IsoTableTemplate templateNew = tblTemplatePair.Second;
            if (false == GetTableSeparationStatus(db, tableDict, tt, templateNew, tef, out idList, out orderedIdList, out tableDirectionDown, out tss))
            {
                return false;
            }
            // Each configured group maps to its own table; an empty mapping ends the update.
            var groupMapping = tef.GetGroupObjectIdDictionary(db, compoDataListConfig, idList);
            if (null == groupMapping || 0 == groupMapping.Count)
            {
                return false;
            }

            if (!tef.UpdateComplexTables(db, compoDataListConfig, idList, groupMapping, orderedIdList, tableDirectionDown, tss))
            {
                return false;
            }
            IsoColumnScheme colSchemeNew = templateNew.ColumnSchemes.FirstOrDefault<IsoColumnScheme>(cs => cs.Default);
            if (null == colSchemeNew || null == colSchemeNew.Columns || 0 == colSchemeNew.Columns.Count)
            {
                return false;
            }

            foreach (KeyValuePair<IsoGeneralDataListConfig, AcdbMgd.ObjectId> pair in groupMapping)
            {
                var group = pair.Key;
                var id = pair.Value;
                // Each group's table takes the column scheme that lists that group, compared
                // ignoring case, or the default scheme when none does.
                var colSchemeFound = templateNew.ColumnSchemes.FirstOrDefault<IsoColumnScheme>(cs => cs.Groups.Any<IsoColumnGroup>(g => string.Compare(g.Name, group.Name, StringComparison.OrdinalIgnoreCase) == 0));
                if (null == colSchemeFound)
                {
                    colSchemeFound = colSchemeNew;
                }
                if (false == tef.UpdateSimpleTable(db, id, colSchemeFound))
                {
                    return false;
                }
            }

            if (false == OnSeparationStatusChange(db, tt, idList, orderedIdList, tableDirectionDown, templateNew, tef, tss))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// If regeneration of tables is needed (in terms of both table configuration setting and layout option)
        /// The calling of this function is mainly to check if there's an update in TableLayout option, from complex to simpliefied for intance.
        /// This function Returns "true" means to Regenerate the table, because the layput has updated.
        /// </summary>
        /// <param name="tblTemplatePair"></param>
        /// <returns></returns>
        public bool IsRegenNeeded(Pair<IsoTableTemplate>? tblTemplatePair)
        {
            // Regeneration is needed when no pair exists or the layouts differ; with matching
            // layouts only ForceGenerate requests it.
            if (tblTemplatePair.HasValue)
            {
                if (tblTemplatePair.Value.First.LayoutOption == tblTemplatePair.Value.Second.LayoutOption)
                {
                    return ForceGenerate;
                }
            }
            return true;
        }

        /// <summary>
        /// Get table pair (iso) by table type.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tt"></param>
        /// <param name="tableDict"></param>
        /// <returns></returns>
        public Pair<IsoTableTemplate>? GetIsoTableTemplatesByTableType
            (AcdbMgd.Database db, TableType tt, Dictionary<TableType, List<AcdbMgd.ObjectId>> tableDict)
        {
            if (null == db || null == tableDict || 0 == tableDict.Count())
            {
                return null;
            }

            IsoConfigDefinition config = this.Controller.Config.Settings;
            IsoTableConfig tableConfigOrig = config.Table;
            // The edited configuration is the clone updated from the drawing's tables. The pair's
            // First is therefore the template the drawing currently uses, and its Second the one
            // named by config.Table.
            IsoTableConfig tableConfigEdited = UpdateTableConfiguration(db, tableDict, tableConfigOrig);

            using (var tr = db.TransactionManager.StartTransaction())
            {
                // Only the entry for tt is used. The result is null when tt has no tables or
                // either template cannot be found.
                foreach (KeyValuePair<TableType, List<AcdbMgd.ObjectId>> kvp in tableDict)
                {
                    TableType tabletype = kvp.Key;
                    if (tabletype != tt)
                    {
                        continue;
                    }
                    List<AcdbMgd.ObjectId> objIdList = kvp.Value;

                    IsoTableTemplate templateOrig = FindIsoTableTemplateFromAcadTables(tr, tabletype, objIdList, tableConfigEdited);
                    if (null == templateOrig)
                    {
                        return null;
                    }

                    IsoTableTemplate templateEdited = FindIsoTableTemplateByTableType(tabletype, config.Table);
                    if (null == templateEdited)
                    {
                        return null;
                    }

                    return new Pair<IsoTableTemplate>(templateOrig, templateEdited);
                }
            }
            return null;
        }

        /// <summary>
        /// FindIsoTableTemplateFromAcadTables
        /// </summary>
        /// <param name="tr"></param>
        /// <param name="tabletype"></param>
        /// <param name="objIds"></param>
        /// <param name="tableConfig"></param>
        /// <returns></returns>
        private IsoTableTemplate FindIsoTableTemplateFromAcadTables(
            AcdbMgd.Transaction tr, TableType tabletype, IEnumerable<AcdbMgd.ObjectId> objIds, IsoTableConfig tableConfig)
        {
            if (null == tr || null == objIds || null == tableConfig)
            {
                return null;
            }
            TableScheme scheme = Util.OnTableTypeGetScheme(tableConfig, tabletype);
            if (null == scheme)
            {
                _log.MessageFormat(LogLevel.Error, Resources.TableSchemeOnTableTypeNotFoundError, tabletype.ToString());
                return null;
            }
            string templateName = GetTableTemplateName(tr, objIds);
            IEnumerable<IsoTableTemplate> schematemplate = scheme.Templates.Where<IsoTableTemplate>(
                temp => { return (String.Compare(temp.Name, templateName, StringComparison.OrdinalIgnoreCase) == 0); });
            if (schematemplate.Count() == 0)
            {
                _log.MessageFormat(LogLevel.Error, Resources.TableTemplateNotFoundError, scheme.Name);
                return null;
            }
            IsoTableTemplate template = schematemplate.First();
            // Also records the found name as the scheme's TemplateName in the configuration passed
            // in.
            scheme.TemplateName = template.Name;
            return template;
        }

        /// <summary>
        /// FindIsoTableTemplateByTableType
        /// </summary>
        /// <param name="tabletype"></param>
        /// <param name="tableConfig"></param>
        /// <returns></returns>
        private IsoTableTemplate FindIsoTableTemplateByTableType(TableType tabletype, IsoTableConfig tableConfig)
        {
            if (null == tableConfig)
            {
                return null;
            }
            TableScheme scheme = Util.OnTableTypeGetScheme(tableConfig, tabletype);
            if (null == scheme)
            {
                _log.MessageFormat(LogLevel.Error, Resources.TableSchemeOnTableTypeNotFoundError, tabletype.ToString());
                return null;
            }

            // Uses the TemplateName already stored on the scheme, compared ignoring case.
            string templateName = scheme.TemplateName;
            IEnumerable<IsoTableTemplate> schtemplate = scheme.Templates.Where<IsoTableTemplate>(
                temp => { return (String.Compare(temp.Name, templateName, StringComparison.OrdinalIgnoreCase) == 0); });
            if (schtemplate.Count() == 0)
            {
                _log.MessageFormat(LogLevel.Error, Resources.TableTemplateNotFoundError, scheme.Name);
                return null;
            }
            return schtemplate.First();
        }

        /// <summary>
        /// Get updated table config based on table templates entities (in database)
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tableDict"></param>
        /// <param name="origTableConfig"></param>
        /// <returns></returns>
        private IsoTableConfig UpdateTableConfiguration(AcdbMgd.Database db,
            Dictionary<TableType, List<AcdbMgd.ObjectId>> tableDict, IsoTableConfig origTableConfig)
        {
            if (null == db || null == tableDict || 0 == tableDict.Count())
            {
                return null;
            }

            // UpdateTemplateSettings runs on the object returned by Clone, not on origTableConfig.
            // The result is null for a missing database or when there are no tables.
            IsoTableConfig tableConfigNew = origTableConfig.Clone();
            UpdateTemplateSettings(tableConfigNew, tableDict, db);
            return tableConfigNew;
        }

        //----------------Getting user selecting group column settings-----------------
        public Dictionary<IsoGeneralDataListConfig, IEnumerable<string>> GetGroupColumnSettingsDictionary(AcdbMgd.Database db, TableType tt)
        {
            if (null == db)
            {
                return null;
            }
            var areaDict = new Dictionary<AcdbMgd.ObjectId, IEnumerable<TableType>>();
            var tableDict = new Dictionary<TableType, List<AcdbMgd.ObjectId>>();
            // For type tt this returns the column headers of each group's table, or null when
            // anything along the way is missing.
            TableEntityFactory.GetTableTemplateDicts(db, areaDict, tableDict, _log, true, null, true);
            if (0 == areaDict.Count || 0 == tableDict.Count)
            {
                return null;
            }

            var idList = tableDict.Where(kvp => kvp.Key == tt).SelectMany(kvp => kvp.Value).ToList();
            bool tableDirectionDown = true;
            var orderedIdList = TableEntityFactory.GetOrderedTableIdList(db, idList, ref tableDirectionDown);
            IsoConfigDefinition config = this.Controller.Config.Settings;
            TableEntityFactory tef = new TableEntityFactory(Controller);
            IsoCompositeDataListConfig compoDataListConfig = Util.OnTableTypeFindDataListConfig(config, tt) as IsoCompositeDataListConfig;
            if (null == compoDataListConfig || null == compoDataListConfig.Groups)
            {
                return null;
            }
            var groupMapping = tef.GetGroupObjectIdDictionary(db, compoDataListConfig, orderedIdList);
            var resultDict = new Dictionary<IsoGeneralDataListConfig, IEnumerable<string>>();
            // users use simpleTable
            if (null == groupMapping)
            {
                // The headers come from the first table of the ordered list.
                var headers = tef.GetColumnHeaderList(db, orderedIdList[0]);
                if (null == headers)
                {
                    return null;
                }
                resultDict.Add(null, headers);
                return resultDict;
            }
            //users use SemiComplexTable&Complex
            foreach (KeyValuePair<IsoGeneralDataListConfig, AcdbMgd.ObjectId> pair in groupMapping)
            {
                var group = pair.Key;
                var id = pair.Value;
                // A group whose headers cannot be read makes the whole result null.
                var headers = tef.GetColumnHeaderList(db, id);
                if (null == headers)
                {
                    return null;
                }
                resultDict.Add(group, headers);
            }
            return resultDict;
        }
    }
}
