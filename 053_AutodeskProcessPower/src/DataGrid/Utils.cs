/*
 * Static helpers for the data grid built on a DataLinksManager. They find the lines of a pipe or
 * signal line group and the drawings those lines sit in, and collect the line groups of a drawing.
 * They also select a drawing's rows with pipe bend sub-parts removed and build a filter that
 * excludes those sub-parts. The constants name the group tables, relationship types and roles
 * these queries use. Other helpers redraw or regenerate the active AutoCAD document or mark one
 * entity's graphics as changed, and each does nothing when there is no active document.
 */
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Common;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.ProcessPower.DataGrid
{
    public class Utils
    {
        public const string PIPELINEGROUPTABLE = "PipeLineGroup";
        public const string SINGALINEGROUPTABLE = "SignalLineGroup";
        public const string PIPELINEROLE = "PipeLine";
        public const string SIGNALLINEROLE = "SignalLine";
        public const string PIPELINEGROUPROLE = "PipeLineGroup";
        public const string SIGNALLINEGROUPROLE = "SignalLineGroup";
        public const string PIPELINERELATIONSHIPTABLE = "PipeLineGroupRelationShip";
        public const string SIGNALLINERELATIONSHIPTABLE = "SignalLineGroupRelationShip";
        public const string PIPELINES = "PipeLines";
        public const string SIGNALLINES = "SignalLines";
        public const string P3dLineGroup = "P3dLineGroup";
        public const string P3dDrawingLineGroupRelationship = "P3dDrawingLineGroupRelationship";
        public const string P3dLineGroupPartRelationship = "P3dLineGroupPartRelationship";
        public const string LineGroupRole = "LineGroup";
        public const string DrawingRole = "Drawing";
        public const string PartRole = "Part";

        public const string PipeBendGroupRelationship = "PipeBendGroupRelationship";
        public const string PipeBendGroupRole = "PipeBendGroup";
        public const string PipeBendPartRole = "Part";

        public static string[] DOCUMENT_REGISTRY_READONLY_COLUMNS = new string[] {
            "Dwg Name" ,
            "Path",
            "PnPID",
            "PnPGuid",
            "PnPDrawingGuid",
            "PnPParentGuid",
            "PnPType",
            "PnPTimestampGuid",
            "PnPRelativePath",
            "PnPUnc",
            "PnPPromptForTemplate",
            "PnPTemplateFile",
            "PnPTemplateFileRelative",
            "PnPTemplateFileUnc",
            "Author",
            "Description",
            "PnPDwgOutOfSync",
            "Area",
            "CloudMasterId",
            "CloudSequenceId",
            "CloudCheckedOut" };

    public const string PnPType = "PnPType";
    /// <summary>
    /// Get PnPRelatedRowList ids
    /// </summary>
    public static PnPRowIdArray GetLineIds(int groupId, DataLinksManager dlManager)
        {
            // Id -1 or a null manager gives null, while a group in any table other than the two
            // group tables gives an empty array.
            if (-1 == groupId || null == dlManager)
                return null;


            string tableName = dlManager.GetObjectClassname(groupId);
            if (string.IsNullOrEmpty(tableName))
                return null;

            PnPRowIdArray FilteredLineGroup = new PnPRowIdArray();
            // Table names are matched ignoring case; a PipeLineGroup row, for example, is followed
            // through PipeLineGroupRelationShip to the rows in its PipeLine role.
            if (String.Compare(tableName, PIPELINEGROUPTABLE, StringComparison.OrdinalIgnoreCase) == 0)
            {
                FilteredLineGroup = dlManager.GetRelatedRowIds(PIPELINERELATIONSHIPTABLE, tableName, groupId, PIPELINEROLE);
            }
            else if (String.Compare(tableName, SINGALINEGROUPTABLE, StringComparison.OrdinalIgnoreCase) == 0)
            {
                FilteredLineGroup = dlManager.GetRelatedRowIds(SIGNALLINERELATIONSHIPTABLE, tableName, groupId, SIGNALLINEROLE);
            }

            return FilteredLineGroup;
        }

        /// <summary>
        /// Get id list of drawings which the specified LineGroup is related with.
        /// </summary>
        /// <param name="groupId">Id of LineGroup to query drawings. It should be included in 
        /// a PipeLinGroup or SignalLineGroup table.
        /// </param>
        /// <param name="dlManager">Valid instance of DataLinksManager.</param>
        /// <returns>List object that holds drawing ids of the associated drawings. If
        /// no drawings are found for the specified LineGroup, empty list object is returned</returns>
        public static List<int> GetDwgIdsOfLineGroup(int groupId, DataLinksManager dlManager)
        {
            if (-1 == groupId || null == dlManager)
                return null;


            PnPRowIdArray FilteredLineGroup = GetLineIds(groupId, dlManager);
            // A group with no lines gives null rather than an empty list.
            if (null == FilteredLineGroup || FilteredLineGroup.Count <= 0)
                return null;


            List<int> dwgIds = new List<int>();
            // Each line may map to several drawing objects. Their drawing ids are collected once
            // each, skipping null object ids and drawing id -1, so the list can still end up
            // empty.
            foreach (int lineId in FilteredLineGroup)
            {
                PpObjectIdArray objIds = dlManager.FindAcPpObjectIds(lineId);
                if (null != objIds && objIds.Count > 0)
                {
                    foreach (PpObjectId objId in objIds)
                    {
                        if (false == objId.IsNull)
                        {
                            int dwgId = objId.DwgId;
                            if (-1 != dwgId && false == dwgIds.Contains(dwgId))
                                dwgIds.Add(dwgId);
                        }
                    }
                }
            }

            return dwgIds;

        }

        /// <summary>
        /// Check whether the specified LineGroup belongs to a drawing.
        /// </summary>
        /// <param name="groupId">Id of LineGroup to query drawings. It should be included in 
        /// a PipeLinGroup or SignalLineGroup table.
        /// </param>
        /// <param name="drawingId">Id of drawing to check.
        /// </param>
        /// <param name="dlManager">Valid instance of DataLinksManager.</param>
        /// <returns>True if LineGroup belongs to a drawing. Otherwise false.</returns>
        public static bool DoesGroupBelongToDwg(int groupId, int drawingId, DataLinksManager dlManager)
        {
            // Returns true as soon as any drawing holding one of the group's lines has the given
            // id; a -1 id, a null manager or a group with no lines gives false.
            if (-1 == groupId || -1 == drawingId || null == dlManager)
                return false;

            List<int> dwgIds = GetDwgIdsOfLineGroup(groupId, dlManager);
            if (null == dwgIds || dwgIds.Count <= 0)
                return false;


            foreach (int dwgId in dwgIds)
            {
                if (dwgId == drawingId)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the lines of the chosen kind in the drawing, then the groups related to those
        /// lines, and returns the group ids; grouptablename picks PipeLineGroup or SignalLineGroup,
        /// ignoring case.
        /// </summary>
        internal static PnPRowIdArray CollectLineGroupsInDrawing(Database dwgdb, DataLinksManager dlm, string grouptablename)
        {
            PnPRowIdArray filteredSrcGroupIds = new PnPRowIdArray();
            try
            {
                int drawingId = dlm.GetDrawingId(dwgdb);
                // A drawing id of zero or less returns the empty array without any further query.
                if (drawingId <= 0)
                    return filteredSrcGroupIds;

                PnPDatabase pnpDb = dlm.GetPnPDatabase();
                int[] groupIds = null;
                if (String.Compare(grouptablename, PIPELINEGROUPTABLE, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The drawing's rows are selected from the PipeLines table, and
                    // FindRelatedRows maps them through the PipeLine role to PipeLineGroup rows.
                    PnPRelationshipType pnpRelType = pnpDb.RelationshipTypes[PIPELINERELATIONSHIPTABLE];
                    PnPRowIdArray lineIds = dlm.SelectAcPpRowIds(dwgdb, PIPELINES);
                    groupIds = pnpRelType.FindRelatedRows(PIPELINEROLE, lineIds, PIPELINEGROUPTABLE);
                }
                else if (String.Compare(grouptablename, SINGALINEGROUPTABLE, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    PnPRelationshipType pnpRelType = pnpDb.RelationshipTypes[SIGNALLINERELATIONSHIPTABLE];
                    PnPRowIdArray lineIds = dlm.SelectAcPpRowIds(dwgdb, SIGNALLINES);
                    groupIds = pnpRelType.FindRelatedRows(SIGNALLINEROLE, lineIds, SINGALINEGROUPTABLE);
                }
                foreach (int id in groupIds)
                    filteredSrcGroupIds.AddLast(id);
            }
            catch (Exception except)
            {
                // Any exception is passed to the grid's handler, and the ids gathered so far,
                // usually none, are returned.
                AcPpDataGrid.HandleException(except);
            }
            return filteredSrcGroupIds;
        }

        /// <summary>
        /// Determines if the current theme is of dark color
        /// </summary>
        /// <returns>True, if the current theme is dark</returns>
        public static bool IsDarkTheme()
        {
            // The AutoCAD ColorTheme system variable is read as a short, and only the value 0
            // counts as dark.
            if (((short)Application.GetSystemVariable("ColorTheme")) == 0)
                return true;
            else
                return false;
        }

        public static PnPRowIdArray SelectTableRows(Database db, DataLinksManager dlm, string tableName)
        {
            // Resolves the database to its drawing id; a drawing id of zero or less yields an
            // empty array.
            int drawingId = dlm.GetDrawingId(db);
            if (drawingId > 0)
                return SelectTableRows(drawingId, dlm, tableName);
            else
                return new PnPRowIdArray();
        }

        /// <summary>
        /// Never returns null. A failed query gives an empty array, and any result has its pipe
        /// bend sub-parts removed in place by FilterOutPipeBends.
        /// </summary>
        public static PnPRowIdArray SelectTableRows(int dwgId, DataLinksManager dlm, string tableName)
        {
            PnPRowIdArray rowids = null;
            try
            {
                rowids = dlm.SelectAcPpRowIds(dwgId, tableName);
            }
            catch { }
            if (rowids != null)
                FilterOutPipeBends(dlm, ref rowids);
            else
                rowids = new PnPRowIdArray();

            return rowids;
        }

        /// <summary>
        /// Switches both bend filters. When false, FilterOutPipeBends leaves rowids untouched and
        /// returns null, and NotInPipeBendFilter returns an empty string.
        /// </summary>
        private static bool s_bHideBendSubparts = true;
        /// <summary>
        /// Removes from rowids, in place, every row that plays the Part role in a
        /// PipeBendGroupRelationship, and returns the distinct bend group ids found, using only the
        /// first bend each part relates to. For example, rowids {10, 11, 12} with 10 and 11 as
        /// parts of bend 50 become {12}, and the result is {50}. Returns null when hiding is off or
        /// when the relationship type is absent or has no relationships.
        /// </summary>
        public static PnPRowIdArray FilterOutPipeBends(DataLinksManager dlm, ref PnPRowIdArray rowids)
        {
            PnPRowIdArray bendIds = null;
            if (s_bHideBendSubparts)
            {
                PnPDatabase pnpDb = dlm.GetPnPDatabase();
                // The Contains check comes before the indexer, so a project without bend
                // relationships skips the lookup entirely.
                if (pnpDb.RelationshipTypes.Contains(PipeBendGroupRelationship))
                {
                    try
                    {
                        PnPRelationshipType relType = pnpDb.RelationshipTypes[PipeBendGroupRelationship];
                        if (relType != null && relType.HasRelationships)
                        {
                            bendIds = new PnPRowIdArray();
                            PnPRowIdArray bendPartIds = new PnPRowIdArray();
                            foreach (int id in rowids)
                            {
                                try
                                {
                                    // A failed lookup for one row is ignored, and that row stays
                                    // in rowids.
                                    int[] bends = relType.FindRelatedRows(new KeyValuePair<string, int>(PipeBendPartRole, id), PipeBendGroupRole);
                                    if (bends != null && bends.Length > 0)
                                    {
                                        bendPartIds.AddLast(id);
                                        if (!bendIds.Contains(bends[0]))
                                            bendIds.AddLast(bends[0]);
                                    }
                                }
                                catch { }
                            }
                            // Parts are removed only after the loop, because rowids is being
                            // enumerated inside it.
                            foreach (int id in bendPartIds)
                                rowids.Remove(id);
                        }
                    }
                    catch { }
                }
            }
            return bendIds;
        }

        /// <summary>
        /// Builds a filter that excludes every bend part in the whole database, not just one
        /// drawing. With parts 3 and 7, the result is PnPDatabase.PnPID followed by " NOT IN
        /// (3,7)". Returns an empty string when hiding is off, when the relationship type is absent
        /// or has no rows, or when reading it fails.
        /// </summary>
        public static string NotInPipeBendFilter(PnPDatabase pnpDb)
        {
            string filter = string.Empty;
            if (s_bHideBendSubparts)
            {
                if (pnpDb.RelationshipTypes.Contains(PipeBendGroupRelationship))
                {
                    try
                    {
                        PnPRelationshipType relType = pnpDb.RelationshipTypes[PipeBendGroupRelationship];
                        if (relType != null)
                        {
                            string partids = null;
                            foreach (PnPRelationship rel in relType.Select())
                            {
                                int partId = rel[PipeBendPartRole];
                                // A null partids marks the first id, so commas go only between
                                // ids.
                                if (partids != null)
                                    partids += ",";
                                partids += partId.ToString();
                                    
                            }
                            if (partids != null)
                            {
                                filter = PnPDatabase.PnPID;
                                filter += " NOT IN (";
                                filter += partids;
                                filter += ")";
                            }
                        }
                    }
                    catch { }
                }
            }
            return filter;
        }

        /// <summary>
        /// Redraws the active document's screen through its editor, and does nothing with no open
        /// documents, no active document or no editor.
        /// </summary>
        public static void UpdateScreen()
        {
            DocumentCollection acDocMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            if (acDocMgr != null && acDocMgr.Count > 0)
            {
                Document acDoc = acDocMgr.MdiActiveDocument;
                if (acDoc == null)
                    return;
                Editor editor = acDoc.Editor;
                if (editor == null)
                    return;
                editor.UpdateScreen();
            }
        }
        /// <summary>
        /// Same checks as UpdateScreen, but regenerates the drawing instead of only redrawing the
        /// screen.
        /// </summary>
        public static void DwgRegen()
        {
            DocumentCollection acDocMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            if (acDocMgr != null && acDocMgr.Count > 0)
            {
                Document acDoc = acDocMgr.MdiActiveDocument;
                if (acDoc == null)
                    return;
                Editor editor = acDoc.Editor;
                if (editor == null)
                    return;
                editor.Regen();
            }
        }

        /// <summary>
        /// Updates an AutoCAD entity regardless of what kind of custom properties it holds. It is required after the
        /// custom property values are changed such as in cases where the property is sub-part related and must
        /// reduce counts.
        /// </summary>
        /// <param name="prj">Project whose DataLinksManager handles data related the entity</param>
        /// <param name="rowId">Id of the objec.t</param>
        public static void UpdateEntity(Project prj , int rowId )
        {
            // A null project or row id -1 returns at once, and every later failure, exceptions
            // included, also ends the call without committing anything.
            if (prj == null || rowId == -1)
                return;

            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (null == doc)
                    return;

                Database db = doc.Database;
                if (null == db)
                    return;

                DataLinksManager DataLinksManager = prj.DataLinksManager;
                if (DataLinksManager == null)
                    return;
               
                PpObjectIdArray objIds = DataLinksManager.FindAcPpObjectIds(rowId);
                if (null == objIds || objIds.Count <= 0)
                    return;

                // Only the last of the row's linked objects is converted and updated, even when
                // the row maps to several entities.
                ObjectId objId = DataLinksManager.MakeAcDbObjectId(objIds.Last.Value);
               
                if (objId.IsNull || false == objId.IsValid)
                    return;

                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    Entity ent = transaction.GetObject(objId, OpenMode.ForWrite) as Entity;
                    if (null == ent)
                        return;

                    // Marks the entity's graphics as modified so it is redrawn; this takes effect
                    // only with the Commit, because a transaction disposed without it is aborted.
                    ent.RecordGraphicsModified(true);
                    transaction.Commit();
                }
            }
            catch  {  }
        }

    }
}
