/*
 * Upgrades a Plant project whose stored version string equals VERSION_6 by changing its part XML,
 * data cache schemas and drawings. GetAffectedFiles gathers each part's XML, data cache and
 * existing drawing files. MigrateDatabase runs a per-part-type step: the piping part gains weight
 * and geometry columns, and the ortho part gets two project variables. MigratePartXml creates
 * ortho style folders for the piping part and repoints ortho template and cache paths.
 * MigrateProjectDrawing relinks ortho entities to project-item GUIDs, or moves P&ID lines that
 * have connected off-page connectors onto new rows with their relationships re-created.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Migration;

using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnPCommonDbx;

using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;

using Autodesk.ProcessPower.Common;

using PmApp = Autodesk.ProcessPower.ProjectManager;


namespace Autodesk.ProcessPower.Migration
{
    internal partial class Migrate2013to2014 : MigrationAdapter
    {
        #region Constructors

        public Migrate2013to2014()
        {
            // Empty
        }

        #endregion Constructors

        #region Migration Methods

        public override bool IsApplicable(string ver)
        {
            bool bRetVal = false;
            // The match is exact, ordinal and case-sensitive, so any other version string,
            // including one that differs only in case, makes this adapter not applicable.
            if (String.Compare(PnPProjectMigrationHelper.VERSION_6, ver, StringComparison.Ordinal) == 0)
            {
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// missingOptionalFiles is supplied by the caller and is filled in place, so it must not be
        /// null when any P&amp;ID, piping or ortho part has drawings.
        /// </summary>
        public override StringCollection GetAffectedFiles(PlantProject prj, StringCollection missingOptionalFiles)
        {
            StringCollection retVal = new StringCollection();

            foreach (PmApp.Project proj in prj.ProjectParts)
            {
                // The XML and data cache files are listed for every part type, but only when the
                // path is non-empty.
                if (!string.IsNullOrEmpty(proj.ProjectXmlFile))
                    retVal.Add(proj.ProjectXmlFile);

                if (!string.IsNullOrEmpty(proj.DataCacheFile))
                    retVal.Add(proj.DataCacheFile);

                if (proj is PmApp.PnIdProject)
                {
                    // Unlike the two entries above, the symbol and style cache path is added
                    // without an empty check, so an empty value still becomes an entry.
                    retVal.Add(proj.SymbolAndStyleCacheFile);

                    // Found drawing files in PnPProject
                    proj.GetPnPDrawingFiles().ForEach(delegate(PnPProjectDrawing d)
                    {
                        // Existence is checked at collection time: drawings present on disk become
                        // affected files, and absent ones are reported separately rather than
                        // failing the migration.
                        string fileFullPath = d.ResolvedFilePath;
                        if (File.Exists(fileFullPath))
                        {
                            retVal.Add(fileFullPath);
                        }
                        else
                        {
                            missingOptionalFiles.Add(fileFullPath);
                        }
                    });
                }
                else if ((proj is P3dProjectParts.PipingProject || (proj is P3dProjectParts.OrthoProject)))
                {
                    // Found drawing files in PnPProject
                    proj.GetPnPDrawingFiles().ForEach(delegate(PnPProjectDrawing d)
                    {
                        // Piping and ortho drawings are sorted the same way as P&ID drawings;
                        // parts of any other type contribute only their XML and data cache files.
                        string fileFullPath = d.ResolvedFilePath;
                        if (File.Exists(fileFullPath))
                        {
                            retVal.Add(fileFullPath);
                        }
                        else
                        {
                            missingOptionalFiles.Add(fileFullPath);
                        }
                    });
                }
            }

            return retVal;
        }

        public override bool IsDrawingEditorRequired()
        {
            // Reports that this step needs no drawing editor for its drawing work.
            return false;
        }

        public override bool MigrateDatabase(
              string strFileName,
              PmApp.Project prj)
        {
            // resVal records whether any per-type step reported a change; it decides whether the
            // pending data changes are accepted.
            bool resVal = false;
            // Rules stay disabled for every schema and variable change below, and the finally
            // block re-enables them even when a step throws.
            try
            {
                // Begin Migrating Project

                prj.DisableRules();

                // The three checks are separate ifs, but a part matches at most one type, so each
                // part runs at most one step. MigratePnIdDCF always returns true, so a P&ID part
                // always reaches AcceptChanges.
                if ((prj is PmApp.PnIdProject) && MigratePnIdDCF(prj))
                {
                    resVal = true;
                }
                if ((prj is P3dProjectParts.PipingProject) && MigratePipingDCF(prj))
                {
                    resVal = true;
                }
                if ((prj is P3dProjectParts.OrthoProject) && MigrateOrthoDCF(prj))
                {
                    resVal = true;
                }

                // Only accept the changes being made to the data if something changed.
                if (resVal)
                {
                    // AcceptChanges commits the pending changes on the part's data cache database;
                    // it runs once, after all steps for this part.
                    prj.DataLinksManager.GetPnPDatabase().AcceptChanges();
                }
            }
            finally
            {
                prj.EnableRules();
            }
            // The result is true whatever resVal holds; a failing step surfaces only as an
            // exception thrown out after the finally block.
            return true;
        }

        public override bool MigratePartXml(string strFileName, PmApp.Project resPrj)
        {
            // The folder and XML work acts on the part object itself, and its result is not
            // checked.
            MigrateFilesAndFolders(resPrj);
            return true;
        }

        public override bool MigrateProjectDrawing(Database target,
                                            Database pss,
                                            PmApp.Project prj)
        {
            // Handle null project - this means that the current drawing
            // is not an P&ID project drawing.
            if (prj == null)
            {
                // A null project means the drawing is not a project drawing, so it is reported as
                // migrated without changes.
                return true;
            }

            // Dispatch is by part type: piping drawings go to the shared 3D utility with the
            // part's data links manager, ortho drawings are relinked here, and P&ID drawings have
            // their lines migrated. Any other part type returns true untouched.
            if (prj is P3dProjectParts.PipingProject)
            {
                P3dProjectParts.PipingProject prjPiping = (prj as P3dProjectParts.PipingProject);
                return PnPInternalUtils.Utils.Migrate3DDwg2013to2014(target, prjPiping.DataLinksManager);
            }
            else if (prj is P3dProjectParts.OrthoProject)
            {
                return MigrateOrthoDrawing(target, prj);
            }
            else if (prj is PnIdProject)
            {
                PnIdProject prjPnId = (prj as PnIdProject);
                return this.MigratePnIdDrawing(prjPnId, target, prj.DataLinksManager);
            }
            return true;
        }

        public override bool MigrateProjectStylesDrawing(Database targetPss,
                                                  Database sourcePss,
                                                  PmApp.Project prj)
        {
            // Styles drawings are migrated the same way for every part type, from the source
            // styles database into the target one.
            MigrationUtil.migrateDWG(sourcePss, targetPss, null);
            return true;
        }

        public override bool MigrateOther(string strFileName, PlantProject prj)
        {
            // Do nothing.
            return true;
        }

        #endregion Migration Methods

        #region Private Methods

        private bool MigrateOrthoDrawing(Database target,
                                        PmApp.Project prj)
        {
            // The owning plant project is needed because linked partner entities may belong to a
            // different part, looked up below by part type.
            PlantProject plantProject = (prj as P3dProjectParts.OrthoProject).OwnerPlantProject;

            // Fix all the Ortho entities so that they all have valid GUIDs representing
            // their partner entities in the part project DWG.
            // NOTE: we can not remove this method because it allows us to run 
            // forensics against the DB to see which objects can not be migrated.
            using (OpenCloseTransaction ts = target.TransactionManager.StartOpenCloseTransaction())
            {
                BlockTable bt = (BlockTable)ts.GetObject(target.BlockTableId, OpenMode.ForRead);
                {
                    BlockTableRecord btr = (BlockTableRecord)ts.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    {
                        foreach (ObjectId id in btr)
                        {
                            // Every model space record is cast to Entity.
                            Entity entity = (Entity)ts.GetObject(id, OpenMode.ForRead);
                            // Retrieve the model id.
                            MdObjectId mdId = PnPDwg2dUtil.GetModelObjectId(entity);

                            // Only entities that carry a model link but lack a DWG GUID are
                            // repaired; unlinked entities and ones already holding a GUID are left
                            // alone.
                            if (!mdId.IsNull && string.IsNullOrEmpty(mdId.DwgGUID))
                            {
                                // Retrieve the project part uniquely identified by type.
                                Project project =
                                        plantProject.ProjectParts[mdId.PrjPartType];
                                // A missing part or project item leaves the entity's link as it
                                // was, so it can still be found by inspecting the database.
                                if (project != null)
                                {
                                    // Get the project item.
                                    PnPProjectItem prjItem =
                                        project.FindProjectItem(
                                                          mdId.PrjObjectId.DwgId);
                                    if (prjItem != null)
                                    {
                                        // Create a new mdid using the new link.
                                        MdObjectId mdObjectId = new MdObjectId(mdId.PrjObjectId, mdId.PrjPartType, mdId.Xform, prjItem.Guid);
                                        // Upgrade the object.
                                        entity.UpgradeOpen();
                                        // Update the link.
                                        PnPDwg2dUtil.AddModelObjectLink(entity, mdObjectId);
                                    }
                                }
                            }
                        }
                    }
                }
                // Should always commit.
                ts.Commit();
            }

            return true;
        }

        /// <summary>
        /// Folder creation runs first; UpdateOrthoXML then repoints paths only to files it finds
        /// present. Each helper acts on one part type (piping, then ortho), so for a given part at
        /// most one of them changes anything.
        /// </summary>
        private bool MigrateFilesAndFolders(PmApp.Project prj)
        {
            // Add new ortho folder structure in 2014
            CreateOrthoStyleFolders(prj);
            // Update stlye and symbol file paths in XML
            UpdateOrthoXML(prj);
            return true;
        }

        private void CreateOrthoStyleFolders(PmApp.Project prj)
        {
            if (prj == null) return;

            // The as-cast gives null for any part that is not the piping part, so only that part
            // gets ortho style folders.
            P3dProjectParts.PipingProject pProject = (prj as P3dProjectParts.PipingProject);
            if (pProject != null)
            {
                string projectFolderPath = Path.GetDirectoryName(pProject.ProjectXmlFile);

                string pnpInstallFolder    = RegUtils.GetLocalMachineVerticalEnvPath();                
                CultureInfo ci             = CultureInfo.CurrentUICulture;                
                // The style template source is a subfolder of the install path named after the
                // current UI culture, for example the install path plus "en-US".
                string stylesTemplateFolder      = Path.Combine(pnpInstallFolder, ci.Name);

                PnPProjectSetup.Util.CreateOrthosDirectories(projectFolderPath, stylesTemplateFolder, pProject);
            }
        }

        private void UpdateOrthoXML(PmApp.Project prj)
        {
            if (prj == null) return;

            P3dProjectParts.OrthoProject pProject = (prj as P3dProjectParts.OrthoProject);
            if (pProject != null)
            {
                // Both paths below are built from the ortho part's own XML folder.
                string projectFolderPath   = Path.GetDirectoryName(pProject.ProjectXmlFile);
                string dwtTemplateFileName = pProject.DwtTemplateFile; 

                // Update dwt template path
                string defaultDwtTemplateFilePath = Path.Combine(projectFolderPath, P3dProjectParts.OrthoProject.GetRelativeOrthoStylePath(P3dProjectParts.OrthoProject.DefaultStyleName), dwtTemplateFileName);
                // The template path is replaced only when the file exists at the new location;
                // otherwise the old value stays.
                if (File.Exists(defaultDwtTemplateFilePath))
                {
                    pProject.DwtTemplateFile = defaultDwtTemplateFilePath;
                }

                // Update symbol and style cache file
                string strsymbolStyleCacheFile = Path.Combine(pProject.GetOrthoStylesPath(), "OrthoSymbolStyles.dwg");

                // As with the template, the cache path switches to the styles folder only if that
                // drawing is already there.
                if (File.Exists(strsymbolStyleCacheFile))
                {
                    pProject.SymbolAndStyleCacheFile = strsymbolStyleCacheFile;
                }
            }
        }

        /// <summary>
        /// P&amp;ID data caches need no schema change here; the true result still lets
        /// MigrateDatabase accept changes for a P&amp;ID part.
        /// </summary>
        private static bool MigratePnIdDCF(PmApp.Project resPrj)
        {
            // Do nothing.
            return true;
        }

        private static bool MigrateOrthoDCF(PmApp.Project resPrj)
        {
            // A null part reports no change, so MigrateDatabase would not accept changes for it.
            if (resPrj == null)
                return false;

            // The two ortho project variables are set unconditionally, so a true result only means
            // they were written, not that they differed before.
            resPrj.SetProjectVariable("CURVEDELBOWCENTERLINE", "FALSE");
            resPrj.SetProjectVariable("SHOWHIDDENLINE", "TRUE");
            return true;
        }

        private static bool MigratePipingDCF(PmApp.Project resPrj)
        {
            // bRetVal turns true as soon as any SafeAddColumn or SafeAddColumnWithExpression call
            // returns true, which this method treats as a newly added column.
            bool bRetVal = false;
            PnPDatabase db = resPrj.DataLinksManager.GetPnPDatabase();

            // The two lists are reused for each group of tables and columns below and are cleared
            // between groups.
            StringCollection tableList = new StringCollection();
            StringCollection columnList = new StringCollection();

            tableList.Add("EngineeringItems");
            tableList.Add("SteelStructure");
            tableList.Add("P3dLineGroup");
            columnList.Add("COG X");
            columnList.Add("COG Y");
            columnList.Add("COG Z");

            foreach (string tableName in tableList)
            {
                // Tables that are absent from this cache are skipped silently, so a project
                // without steel tables still migrates its piping tables.
                if (db.Tables.Contains(tableName))
                {
                    PnPTable table = db.Tables[tableName];
                    foreach (string columnName in columnList)
                    {
                        // A length of -1 is passed for double columns; string columns below use
                        // the database's default string length.
                        if (MigrationAdapter.SafeAddColumn(table, columnName, typeof(double), -1))
                        {
                            // Migrate column attributes.
                            MigrationAdapter.SafeSetColumnAttribute(table, columnName, "ISGEOMETRY", "TRUE");
                            bRetVal = true;
                        }
                    }
                }
            }   

            tableList.Clear();
            columnList.Clear();

            tableList.Add("Pipe");
            tableList.Add("PipeBend");
            tableList.Add("Support");
            tableList.Add("StructureMember");

            foreach (string tableName in tableList)
            {
                if (db.Tables.Contains(tableName))
                {
                    PnPTable table = db.Tables[tableName];
                    if (MigrationAdapter.SafeAddColumn(table, "LinearWeight", typeof(double), -1))
                    {
                        // UNITTYPE names the companion column that holds the unit. It is set
                        // directly on the table, not through the Safe helper, and only when the
                        // weight column was just added.
                        table.SetColumnAttribute("LinearWeight", "UNITTYPE", "LinearWeightUnit");
                        bRetVal = true;
                    }
                    // The unit column is added independently, so a table that already had one of
                    // the pair only gains the other.
                    if (MigrationAdapter.SafeAddColumn(table, "LinearWeightUnit", typeof(string), PnPDatabase.DefaultStringValueLength))
                    {
                        bRetVal = true;
                    }
                }
            }

            tableList.Clear();
            columnList.Clear();

            tableList.Add("StructurePlate");

            foreach (string tableName in tableList)
            {
                if (db.Tables.Contains(tableName))
                {
                    PnPTable table = db.Tables[tableName];
                    // Plates carry weight per area rather than per length, with the same
                    // value-and-unit column pattern.
                    if (MigrationAdapter.SafeAddColumn(table, "AreaWeight", typeof(double), -1))
                    {
                        table.SetColumnAttribute("AreaWeight", "UNITTYPE", "AreaWeightUnit");
                        bRetVal = true;
                    }
                    if (MigrationAdapter.SafeAddColumn(table, "AreaWeightUnit", typeof(string), PnPDatabase.DefaultStringValueLength))
                    {
                        bRetVal = true;
                    }
                }
            }

            tableList.Clear();
            columnList.Clear();

            tableList.Add("P3dLineGroup");
            tableList.Add("SteelStructure");

            foreach (string tableName in tableList)
            {
                if (db.Tables.Contains(tableName))
                {
                    PnPTable table = db.Tables[tableName];
                    // Line groups and steel structures get a plain Weight column with its unit, on
                    // top of the COG columns added earlier.
                    if (MigrationAdapter.SafeAddColumn(table, "Weight", typeof(double), -1))
                    {
                        table.SetColumnAttribute("Weight", "UNITTYPE", "WeightUnit");
                        bRetVal = true;
                    }
                    if (MigrationAdapter.SafeAddColumn(table, "WeightUnit", typeof(string), PnPDatabase.DefaultStringValueLength))
                    {
                        bRetVal = true;
                    }
                }
            }

            if (db.Tables.Contains("PipeRunComponent"))
            {
                columnList.Clear();
                columnList.Add("TOP");
                columnList.Add("BOP");

                PnPTable table = db.Tables["PipeRunComponent"];
                foreach (string columnName in columnList)
                {
                    // TOP and BOP are expression columns whose expression is "#Callback", marked
                    // geometry, read-only and not removable once added.
                    if (MigrationAdapter.SafeAddColumnWithExpression(table, columnName, typeof(double), -1, "#Callback"))
                    {
                        // Migrate column attributes.
                        MigrationAdapter.SafeSetColumnAttribute(table, columnName, "ISGEOMETRY", "TRUE");
                        MigrationAdapter.SafeSetColumnAttribute(table, columnName, "ISREADONLY", "TRUE");
                        MigrationAdapter.SafeSetColumnAttribute(table, columnName, "ISREMOVABLE", "FALSE");
                        bRetVal = true;
                    }
                }
            }

            if (db.Tables.Contains("SteelStructure"))
            {
                columnList.Clear();
                columnList.Add("TOS");
                columnList.Add("BOS");

                PnPTable table = db.Tables["SteelStructure"];
                foreach (string columnName in columnList)
                {
                    // TOS and BOS are plain double columns, marked geometry and read-only, but not
                    // made non-removable.
                    if (MigrationAdapter.SafeAddColumn(table, columnName, typeof(double), -1))
                    {
                        // Migrate column attributes.
                        MigrationAdapter.SafeSetColumnAttribute(table, columnName, "ISGEOMETRY", "TRUE");
                        MigrationAdapter.SafeSetColumnAttribute(table, columnName, "ISREADONLY", "TRUE");
                        bRetVal = true;
                    }
                }
            }

            if (db.Tables.Contains("StructureMember"))
            {
                columnList.Clear();
                columnList.Add("COS X");
                columnList.Add("COS Y");
                columnList.Add("COS Z");

                StringCollection expressionList = new StringCollection();
                expressionList.Add("0.5*(\"Start X\"+\"End X\")");
                expressionList.Add("0.5*(\"Start Y\"+\"End Y\")");
                expressionList.Add("0.5*(\"Start Z\"+\"End Z\")");

                PnPTable table = db.Tables["StructureMember"];
                // columnList[i] is paired with expressionList[i]. For a member with Start X 2 and
                // End X 6, COS X evaluates to 0.5*(2+6) = 4, the member's midpoint.
                for (int i=0; i<columnList.Count; i++)                
                {
                    string columnName = columnList[i];
                    if (MigrationAdapter.SafeAddColumnWithExpression(table, columnName, typeof(double), -1, expressionList[i]))
                    {
                        // Migrate column attributes.
                        MigrationAdapter.SafeSetColumnAttribute(table, columnName, "ISGEOMETRY", "TRUE");
                        MigrationAdapter.SafeSetColumnAttribute(table, columnName, "ISREADONLY", "TRUE");
                        bRetVal = true;
                    }
                }
            }

            return bRetVal;
        }

        private bool MigratePnIdDrawing(PnIdProject prj,
                                              Database dwg,
                                              DataLinksManager dlm)
        {
            // Line groups are migrated before any line rows are replaced, and their drawing
            // dictionary is removed only at the end.
            MigrationUtil.migrateSlineGroups(dwg);

            // Get the connected lines
            PnPRowIdArray connectedLines = GetConnectedLines(dwg, dlm);

            int drawingId = dlm.GetDrawingId(dwg);

            foreach (int lineId in connectedLines)
            {
                string lineClassName = dlm.GetObjectClassname(lineId);
                // Only lines whose class is a kind of pipe line or signal line are migrated.
                if (IsKindOf(dlm, lineClassName, kPipeLines) ||
                    IsKindOf(dlm, lineClassName, kSignalLines))
                {
                    // Only process current drawing id.
                    if (dlm.HasLinksInDwg(lineId, drawingId))
                    {
                        // Relationships are read once per line, before any unlink, while the old
                        // row is still linked.
                        PnPRelationship[] rels = dlm.GetPnPDatabase().SelectRowRelationships(lineId);
                        // Every object of the line in this drawing gets its own new row. A line
                        // with two segments here yields two new rows, each with copied properties
                        // and re-created relationships.
                        foreach (PpObjectId ppId in dlm.FindAcPpObjectIds(lineId))
                        {
                            if (ppId.DwgId == drawingId)
                            {
                                int newLineId = CreateLineIdFrom(dlm, lineClassName, lineId);
                                MigrateRelationships(dlm, dwg, ppId, newLineId, lineId, rels);
                                // The segment is unlinked from the old row before being linked to
                                // the new one, so it ends up on exactly one row.
                                dlm.Unlink(ppId, true);
                                dlm.Link(ppId, newLineId);
                            }
                        }
                    }
                }
            }

            RemoveDwgGroups(dwg, dlm);

            return true;
        }

        /// <summary>
        /// We will create a new LINE object ID
        /// so all offpageconnectors will be removed since
        /// we are not duplicating the complex data links job
        /// of tranfering them. We will just simply regenerate them.
        /// </summary>
        /// <param name="dlm">current data link manager</param>
        /// <param name="className">class name</param>
        /// <param name="lineId">id of the line since to obtain the data from</param>
        /// <returns>line id for the new line</returns>
        private int CreateLineIdFrom(DataLinksManager dlm, string className, int lineId)
        {
            // The new row goes into the table named by the line's class, so the copy keeps the
            // original class.
            PnPTable table = dlm.GetPnPDatabase().Tables[className];
            PnPColumns dbColumns = table.AllColumns;
            
            PnPRow row = table.NewRow();
            // The source values are read as strings for every property of the old row.
            IDictionary<string, string> allColumnValues = dlm.GetAllProperties(lineId, true);
            foreach (KeyValuePair<string, string> kvp in allColumnValues)
            {
                PnPColumn column = dbColumns[kvp.Key];
                if (!column.IsSystem &&
                    !column.IsReadOnly &&
                    !column.IsAutogenerated &&
                    !column.IsCounter &&
                    !column.IsExpression &&
                    !column.IsExtensionColumn)
                {
                    // Only copy those columns that are not system managed.
                    row[kvp.Key] = kvp.Value;
                }
            }
            // The row id is read after the row is added to the table.
            table.Rows.Add(row);
            return row.RowId;
        }

        /// <summary>
        /// Migrate relationships from an object id to another row id.
        /// </summary>
        /// <param name="dlm">current dlm</param>
        /// <param name="dwg">current working drawing</param>
        /// <param name="ppId">objectid of entity to migrate</param>
        /// <param name="newLineId">new row id of the file to represent this one</param>
        /// <param name="oldLineId">old row id that identifies this line object</param>
        /// <param name="rels">actuals relationship to be migrated, these need to be queried
        /// before as the old line id must actually and physical exist for us to query relationship
        /// information using Relationship Framework.</param>
        /// <returns></returns>
        private bool MigrateRelationships(DataLinksManager dlm, Database dwg, PpObjectId ppId, int newLineId, int oldLineId, PnPRelationship[] rels)
        {
            // If the data-link id no longer resolves to an object in this drawing, no relationship
            // is moved and false is returned.
            ObjectId objId = dlm.MakeAcDbObjectId(ppId, dwg);
            if (objId.IsNull)
                return false;

            // Objects related to the segment are turned into row ids, so a relationship is kept
            // only if one of its ends is among them.
            ObjectIdCollection objIds = GetRelatedObjectIdsOnSegment(dwg, objId);
            PnPRowIdArray rowIds = ConvertObjectIdsToRowIds(dlm, objIds);

            bool dirty = false;
            foreach (PnPRelationship rel in rels)
            {

                // Grab relationship info
                bool relateFromAndTo = false;

                string relType  = rel.RelationshipType.Name;
                // Each relationship type is expected to have exactly two roles, read as left at
                // index 0 and right at index 1.
                string leftRole = rel.RelationshipType.RoleTypes[0].Name;
                string rightRole= rel.RelationshipType.RoleTypes[1].Name;

                int leftId      = rel[leftRole];
                int rightId     = rel[rightRole];
                
                bool linesGroupRelationship = (String.Compare(relType, kPipeLineGroupRelationship, StringComparison.OrdinalIgnoreCase) == 0 ||
                                               String.Compare(relType, kSignalLineGroupRelationship, StringComparison.OrdinalIgnoreCase) == 0);

                // A relationship is re-created if either end lies on this segment, or if it is a
                // pipe or signal line group relationship, which is always kept.
                if ((rowIds.Contains(leftId) || rowIds.Contains(rightId)) | linesGroupRelationship)
                {
                    // For the relationship types that we have so far,
                    // the left id is always the line.
                    leftId  = ((leftId  == oldLineId) ? newLineId : leftId);
                    rightId = ((rightId == oldLineId) ? newLineId : rightId);
                    try
                    {
                        // A failing Relate is swallowed so the remaining relationships for this
                        // segment are still processed.
                        dlm.Relate(relType, leftRole, leftId, rightRole, rightId);
                    }
                    catch { }

                    relateFromAndTo = true;
                }

                // Special case not handled above, Annotations.
                if (!relateFromAndTo && String.Compare(relType, kAnnotationRelationship, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    try
                    {
                        // Only re-Relate Annotation points to a given line if the annotation is targeting this line.
                        // This resolves a previous issue in which a Annotation in the model is relating to multiple lines.
                        // We need to avoid this in the drawings because everytime the drawing regenerates the dimension geometry
                        // it forces a match to the most recent dlm ppid.
                        PpObjectIdArray annoPpIds = dlm.FindAcPpObjectIds(rel[kAnnotation]);
                        if (isAnnotationTargettingSegment(dlm, dwg, objId, annoPpIds))
                            dlm.Relate(relType, kAnnotated, newLineId, kAnnotation, rel[kAnnotation]);
                    }
                    catch { }

                    relateFromAndTo = true;
                }
            }//end-foreach
            return dirty;
        }

        /// <summary>
        /// Determine if a given annotation (dimension) is targed the object id for the line passed in.
        /// </summary>
        /// <param name="dlm">current data links</param>
        /// <param name="dwg">current working drawing for the anno and line objects</param>
        /// <param name="lineObjId">line or segment ObjectId of interest, used to compare with the annotation TargetId</param>
        /// <param name="annoPpIds">all dlm ids that match the annotation in the model</param>
        /// <returns>true if the PpObjectId of the anotation matches the given ObjectId</returns>
        private bool isAnnotationTargettingSegment(DataLinksManager dlm, Database dwg, ObjectId lineObjId, PpObjectIdArray annoPpIds)
        {
            bool bRetVal = false;
            // The annotation may appear in several places; the scan stops at the first copy in
            // this drawing whose target is the given segment.
            foreach (PpObjectId ppId in annoPpIds)
            {
                ObjectId anObjId = dlm.MakeAcDbObjectId(ppId, dwg);
                // Data-link ids that do not resolve in this drawing are skipped rather than
                // treated as a failure.
                if (anObjId.IsNull)
                    continue;

                // Each Annotation wrapper is disposed as soon as its TargetId has been compared.
                using (Annotation anno = new Annotation(anObjId))
                {
                    if (anno.TargetId == lineObjId)
                    {
                        bRetVal = true;
                        break;
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Utility method to convert a given obje id collectionto a row id array.
        /// </summary>
        /// <param name="dlm">current working datalinks</param>
        /// <param name="objIds">list of object ids</param>
        /// <returns>an id array of dlm row ids.</returns>
        private PnPRowIdArray ConvertObjectIdsToRowIds(DataLinksManager dlm, ObjectIdCollection objIds)
        {
            PnPRowIdArray rowIds = new PnPRowIdArray();
            foreach (ObjectId connectedObjId in objIds)
            {
                int foundPpRowId = -1;
                try
                {
                    // An EOF status means the object has no data row; it leaves the id at -1 and
                    // the object is skipped. Any other data-link error is rethrown.
                    foundPpRowId = dlm.FindAcPpRowId(connectedObjId);
                }
                catch (DLException err)
                {
                    if (err.ErrorCode != DLStatus.EOF)
                        throw;
                }

                // Duplicate row ids are dropped, so the array holds each row once, in order of
                // first appearance.
                if (foundPpRowId != -1 && !rowIds.Contains(foundPpRowId))
                {
                    rowIds.AddLast(foundPpRowId);
                }
            }
            return rowIds;
        }

        /// <summary>
        /// These names are used as drawing dictionary keys and as data-link class, relationship and
        /// role names, and they are matched exactly.
        /// </summary>
        static internal string kPnPRootDictionary   = "Autodesk_PNP";  //Not Localizable
        static internal string kLineGroupDictionary = "PNP_SLINEGROUP";  //Not Localizable

        static internal string kLines               = "Lines";  //Not Localizable
        static internal string kPipeLines           = "PipeLines";  //Not Localizable
        static internal string kSignalLines         = "SignalLines";  //Not Localizable

        static internal string kLineOffPageConnector = "LineOffPageConnector";  //Not Localizable
        static internal string kOffPageConnector     = "OffPageConnector";  //Not Localizable
        static internal string kLine                 = "Line";  //Not Localizable

        static internal string kSignalLineGroupRelationship = "SignalLineGroupRelationship";   //Not Localizable
        static internal string kSignalLineGroup             = "SignalLineGroup";   //Not Localizable
        static internal string kSignalLine                  = "SignalLine";   //Not Localizable

        static internal string kPipeLineGroupRelationship   = "PipeLineGroupRelationship";   //Not Localizable
        static internal string kPipeLineGroup               = "PipeLineGroup";   //Not Localizable
        static internal string kPipeLine                    = "PipeLine";   //Not Localizable

        static internal string kAnnotationRelationship      = "AnnotationRelationship";   //Not Localizable
        static internal string kAnnotated                   = "Annotated";   //Not Localizable
        static internal string kAnnotation                  = "Annotation";   //Not Localizable


        private bool IsKindOf(
            DataLinksManager dlm,
            string strClass,
            string strType)
        {
            bool ret = false;
            PnPDatabase db = dlm.GetPnPDatabase();
            // A class with no table in this cache is treated as not being of the requested kind,
            // rather than throwing.
            if (db.Tables.Contains(strClass))
            {
                ret = db.Tables[strClass].IsKindOf(strType);
            }

            return ret;
        }

        private PnPRowIdArray GetConnectedLines(
            Autodesk.AutoCAD.DatabaseServices.Database dwg,
            DataLinksManager dlm)
        {
            PnPRowIdArray retVal = new PnPRowIdArray();

            int drawingId = dlm.GetDrawingId(dwg);
            // The connection manager decides whether each off-page connector has a live partner.
            OffpageConnectionManager connectionMgr = new OffpageConnectionManager(dlm);
            // Candidate lines are every line row linked in this drawing, found under the generic
            // Lines class.
            foreach (int lineId in dlm.SelectAcPpRowIds(drawingId, kLines))
            {
                foreach (int connectorId in dlm.GetRelatedRowIds(kLineOffPageConnector,
                                                                 kLine,
                                                                 lineId,
                                                                 kOffPageConnector))
                {
                    try
                    {
                        // One connected connector is enough: the line is added once and its
                        // remaining connectors are not checked.
                        if (connectionMgr.IsConnected(connectorId) && !retVal.Contains(lineId))
                        {
                            retVal.AddLast(lineId);
                            break;
                        }
                    }
                    catch { } // Ignore - handles bug in 2013.
                }
            }
            return retVal;
        }

        private bool RemoveDwgGroups(Autodesk.AutoCAD.DatabaseServices.Database dwg, DataLinksManager dlm)
        {
            bool retVal = false;
            // A regular transaction is started and committed in the finally block, so changes made
            // before an exception are still committed.
            Transaction tr = dwg.TransactionManager.StartTransaction();
            try
            {
                DBDictionary nod = tr.GetObject(dwg.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                // The line group dictionary sits under the PnP root dictionary in the named
                // objects dictionary; if either level is missing, nothing is removed and false is
                // returned.
                if (nod != null && nod.Contains(kPnPRootDictionary))
                {
                    ObjectId rootId = nod.GetAt(kPnPRootDictionary);
                    DBDictionary rootDict = tr.GetObject(rootId, OpenMode.ForRead) as DBDictionary;

                    if (rootDict.Contains(kLineGroupDictionary))
                    {
                        ObjectId grpId = rootDict.GetAt(kLineGroupDictionary);
                        DBDictionary grpDict = tr.GetObject(grpId, OpenMode.ForRead) as DBDictionary;

                        foreach (DBDictionaryEntry entry in grpDict)
                        {
                            try
                            {
                                // Each group entry's object is unlinked from its data row; unlink
                                // failures are ignored so every entry is attempted.
                                dlm.Unlink(entry.Value, false);
                            }
                            catch { }
                        }

                        // The root dictionary was opened for read, so it is upgraded to remove the
                        // group dictionary and then downgraded again.
                        rootDict.UpgradeOpen();
                        rootDict.Remove(kLineGroupDictionary);
                        rootDict.DowngradeOpen();
                        retVal = true;
                    }
                }
            }
            finally
            {
                tr.Commit();
                tr.Dispose();
            }

            // True only when the line group dictionary was found and removed.
            return retVal;
        }
        #endregion Private Methods
    }
}
