/*
 * Keeps a P&ID project's database consistent and manages its painter styles. The audit step queues
 * orphaned rows for deletion. Group rows with no lines, duplicate drawings and rows without links
 * are queued, and listeners are notified. Other helpers cover project standard names, tag columns
 * and nozzle tag candidates, metadata table lists, and finding line groups per drawing. Painter
 * styles span three tables: style definitions, a one-row global table naming the current style,
 * and color settings keyed by style name. Creation goes through CreatePainterStyle and color
 * settings; deletion goes through DeleteRows and GetRows. Each method fetches the PnP database
 * from DataLinksManager again rather than caching it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;


using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.PlottingServices;


using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.PnPCommonUI;
using Autodesk.ProcessPower.PnPCommonArx;

// Added for synchronization
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.SyncExtension;
using Autodesk.ProcessPower.PnIdProjectParts;

using Autodesk.ProcessPower.PnIDObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
    ///////////////////////////////////////////////////////////////////////
    // CLASS PnIdProject
    // DESCRIPTION
    // P&ID Project implementation; inherits generic implementation
    ///////////////////////////////////////////////////////////////////////
    public partial class PnIdProject : Project
    {
        ///////////////////////////////////////////////////////////////////
        // REGION Project Integrity
        ///////////////////////////////////////////////////////////////////
        #region "Project Integrity"

        ///////////////////////////////////////////////////////////////////
        // MEMBER AuditTable
        // DESCRIPTION
        // Audit table
        ///////////////////////////////////////////////////////////////////

        private bool AuditTable(string tabname, PnPRowIdArray todelete)
        {
            // The database is fetched on every call. A table missing from it means there is
            // nothing to audit, so the method returns false and sends no event.
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            if (db.Tables.Contains(tabname) == false)
                return false;
            // Both filter arguments are null here, the same call GetGroupIds uses to list a whole
            // group table.
            PnPRowIdArray ids = db.Tables[tabname].SelectIds(null, null);
            if (ids == null)
                return false;
            // Counts only the rows queued by this call. The todelete array can hold entries from
            // earlier audits, so its Count cannot drive the event below.
            int toDeleteCnt = 0;
            // No links validation is really required for PIDPipeLineGroupTable and PIDSignalLineGroupTable	
            // modified to handled group lines
            if ((String.Compare(tabname, PipeLineGroup, StringComparison.OrdinalIgnoreCase) == 0) ||
                (String.Compare(tabname, SignalLineGroup, StringComparison.OrdinalIgnoreCase) == 0))
            {
                // Pipe and signal line group tables: a group is orphaned when it has no member
                // lines, whatever its links are.
                LineGroupManager groupmgr = new LineGroupManager(DataLinksManager);
                foreach (int pnplgrprowid in ids)
                {
                    // The fresh array is replaced at once by LineRowIds. A null result and an
                    // empty one both mark the group for deletion.
                    PnPRowIdArray lines = new PnPRowIdArray();
                    lines = groupmgr.LineRowIds(pnplgrprowid);
                    if (lines == null || lines.Count <= 0)
                    {
                        todelete.AddLast(pnplgrprowid);
                        toDeleteCnt++;
                    }
                }
            }
            // No links validation is really required for PIDDrawingsTable			
            else if (String.Compare(tabname, DrawingsTableName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Get the list of drawings referenced in the table 
                List<PnPProjectDrawing> drawings = new List<PnPProjectDrawing>();
                // Get the list of duplicate drawings
                List<PnPProjectDrawing> dupldrawings = new List<PnPProjectDrawing>();
                // Drawings table: rows are compared with one another by name and resolved file
                // path instead of by links.
                foreach (int pnpdrawingrowid in ids)
                {
                    //Get the PnPProjectDrawing
                    PnPProjectDrawing projectdrawing = GetProjectItem(pnpdrawingrowid) as PnPProjectDrawing;
                    if (projectdrawing != null)
                    {
                        // GetDuplicateDrawing returns the higher id of a matching pair. With rows
                        // 7 and then 12 for the same file, 7 goes into drawings; 12 matches it, 12
                        // >= 7, so 12 is queued and 7 survives.
                        PnPProjectDrawing dup = GetDuplicateDrawing(projectdrawing, drawings);
                        // No duplicate found
                        if (dup == null)
                        {
                            drawings.Add(projectdrawing);
                        }
                        else
                        {
                            // The returned drawing is queued and is never added to the list of
                            // distinct drawings.
                            dupldrawings.Add(dup);
                        }
                    }
                }
                // If RemovePnPDrawingFile throws, the exception is swallowed and later duplicates
                // are not queued. Rows queued before the failure stay in todelete and stay
                // counted.
                try
                {
                    foreach (PnPProjectDrawing dup in dupldrawings)
                    {
                        // Remove the PnP drawing file 
                        RemovePnPDrawingFile(dup.Guid);
                        // The row is queued only after its drawing file was removed without an
                        // exception.
                        todelete.AddLast(dup.Id);
                        toDeleteCnt++;
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Test for links
                foreach (int rid in ids)
                {
                    // Every other table counts a row as orphaned when DataLinksManager reports no
                    // links for its row id.
                    if (DataLinksManager.HasLinks(rid) == false)
                    {
                        todelete.AddLast(rid);
                        toDeleteCnt++;
                    }
                }
            }
            // One event per table, raised only when at least one row was queued, with the count in
            // RowsCount and in the message.
            if (toDeleteCnt > 0)
            {
                PnPProjectAuditionEventArgs e = new PnPProjectAuditionEventArgs();
                // Set to standard value
                e.State = PnPAuditState.Error;
                e.Name = tabname;
                e.ObjectType = PnPAuditObjectType.Unknown;
                e.RowsCount = toDeleteCnt;
                // The localized message receives the count as argument 0 and the table name as
                // argument 1.
                e.CustomObjectValue = String.Format(LocalResources.IDS_AUDITMESSAGE1, toDeleteCnt, tabname);
                FireAuditEvent(e);
                // Handlers can set Cancel, and that flag becomes the return value, so a true
                // result tells the caller that a listener asked to stop.
                return (e.Cancel);
            }
            // Nothing queued: no event and no cancel.
            return false;
        }
        ///////////////////////////////////////////////////////////////////
        // MEMBER GetDuplicateDrawing
        // DESCRIPTION
        // Get a duplicate drawing from a list of PnP drawings
        ////////////////////////////////////////////////////////////////

        static PnPProjectDrawing GetDuplicateDrawing(PnPProjectDrawing dwg, List<PnPProjectDrawing> dwgs)
        {
            // A null drawing, or a null or empty list, gives null. So the first drawing examined
            // is always added as distinct.
            if (dwg == null || dwgs == null || dwgs.Count <= 0)
                return null;
            foreach (PnPProjectDrawing checkdrawing in dwgs)
            {
                // Name and resolved path must both match, ignoring case. The first such match in
                // list order decides the result.
                if ((String.Compare(checkdrawing.Name, dwg.Name, StringComparison.OrdinalIgnoreCase) == 0) &&
                (String.Compare(checkdrawing.ResolvedFilePath, dwg.ResolvedFilePath, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    // Return the drawing with the greatest id 
                    if (dwg.Id >= checkdrawing.Id)
                        return dwg; 
                    else
                        return checkdrawing;
                }
            }
            // No entry matched, so the drawing is treated as distinct.
            return null;
        }
        ///////////////////////////////////////////////////////////////////
        // MEMBER GetStandardTypeFromString
        // DESCRIPTION
        // Get the value of the ProjectStandard enumeration from 
        // the string passed in
        ///////////////////////////////////////////////////////////////////
        static PnidStandard GetStandardTypeEnumFromString(string sType)
        {
            // Presume unknown
            PnidStandard meType = PnidStandard.eUnknown;
            
            // Null or empty input maps to eUnknown.
            if (String.IsNullOrEmpty(sType) == true)
                return meType;
            // Case-insensitive match against the six known names, so "eiso_metric" gives
            // eISO_Metric. Any other text stays eUnknown.
            if (String.Compare(sType, "ePIP_Imperial", StringComparison.OrdinalIgnoreCase) == 0)
                meType = PnidStandard.ePIP_Imperial;
            else if (String.Compare(sType, "eISA_Imperial", StringComparison.OrdinalIgnoreCase) == 0)
                meType = PnidStandard.eISA_Imperial;
            else if (String.Compare(sType, "eISO_Metric", StringComparison.OrdinalIgnoreCase) == 0)
                meType = PnidStandard.eISO_Metric;
            else if (String.Compare(sType, "eDIN_Metric", StringComparison.OrdinalIgnoreCase) == 0)
                meType = PnidStandard.eDIN_Metric;
            else if (String.Compare(sType, "ePIP_Metric", StringComparison.OrdinalIgnoreCase) == 0)
                meType = PnidStandard.ePIP_Metric;
            else if (String.Compare(sType, "eJIS_Metric", StringComparison.OrdinalIgnoreCase) == 0)
                meType = PnidStandard.eJIS_Metric;
            // Holds either the matched standard or the eUnknown default.
            return meType;
        }
        ///////////////////////////////////////////////////////////////////
        // MEMBER GetStandardTypeStringFromEnum
        // DESCRIPTION
        // Get the corresponding string from the ProjectStandard 
        // enumeration passed in
        ///////////////////////////////////////////////////////////////////
        static string GetStandardTypeStringFromEnum(PnidStandard type)
        {
            // Inverse of GetStandardTypeEnumFromString for the same six values, so those six
            // round-trip unchanged.
            if (type == PnidStandard.ePIP_Imperial)
                return "ePIP_Imperial";
            else if (type == PnidStandard.eISA_Imperial )
                return "eISA_Imperial";
            else if (type == PnidStandard.eISO_Metric)
                return "eISO_Metric";
            else if (type == PnidStandard.eDIN_Metric)
                return "eDIN_Metric";
            else if (type == PnidStandard.ePIP_Metric)
                return "ePIP_Metric";
            else if (type == PnidStandard.eJIS_Metric)
                return "eJIS_Metric";
            // eUnknown and any other value give an empty string, which maps back to eUnknown.
            return string.Empty; 
        }
        ///////////////////////////////////////////////////////////////////
        // MEMBER ValidateStandardType
        // DESCRIPTION
        // Validate the Project Standard type enumerated value passed 
        // in, to check for validity
        ///////////////////////////////////////////////////////////////////

        static bool ValidateStandardType(PnidStandard type)
        {
            // True for exactly the six standards that have string names. eUnknown and any other
            // value are invalid.
            if ((type == PnidStandard.ePIP_Imperial) || (type == PnidStandard.eISA_Imperial) ||
                (type == PnidStandard.eISO_Metric) || (type == PnidStandard.eDIN_Metric) || (type == PnidStandard.ePIP_Metric) || (type==PnidStandard.eJIS_Metric))
                return true; 
           // Any value outside those six lands here.
           return false; 
        }

        #endregion "Project Integrity"

        ///////////////////////////////////////////////////////////////////
        // MEMBER GetTagRegistryName
        // DESCRIPTION
        // Returns the appropriate tag registry name
        ///////////////////////////////////////////////////////////////////
        public override string GetTagRegistryName(string tabname, string colname)
        {
            // Both arguments are ignored; every table and column uses the one registry name.
            return TAGREGISTRYNAME;
        }

        ///////////////////////////////////////////////////////////////////
        // MEMBER TagColumnNameForTable
        // DESCRIPTION
        // Get the name of the tag column given the table name
        ////////////////////////////////////////////////////////////////////
        public override string TagColumnNameForTable(string tabname)
        {
            // First get the DataLinks Manager
            if (this.DataLinksManager == null)
                return string.Empty;
            // The table must exist in the project database, otherwise there is no tag column.
            PnPDatabase pnpDatabase = this.DataLinksManager.GetPnPDatabase();
            // Unknown table names give an empty string, the same result as a table of no listed
            // kind.
            if ((pnpDatabase.Tables.Contains(tabname)) == false)
                return string.Empty;
            PnPTable table = pnpDatabase.Tables[tabname];
            // Kinds are tested in this order and the first match wins, so a table of more than one
            // kind gets the earlier column.
            if ((table.IsKindOf(TAGREGISTRYNAME)))
                return EQUIPMENTTAGCOLUMN;
            else if ((table.IsKindOf(NOZZLESTABLE)))
                return NOZZLESTAGCOLUMN;
            else if ((table.IsKindOf(HANDVALVESTABLE)))
                return HANDVALVESTAGCOLUMN;
            else if ((table.IsKindOf(INSTRUMENTATIONTABLE)))
                return INSTRUMENTATIONTAGCOLUMN;
            else if ((table.IsKindOf(PIPELINEGROUPTABLE)))
                return PIPELINEGROUPTAGCOLUMN;
            // punt
            return string.Empty;
        }

        ///////////////////////////////////////////////////////////////////
        // MEMBER TagRegistryEventHandler
        // DESCRIPTION
        // Tag registry event handler
        ///////////////////////////////////////////////////////////////////
        protected override void TagRegistryEventHandler(object sender, TagRegistryEventArgs e)
        {
            // Only candidate-tag requests are handled here. Every other action is forwarded to the
            // base handler, and that ends the processing.
            if (e.Action != TagRegistryAction.RequestCandidateTagValue)
            {
                base.TagRegistryEventOccured(e);
                return;
            }
            // A missing database or table leaves the event untouched and Handled unset.
            PnPDatabase pnpDatabase = this.DataLinksManager.GetPnPDatabase();

            if (pnpDatabase == null || pnpDatabase.Tables.Contains(e.TableName) == false) 
                return;
            // Based on type, generate the TAG number
            PnPTable pnpTable =  pnpDatabase.Tables[e.TableName];
            // Nozzle Type ?
            if (String.Compare (e.TagRegistryName  ,TAGREGISTRYNAME ,StringComparison.OrdinalIgnoreCase)==0 &&
                pnpTable.IsKindOf (NOZZLESTABLE) &&
                String.Compare (e.ColumnName , NOZZLESTAGCOLUMN,StringComparison.OrdinalIgnoreCase ) == 0)
            {
                // Marked handled as soon as the nozzle column matches, even when no candidate is
                // produced because the tag is empty or no owner exists.
                e.Handled = true;
                // An empty tag value leaves CandidateTagValue as it was.
                if (!String.IsNullOrEmpty (e.TagValue))
                {

                    // Find the owner
                    PnPRowIdArray owners = m_dataLinkManager.GetRelatedRowIds(ASSERTOWNERSHIPRELNAME , ASSERTOWNERSHIPOWNEDROLE , e.RowId, ASSERTOWNERSHIPOWNERROLE);
                    // Owners are found through the ownership relationship, starting from this row
                    // in the owned role. Only the first owner row id is used.
                    if (owners.Count > 0)
                    {
                        // The candidate is built from the entered tag value and the owner's row id
                        // by the common helper.
                        string newNozzleTagValue = Autodesk.ProcessPower.Common.PnPCommonMgdHelper.BuildNozzleTag (e.TagValue , owners.First.Value);
                        // The built tag is offered back through the event arguments.
                        e.CandidateTagValue = newNozzleTagValue;
                    }
                }
            } 
            // Returns in every case.
            return;
        }

        /// <summary>
        /// These five plugin directories and files count as referenced by a P&amp;ID project. Every
        /// other section is decided by the base class.
        /// </summary>
        protected override bool ContainsReferenceTo (string section)
        {
            // Support contains references for new plugin related directories and files
            if (String.Compare (section, "ProjectDirectories/ReportQueriesDirectory", StringComparison.OrdinalIgnoreCase) == 0)
                return true;
            if (String.Compare(section, "ProjectDirectories/ImportExportSettingsDirectory", StringComparison.OrdinalIgnoreCase) == 0)
                return true;
            if (String.Compare(section, "ProjectFiles/SymbolAndStyleCacheFile", StringComparison.OrdinalIgnoreCase) == 0)
                return true;
            if (String.Compare(section, "ProjectFiles/SubstitutionPalettesFile", StringComparison.OrdinalIgnoreCase) == 0)
                return true;
            if (String.Compare (section,"ProjectFiles/ProjectDwtTemplateFile",StringComparison.OrdinalIgnoreCase ) == 0)
                return true; 
            // Section names are matched ignoring case before falling back.
            return base.ContainsReferenceTo(section);   
        }

        // Get the metadata tables 
        public override string[] MetadataTables
        {
            get
            {
                // Base tables come first, then the P&ID tables. A base of 3 and 2 P&ID names give
                // a 5-entry array with duplicates kept.
                string[] projectmetadata = base.MetadataTables;
                int basemetadatacnt = projectmetadata.Length;
                // A copy of the static list, so the static array is only read.
                List<string> pnid_metadata = new List<string>(s_PnIdMetadata);
                int pnidmetadatacnt = pnid_metadata.Count;
                // Sized to hold both lists exactly; the index i fills it in order.
                string[] allmetadata = new string [basemetadatacnt + pnidmetadatacnt];
                int i = 0;
                foreach (string s in projectmetadata)
                    allmetadata[i++] = s;
                foreach (string s in pnid_metadata)
                    allmetadata[i++] = s;
                return allmetadata;
            }
        }
        public override PnPSyncDirectFilteredConflictResolver LocalWorkspaceConflictResolver
        {

            get
            {
                // A new resolver is built on every get. It relays changes row by row from the
                // local workspace to the external data source.
                return new PnIdLocalWorkspaceConflictResolver(DataLinksManager.GetPnPDatabase(), PnPSyncDirection.eLocalWorkspaceToExternalDataSource, PnPSyncConflictResolution.eRelayChangesForEachRow);
            }
        }



        /// <summary>
        /// Returns the line group row ids reached from lines in the given drawing. A drawing with
        /// no id greater than zero gives an empty array.
        /// </summary>
        internal PnPRowIdArray CollectLineGroupsInDrawing(Database dwgdb, DataLinksManager dlm, string grouptablename)
        {
            // Filled only when the drawing is known to the project.
            PnPRowIdArray nrow = new PnPRowIdArray();
            try
            {
                // A drawing id above zero means the drawing is registered in the project.
                if (dlm.GetDrawingId(dwgdb) > 0)
                {
                    // The relationship types come from the same PnP database as the line rows.
                    PnPDatabase relDatabase = dlm.GetPnPDatabase();
                    int[] nLgIDs = null;
                    // The group table name selects the relationship and line table: pipe lines for
                    // pipe groups, signal lines for signal groups.
                    if (String.Compare(grouptablename, PipeLineGroup, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        PnPRelationshipType dtpgrpRelType = relDatabase.RelationshipTypes[PipeLineGroupRelationShip];
                        PnPRowIdArray  drawLineIDs = dlm.SelectAcPpRowIds(dwgdb, PipeLines);
                        // FindRelatedRows maps the drawing's pipe line ids, in the line role, to
                        // ids in the group role.
                        nLgIDs = dtpgrpRelType.FindRelatedRows(PipeLine, drawLineIDs, PipeLineGroup);
                    }
                    else if (String.Compare(grouptablename, SignalLineGroup, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        PnPRelationshipType dtsgrpRelType = relDatabase.RelationshipTypes[SignalLineGroupRelationShip];
                        PnPRowIdArray drawLineIDs = dlm.SelectAcPpRowIds(dwgdb, SignalLines);
                        // Same lookup as for pipe line groups, through the signal relationship and
                        // roles.
                        nLgIDs = dtsgrpRelType.FindRelatedRows(SignalLine, drawLineIDs, SignalLineGroup);
                    }
                    // The group ids are copied into a PnPRowIdArray for the caller.
                    foreach (int id in nLgIDs)
                        nrow.AddLast(id);
                }
            }
            catch (System.Exception)
            {
                // The exception propagates unchanged to the caller.
                throw;
            }
            // Empty when the drawing was not registered.
            return nrow;
        }

        /// <summary>
        /// With a drawing, returns the groups reached from that drawing's lines. Without one,
        /// returns every row of both group tables. Pipe line groups come first, then signal line
        /// groups.
        /// </summary>
        public override PnPRowIdArray GetGroupIds(Database dwg, bool bHasItems)
        {
            // Both group tables and relationships live in this one database.
            DataLinksManager dlm = DataLinksManager;
            PnPDatabase relDatabase = dlm.GetPnPDatabase();
            PnPRowIdArray all = new PnPRowIdArray();

            // Reused for the pipe pass and then the signal pass.
            PnPRowIdArray nrow = null;
            if (dwg != null)
            {
                // Get all the line groups that have the components 
                // pipe lines and/or signal lines
                nrow = CollectLineGroupsInDrawing(dwg, dlm, PipeLineGroup);
            }
            else
            {
                // No drawing: every pipe line group id in the project.
                nrow = relDatabase.Tables[PipeLineGroup].SelectIds(null,  null);
            }

            // Appended in the order returned.
            if (nrow != null)
            {
                foreach (int id in nrow)
                    all.AddLast(id);
            }

            // Second pass for signal line groups, with the same drawing rule.
            if (dwg != null)
            {
                // Get all the line groups that have the components 
                // pipe lines and/or signal lines
                nrow = CollectLineGroupsInDrawing(dwg, dlm, SignalLineGroup);
            }
            else
            {
                // No drawing: every signal line group id.
                nrow = relDatabase.Tables[SignalLineGroup].SelectIds(null, null);
            }
            if (nrow != null)
            {
                foreach (int id in nrow)
                    all.AddLast(id);
            }
           // Holds pipe group ids followed by signal group ids.
           return all;
        }

        #region "Painter Style"

        /// <summary>
        /// True when a row in the painter styles table has this name. A null database or a missing
        /// table gives false.
        /// </summary>
        public bool CheckStyleExists(String strStyleName, PnPDatabase db)
        {
            if (db == null)
                return false;
            if (!db.Tables.Contains(PainterStylesTable))
                return false;
            PnPTable pnpPainterStyle = db.Tables[PainterStylesTable];
                
            // The column is quoted as an SQL identifier and the name as an SQL literal. So a name
            // with a quote becomes an escaped literal instead of breaking the clause.
            string strQuery = PnPDatabase.ToSQLIdentifier(StyleNameColumn) +
                            "=" + PnPDatabase.ToSQLLiteral(strStyleName);
            // Any row matching the clause counts as existing.
            return (pnpPainterStyle.Select(strQuery).Any());

        }

        /// <summary>
        /// Appends every painter style, global style and color setting row of the source project to
        /// this project. Only the listed columns are copied and no existing names are checked.
        /// </summary>
        private bool CopyPainterStyleSchemeData(PnIdProject sourcePrj)
        {
            try
            {
                // A null source project is the only input check.
                if (sourcePrj == null)
                    return false;
                // Get the Data links manager for the source project 
                PnPDatabase relSourceDatabase = sourcePrj.DataLinksManager.GetPnPDatabase();
                if (relSourceDatabase == null)
                    return false;
                PnPDatabase relDestDatabase = DataLinksManager.GetPnPDatabase();
                if (relDestDatabase == null)
                    return false;
                // Make sure that all the three tables exists
                if (!((relSourceDatabase.Tables.Contains(PainterStylesTable)) && (relSourceDatabase.Tables.Contains(GlobalStyleTable))
                    && (relSourceDatabase.Tables.Contains(ColorSettingsTable))))
                    return true;
                if (!((relDestDatabase.Tables.Contains(PainterStylesTable)) && (relDestDatabase.Tables.Contains(GlobalStyleTable))
                    && (relDestDatabase.Tables.Contains(ColorSettingsTable))))
                    return true;
                // Style definitions first: name, color-by property, description and property table
                // name. The destination assigns its own row ids.
                PnPTable pnpsourceTable = relSourceDatabase.Tables[PainterStylesTable];
                PnPTable pnpdestTable = relDestDatabase.Tables[PainterStylesTable];
                foreach (PnPRow pnprow in pnpsourceTable.Select())
                {
                    PnPRow newrow = pnpdestTable.NewRow();
                    newrow[StyleNameColumn] = pnprow[StyleNameColumn];
                    newrow[ColorByColumn] = pnprow[ColorByColumn];
                    newrow[DescriptionColumn] = pnprow[DescriptionColumn];
                    newrow[PropertyTableNameColumn] = pnprow[PropertyTableNameColumn];
                    pnpdestTable.Rows.Add(newrow);
                }

                // Global style rows carry only the current style name.
                pnpsourceTable = relSourceDatabase.Tables[GlobalStyleTable];
                pnpdestTable = relDestDatabase.Tables[GlobalStyleTable];
                foreach (PnPRow pnprow in pnpsourceTable.Select())
                {
                    PnPRow newrow = pnpdestTable.NewRow();
                    newrow[CurrentStyleColumn] = pnprow[CurrentStyleColumn];
                    pnpdestTable.Rows.Add(newrow);
                }

                // Color settings rows: style name, property value, color and transparency.
                pnpsourceTable = relSourceDatabase.Tables[ColorSettingsTable];
                pnpdestTable = relDestDatabase.Tables[ColorSettingsTable];
                foreach (PnPRow pnprow in pnpsourceTable.Select())
                {
                    PnPRow newrow = pnpdestTable.NewRow();
                    newrow[StyleNameColumn] = pnprow[StyleNameColumn];
                    newrow[PropValueColumn] = pnprow[PropValueColumn];
                    newrow[ColorValueColumn] = pnprow[ColorValueColumn];
                    newrow[TransparencyColumn] = pnprow[TransparencyColumn];
                    pnpdestTable.Rows.Add(newrow);

                }
                // True when all three tables were copied or nothing needed copying.
                return true;

            }
            catch
            {
            }
            // Any exception is swallowed and gives false. Rows added before the failure stay in
            // the destination tables.
            return false;
        }

        /// <summary>
        /// Builds the three default styles in order: off-spec piping, color by service, color by
        /// size. It then picks the current style and commits with AcceptChanges.
        /// </summary>
        public void CreateDefaultPainterStyle()
        {

            // First get the PnP database
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            // No database means no defaults at all.
            if (db == null)
                return;

            // CreateOffSpecPipingStyle adds its own color settings only when the style is new.
            CreateOffSpecPipingStyle();

            string strStyleName = EN_ColorByServiceStyleName;
            string strDescription = ColorByServiceStyleDescription;
            string strColorBy = DefaultColorByProperty_Service;
            // -1 means the style already exists or could not be made. Color settings are added
            // only for a new style, so a rerun adds no duplicate settings.
            int rowId = CreatePainterStyle(strStyleName, strColorBy, DefaultPropertyServiceTableName, strDescription);
            string strPickListName = DefaultPickListName_Service;
            if (rowId != -1)
                AddDefaultColorSettings(strStyleName, DefaultPickListName_Service); 
            
            strStyleName = EN_ColorBySizeStyleName;
            strDescription = ColorBySizeStyleDescription;
            strColorBy = DefaultColorByProperty_Size;
            // The imperial size pick list is the fallback when no table has a size column.
            strPickListName = DefaultPickListName_Size_Imperial;
            rowId = CreatePainterStyle(strStyleName, strColorBy, PipeLinesTable, strDescription);
            if (rowId != -1)
            {
                // The first table in the collection with a size column supplies the pick list name
                // from its column attribute.
                foreach (PnPTable pnptable in db.Tables)
                {
                    if (pnptable.Columns.Contains(Size_Column))
                    {
                        strPickListName = pnptable.GetColumnAttribute(Size_Column, colAtt_PICKLISTNAME);
                        break;
                    }
                }
               
                // Uses either the attribute value or the imperial fallback.
                AddDefaultColorSettings(strStyleName, strPickListName);

            }

            // Spec-driven projects start on the off-spec piping style, others on color by service.
            if (IsSpecDrivenProject())
                SetCurrentPainterStyle(EN_OffSpecPipingStyleName );
            else
                SetCurrentPainterStyle(EN_ColorByServiceStyleName);

            // Committed once, after all rows and the current style were written.
            db.AcceptChanges();

        }

        /// <summary>
        /// Needs a name, a color-by property, a property table name and at least one color setting.
        /// Any missing one ends the call with no row and no error.
        /// </summary>
        public void CreatePainterStyle (PainterStyleInfo styleInfo)
        {
            if (styleInfo == null )
                return; 
            string strStyleName = styleInfo.PainterStyleName ;
            if (String.IsNullOrEmpty(strStyleName))
                return;
            string strColorBy = styleInfo.ColorByProperty ;
            if (String.IsNullOrEmpty(strColorBy))
                return;
            string strPropertyTableName = styleInfo.PropertyTableName;
            if (String.IsNullOrEmpty(strPropertyTableName))
                return;
            List<ColorSetting> colorSettings = styleInfo.ColorSettings;
            if (colorSettings == null || colorSettings.Count <= 0)
                return;
            // The description may be null or empty.
            string strDescription = styleInfo.StyleDescription; 
            // Fails with -1 when a style of that name already exists.
            int rowId = CreatePainterStyle(strStyleName, strColorBy, strPropertyTableName, strDescription);
            if (rowId != -1)
            {
                AddColorSettings(strStyleName, colorSettings);
                // RowId is written back only on success, so callers can check it to see whether
                // the style was added.
                styleInfo.RowId = rowId; 
            }
        }

        /// <summary>
        /// Returns the new row id, or -1 when the name or color-by is empty, the database or table
        /// is missing, or the name is taken. The property table and description may be empty.
        /// </summary>
        public int CreatePainterStyle(String strStyleName, String strColorBy, 
                           String strPropertyTableName, String strDescription)
        {
            if (String.IsNullOrEmpty (strStyleName) || String.IsNullOrEmpty (strColorBy))
                return -1;
            // Looked up again rather than passed in.
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            if (db == null)
                return -1;
            if (!db.Tables.Contains(PainterStylesTable))
                return -1;
            // First check whether the style already exists
            if (CheckStyleExists(strStyleName, db))
                return -1; // Error
            // Now create a new row in the table 
            PnPTable pnpPainterStyle = db.Tables[PainterStylesTable];
            // Columns are resolved once by name and used to index the new row.
            PnPColumn columnStyleName = pnpPainterStyle.Columns[StyleNameColumn];
            PnPColumn columnColorBy = pnpPainterStyle.Columns[ColorByColumn];
            PnPColumn columnDesc = pnpPainterStyle.Columns[DescriptionColumn];
            PnPColumn columnPropTableName = pnpPainterStyle.Columns[PropertyTableNameColumn];

            // The row gets its id once it is added to the table.
            PnPRow newRow = pnpPainterStyle.NewRow();
            newRow[columnStyleName] = strStyleName;
            newRow[columnColorBy] = strColorBy;
            newRow[columnPropTableName] = strPropertyTableName;
            newRow[columnDesc] = strDescription;

            // After this the row id is available.
            pnpPainterStyle.Rows.Add(newRow);
            // Read after Rows.Add, the value the callers compare against -1.
            int rowId = newRow.RowId;
            // Listeners hear of the addition only after the row is in the table.
            NotifyPainterStyleModified(PainterStyleOperation.Added, strStyleName);

            return rowId;
        }

        // Create the off spec piping painter style
        public void CreateOffSpecPipingStyle()
        {
            // Colors pipes by their spec status and uses no property table, so an empty string is
            // passed.
            string strStyleName = EN_OffSpecPipingStyleName;
            string strDescription = LocalResources.IDS_OFF_SPEC_PIPING_STYLE_DESCRIPTION;
            string strColorBy = Spec_Status;
            int rowId = CreatePainterStyle(strStyleName, strColorBy, string.Empty, strDescription);
            if (rowId != -1)
            {
                // Settings are added only when the style was newly created.
                List<ColorSetting> cs = CreateOffSpecPipeColorSettings();
                AddColorSettings(strStyleName, cs);

            }
        }

        /// <summary>
        /// Two fixed settings: Off_Spec maps to AutoCAD Color Index 1 and In_Spec to index 2, both
        /// with transparency 0.
        /// </summary>
        public List<ColorSetting> CreateOffSpecPipeColorSettings()
        {
            List<ColorSetting> cs = new List<ColorSetting>();
            ColorSetting colorSetting = new ColorSetting();

            // ByAci makes the number an AutoCAD Color Index entry rather than an RGB value.
            Color col = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, (short)1);
            colorSetting.PropertyValue = Off_Spec;
            colorSetting.PropertyColor = col;
            colorSetting.TransparenceyValue = 0;
            cs.Add(colorSetting);

            colorSetting = new ColorSetting();
            col = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, (short)2);
            colorSetting.PropertyValue = In_Spec;
            colorSetting.PropertyColor = col;
            colorSetting.TransparenceyValue = 0;
            cs.Add(colorSetting);
            return cs;
        }

        /// <summary>
        /// Deletes by the name from the localized resource string, through the same three-table
        /// removal as DeletePainterStyle.
        /// </summary>
        public void DeleteOffSpecPipingStyle()
        {
            PainterStyleInfo psi = new PainterStyleInfo();
            psi.PainterStyleName = LocalResources.IDS_OFF_SPEC_PIPING_STYLE_NAME;
            DeletePainterStyle(psi);
        }
      
        /// <summary>
        /// Removes the style row, then its color settings, then the global row if it names this
        /// style. Each step runs even when the earlier ones found nothing.
        /// </summary>
        public void DeletePainterStyle(PainterStyleInfo styleInfo)
        {
            if (styleInfo == null)
                return;
            string strStyleName = styleInfo.PainterStyleName;
            if (String.IsNullOrEmpty(strStyleName))
                return;
            // Private overload removes the style row and notifies only when one existed.
            DeletePainterStyle(strStyleName);
            DeleteColorSettings(strStyleName);
            DeleteCurrentStyle(strStyleName);
        }
        
        /// <summary>
        /// Same three-step removal, keyed by name instead of a PainterStyleInfo.
        /// </summary>
        public void DeletePainterStyleInfo(String strStyleName)
        {
            if (String.IsNullOrEmpty(strStyleName))
                return;
            DeletePainterStyle(strStyleName);
            DeleteColorSettings(strStyleName);
            DeleteCurrentStyle(strStyleName);
        }

        /// <summary>
        /// The removal notification is sent only when at least one row was removed.
        /// </summary>
        private void DeletePainterStyle(String strStyleName)
        {
            if (DeleteRows(PainterStylesTable, strStyleName, StyleNameColumn))
             NotifyPainterStyleModified(PainterStyleOperation.Removed, strStyleName);
        }

        /// <summary>
        /// Removes every setting row for the style, with no notification.
        /// </summary>
        public void DeleteColorSettings(String strStyleName)
        {
            DeleteRows(ColorSettingsTable, strStyleName, StyleNameColumn);
        }
        /// <summary>
        /// If the current style was this one, the global row is removed and listeners are told the
        /// current style is now empty.
        /// </summary>
        private void DeleteCurrentStyle(String strStyleName)
        {
            if (DeleteRows(GlobalStyleTable, strStyleName, CurrentStyleColumn))
                NotifyCurrentStyleChanged(String.Empty);
        }
        /// <summary>
        /// Removes every row whose column equals the name, ignoring case. True only if at least one
        /// row went; empty arguments, a missing database or table, or no match give false.
        /// </summary>
        private bool DeleteRows(string tableName, string strStyleName, string styleColumnName)
        {
            if (String.IsNullOrEmpty(tableName) || String.IsNullOrEmpty(strStyleName) ||
                String.IsNullOrEmpty(styleColumnName))
                return false;

            // Each table is fetched fresh from the project database.
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            if (db == null)
                return false;
            if (!db.Tables.Contains(tableName))
                return false;
            PnPTable pnpTable = db.Tables[tableName];
            PnPColumn styleColumn = pnpTable.Columns[styleColumnName];
            List<PnPRow> rows = GetRows(pnpTable, styleColumn, strStyleName);
            if (rows == null || rows.Count <= 0)
                return false;
            // Rows are collected first and removed afterwards, so the table is not changed while
            // it is being searched.
            foreach (PnPRow row in rows)
                pnpTable.Rows.Remove(row);
            return true; 
        }
        /// <summary>
        /// Null for null arguments or an empty table; otherwise a list that may be empty. A cell
        /// that is not a string reads as null and matches nothing.
        /// </summary>
        private List<PnPRow> GetRows(PnPTable table, PnPColumn checkColumn, string checkString)
        {
            if (table == null || checkColumn == null)
                return null;
            // Select with no arguments returns every row, scanned in memory.
            PnPRow[] Rows = table.Select();
            if (Rows == null || Rows.Length == 0)
                return null;
            List<PnPRow> returnRows = new List<PnPRow>();
            foreach (PnPRow nRow in Rows)
            {
                // The cell is read as a string and compared without regard to case.
                if (String.Compare((nRow[checkColumn] as string),checkString, StringComparison.OrdinalIgnoreCase) == 0)
                    returnRows.Add(nRow);
            }

            return returnRows;
        }

        /// <summary>
        /// Writes the name into the first row of the global style table, creating that row if the
        /// table is empty. The name is not checked against the painter styles table.
        /// </summary>
        public void SetCurrentPainterStyle(String strStyleName)
        {
            if (String.IsNullOrEmpty(strStyleName))
                return;
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            if (db == null)
                return;
            if (!db.Tables.Contains(GlobalStyleTable))
                return;
            PnPTable pnpGlobalStyle = db.Tables[GlobalStyleTable];
            // The table is treated as holding one row; only rows[0] is read or written.
            PnPColumn column = pnpGlobalStyle.Columns[CurrentStyleColumn];
            PnPRow[] rows = pnpGlobalStyle.Select();

            if (rows.Length > 0)
            {
                PnPRow nRow = rows[0];
                // Written only when the stored value differs, with case-sensitive comparison.
                if (String.Compare(((nRow[column]).ToString()), strStyleName, StringComparison.Ordinal) != 0)
                    nRow[column] = strStyleName;
            }
            else
            {
                // Create a new row
                PnPRow nRow = pnpGlobalStyle.NewRow();
                // First use in a project: the global row is created here.
                nRow[column] = strStyleName;
                pnpGlobalStyle.Rows.Add(nRow);
            }
            // Listeners are notified even when the stored name was already the same.
            NotifyCurrentStyleChanged(strStyleName);
        }

        /// <summary>
        /// Null when the database, the global style table or any row is missing.
        /// </summary>
        public string GetCurrentPainterStyle()
        {
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            if (db == null)
                return null;
            if (!db.Tables.Contains(GlobalStyleTable))
                return null;
            PnPTable pnpGlobalStyle = db.Tables[GlobalStyleTable];
            PnPColumn column = pnpGlobalStyle.Columns[CurrentStyleColumn];
            // Same single-row convention as SetCurrentPainterStyle.
            PnPRow[] rows = pnpGlobalStyle.Select();
            if ((rows == null) || (rows.Length == 0))
                return null;
             // Reads the first row only. A value that is not a string gives null.
             return  rows[0][column] as string;
       } 
        #endregion "Painter Style"
    }
}
