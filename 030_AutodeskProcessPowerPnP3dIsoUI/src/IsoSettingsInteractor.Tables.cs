/*
 * Reads and edits the isometric table, BOM, title block, drawing template and elbow settings held
 * in IsoConfigDef, turning UI state such as DataGridView checkbox columns and attribute lists into
 * config objects. Table lookups chain from a table scheme chosen by type, to a template chosen by
 * layout option, to a column scheme chosen by its default flag or group name. BOM section order
 * and enable flags live in the table-type collection returned by GetTableTypes, and both
 * UseFabricAndEric and IsFacricOnTop read and rewrite that collection in place, adding entries
 * that are missing. WriteTableColumns rebuilds a template's column schemes, sizing each column by
 * its header length and carrying over alignment and style from recorded column info. Title block
 * writing drops every attribute keyed with the "Attribute" prefix and re-adds them from
 * Commands.AttributeList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PlantInstance; 
using Autodesk.ProcessPower.PnPCommonUI;
using Autodesk.ProcessPower.PnP3dDataLinkManager.UI;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class IsoSettingsInteractor
    {
        /// <summary>
        /// Returns the first scheme whose TableType equals the requested type, or null; callers
        /// check that the collection is non-empty before calling.
        /// </summary>
        private TableScheme GetTableSchema(Collection<TableScheme> tableSchemas, Autodesk.ProcessPower.Iso.Data.TableType type)
        {          
            return tableSchemas.FirstOrDefault(e => e.TableType == type);
        }

        /// <summary>
        /// Null when the template collection is missing or empty; otherwise the first template with
        /// the requested layout option, or null if none has it.
        /// </summary>
        private IsoTableTemplate GetTableTemplate(TableScheme ts, LayoutOption option)
        {
            var templates = ts.Templates;
            if (templates is not { Count: > 0 })
            {
                return null;
            }

            return templates.FirstOrDefault(f => f.LayoutOption == option);
        }

        /// <summary>
        /// Picks the first column scheme flagged Default, ignoring its groups; null when no scheme
        /// is flagged or the collection is missing or empty.
        /// </summary>
        private IsoColumnScheme GetColumnSchema(IsoTableTemplate template)
        {
            var schemes = template.ColumnSchemes;
            if (schemes is not { Count: > 0 })
            {
                return null;
            }

            return schemes.FirstOrDefault(f => f.Default);
        }

        /// <summary>
        ///     If  group name is null or empty, the caller means to get the default schema,
        ///     otherwise get the schema with the specified group name
        /// </summary>
        /// <param name="template"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        private IsoColumnScheme GetColumnSchema(IsoTableTemplate template, string groupName)
        {
            var schemes = template.ColumnSchemes;
            if (schemes == null || schemes.Count <= 0) return null;
            IsoColumnScheme schema = null;
            // Schemes with no groups can only match as the default, and only for a null or empty
            // group name; schemes with groups match on their first group's name alone, ignoring
            // case. A null groupName also matches a scheme whose first group name is null, which
            // is how WriteTableColumns stores the "ShowColumn" default, but an empty string does
            // not, because string.Compare ranks null before "".
            foreach (var itemSchema in schemes)
            {
                var groups = itemSchema.Groups;
                if (groups == null || groups.Count <= 0)
                {
                    if (itemSchema.Default && string.IsNullOrEmpty(groupName))
                    {
                        schema = itemSchema;
                        break;
                    }

                    continue;
                }

                if (string.Compare(groups[0].Name, groupName, StringComparison.OrdinalIgnoreCase) != 0) continue;

                schema = itemSchema;
                break;
            }

            return schema;
        }

        /// <summary>
        /// The answer is decided by the first table type whose scheme name is "BOM" (any case);
        /// later BOM entries are not read.
        /// </summary>
        public bool UseFabricAndEric
        {
            get
            {
                var tableTypes = GetTableTypes();
                if (tableTypes is not { Count: > 0 })
                {
                    return false;
                }

                bool useBoth = false;

                foreach (var tableType in tableTypes)
                {
                    //based on site standards, ther must be one table type for the whole BOM and two table types for "fabric" and "eric".
                    if (tableType == null) continue;
                    if (string.Compare(tableType.SchemeName, "BOM", StringComparison.OrdinalIgnoreCase) != 0) continue;

                    // An EntireBOM entry means "both" only when it is disabled, while a Fabric or
                    // Field entry means "both" when it is enabled. Example: [AllMaterials enabled,
                    // ShopItems enabled] gives false because AllMaterials comes first. A first BOM
                    // entry of any other section type leaves the result false.
                    switch (tableType.TableSectionType)
                    {
                        case TableSectionType.EntireBOM:
                            useBoth = !tableType.Enabled;
                            break;
                        case TableSectionType.FabricBOM:
                            useBoth = tableType.Enabled;
                            break;
                        case TableSectionType.FieldBOM:
                            useBoth = tableType.Enabled;
                            break;
                    }

                    // Leaves the loop after the first BOM entry, whatever its section type.
                    break;
                }


                return useBoth;
            }
            set
            {
                var tableTypes = GetTableTypes();
                if (tableTypes is not { Count: > 0 })
                {
                    return;
                }
               
                //Writing site standard: "AllMaterials(Entire BOM)" represents "Use Sketch or Both". 
                //"FabricBOM" and "EricBOM" both exist represents "Use both". Here "Fabric" is 
                //"ShopSection", which means shop BOM; "Eric" is "FieldSection", which means field BOM.
                //We don't need care about "AllMaterialsNoISOorders" since it will only be used for 
                //custom iso template, we are writing what site standard requires.

                var useBothFabricAndEric = false;
                // Unlike the getter, this visits every BOM entry, so the entire section and both
                // the shop and field sections are all switched to agree with the new value.
                foreach (var tableType in tableTypes)
                {
                    if (tableType == null) continue;

                    if (string.Compare(tableType.SchemeName, "BOM", StringComparison.OrdinalIgnoreCase) != 0) continue;

                    switch (tableType.TableSectionType)
                    {
                        case TableSectionType.EntireBOM:
                            // Records that an entire-BOM entry exists, so the insertion below
                            // happens only when none was found.
                            useBothFabricAndEric = true;
                            {
                                tableType.Enabled = !value;
                            }
                            break;
                        case TableSectionType.FabricBOM:
                            tableType.Enabled = value;
                            break;
                        case TableSectionType.FieldBOM:
                            tableType.Enabled = value;
                            break;
                    }
                }

                if (!value && !useBothFabricAndEric) // Set "Use both", and no "AllMaterials" -> Add the "AllMaterials" at the first place
                {
                    var tableType = new IsoTableType
                    {
                        TableSectionType = TableSectionType.EntireBOM,
                        Enabled = true,
                        Name = "AllMaterials",
                        SchemeName = "BOM",
                        Title = ISOUIUtils.GetTableTitleFromType(Autodesk.ProcessPower.Iso.Data.TableType.BOM)
                    };
                    // Putting the new entry at index 0 makes it the first BOM entry, so the getter
                    // then sees an enabled EntireBOM and reads back false. Setting true does not
                    // create missing shop or field entries; the IsFacricOnTop setter creates
                    // those.
                    tableTypes.Insert(0, tableType);
                }
            }
        }

        /// <summary>
        /// True unless there is no shop entry or the field entry comes before it. Example: shop at
        /// index 2 and field at 1 gives false; shop at 1 with no field entry gives true. An empty
        /// or missing collection also reports true.
        /// </summary>
        public bool IsFacricOnTop
        {
            get
            {
                var tableTypes = GetTableTypes();
                if (tableTypes is not { Count: > 0 })
                {
                    return true;
                }

                var indexFabric = GetBOMItemIndex(TableSectionType.FabricBOM);
                var indexEric = GetBOMItemIndex(TableSectionType.FieldBOM);
                if (indexFabric == -1 || (indexEric != -1 && indexEric < indexFabric))
                    return false;

                return true;
            }
            set
            {
                var tableTypes = GetTableTypes();
               
                if (tableTypes is not { Count: > 0 })
                {
                    return;
                }

                // Existing entries are fetched before they are removed, so they are reinserted
                // with their current Enabled, Name and Title rather than replaced.
                var tableTypeFabric = GetBOMItem(TableSectionType.FabricBOM);
                var tableTypeEric = GetBOMItem(TableSectionType.FieldBOM);

                // Missing sections are created enabled, so setting this property always leaves
                // both a shop and a field entry in the collection.
                if (tableTypeFabric == null)
                {
                    tableTypeFabric = new IsoTableType
                    {
                        Name = "ShopItems",
                        SchemeName = "BOM",
                        Title = ISOUIUtils.GetTableTitleFromType(Autodesk.ProcessPower.Iso.Data.TableType.ShopBOM),
                        Enabled = true,
                        TableSectionType = TableSectionType.FabricBOM
                    };
                }
                if (tableTypeEric == null)
                {
                    tableTypeEric = new IsoTableType
                    {
                        Name = "FieldItems",
                        SchemeName = "BOM",
                        Title = ISOUIUtils.GetTableTitleFromType(Autodesk.ProcessPower.Iso.Data.TableType.FieldBOM),
                        Enabled = true,
                        TableSectionType = TableSectionType.FieldBOM
                    };
                }

                // The field index is looked up only after the shop entry is removed, because the
                // removal shifts later items. Example: shop at 1 and field at 2; after removing
                // index 1 the field entry sits at 1, so the old index 2 would point past it.
                var idxFabric = GetBOMItemIndex(TableSectionType.FabricBOM);
                if (idxFabric != -1)
                {
                    tableTypes.RemoveAt(idxFabric);
                }
                var idxEric = GetBOMItemIndex(TableSectionType.FieldBOM);
                if (idxEric != -1)
                {
                    tableTypes.RemoveAt(idxEric);
                }

                // Looked up after both removals so the index is current. With no EntireBOM entry
                // it is -1, so the pair is inserted at indexes 0 and 1, ahead of everything else.
                var idxAll = GetBOMItemIndex(TableSectionType.EntireBOM);
                if (value)
                {
                    tableTypes.Insert(idxAll + 1, tableTypeFabric);
                    tableTypes.Insert(idxAll + 2, tableTypeEric);
                }
                else
                {
                    tableTypes.Insert(idxAll + 1, tableTypeEric);
                    tableTypes.Insert(idxAll + 2, tableTypeFabric);
                }
            }
        }

        /// <summary>
        /// Null when the config or its Table section is missing. The BOM properties and helpers
        /// modify the returned collection and its items in place.
        /// </summary>
        private Collection<IsoTableType> GetTableTypes()
        {
            if (IsoConfigDef == null) return null;
            if (IsoConfigDef.Table == null) return null;
            return IsoConfigDef.Table.TableTypes;
        }

        /// <summary>
        /// Get the BOM item, only one item for that type should exist.
        /// </summary>
        /// <param name="type">The item type.</param>
        /// <returns>null if not found.</returns>
        private IsoTableType GetBOMItem(TableSectionType type)
        {
            // Skips null entries and requires the scheme name "BOM" ignoring case; the first match
            // is returned.
            var tableTypes = GetTableTypes();
            if (tableTypes is not { Count: > 0 })
            {
                return null;
            }
            return tableTypes.FirstOrDefault(e => e != null && string.Compare(e.SchemeName, "BOM", StringComparison.OrdinalIgnoreCase) == 0 && e.TableSectionType == type);
        }

        /// <summary>
        /// Uses the same matching as GetBOMItem and returns -1 when the collection is missing,
        /// empty or has no match.
        /// </summary>
        private int GetBOMItemIndex(TableSectionType type)
        {
            var tableTypes = GetTableTypes();
            if (tableTypes is not { Count: > 0 })
            {
                return -1;
            }            
            int index = -1;
            foreach (var itemType in tableTypes)
            {
                if (itemType == null || string.Compare(itemType.SchemeName, "BOM", StringComparison.OrdinalIgnoreCase) != 0) continue;

                if (itemType.TableSectionType != type) continue;

                // IndexOf gives the position in the full list, counting non-BOM and null entries,
                // so the result can be passed directly to Insert and RemoveAt.
                index = tableTypes.IndexOf(itemType);
                break;
            }

            return index;
        }

        /// <summary>
        /// Adds the given group to every composite aggregated list whose index name equals
        /// ComponentScheme_PartNumber ignoring case, creating the Groups collection when it is
        /// null. A null group config does nothing.
        /// </summary>
        public void AddInstrumentGroup(IsoGeneralDataListConfig groupConfig)
        {
            if (groupConfig == null) return;

            var aggregatedLists = IsoConfigDef.Data.AggregatedLists;
            if (aggregatedLists is not { Count: > 0 })
            {
                return;
            }

            foreach (var item in aggregatedLists)
            {
                if (item is not IsoCompositeDataListConfig config) continue;

                var indexConfig = config.Index;
                if (indexConfig == null) continue;

                if (string.IsNullOrEmpty(indexConfig.Name)) continue;

                if (string.Compare(indexConfig.Name, ComponentScheme_PartNumber,
                        StringComparison.OrdinalIgnoreCase) != 0) continue;

                var groups = config.Groups;
                groups ??= config.Groups = new Collection<IsoGeneralDataListConfig>();

                // The duplicate check compares names with ordinal, case-sensitive equality, unlike
                // the case-insensitive match on the index name above.
                if (!groups.Select(c => c.Name).Contains(groupConfig.Name))
                    groups.Add(groupConfig);
            }
        }

        /// <summary>
        /// Works on the same part-number composite lists as AddInstrumentGroup and removes groups
        /// named "Instruments" ignoring case; lists with no Groups collection are skipped.
        /// </summary>
        public void RemoveInstrumentGroup()
        {
            var aggregatedLists = IsoConfigDef.Data.AggregatedLists;
            if (aggregatedLists is not { Count: > 0 })
            {
                return;
            }

            foreach (var item in aggregatedLists)
            {
                if (item is not IsoCompositeDataListConfig config) continue;

                var indexConfig = config.Index;
                if (indexConfig == null) continue;

                if (string.IsNullOrEmpty(indexConfig.Name)) continue;

                if (string.Compare(indexConfig.Name, ComponentScheme_PartNumber,
                        StringComparison.OrdinalIgnoreCase) != 0) continue;

                var groups = config.Groups;
                if (groups == null) continue;

                // groups and config.Groups are the same collection, so Count is read again on each
                // pass as items are removed.
                for (int j = 0; j < groups.Count(); j++)
                {
                    var igroup = groups[j];
                    if (string.Compare(igroup.Name, "Instruments", StringComparison.OrdinalIgnoreCase) == 0)
                        config.Groups.Remove(igroup);
                }
            }
        }
        /// <summary>
        /// Replaces every column scheme of the template found for this table type and layout with
        /// one scheme per entry in datas. It returns without touching the config when datas is
        /// empty or no scheme or template is found. Alignment and style from the previous write
        /// survive only through the infos passed in.
        /// </summary>
        public void WriteTableColumns(Autodesk.ProcessPower.Iso.Data.TableType type, LayoutOption option, Collection<ColumnSchemeData> datas, Collection<RecordedIsoColumnInfo> infos)
        {
            if (datas is not { Count: > 0 })
            {
                return;
            }
          
            var tableSchemas = GetTableSchemas();
            if (tableSchemas is not { Count: > 0 })
            {
                return;
            }
           
            TableScheme tableSchema = null;

            tableSchema = GetTableSchema(tableSchemas, type);
            if (tableSchema == null) return;

            var isoTableTemplate = GetTableTemplate(tableSchema, option);
            
            if (isoTableTemplate == null) return;

            var columnSchemas = isoTableTemplate.ColumnSchemes; // This the cache containing all
            columnSchemas ??= isoTableTemplate.ColumnSchemes = new Collection<IsoColumnScheme>();
            
            // Existing schemes are discarded here; anything not rebuilt from datas is lost.
            if (columnSchemas.Count > 0)
                columnSchemas.Clear();

            IsoColumnScheme newColumnSchema = null; // Cache of writing schema
            IsoColumnGroup newColumnGroup = null;
            foreach ( var data in datas)
            {
                newColumnSchema = new IsoColumnScheme();
                newColumnGroup = new IsoColumnGroup {Name = data.GroupName };
                // The "ShowColumn" group becomes the default scheme with a null group name,
                // matching the default lookup in GetColumnSchema(template, null).
                if (string.Compare(data.GroupName, "ShowColumn", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    newColumnGroup.Name = null;
                    newColumnSchema.Default = true;
                }
                else newColumnSchema.Default = false;

                newColumnSchema.Groups.Add(newColumnGroup);

                var dgvColumns = data.Columns; // The DataGridViewColumn in UI
                // The continue skips the Add at the end of the loop, so a group with no columns
                // produces no scheme at all.
                if (dgvColumns is not { Count: > 0 })
                {
                    continue;
                }
                
                // Widths are shared in proportion to trimmed header lengths. Example: headers
                // "Qty" (3) and "Description" (11) sum to 14, giving ratios 3/14 ≈ 0.214 and 11/14
                // ≈ 0.786, which CreateIsoTableColumn multiplies by ColumnWidthBase.
                var sumLength = GetSummaryLengthOfColumns(dgvColumns);
                foreach (var dgvColumn in dgvColumns)
                {
                    var ratio = GetColumnWidthRatio(dgvColumn, sumLength);
                    // Columns with blank headers get a ratio of 0 and are left out of the scheme.
                    if (ratio == 0.0) continue;

                    // Passes the group name from the UI data, so "ShowColumn" columns are matched
                    // under that name even though the written group name was set to null.
                    var oldColumnInfo = GetRecordedInfo(type, option, data.GroupName, dgvColumn.HeaderText, infos); // The column info written in the last time
                    var column = CreateIsoTableColumn(dgvColumn, ratio, oldColumnInfo);
                    newColumnSchema.Columns.Add(column);
                }

                columnSchemas.Add(newColumnSchema);
            }
        }


        /// <summary>
        /// Collects mapping names that contain a dot, taking HeaderRefName or falling back to
        /// HeaderName. Example: "$PID_LINE.DESC" is returned and "Size" is not. Returns null when
        /// there is no scheme or no mappings, and an empty collection when none of the names has a
        /// dot.
        /// </summary>
        public StringCollection GetUserAddedNewColumnsFromColumnMappings(Autodesk.ProcessPower.Iso.Data.TableType type)
        {
            var tableSchemas = GetTableSchemas();
            if (tableSchemas is not { Count: > 0 })
            {
                return null;
            }

            TableScheme tableSchema = null;

            tableSchema = GetTableSchema(tableSchemas, type);
            if (tableSchema == null) return null;

            var columnMappings = tableSchema.ColumnMappings;
            if (columnMappings is not { Count: > 0 })
            {
                return null;
            }

            var usercreatedColumns = new StringCollection();
            foreach (var columnMapping in columnMappings)
            {
                var propRefName = columnMapping.HeaderRefName;
                if (string.IsNullOrEmpty(propRefName))
                {
                    propRefName = columnMapping.HeaderName;
                }

                if (string.IsNullOrEmpty(propRefName)) continue;
                if (!propRefName.Contains(".")) continue;

                usercreatedColumns.Add(propRefName);
            }

            return usercreatedColumns;
        }

        public void WriteCurrentBOMTemplateType(string templateName)
        {
            var tableSchemas = GetTableSchemas();
            if (tableSchemas is not { Count: > 0 })
            {
                return;
            }
           
            TableScheme tableSchema = null;

            // Always writes to the ShopBOM scheme, whatever table the caller is editing.
            tableSchema = GetTableSchema(tableSchemas, Autodesk.ProcessPower.Iso.Data.TableType.ShopBOM);

            if (tableSchema == null) return;

            tableSchema.TemplateName = templateName;
        }

        /// <summary>
        /// Get the short name from a fullname.
        /// If input string contains '.', return the string after '.' as the short name.
        /// For example:
        ///     $PID_LINE.DESC (%), after parse, will return DESC /
        /// </summary>
        /// <param name="headerRefName">The fullname</param>
        /// <returns>The short name</returns>
        public string ParsePropertyName(string headerRefName)
        {
            if (string.IsNullOrEmpty(headerRefName)) return string.Empty;

            // Names without a dot come back unchanged, and their "(%)" is not replaced.
            if (!headerRefName.Contains(".")) return headerRefName;

            var index = headerRefName.LastIndexOf('.');
            // Takes the text after the last dot, or an empty string when the dot is the final
            // character. Example: "A.B.QTY(%)" yields "QTY/".
            var headerName = (index != (headerRefName.Length - 1))?headerRefName.Substring(index + 1):string.Empty;

            return headerName.Replace("(%)", "/");
        }

        /// <summary>
        /// Adds mappings to the type's scheme and keeps all existing ones. A column is mapped only
        /// when its Tag is a non-empty string and no mapping already carries its header text as a
        /// label.
        /// </summary>
        public void WriteColumnMappings(Autodesk.ProcessPower.Iso.Data.TableType type, Collection<ColumnSchemeData> datas)
        {
            if (datas is not { Count: > 0 })
            {
                return;
            }

            var tableSchemas = GetTableSchemas();
            if (tableSchemas is not { Count: > 0 })
            {
                return;
            }

            TableScheme tableSchema = null;

            tableSchema = GetTableSchema(tableSchemas, type);
            if (tableSchema == null) return;

            var columnMappings = tableSchema.ColumnMappings;
            columnMappings ??= tableSchema.ColumnMappings = new Collection<IsoColumnMapping>();
            
            IsoColumnMapping mappingCache = null;
            foreach (var schemaData in datas)
            {
                var dgvColumns = schemaData.Columns;
                if (dgvColumns is not { Count: > 0 })
                {
                    continue;
                }                
                foreach ( var dgvColumn in dgvColumns)
                {
                    var propRefName = dgvColumn.Tag as string;
                    if (string.IsNullOrEmpty(propRefName)) continue;

                    // The check runs against the growing collection, so a header repeated across
                    // groups in datas is mapped only once; the label comparison ignores case.
                    if (DoesMappingExist(columnMappings, dgvColumn.HeaderText)) continue;

                    // The stored header name is the short form from ParsePropertyName, the label
                    // is the grid header text, and HeaderRefNameSpecified marks the reference name
                    // as set.
                    mappingCache = new IsoColumnMapping
                    {
                        HeaderRefName = propRefName,
                        HeaderRefNameSpecified = true,
                        HeaderName = ParsePropertyName(propRefName),
                        Label = dgvColumn.HeaderText                        
                    };
                    columnMappings.Add(mappingCache);
                }
            }
        }

        /// <summary>
        /// False for a null or empty collection; otherwise true on the first label equal to the
        /// given one, ignoring case.
        /// </summary>
        private bool DoesMappingExist( Collection<IsoColumnMapping> columnMappings, string label)
        {
            if (columnMappings is not { Count: > 0 })
            {
                return false;
            }

            var doesExist = false;
            foreach (var item in columnMappings)
            {
                if (string.Compare(item.Label, label, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    doesExist = true;
                    break;
                }
            }

            return doesExist;
        }

        /// <summary>
        /// Counts only trimmed, non-empty headers, using the same rule as GetColumnWidthRatio, so
        /// the ratios of the columns kept add up to 1.
        /// </summary>
        private int GetSummaryLengthOfColumns(Collection<DataGridViewCheckBoxColumn> dgvColumns)
        {
            var result = 0;
            var header = string.Empty;
            foreach (var column in dgvColumns)
            {
                header = column.HeaderText.Trim();
                if (!string.IsNullOrEmpty(header))
                    result += header.Length;
            }
            return result;
        }

        private double GetColumnWidthRatio(DataGridViewCheckBoxColumn dgvColumn, int sumLength)
        {
            // A zero sum means every header is blank; returning 0 here avoids a division by zero.
            if (sumLength == 0) return 0.0;

            var header = dgvColumn.HeaderText.Trim();
            if (string.IsNullOrEmpty(header)) return 0.0;

            return header.Length / (double)sumLength;
        }

        private IsoTableColumn CreateIsoTableColumn( DataGridViewCheckBoxColumn column, double widthRatio, RecordedIsoColumnInfo oldColumnInfo)
        {
            // Relative width is ColumnWidthBase scaled by the ratio, and the header text serves as
            // both the display name and the label.
            var result = new IsoTableColumn
            {
                HeaderDisplayName = column.HeaderText,
                RelativeWidth = ColumnWidthBase * widthRatio,
                Label = column.HeaderText // Label is kept unique. Using HeaderName or CommonColumnName may cause duplicated Label, which is bad for Aggregatelist from Color Coding.
            };

            // Recorded info wins. Its alignment and style are copied together with their Specified
            // flags, so a setting recorded as unspecified stays unspecified.
            if (oldColumnInfo != null)
            {
                var alignment = oldColumnInfo.Alignment;
                var styleName = oldColumnInfo.StyleName;

                result.Alignment = alignment;
                result.AlignmentSpecified = oldColumnInfo.AlignmentSpecified;
                result.StyleName = styleName;
                result.StyleNameSpecified = oldColumnInfo.StyleNameSpecified;
            }
            else
            {
                // Without recorded info, only a column tagged "Description" (any case) gets an
                // alignment; all other columns leave it unset.
                var tag = column.Tag; // For the 2d checkbox columns, the tag is the property ref name now
                if (tag != null && string.Compare(tag as string, "Description", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Alignment is stored as the enum member's name, here "MiddleLeft", not as its
                    // numeric value.
                    result.Alignment = Enum.GetName(typeof(Autodesk.AutoCAD.DatabaseServices.CellAlignment), Autodesk.AutoCAD.DatabaseServices.CellAlignment.MiddleLeft);
                    result.AlignmentSpecified = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first non-null info whose table type, layout, group name and header name all
        /// match, with names compared ignoring case; null otherwise. A null group name matches only
        /// an info whose group name is also null.
        /// </summary>
        private RecordedIsoColumnInfo GetRecordedInfo(Autodesk.ProcessPower.Iso.Data.TableType type, LayoutOption option, string groupName, string headerText, Collection<RecordedIsoColumnInfo> infos)
        {
            if (infos is not { Count: > 0 })
            {
                return null;
            }

            foreach (var item in infos)
            {
                if (item == null) continue;
                if (item.TableType != type) continue;
                if (item.TableLayout != option) continue;
                if ( string.Compare(groupName, item.GroupName, StringComparison.OrdinalIgnoreCase) != 0) continue;
                if (string.Compare(headerText, item.ColumnHeaderName, StringComparison.OrdinalIgnoreCase) != 0) continue;

                return item;
            }
            return null;
        }

        /// <summary>
        /// The m_strTitleBlockSymbol field is updated only when the config and title block exist;
        /// otherwise both stay unchanged.
        /// </summary>
        public void SetTitleBlockSymbol(string strTitleBlockSymbol)
        {
            if (IsoConfigDef == null) return;
            var titleBlockConfig = IsoConfigDef.TitleBlock;
            if (titleBlockConfig == null) return;

            titleBlockConfig.Symbol = strTitleBlockSymbol;
            m_strTitleBlockSymbol = strTitleBlockSymbol;
        }

        /// <summary>
        /// Rebuilds the user-defined title block attributes. Every attribute whose key starts with
        /// "Attribute" is removed, then one attribute is appended for each entry in
        /// Commands.AttributeList. When that list is empty, the removal still happens and nothing
        /// is added.
        /// </summary>
        public void WriteAttributes()
        {
            if (IsoConfigDef == null) return;
            var titleBlockConfig = IsoConfigDef.TitleBlock;
            if (titleBlockConfig == null) return;

            var attributes = titleBlockConfig.Attributes;
            attributes ??= titleBlockConfig.Attributes = new Collection<IsoTitleBlockAttribute>();
            
            // The user-defined attributes are collected into a separate collection first, so the
            // removals below do not change the collection being enumerated.
            var userDefinedAttributes = GetUserDefinedATRs(attributes);
            if ( userDefinedAttributes is { Count: > 0 })
            {
                foreach (var attribute in userDefinedAttributes)
                {
                    attributes.Remove(attribute);
                }
            }

            var atrsFormManager = Commands.AttributeList;
            if (atrsFormManager is not { Count: > 0 })
            {
                return;
            }

            IsoTitleBlockAttribute cacheAtr = null;
            foreach (var atrItem in atrsFormManager)
            {
                cacheAtr = new IsoTitleBlockAttribute
                {
                    Key = atrItem.Attribute,
                    Tag = atrItem.DisplayName
                };
                
                IsoTitleBlockAttribute atrExisted = null;
                // An existing attribute with the same tag, ignoring case, is replaced, which can
                // also drop a predefined attribute that shares the display name. Only the first
                // such match is removed, and the new attribute goes to the end.
                if (DoesAtrExist(cacheAtr.Tag, attributes, out atrExisted))
                {
                    attributes.Remove(atrExisted);
                }

                attributes.Add(cacheAtr);
            }            
        }

        /// <summary>
        /// Returns the complement of GetUserDefinedATRs: attributes whose key does not start with
        /// "Attribute". Returns null when the config, title block or attribute collection is
        /// missing.
        /// </summary>
        public Collection<IsoTitleBlockAttribute> GetPredefinedAttributes()
        {
            if (IsoConfigDef == null) return null;
            var titleBlockConfig = IsoConfigDef.TitleBlock;
            if (titleBlockConfig == null) return null;

            var attributes = titleBlockConfig.Attributes;
            if (attributes == null) return null;

            var predefinedAttributes = new Collection<IsoTitleBlockAttribute>();
            foreach (var attribute in attributes)
            {
                if (!attribute.Key.StartsWith("Attribute", StringComparison.Ordinal))
                {
                    predefinedAttributes.Add(attribute);
                }
            }

            return predefinedAttributes;
        }

        /// <summary>
        /// True only when one attribute matches both the key and the tag, each compared ignoring
        /// case.
        /// </summary>
        private bool DoesAtrExist(string key, string tag, Collection<IsoTitleBlockAttribute> attributes)
        {
            foreach (var atrItem in attributes)
            {
                if ( string.Compare(atrItem.Key, key, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (string.Compare(atrItem.Tag, tag, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sets existedAtr to the first attribute whose tag matches ignoring case, and to null when
        /// none does.
        /// </summary>
        private bool DoesAtrExist(string tag, Collection<IsoTitleBlockAttribute> attributes, out IsoTitleBlockAttribute existedAtr)
        {
            existedAtr = null;
            foreach (var atrItem in attributes)
            {
                if (string.Compare(atrItem.Tag, tag, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    existedAtr = atrItem;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The prefix test is ordinal and case-sensitive: "Attribute1" counts as user-defined and
        /// "attribute1" does not. Returns null rather than an empty collection for missing or empty
        /// input.
        /// </summary>
        private Collection<IsoTitleBlockAttribute> GetUserDefinedATRs(Collection<IsoTitleBlockAttribute> attributes)
        {
            if (attributes is not { Count: > 0 })
            {
                return null;
            }

            var userDefinedAttributes = new Collection<IsoTitleBlockAttribute>();
            foreach (var attribute in attributes)
            {
                if (attribute.Key.StartsWith("Attribute", StringComparison.Ordinal))
                {
                    userDefinedAttributes.Add(attribute);
                }
            }

            return userDefinedAttributes;
        }

        public string DWTTemplate
        {
            get
            {
                // Falls back to DEFAULT_DWTTEMPLATE when the config, its Files section or the
                // stored template name is missing or empty.
                if ((IsoConfigDef == null) || (IsoConfigDef.Files == null) || string.IsNullOrEmpty(IsoConfigDef.Files.DrawingTemplate))
                {
                    return DEFAULT_DWTTEMPLATE;
                }
                else
                {
                    return IsoConfigDef.Files.DrawingTemplate;
                }
            }
            set
            {
                // Null or empty values are ignored, so the template cannot be cleared through this
                // setter; the getter's fallback covers that case.
                if ((IsoConfigDef == null) || (IsoConfigDef.Files == null) || string.IsNullOrEmpty(value))
                {
                    return;
                }
                IsoConfigDef.Files.DrawingTemplate = value;
            }
        }
        /// <summary>
        /// Returns the elbow representation's enum name, or ELBOWBENDDISPLAY_ROUND when any part of
        /// the theme chain is missing.
        /// </summary>
        private string GetElbowDisplay()
        {
            if (IsoConfigDef == null) return ELBOWBENDDISPLAY_ROUND;
            var theme = IsoConfigDef.DefaultTheme;
            if (theme == null) return ELBOWBENDDISPLAY_ROUND;
            if (theme.BendElbow == null) return ELBOWBENDDISPLAY_ROUND;
            return theme.BendElbow.Elbow.ToString();
        }

        /// <summary>
        /// Same fallback as GetElbowDisplay, but it reads the bend representation.
        /// </summary>
        private string GetBendDisplay()
        {
            if (IsoConfigDef == null) return ELBOWBENDDISPLAY_ROUND;
            var theme = IsoConfigDef.DefaultTheme;
            if (theme == null) return ELBOWBENDDISPLAY_ROUND;
            if (theme.BendElbow == null) return ELBOWBENDDISPLAY_ROUND;
            return theme.BendElbow.Bend.ToString();
        }

        private void SetElbowDisplay(string value)
        {
            if (IsoConfigDef == null) return;
            var theme = IsoConfigDef.DefaultTheme;
            if (theme == null) return;
            if (theme.BendElbow == null) return;

            // The style is marked modified whenever the theme chain exists, even if the value is
            // unchanged.
            if (IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;
            
            // Exact, case-sensitive string equality: only ELBOWBENDDISPLAY_ROUND selects Round,
            // and any other string, including null, selects Simple.
            if (value == ELBOWBENDDISPLAY_ROUND)
            {
                theme.BendElbow.Elbow = BendElbowRepresentation.Round;
            }
            else theme.BendElbow.Elbow = BendElbowRepresentation.Simple;
        }
    }
}
