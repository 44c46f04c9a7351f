using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;
using Res = Autodesk.ProcessPower.ReportCreatorUtils.Resources.ReportCreatorUtils;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    /// <para>
    /// Represents a user defined data view similar to the data views defined in
    /// the hierarchical data model.
    /// </para>
    /// </summary>
    /// <seealso cref="LibraryDataModelInfo"/>
    /// <seealso cref="CustomDataView.CustomViewInfo"/>
    public class CustomDataView : HierarchicalDataView
    {
        /// <summary>
        /// <para>
        /// Stores information about a user defined data view.
        /// </para>
        /// </summary>
        public class CustomViewInfo
        {
            internal class Level
            {
                internal Level(string obj, string prop)
                {
                    m_object = obj;
                    m_property = prop;
                }

                public string Object
                {
                    get { return m_object; }
                }
                private readonly string m_object;
                public string Property
                {
                    get { return m_property; }
                }
                private readonly string m_property;
            }

            private readonly Collection<Level> m_levelCollection = new Collection<Level>();
            /// <summary>
            /// View scope of this data view. This determines whether the 
            /// data view contains only database data or drawing specific data.
            /// </summary>
            /// <seealso cref="DataViewScope"/>
            public DataViewScope ViewScope
            {
                get { return m_viewScope; }
            }
            private readonly DataViewScope m_viewScope;
            /// <summary>
            /// User defined name of this data view.
            /// </summary>
            public string Name
            {
                get { return m_name; }
            }
            private readonly string m_name;

            /// <summary>
            /// <para>
            /// Constructor.
            /// </para>
            /// </summary>
            /// <param name="viewScope">View scope</param>
            /// <param name="name">User defined name of the data view</param>
            public CustomViewInfo(DataViewScope viewScope, string name)
            {
                m_viewScope = viewScope;
                m_name = name;
            }

            /// <summary>
            /// <para>
            /// Adds a level to this data view. Each level is specified as
            /// a pair of object name-property name (e.g. Vessel-Tag, Line-Spec, 
            /// PipingComponent-ConnectionCode, Drawing-Title). The order how levels
            /// are added determines the nesting of data in the generated data model.
            /// </para>
            /// </summary>
            /// <param name="obj">Name of the object</param>
            /// <param name="prop">Name of the property</param>
            public void AddLevel(string obj, string prop)
            {
                m_levelCollection.Add(new Level(obj, prop));
            }

            internal Collection<Level> Levels
            {
                get { return m_levelCollection; }
            }
        }

        #region Constructor

        /// <summary>
        /// <para>
        /// Constructor.
        /// </para>
        /// </summary>
        /// <param name="database">Plant database</param>
        /// <param name="readOnlyMode">Read-only mode for this data view.</param>
        /// <param name="viewDefinition">Data view definition</param>
        /// <param name="is2009">Indicates is database based on 2009 standard</param>
        /// <exception cref="ArgumentNullException">One or more of the input parameters is a null reference.</exception>
        public CustomDataView(PlantDatabase database, bool readOnlyMode, CustomViewInfo viewDefinition, bool is2009)
            : base(database, readOnlyMode)
        {
            if (viewDefinition == null)
            {
                throw new ArgumentNullException("viewDefinition");
            }
            m_viewDefinition = viewDefinition;
            m_is2009 = is2009;
        }

        /// <summary>
        /// <para>
        /// Constructor.
        /// </para>
        /// </summary>
        /// <param name="database">Plant database</param>
        /// <param name="readOnlyMode">Read-only mode for this data view.</param>
        /// <param name="viewDefinition">Data view definition</param>
        /// <param name="dwgs">List of drawings</param>
        /// <param name="is2009">Indicates is database based on 2009 standard</param>
        /// <exception cref="ArgumentNullException">One or more of the input parameters is a null reference.</exception>
        /// <remarks>
        /// Drawing GUIDs may be null or an empty string collection if the scope of the view is database.
        /// In this case all drawing data will not be added to the data model.
        /// </remarks>
        public CustomDataView(PlantDatabase database, bool readOnlyMode, CustomViewInfo viewDefinition, StringCollection dwgs, bool is2009)
            : base(database, readOnlyMode)
        {
            if (viewDefinition == null)
            {
                throw new ArgumentNullException("viewDefinition");
            }
            if (dwgs == null)
            {
                throw new ArgumentNullException("dwgs");
            }
            m_is2009 = is2009;
            m_dwgGuids = dwgs;
            m_viewDefinition = viewDefinition;
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// <para>
        /// Returns the root node of the hierarchical data view structure.
        /// </para>
        /// </summary>
        /// <returns>Root node</returns>
        /// <remarks>
        /// There is no information connected with the root node, it is just a temporary structure
        /// to span all the hierarchy branches. However, for pretty considerations it was given name 
        /// "<Root>".
        /// </remarks>
        public override NodeView GetRootNode()
        {
            // The root is built only once, and only when at least one level exists. With no levels
            // this returns null on every call.
            if ((m_rootNode == null) && (m_viewDefinition.Levels.Count > 0))
            {
                // Type of table connected with the first level
                PnPTable rootLevelTable = null;
                // Indicates different root tables - this may cause
                // I/O problems when the object is not derived from a common base class
                // (e.g. drawings and plnproperties-some equipment)
                bool sameRoot = true;
                // Get table and column
                PnPDatabase db = this.Database.PnPDatabase;
                foreach (CustomViewInfo.Level l in m_viewDefinition.Levels)
                {
                    PnPTable rootLevelSubtable = db.Tables[l.Object];
                    PnPColumn c = rootLevelSubtable.AllColumns[l.Property];
                    // The column may be inherited, so its owning table can be a base of the named
                    // one. Comparing against the owner keeps two levels that share a base column
                    // from being reported as unrelated.
                    if (c.Table.Name != rootLevelSubtable.Name)
                    {
                        rootLevelSubtable = c.Table;
                    }
                    if (rootLevelTable == null)
                    {
                        rootLevelTable = rootLevelSubtable;
                    }
                    else
                    {
                        bool rootOK = IsChildTable(rootLevelTable, rootLevelSubtable) || IsChildTable(rootLevelSubtable, rootLevelTable);
                        if (!rootOK)
                        {
                            sameRoot = false;
                            break;
                        }							
                    }
                }

                if (m_viewDefinition.ViewScope == DataViewScope.Intelligent)
                {
                    // In case of intelligent scope, we do not proceed to the search when no 
                    // drawings has been defined, as it will (in AMW environment) search for
                    // the drawings in the database and will attempt to save those references.
                    // This may cause a crash of Windows Explorer when some required files are
                    // missing.
                    if (m_dwgGuids == null || m_dwgGuids.Count == 0)
                    {
                        sameRoot = false;
                    }
                }
                if (sameRoot)
                {
                    // A level index of -1 makes the first call to GetChildNodes work on level 0.
                    m_rootNode = new LevelNodeView(this, null, null, -1, string.Empty, string.Empty);

                    // this structure is used only in 2007
                    if (! m_is2009)
                    {
                        // store list of row IDs which have property associated with the ROOT row ID
                        foreach (PnPRow row0 in db.Tables[PnPDatabase.PnPBase].Select())
                        {
                            PnPRow row = db.GetRow(row0.RowId);
                            bool ok = true;
                            foreach (CustomViewInfo.Level l in m_viewDefinition.Levels)
                            {
                                if (!((PnPAbstractRow)row).Table.IsKindOf(l.Object))
                                {
                                    ok = false;
                                    break;
                                }
                                if (!db.Tables.Contains(l.Object))
                                {
                                    ok = false;
                                    break;
                                }
                                if (!(db.Tables[l.Object].AllColumns.Contains(l.Property) &&
                                    ((PnPAbstractRow)row).Table.AllColumns.Contains(l.Property)))
                                {
                                    ok = false;
                                    break;
                                }
                                // The casts to object force a reference comparison, so any ==
                                // operator the column type defines is bypassed.
                                if ((object)db.Tables[l.Object].AllColumns[l.Property] !=
                                    (object)((PnPAbstractRow)row).Table.AllColumns[l.Property])
                                {
                                    ok = false;
                                    break;
                                }
                            }
                            if (ok)
                            {
                                // This list is filled only when m_is2009 is false. On that path,
                                // root children are drawn from it instead of from the root's own
                                // row IDs.
                                m_rowIds.Add(((PnPAbstractRow)row).RowId);
                            }
                        }
                    }
                }
            }

            return m_rootNode;
        }

        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// <para>
        /// Returns set of immediate child nodes of the given node.
        /// </para>
        /// </summary>
        /// <param name="parentNodeView">Parent node</param>
        /// <returns>Child nodes</returns>
        /// <exception cref="ArgumentNullException"><paramref name="parentNodeView"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">Argument <paramref name="parentNodeView"/> contains value with invalid type.</exception>
        internal override NodeViewCollection GetChildNodes(NodeView parentNodeView)
        {
            if (parentNodeView == null)
            {
                throw new ArgumentNullException("parentNodeView");
            }
            LevelNodeView p = parentNodeView as LevelNodeView;
            if (p == null)
            {
                throw new ArgumentException(Res.Msg_InvalidArgument, "parentNodeView");
            }
            NodeViewCollection nvc = new NodeViewCollection();
            if (m_is2009)
            {
                // m_rowIds is assigned at construction and is readonly, so this early return
                // cannot happen with the code as shown.
                if (m_rowIds == null)
                {
                    return nvc;
                }
            }
            // Get database container
            PnPDatabase db = this.Database.PnPDatabase;

            // Get information about next level
            int ch_li = p.LevelIndex + 1;

            // If there are no more levels, return empty collection
            if (ch_li >= m_viewDefinition.Levels.Count)
            {
                return nvc;
            }

            // 1) 
            // Find distinct values of next subtable/property pair for the given row IDs
            CustomViewInfo.Level l = m_viewDefinition.Levels[ch_li];
            PnPTable t = db.Tables[l.Object];
            PnPColumn c = t.AllColumns[l.Property];
            // The rootLevelTable initialization in previous methods differ for 2007, 2009
            // so we also need to differentiate.
            if (m_is2009)
            {
                if (c.Table.Name != t.Name)
                {
                    t = c.Table;
                }
            }

            PnPRowIdArray parentRows;
            if (m_is2009)
            {
                parentRows = ListToPnPRowIdArray(parentNodeView.GetRowIds());
            }
            else
            {
                // In some cases, we need to substitute with parent the value of parent rowIds. It is neccessary with some imported objects.
                parentRows = ListToPnPRowIdArray(
                                parentNodeView.IsRoot ? m_rowIds : parentNodeView.GetRowIds());
            }

            // If filtering is in place, do intersection with the set of objects which get through
            PnPRowIdArray filteredObjs = FilteredObjectIds;
            // An empty or null filter means no filtering, not "let nothing through".
            if ((filteredObjs != null) && (filteredObjs.Count > 0))
            {
                parentRows = IntersectRowIdArrays(parentRows, filteredObjs);
            }

            // No need to search if parent has no rows
            if (ch_li > 0 && parentRows.Count == 0)
            {
                return nvc;
            }


            // Select target rows
            PnPRow[] rows;
            if (m_is2009)
            {
                rows = (parentRows.Count > 0) ? t.Select(null, parentRows) : t.Select();
            }
            else
            {
                rows = (parentRows.Count > 0) ? t.Select(null, parentRows) :
                    t.Select(null, ListToPnPRowIdArray(m_rowIds));
            }
            if (rows.Length == 0)
            {
                return nvc;
            }

            // Identify distinct values of the property
            Hashtable values = new Hashtable();
            foreach (PnPRow row in rows)
            {
                string v = string.Empty;
                if (row[l.Property] != null)
                {
                    v = row[l.Property].ToString();
                }
                if (!values.ContainsKey(v))
                {
                    values.Add(v, null);
                }
            }


            // 2) 
            // For each distinct value, find target rows and prepare a LevelNodeView

            foreach (DictionaryEntry e in values)
            {
                try
                {
                    // Apostrophes cause SQL syntax errors, so they are doubled.
                    string val = e.Key as string;
                    string dimpl;
                    // Values are compared as their ToString text. A non-string column is therefore
                    // matched against its text form in the SQL literal.
                    if (!string.IsNullOrEmpty(val))
                    {
                        if (val.Contains("'"))
                        {
                            val = val.Replace("'", "''");
                        }
                        // Example: the value O'Brien for property Tag becomes the condition
                        // "Tag"='O''Brien'. The property name itself is not escaped.
                        dimpl = "\"" + l.Property + "\"='" + val + "'";
                    }
                    else
                    {
                        // The empty key stands for both NULL and "", so both are matched. The OR
                        // is not wrapped in parentheses, which leaves precedence to however Select
                        // and PnPDataView combine the condition with the row-ID set.
                        dimpl = "\"" + l.Property + "\"='' OR \"" + l.Property + "\" IS NULL";
                    }

                    // Now select final set of rows based on filters set
                    if (m_is2009)
                    {
                        // The parent set is rebuilt for each value instead of reusing the one from
                        // step 1. That earlier variable is overwritten here, and later in this
                        // loop.
                        parentRows = ListToPnPRowIdArray(parentNodeView.GetRowIds());
                    }
                    else
                    {
                        parentRows = ListToPnPRowIdArray(
                            parentNodeView.IsRoot ? m_rowIds : parentNodeView.GetRowIds());
                    }

                    // If filtering is in place, do intersection with the set of objects which get through
                    if ((filteredObjs != null) && (filteredObjs.Count > 0))
                    {
                        parentRows = IntersectRowIdArrays(parentRows, filteredObjs);
                    }

                    // With no parent rows, the condition runs over the whole table. This path is
                    // reached only at level 0.
                    rows = (parentRows.Count > 0) ? t.Select(dimpl, parentRows) : t.Select(dimpl);


                    // If there are no rows targeted, it could occur when the XML file
                    // contains some invalid values and therefore we can discard the following
                    // rows
                    if (rows.Length == 0)
                    {
                        continue;
                    }

                    // Matching rows may come from several derived tables. The query is built on
                    // their nearest common base, so a single view can hold all of them.
                    PnPTable subt = GetRootTable(rows);
                    PnPQuery q = PrepareQuery(subt);
                    if (m_is2009)
                    {
                        parentRows = ListToPnPRowIdArray(parentNodeView.GetRowIds());
                    }
                    else
                    {
                        parentRows = ListToPnPRowIdArray(
                            parentNodeView.IsRoot ? m_rowIds : parentNodeView.GetRowIds());
                    }
                    // If filtering is in place, do intersection with the set of objects which get through
                    if ((filteredObjs != null) && (filteredObjs.Count > 0))
                    {
                        parentRows = IntersectRowIdArrays(parentRows, filteredObjs);
                    }

                    using (PnPDataView dv = (parentRows.Count > 0) ?
                        new PnPDataView(q, dimpl, parentRows) :
                        new PnPDataView(q, dimpl))
                    {
                        if (dv.Count > 0)
                        {
                            // The "???" label stands in for both null and empty values. That label
                            // is for display only, while n keeps the internal name built from the
                            // raw property.
                            string s = string.Empty + (e.Key != null ? e.Key.ToString() : "???");
                            if (s.Length == 0)
                            {
                                s = "???";
                            }
                            string n = l.Property + " - " + s;
                            string lp = Database.GetLocalizedPropertyDisplayName(t, c);
                            lp += " - " + s;
                            PelberaDataTable dt = GetDataTable(dv, false);
                            NodeView node = new LevelNodeView(this, p, dt, ch_li, n, lp);
                            nvc.Add(node);
                        }
                    }
                }
                catch (Exception e1)
                {
                    // Any failure for any value aborts the whole child list. The original
                    // exception is kept as the inner exception.
                    throw new ReportCreatorUtilsException(ErrorCode.FailedToGenerateViewData,
                        string.Format(Res.Msg_FailedToGenerateViewData, e1.Message), e1);
                }
            }

            return nvc;
        }

        /// <summary>
        /// <para>
        /// Returns non-hierarchical data table for given node.
        /// </para>
        /// </summary>
        /// <returns>Null reference - this function is not used here</returns>
        internal override PelberaDataTable PrepareDataTable(NodeView nodeView)
        {
            return null;
        }

        #endregion Protected methods

        #region Private helper methods

        // Returns the closest base table of tab1 of which tab2 is also a descendant
        private static PnPTable GetRootTable(PnPTable tab1, PnPTable tab2)
        {
            if (tab1.Name == tab2.Name)
            {
                return tab1;
            }
            PnPTable t = tab1;
            do
            {
                if (IsChildTable(t, tab2))
                {
                    return t;
                }
                t = t.BaseTable;
            } while (true);
        }
        
        // Returns true if childTable is descendant of baseTable,
        // if they are same, also Returns true
        private static bool IsChildTable(PnPTable baseTable, PnPTable childTable)
        {
            if (baseTable.Name == childTable.Name)
            {
                return true;
            }
            else if (!baseTable.HasDerivedTables)
            {
                return false;
            }

            PnPTable childBase = childTable;
            do
            {
                // Trap in case that no base table could be found
                if (childBase.BaseTable == null)
                {
                    return false;
                }

                if (childBase.BaseTable.Name == baseTable.Name)
                {
                    return true;
                }
                childBase = childBase.BaseTable;
            } while (true);
        }

        // Returns a table which embraces all tables specified by rows
        private PnPTable GetRootTable(PnPRow[] rows)
        {
            if (rows == null || rows.Length == 0)
            {
                return null;
            }

            PnPDatabase db = this.Database.PnPDatabase;

            // Count of rows is at least one
            // If there is only one table type, return first table type
            Hashtable ht = new Hashtable();
            foreach (PnPRow r in rows)
            {
                if (!ht.ContainsKey(r.ClassName))
                {
                    ht.Add(r.ClassName, null);
                }
            }
            if (ht.Count == 1)
            {
                return db.Tables[rows[0].ClassName];
            }

            // if different table types occur in the subset of rows, find one encompassing
            // foreach table type and then get the resulting family
            PnPTable fam = null;
            // The common base is folded pairwise. For example, tables A, B and C give
            // GetRootTable(GetRootTable(A, B), C).
            foreach (DictionaryEntry e in ht)
            {
                PnPTable t = db.Tables[e.Key.ToString()];
                if (fam == null)
                {
                    fam = t;
                }
                else
                {
                    fam = GetRootTable(fam, t);
                }
            }

            return fam;
        }

        // Returns query according to properties contained in m_dwgGuids member array
        private PnPQuery PrepareQuery(PnPTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            // With intelligent scope, the table spec is joined to drawings so that only rows from
            // the chosen drawings are returned.
            PnPTableQuerySpecification specDwg = new PnPTableQuerySpecification(table.Name);
            PnPQuerySpecification spec;

            if (m_viewDefinition.ViewScope == DataViewScope.Intelligent)
            {
                // The filter is built once and cached for this instance. Later calls reuse it even
                // if m_dwgGuids changes. Example: two GUIDs g1 and g2 give "PnPDrawingGuid='g1' or
                // PnPDrawingGuid='g2'".
                if (m_dwgGuids.Count > 0 && string.IsNullOrEmpty(m_drawingFilter))
                {
                    // if not defaulted already, do it now
                    m_drawingFilter = string.Empty;
                    // and prepare final value of the m_drawingFilter member
                    bool bFirstInstance = true;
                    foreach (string guid in m_dwgGuids)
                    {
                        if (!bFirstInstance)
                        {
                            m_drawingFilter += " or ";
                        }
                        else
                        {
                            bFirstInstance = false;
                        }
                        m_drawingFilter += "PnPDrawingGuid='" + (guid ?? string.Empty).Replace("'", "''") + "'";
                    }
                }
                spec = JoinWithDrawings(specDwg, m_drawingFilter);
            }
            else
            {
                spec = new PnPTableQuerySpecification(table.Name);
            }
            PnPQueryDefinition qd = new PnPQueryDefinition();
            qd.QuerySpecification = spec;
            return new PnPQuery(this.Database.PnPDatabase, qd);
        }

        /// <summary>
        /// An empty input gives an empty result. Callers read an empty result as "no rows", not as
        /// "no filter". Result order follows array1.
        /// </summary>
        private static PnPRowIdArray IntersectRowIdArrays(PnPRowIdArray array1, PnPRowIdArray array2)
        {
            PnPRowIdArray rowIds = new PnPRowIdArray();
            if (array1.Count == 0 || array2.Count == 0)
            {
                return rowIds;
            }

            // Search first array for the rows contained in the second one.
            foreach (int r in array1)
            {
                if (array2.Contains(r))
                {
                    rowIds.AddLast(r);
                }
            }

            return rowIds;
        }
        #endregion Private helper methods

        #region Private variables

        /// <summary>
        /// This field stays as an empty collection when the constructor without a drawing list is
        /// used. The second constructor replaces it with the caller's collection, which is held by
        /// reference, not copied.
        /// </summary>
        private readonly StringCollection m_dwgGuids = new StringCollection();
        private string m_drawingFilter = string.Empty;
        private LevelNodeView m_rootNode;
        private readonly CustomViewInfo m_viewDefinition;
        private readonly bool m_is2009;
        private readonly List<int> m_rowIds = new List<int>();

        #endregion Private variables
    }   // class CustomDataView
}   // namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
