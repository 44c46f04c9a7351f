/*
 * Shows one class or relationship type from a project comparison as a read-only grid of property
 * rows, and links those rows to the comparison's conflict sources. The constructor reads the class
 * definition from the source project's database, or from the target project when the class has no
 * conflict. It builds one TableRow for each shown column, table attribute or role type, and hooks
 * each row to its conflict source. InitializeColumnValues then records which grid columns have
 * content or conflicts, and the column-generation handler uses that set and the part name to hide
 * the rest. The selection handlers turn the selected rows or cells into conflict-source lists
 * through FindCellConflicts and pass them to Conflict.CurrentSelection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.PnP3dProjectManager.dialogs;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using ppPropControls = Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for ClassControl.xaml
    /// </summary>
    public partial class ClassControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The owning classes view; its MainWindow supplies both projects and its PartName picks
        /// the project part and switches part-specific rows and columns.
        /// </summary>
        internal ClassesControl ParentControl { get; set; }
        /// <summary>
        /// Conflict record for the class being shown; its Columns, Attributes, Type and
        /// CurrentSelection drive both row building and selection reporting.
        /// </summary>
        internal ClassesControl.TableConflictSource Conflict { get; set; }
        /// <summary>
        /// Set only when Conflict.Name matches a relationship type rather than a table; the grid
        /// then shows just the Name column.
        /// </summary>
        public bool Relationship { get; set; }
        /// <summary>
        /// Filled once in the constructor before InitializeComponent, and not rebuilt later.
        /// </summary>
        public List<ClassControl.TableRow> TableRows { get; set; } = new List<ClassControl.TableRow>();
        /// <summary>
        /// Used as a set of grid column names allowed to appear; only the key matters, since every
        /// value stored is true.
        /// </summary>
        private Dictionary<String, bool> VisibleColumns = new Dictionary<string, bool>();

        /// <summary>
        /// The whole load is wrapped in a catch-all, so if a lookup throws, the rows gathered
        /// before the exception are kept and the control is still built and bound.
        /// </summary>
        public ClassControl(ClassesControl parent, ClassesControl.TableConflictSource c)
        {
            ParentControl = parent;
            Conflict = c;

            try
            {
                // The project part is chosen by the parent's PartName, such as "PnId" or "Piping".
                Project p = ParentControl.MainWindow.SourceProject.ProjectParts[ParentControl.PartName];
                PnPDatabase db = p.DataLinksManager.GetPnPDatabase();
                PnPTable t = null;
                // The source project is tried first; the target project is searched only when the
                // class has no conflict (ConflictType.None).
                if (db.Tables.Contains(Conflict.Name))
                {
                    t = db.Tables[Conflict.Name];
                }
                else if (c.Type == ConflictType.None)
                {
                    Project p2 = ParentControl.MainWindow.TargetProject.ProjectParts[ParentControl.PartName];
                    PnPDatabase db2 = p2.DataLinksManager.GetPnPDatabase();
                    if (db2.Tables.Contains(Conflict.Name))
                    {
                        t = db2.Tables[Conflict.Name];
                        // p and db are switched along with t so the acquisition lookups below read
                        // from the same project as the table.
                        p = p2;
                        db = db2;
                    }
                }

                if (t != null)
                {
                    // AllColumns is used so inherited columns are listed as well as the class's
                    // own.
                    foreach (PnPColumn col in t.AllColumns)
                    {
                        ClassesControl.TableConflictSource ccs = null;
                        // Looks for this column's conflict record; a match that is already fixed
                        // ends the search with ccs still null, so the row is then treated as
                        // having no conflict.
                        foreach (ClassesControl.TableConflictSource cc in Conflict.Columns)
                        {
                            if (cc.Name == col.Name)
                            {
                                //There should only be one source, skip if this is it and it's fixed
                                if (cc._conflict.Fixed)
                                    break;

                                ccs = cc;
                                break;
                            }
                        }

                        // For a class with no conflict, only columns with an open conflict get a
                        // row; for a changed class, every non-system column gets a row, with or
                        // without a conflict.
                        if (ccs == null && (Conflict.Type == ConflictType.None || col.IsSystem))
                            continue;

                        StringCollection sc = t.GetColumnAttributeNames(col.Name);
                        // The case-insensitive comparer lets the mixed-case "isHiddenInAreaView"
                        // lookup below match however the stored attribute name is cased.
                        Dictionary<string, string> attrs = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                        foreach (string s in sc)
                        {
                            attrs[s] = t.GetColumnAttribute(col.Name, s);
                        }

                        // A missing attribute gives an empty string, which InitializeColumnValues
                        // treats as no content.
                        string description = attrs.ContainsKey("DESCRIPTION") ? attrs["DESCRIPTION"] : string.Empty;
                        string displayName = attrs.ContainsKey("DISPLAYNAME") ? attrs["DISPLAYNAME"] : string.Empty;
                        string defaultValue = attrs.ContainsKey("VALUE") ? attrs["VALUE"] : string.Empty;
                        bool bReadOnly = col.IsReadOnly;

                        // The attribute overrides the column's own read-only flag only when it
                        // parses as a boolean; for example "True" gives true, while "yes" fails
                        // TryParse and leaves col.IsReadOnly in place.
                        if (attrs.ContainsKey("ISREADONLY") && Boolean.TryParse(attrs["ISREADONLY"], out bool isReadOnly))
                            bReadOnly = isReadOnly;

                        bool bVisible = true;
                        if (attrs.ContainsKey("ISHIDDEN") && Boolean.TryParse(attrs["ISHIDDEN"], out bool isHidden))
                            bVisible = !isHidden;

                        bool bAreaVisible = true;
                        if (attrs.ContainsKey("isHiddenInAreaView") && Boolean.TryParse(attrs["isHiddenInAreaView"], out bool isHiddenInAreaView))
                            bAreaVisible = !isHiddenInAreaView;

                        // Fallback type label when there is no TYPE attribute; a CLR name such as
                        // "System.String" loses its 7-character "System." prefix and becomes
                        // "String".
                        string type = col.ColumnType.ToString();
                        if (type.StartsWith("System.", StringComparison.Ordinal))
                            type= type.Remove(0, 7);
                        string listName = string.Empty;
                        // A TYPE attribute replaces the CLR type with a localized label; integer,
                        // double and unit-number types all show as the same number label, and any
                        // unrecognized type name shows as a string.
                        if (attrs.ContainsKey("TYPE"))
                        {
                            string typeName = attrs["TYPE"];
                            if (String.Compare(typeName, "PnPStringType", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                type = LocalResources.IDS_PROP_STR;
                            }
                            else if (String.Compare(typeName, "PnPPickListType", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                type = LocalResources.IDS_PROP_LIST;
                                // A pick list whose PICKLISTTYPE equals Project.PicklistSymbol is
                                // labelled as a symbol list instead of a plain list.
                                if (attrs.ContainsKey("PICKLISTTYPE") && String.Compare(attrs["PICKLISTTYPE"], Project.PicklistSymbol, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    type = LocalResources.IDS_PROP_SYMLIST;
                                }
                                if (attrs.ContainsKey("PICKLISTNAME"))
                                {
                                    listName = attrs["PICKLISTNAME"];
                                }
                            }
                            else if (String.Compare(typeName, "PnPUnitEnum", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                type = LocalResources.IDS_PROP_ENUM;
                            }
                            else if (String.Compare(typeName, "PnPNumberUnitType", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                type = LocalResources.IDS_PROP_NUM;
                            }
                            else if (String.Compare(typeName, "PnPIntType", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                type = LocalResources.IDS_PROP_NUM;
                            }
                            else if (String.Compare(typeName, "PnPBooleanType", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                type = LocalResources.IDS_PROP_BOOL;
                            }
                            else if (String.Compare(typeName, "PnPDoubleType", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                type = LocalResources.IDS_PROP_NUM;
                            }
                            else
                            {
                                type = LocalResources.IDS_PROP_STR;
                            }
                        }
                        // Expression columns are labelled calculated, overriding any label above,
                        // unless the expression is one of the two callback markers.
                        if (col.IsExpression && col.Expression != PnPColumn.Callback && col.Expression != PnPColumn.ReadWriteCallback)
                        {
                            type = LocalResources.IDS_PROP_CALCULATED;
                        }

                        string acquisition = string.Empty;
                        string srcAcq = string.Empty;
                        // Walks from this table up through its base tables and stops at the first
                        // one with an acquisition definition for this column, so a definition on a
                        // derived class wins over one on its base.
                        if (p.IsAcquisitionProperty(t.Name, col.Name))
                        {
                            for (PnPTable tacq = t; tacq != null; tacq= tacq.BaseTable)
                            {
                                Autodesk.ProcessPower.ProjectManager.Acquisition.PnPAcquisitionDefinition ppad =
                                    p.GetAcquisitionDefinition(new Autodesk.ProcessPower.ProjectManager.Acquisition.PnPObjectProperty(tacq.Name, col.Name));
                                if (ppad == null)
                                    continue;
                                acquisition = ppad.SourceProperty.ToString();
                                srcAcq = acquisition;
                                // Outside P&ID projects the raw source property text is shown;
                                // P&ID projects show it translated to its display name.
                                if (!(p is PnIdProject))
                                    break;

                                //translate acquisition for p&id.
                                srcAcq = Autodesk.ProcessPower.PersistentObjects.Piping.Utils.GetAcqDisplayName(acquisition, p.OwnerPlantProject);
                                break;
                            }
                        }

                        // ObjectViewVisible is filled from the same ISHIDDEN value as Visible;
                        // AreaViewVisible comes from its own attribute.
                        ClassControl.TableRow row = new ClassControl.TableRow
                        {
                            Parent = this,
                            Name = col.Name,
                            Description = description,
                            DisplayName = displayName,
                            DefaultValue = defaultValue,
                            Type = type,
                            ListName = listName,
                            Acquisition = srcAcq,
                            ReadOnly = bReadOnly ? LocalResources.IDS_PROJECT_COMPARE_YES : LocalResources.IDS_PROJECT_COMPARE_NO,
                            Visible = bVisible ? LocalResources.IDS_PROJECT_COMPARE_YES : LocalResources.IDS_PROJECT_COMPARE_NO,
                            AreaViewVisible = bAreaVisible ? LocalResources.IDS_PROJECT_COMPARE_YES : LocalResources.IDS_PROJECT_COMPARE_NO,
                            ObjectViewVisible = bVisible ? LocalResources.IDS_PROJECT_COMPARE_YES : LocalResources.IDS_PROJECT_COMPARE_NO,
                            ColumnConflict = ccs,
                        };

                        // Lets the row raise a change for Accepted whenever its conflict source
                        // reports an accept change, so the grid can refresh that row.
                        if (ccs != null)
                            ccs.PropertyChanged += row.Base_PropertyChanged;

                        TableRows.Add(row);
                    }

                    // Adds rows for class-level attribute conflicts; only recognized attribute
                    // names get a row, and three of them (BitwiseFlagValue, GraphicalStyleName,
                    // HasFlowDirection) only in the "PnId" part.
                    foreach (ClassesControl.TableConflictSource ccs in Conflict.Attributes)
                    {
                        string type = null;
                        string attrName = ccs.Name;
                        // A null table attribute value is turned into an empty string when the row
                        // is built.
                        string defaultValue = t.GetTableAttributeValue(attrName);

                        if (String.Compare(attrName, "AnnotationStyleName", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            type = LocalResources.IDS_PROP_ANNOT;
                        } 
                        else if (String.Compare(attrName, "BitwiseFlagValue", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // In P&ID the flag attribute is shown under the localized
                            // supported-standards name instead of its raw name.
                            if (ParentControl.PartName == "PnId")
                            {
                                type = LocalResources.IDS_PROP_FLAG;
                                attrName = LocalResources.IDS_SupportedStandards;
                            }
                        } 
                        else if (String.Compare(attrName, "DisplayName", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            type = LocalResources.IDS_PROP_STR;
                        } 
                        else if (String.Compare(attrName, "GraphicalStyleName", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (ParentControl.PartName == "PnId")
                            {
                                type = LocalResources.IDS_PROP_GRAPH;
                            }
                        } 
                        else if (String.Compare(attrName, "HasFlowDirection", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (ParentControl.PartName == "PnId")
                            {
                                type = LocalResources.IDS_PROP_BOOL;
                            }
                        } 
                        else if (String.Compare(attrName, "TagFormatName", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            type = LocalResources.IDS_PROP_TAG;
                        }
                        // type stays null for unrecognized names and for the P&ID-only names in
                        // other parts, and those attributes get no row.
                        if (type != null)
                        {
                            TableRow row = new TableRow
                            {
                                Parent = this,
                                Name = attrName,
                                DefaultValue = defaultValue == null ? string.Empty : defaultValue,
                                Type = type,
                                ColumnConflict = ccs,
                            };
                            // Every row from this loop has a conflict source, so each is
                            // subscribed for accept changes.
                            ccs.PropertyChanged += row.Base_PropertyChanged;
                            TableRows.Add(row);
                        }
                    }

                    // For a changed class, the remaining table attributes are shown for reference
                    // as rows with no conflict, which makes them unselectable for resolution.
                    if (Conflict.Type != ConflictType.None)
                    {
                        StringCollection sc = t.GetTableAttributeNames();
                        foreach (string attrName in sc)
                        {
                            // Skips any attribute named in the conflict list, case-insensitively,
                            // whether or not the previous loop produced a row for it.
                            ClassesControl.TableConflictSource cf = Conflict.Attributes.FirstOrDefault(x => String.Compare(x.Name, attrName, StringComparison.OrdinalIgnoreCase) == 0);
                            if (cf != null)
                                continue;

                            // Unlike the loop above, recognition here goes by the attribute's
                            // stored type, not its name.
                            string type = t.GetTableAttributeType(attrName);
                            string defaultValue = t.GetTableAttributeValue(attrName);
                            string attrDispName = null;
                            // attrDispName stays null for unrecognized types and for P&ID-only
                            // types in other parts, and such attributes are skipped.
                            if (String.Compare(type, "PnPAnnotation", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                type = LocalResources.IDS_PROP_ANNOT;
                                attrDispName = attrName;
                            } 
                            else if (String.Compare(type, "PnPGraphical", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                if (ParentControl.PartName == "PnId")
                                {
                                    type = LocalResources.IDS_PROP_GRAPH;
                                    attrDispName = attrName;
                                }
                            } 
                            else if (String.Compare(type, "PnPTagFormat", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                type = LocalResources.IDS_PROP_TAG;
                                attrDispName = attrName;
                            } 
                            else if (String.Compare(type, "PnPClassDisplayName", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                type = LocalResources.IDS_PROP_STR;
                                attrDispName = attrName;
                            } 
                            else if (String.Compare(type, "PnPClassFlagType", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                if (ParentControl.PartName == "PnId")
                                {
                                    type = LocalResources.IDS_PROP_FLAG;
                                    // The flag attribute takes the same localized
                                    // supported-standards name as in the conflict loop.
                                    attrDispName = LocalResources.IDS_SupportedStandards;
                                }
                            }
                            else if (String.Compare(type, "PnPClassBooleanType", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                if (ParentControl.PartName == "PnId")
                                {
                                    type = LocalResources.IDS_PROP_BOOL;
                                    attrDispName = attrName;
                                }
                            }

                            if (attrDispName != null)
                            {
                                TableRow row = new TableRow
                                {
                                    Parent = this,
                                    Name = attrDispName,
                                    DefaultValue = defaultValue,
                                    Type = type,
                                };
                                TableRows.Add(row);
                            }
                        }
                    }
                }
                else if (db.RelationshipTypes.Contains(Conflict.Name))
                {
                    // Relationship types only list their role type names; no other property
                    // columns are filled.
                    Relationship = true;
                    RelTypeRoleTypeCollection rtrtc = db.RelationshipTypes[Conflict.Name].RoleTypes;
                    
                    foreach (PnPRoleType prt in rtrtc)
                    {
                        TableRow row = new TableRow
                        {
                            Parent = this,
                            Name = prt.Name,
                        };

                        TableRows.Add(row);
                    }
                }
            }
            catch { }
            // Runs after the rows are built, and DataContext is set to this control so the
            // markup's bindings resolve against properties such as TableRows.
            InitializeComponent();
            this.DataContext = this;

            //根据表格内数据和差异对比的设置来显示列
            InitializeColumnValues();
        }

        /// <summary>
        /// Decides which property columns the grid may show by adding their names to
        /// VisibleColumns; the column-generation handler cancels any column not present.
        /// </summary>
        private void InitializeColumnValues()
        {
            //This is only done for Column Conflicts, not table conflicts.
            bool bHaveTableConflict = Conflict.Type == ConflictType.New;

            // A column is kept if, for any row, the class is new and that row has a non-empty
            // value for it, or the row has a conflict for that cell. Cell conflicts are found with
            // bIgnoreNew set to true, so a new column's whole-row conflict does not make every
            // column visible. For a new class, the Yes/No fields are never empty on column rows,
            // so ReadOnly, Visible, AreaViewVisible and ObjectViewVisible are kept whenever such a
            // row exists.
            foreach (var row in this.TableRows)
            {
                //Description
                string name = "Description";
                if ((bHaveTableConflict && !string.IsNullOrEmpty(row.Description)) || (FindCellConflicts(row, name, true).Count > 0))
                {
                    VisibleColumns[name] = true;
                }

                //Display name
                name = "DisplayName";
                if ((bHaveTableConflict && !string.IsNullOrEmpty(row.DisplayName)) || (FindCellConflicts(row, name, true).Count > 0))
                {
                    VisibleColumns[name] = true;
                }

                //Default value
                name = "DefaultValue";
                if ((bHaveTableConflict && !string.IsNullOrEmpty(row.DefaultValue)) || (FindCellConflicts(row, name, true).Count > 0))
                {
                    VisibleColumns[name] = true;
                }

                //Type
                name = "Type";
                if ((bHaveTableConflict && !string.IsNullOrEmpty(row.Type)) || (FindCellConflicts(row, name, true).Count > 0))
                {
                    VisibleColumns[name] = true;
                }

                //List name
                name = "ListName";
                if ((bHaveTableConflict && !string.IsNullOrEmpty(row.ListName)) || (FindCellConflicts(row, name, true).Count > 0))
                {
                    VisibleColumns[name] = true;
                }

                //Acquisition
                name = "Acquisition";
                if ((bHaveTableConflict && !string.IsNullOrEmpty(row.Acquisition)) || (FindCellConflicts(row, name, true).Count > 0))
                {
                    VisibleColumns[name] = true;
                }

                //ReadOnly
                name = "ReadOnly";
                if ((bHaveTableConflict && !string.IsNullOrEmpty(row.ReadOnly)) || (FindCellConflicts(row, name, true).Count > 0))
                {
                    VisibleColumns[name] = true;
                }

                //Visible
                name = "Visible";
                if ((bHaveTableConflict && !string.IsNullOrEmpty(row.Visible)) || (FindCellConflicts(row, name, true).Count > 0))
                {
                    VisibleColumns[name] = true;
                }

                //AreaViewVisible
                name = "AreaViewVisible";
                if ((bHaveTableConflict && !string.IsNullOrEmpty(row.AreaViewVisible)) || (FindCellConflicts(row, name, true).Count > 0))
                {
                    VisibleColumns[name] = true;
                }

                //ObjectViewVisible
                name = "ObjectViewVisible";
                if ((bHaveTableConflict && !string.IsNullOrEmpty(row.ObjectViewVisible)) || (FindCellConflicts(row, name, true).Count > 0))
                {
                    VisibleColumns[name] = true;
                }
            }
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// PropertyChanged event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName">property name</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Nothing is raised when no handler is attached.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion


        private void ClassGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            string name = e.Column.Header.ToString();
            if (name == "Accepted" || name == "Tooltip")
            {
                e.Cancel = true;
                return;
            }

            if (name == "Name")
            {
                e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_CLASS_PROPERTY_NAME;
                e.Column.IsReadOnly = true;
                return;
            }

            if (Relationship)
            {
                e.Cancel = true;
                return;
            }

            if (!VisibleColumns.ContainsKey(name))
            {
                e.Cancel = true;
                return;
            }

            if (name == "Description")
            {
                e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_CLASS_PROPERTY_DESCRIPTION;
                e.Column.IsReadOnly = true;
            }
            else if (name == "DisplayName")
            {
                e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_CLASS_PROPERTY_DISPLAYNAME;
                e.Column.IsReadOnly = true;
            }
            else if (name == "DefaultValue")
            {
                e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_CLASS_PROPERTY_DEFAULVALUE;
                e.Column.IsReadOnly = true;
            }
            else if (name == "Type")
            {
                e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_CLASS_PROPERTY_TYPE;
                e.Column.IsReadOnly = true;
            }
            else if (name == "ListName")
            {
                e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_CLASS_PROPERTY_PICKLIST;
                e.Column.IsReadOnly = true;
            }
            else if (name == "Acquisition")
            {
                e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_CLASS_PROPERTY_ACQUISITION;
                e.Column.IsReadOnly = true;
            }
            else if (name == "ReadOnly")
            {
                e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_CLASS_PROPERTY_READONLY;
                e.Column.IsReadOnly = true;
            }
            else if (name == "Visible")
            {
                // Piping shows the two view-specific visibility columns instead of the single
                // Visible column; other parts show only Visible.
                if (ParentControl.PartName == "Piping")
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_CLASS_PROPERTY_VISIBLE;
                    e.Column.IsReadOnly = true;
                }
            }
            else if (name == "AreaViewVisible")
            {
                if (ParentControl.PartName == "Piping")
                {
                    e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_CLASS_PROPERTY_AREAVIEWVISIBLE;
                    e.Column.IsReadOnly = true;
                }
                else
                {
                    e.Cancel = true;
                    return;
                }
            }
            else if (name == "ObjectViewVisible")
            {
                if (ParentControl.PartName == "Piping")
                {
                    e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_CLASS_PROPERTY_OBJECTVEWVISIBLE;
                    e.Column.IsReadOnly = true;
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        internal static List<ClassesControl.TableConflictSource> FindCellConflicts(DataGridCell cell)
        {
            DataGridRow dr = DataGridRow.GetRowContainingElement(cell);
            if (dr == null)
            {
                return new List<ClassesControl.TableConflictSource>();
            }
            return FindCellConflicts(dr.Item as TableRow, cell.Column.SortMemberPath, false);
        }

        /// <summary>
        /// Returns the conflict sources behind one cell of a row; the list is empty for a null row,
        /// a row without a conflict, or the Name column. For example, a column row whose conflict
        /// has DESCRIPTION and TYPE attributes gives the DESCRIPTION source for "Description", the
        /// TYPE source for "Type", and nothing for "ListName".
        /// </summary>
        internal static List<ClassesControl.TableConflictSource> FindCellConflicts(TableRow trow, string colName, bool bIgnoreNew)
        {
            List<ClassesControl.TableConflictSource> ret = new List<ClassesControl.TableConflictSource>();
            if (trow == null)
                return ret;

            if (trow.ColumnConflict == null)
                return ret;

            // Unless bIgnoreNew is set, a column conflict with a Type other than None (a new
            // column) is returned whole for every cell, the Name cell included.
            if (!bIgnoreNew && trow.ColumnConflict._conflict is ColumnConflict && trow.ColumnConflict.Type != ConflictType.None)
            {
                //New column we don't need to resolve
                ret.Add(trow.ColumnConflict);
                return ret;
            }

            // The Accepted cell stands for the whole row, so the row's own conflict is returned.
            if (colName == "Accepted")
            {
                ret.Add(trow.ColumnConflict);
                return ret;
            }

            if (colName == "Name")
            {
                return ret;
            }

            // Class-level attribute rows hold their value only in DefaultValue, so only that cell
            // carries their conflict.
            if (trow.ColumnConflict._conflict is AttributeConflict)
            {
                if (colName == "DefaultValue")
                {
                    ret.Add(trow.ColumnConflict);
                }
                return ret;
            }

            if (colName == "Description")
            {
                ClassesControl.TableConflictSource ar = trow.ColumnConflict.Attributes.FirstOrDefault(x => String.Compare(x.Name, "DESCRIPTION", StringComparison.OrdinalIgnoreCase) == 0);
                if (ar != null)
                    ret.Add(ar);
            }
            else if (colName == "DisplayName")
            {
                ClassesControl.TableConflictSource ar = trow.ColumnConflict.Attributes.FirstOrDefault(x => String.Compare(x.Name, "DISPLAYNAME", StringComparison.OrdinalIgnoreCase) == 0);
                if (ar != null)
                    ret.Add(ar);
            }
            else if (colName == "DefaultValue")
            {
                ClassesControl.TableConflictSource ar = trow.ColumnConflict.Attributes.FirstOrDefault(x => String.Compare(x.Name, "VALUE", StringComparison.OrdinalIgnoreCase) == 0);
                if (ar != null)
                    ret.Add(ar);
            }
            else if (colName == "Type")
            {
                // Type collects every attribute conflict that no other column claims, such as TYPE
                // or PICKLISTTYPE, so several sources can come back for one cell.
                trow.ColumnConflict.Attributes.ForEach(x =>
                {
                    if (String.Compare(x.Name, "DESCRIPTION", StringComparison.OrdinalIgnoreCase) != 0 &&
                        String.Compare(x.Name, "DISPLAYNAME", StringComparison.OrdinalIgnoreCase) != 0 &&
                        String.Compare(x.Name, "VALUE", StringComparison.OrdinalIgnoreCase) != 0 &&
                        String.Compare(x.Name, "PICKLISTNAME", StringComparison.OrdinalIgnoreCase) != 0 &&
                        String.Compare(x.Name, "ISREADONLY", StringComparison.OrdinalIgnoreCase) != 0 &&
                        String.Compare(x.Name, "ISHIDDEN", StringComparison.OrdinalIgnoreCase) != 0 &&
                        String.Compare(x.Name, "ISHIDDENINAREAVIEW", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        ret.Add(x);
                    }
                });
            }
            else if (colName == "ListName")
            {
                ClassesControl.TableConflictSource ar = trow.ColumnConflict.Attributes.FirstOrDefault(x => String.Compare(x.Name, "PICKLISTNAME", StringComparison.OrdinalIgnoreCase) == 0);
                if (ar != null)
                    ret.Add(ar);
            }
            else if (colName == "Acquisition")
            {
                // All acquisition conflicts of the column are returned, not just one.
                ret.AddRange(trow.ColumnConflict.Acquisitions);
            }
            else if (colName == "ReadOnly")
            {
                ClassesControl.TableConflictSource ar = trow.ColumnConflict.Attributes.FirstOrDefault(x => String.Compare(x.Name, "ISREADONLY", StringComparison.OrdinalIgnoreCase) == 0);
                if (ar != null)
                    ret.Add(ar);
            }
            else if (colName == "Visible" || colName == "ObjectViewVisible")
            {
                // Both columns are filled from ISHIDDEN, so they share its conflict.
                ClassesControl.TableConflictSource ar = trow.ColumnConflict.Attributes.FirstOrDefault(x => String.Compare(x.Name, "ISHIDDEN", StringComparison.OrdinalIgnoreCase) == 0);
                if (ar != null)
                    ret.Add(ar);
            }
            else if (colName == "AreaViewVisible")
            {
                ClassesControl.TableConflictSource ar = trow.ColumnConflict.Attributes.FirstOrDefault(x => String.Compare(x.Name, "ISHIDDENINAREAVIEW", StringComparison.OrdinalIgnoreCase) == 0);
                if (ar != null)
                    ret.Add(ar);
            }

            return ret;
        }

        /// <summary>
        /// Row selection reports each newly selected row with a conflict as its column conflict
        /// followed by all of its attribute conflicts. Rows without a conflict are left out of both
        /// the added and the removed lists.
        /// </summary>
        private void ClassGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Dictionary<object, List<ppPropControls.ConflictSource>> nAdded = new Dictionary<object, List<ppPropControls.ConflictSource>>();
            List<object> nRemoved = new List<object>();

            foreach (object o in e.AddedItems)
            {
                TableRow trow = o as TableRow;
                List<ppPropControls.ConflictSource> ret = new List<ppPropControls.ConflictSource>();
                if (trow != null)
                {
                    if (trow.ColumnConflict != null)
                    {
                        ret.Add(trow.ColumnConflict);
                        ret.AddRange(trow.ColumnConflict.Attributes);
                        nAdded[o] = ret;
                    }
                }
            }
            foreach (var o in e.RemovedItems)
            {
                TableRow trow = o as TableRow;
                if (trow != null)
                {
                    if (trow.ColumnConflict != null)
                    {
                        nRemoved.Add(o);
                    }
                }
            }
            // Added entries are keyed by the row object, so the receiver can match them with later
            // removals of the same row.
            Conflict.CurrentSelection.OnSelectionChanged(nAdded, nRemoved);
        }

        /// <summary>
        /// Cell selection reports, for each added cell, the conflicts FindCellConflicts finds for
        /// its column, keyed by the DataGridCellInfo. Cells with no conflicts are not added, but
        /// every removed cell of a TableRow is reported as removed.
        /// </summary>
        private void ClassGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            Dictionary<object, List<ppPropControls.ConflictSource>> nAdded = new Dictionary<object, List<ppPropControls.ConflictSource>>();
            List<object> nRemoved = new List<object>();

            foreach (var info in e.AddedCells)
            {
                TableRow trow = info.Item as TableRow;
                if (trow != null)
                {
                    List<ppPropControls.ConflictSource> ret = new List<ppPropControls.ConflictSource>();
                    // bIgnoreNew is false here, so any cell of a new column selects the whole
                    // column conflict.
                    ret.AddRange(FindCellConflicts(trow, info.Column.SortMemberPath, false));
                    if (ret.Count > 0)
                    {
                        nAdded[info] = ret;
                    }
                }
            }
            foreach (var info in e.RemovedCells)
            {
                if (info.Item is TableRow)
                {
                    nRemoved.Add(info);
                }
            }
            Conflict.CurrentSelection.OnSelectionChanged(nAdded, nRemoved);
        }

    }
}


namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for ClassControl.xaml
    /// </summary>
    public partial class ClassControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One grid row: a table column, a class attribute or a relationship role type, with every
        /// property held as display text.
        /// </summary>
        public class TableRow : INotifyPropertyChanged
        {
            internal ClassControl Parent { get; set; }
            /// <summary>
            /// True only when the row has a conflict source and that source reports all of its
            /// parts accepted; rows without a conflict always read false.
            /// </summary>
            public bool Accepted
            {
                get
                {
                    return ColumnConflict != null && ColumnConflict.AllAccepted;
                }
            }

            /// <summary>
            /// Subscribed to the row's conflict source in the constructor; it relays that source's
            /// accept changes as a change of this row's Accepted.
            /// </summary>
            internal void Base_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Accepted" || e.PropertyName == "AllAccepted")
                {
                    this.OnPropertyChanged("Accepted");
                }
            }

            /// <summary>
            /// All text properties default to empty strings, so rows that never set a field count
            /// as having no content for it in InitializeColumnValues.
            /// </summary>
            public string Name { get; set; } = string.Empty;
            public string Description { get; set; } = string.Empty;
            public string DisplayName { get; set; } = string.Empty;
            public string DefaultValue { get; set; } = string.Empty;
            public string Type { get; set; } = string.Empty;
            public string ListName { get; set; } = string.Empty;
            public string Acquisition { get; set; } = string.Empty;
            public string ReadOnly { get; set; } = string.Empty;
            public string Visible { get; set; } = string.Empty;
            public string AreaViewVisible { get; set; } = string.Empty;
            public string ObjectViewVisible { get; set; } = string.Empty;
            /// <summary>
            /// Null for reference rows; the Accepted, Tooltip, selection and FindCellConflicts
            /// logic all treat null as nothing to resolve.
            /// </summary>
            internal ClassesControl.TableConflictSource ColumnConflict { get; set; }
            /// <summary>
            /// Null when the row has no conflict; otherwise the conflict source's own tooltip text.
            /// </summary>
            public string Tooltip
            {
                get
                {
                    return ColumnConflict == null ? null : ColumnConflict.Tooltip;
                }
            }

            #region INotifyPropertyChanged Members
            /// <summary>
            /// PropertyChanged event
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// OnPropertyChanged
            /// </summary>
            /// <param name="propertyName">property name</param>
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                // Nothing is raised when no handler is attached.
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }
    }
}
