/*
 * Upgrades a Plant project whose version string matches PnPProjectMigrationHelper.VERSION_5, as
 * one step driven through the MigrationAdapter overrides. IsApplicable selects the step, and
 * GetAffectedFiles lists the project XML, data cache and drawing files involved, reporting absent
 * drawings separately. MigrateDatabase adds columns and tables to each project part's PnP database
 * according to the part's type. MigratePartXml prepares piping projects only: it copies the
 * pipe-bend defaults and pipe-support spec files into the project and runs the isometric style
 * migration. The drawing and other-file hooks do nothing and return true.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.ProcessPower.ProjectManager;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.PnPIsoCore.Collections;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.ProjectManager.Migration;
using System.Globalization;
using System.Runtime.CompilerServices;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnP3dPartsRepositoryEcData;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dObjectsMgd;

using Autodesk.ProcessPower.Migration;


namespace Autodesk.ProcessPower.Migration
{
    /// <summary>
    /// Migration step plugged into the framework through MigrationAdapter; it keeps no state, so
    /// each override works only from its arguments.
    /// </summary>
    class Migrate2012to2013: MigrationAdapter
    {
        public Migrate2012to2013()
            : base()
        {
        }

        /// <summary>
        /// Exact ordinal match against VERSION_5, so a string that differs only in case or culture
        /// does not match, and a null ver compares unequal and yields false.
        /// </summary>
        public override bool IsApplicable(string ver)
        {
            bool retVal = false;
            if (string.Compare(PnPProjectMigrationHelper.VERSION_5, ver, StringComparison.Ordinal) == 0)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Adds each part's XML and data cache paths when they are non-empty. For P&amp;ID and
        /// piping parts it also adds drawings that exist on disk. Drawings that are not found go
        /// into missingOptionalFiles, which the caller supplies and must not be null.
        /// StringCollection keeps duplicates, so a path shared by two parts is listed twice.
        /// </summary>
        public override StringCollection GetAffectedFiles(PlantProject prj, StringCollection missingOptionalFiles)
        {
            StringCollection files = new StringCollection();
            foreach(Project part in prj.ProjectParts)
            {
                if(!string.IsNullOrEmpty(part.ProjectXmlFile) == true)
                {
                    files.Add(part.ProjectXmlFile);
                }
                if (!string.IsNullOrEmpty(part.DataCacheFile) == true)
                {
                    files.Add(part.DataCacheFile);
                }
                // Only P&ID parts also contribute their symbol and style cache file.
                if (part is PnIdProject)
                {
                    files.Add(part.SymbolAndStyleCacheFile);
                    part.GetPnPDrawingFiles().ForEach(delegate(PnPProjectDrawing d)
                    {
                        string fileName = d.ResolvedFilePath;
                        // File.Exists returns false for a null, empty or unreachable path, so such
                        // drawings are treated as missing rather than throwing.
                        if (File.Exists(fileName) == true)
                        {
                            files.Add(fileName);
                        }
                        else
                        {
                            missingOptionalFiles.Add(fileName);
                        }
                    });

                }
                else if (part is PipingProject)
                {
                    part.GetPnPDrawingFiles().ForEach(delegate(PnPProjectDrawing d)
                    {
                        string fileName = d.ResolvedFilePath;
                        if (File.Exists(fileName) == true)
                        {
                            files.Add(fileName);
                        }
                        else
                        {
                            missingOptionalFiles.Add(fileName);
                        }
                    });

                }
            }
            return files;
        }

        public override bool IsDrawingEditorRequired()
        {
            return false;
        }

        /// <summary>
        /// Uses separate if checks, not else-if, so a project matching several types runs every
        /// matching step. The result is true whatever the steps report; the steps' results only
        /// decide whether changes are accepted.
        /// </summary>
        public override bool MigrateDatabase(string strFileName, Project prj)
        {
            bool retVal = false;

            if (prj is PnIdProject)
            {
                if (MigratePnIdDCF(prj))
                    retVal = true;
            }
            if(prj is PipingProject)
            {
                if(MigratePipingDCF(prj))
                    retVal = true;
            }
            if(prj is OrthoProject)
            {
                if (MigrateOrthoDCF(prj))
                    retVal = true;
            }

            if (retVal)
            {
                // Reached only when at least one step reported a change; a run that added nothing
                // skips this call.
                prj.DataLinksManager.GetPnPDatabase().AcceptChanges();
            }

            return true;
        }

        /// <summary>
        /// Work is done only for piping projects, and the method returns true in every path that
        /// completes. File errors from the bend copy propagate to the caller.
        /// </summary>
        public override bool MigratePartXml(string strFileName, Project resPrj)
        {
            bool retVal = true;
            if (resPrj is PipingProject)
            {
                PipingProject pipingProject = resPrj as PipingProject;
                ProjectUnitsType unitType = pipingProject.ProjectUnitsType;
                string dftBendFilename = string.Empty;
                // Metric and MetricHcBd both select the metric defaults file; every other unit
                // type falls to PipeBendDefaultValues.txt.
                switch (unitType)
                {
                    case ProjectUnitsType.Metric:
                    case ProjectUnitsType.MetricHcBd:
                        dftBendFilename = "Metric_PipeBendDefaultValues.txt";
                        break;
                    default:
                        dftBendFilename = "PipeBendDefaultValues.txt";
                        break;
                }

                #region "copy 'PipeBendDefaultValues.txt' from vertical into project folder"
                string srcBendFile = Autodesk.ProcessPower.Common.RegUtils.GetAcadVerticalPath(dftBendFilename);
                string dstBendfile = Path.Combine(pipingProject.ProjectDirectory, dftBendFilename);
                // Overwrite is true, so any bend file already in the project folder is replaced. A
                // missing source file makes File.Copy throw before PipeBendConfigFile is updated.
                File.Copy(srcBendFile, dstBendfile, true);
                pipingProject.PipeBendConfigFile = dstBendfile;
                #endregion

                #region "copy default PipeSupportsSpec from the content pack"
                // When no content configuration instance is available, the pipe-support spec copy
                // is skipped entirely.
                PnP3dContentConfig pnp3dConfig = PnP3dContentConfig.GetInstance();
                if (pnp3dConfig != null)
                {
                    string destSpecPath = Path.Combine(pipingProject.SpecSheetsDirectory, "PipeSupportsSpec");
                    string contentSpecPath = Path.Combine(pnp3dConfig.CPackCommon.Path, "PipeSupportsSpec");
                    // if there's .pspc in the specsheets folder, leave things untouched.
                    // if there's not .pspc in the project, assume this is a first time creation => copy files from the content pack
                    // this prevents wasted copy operations when upgrading as well as copying file back that got purged deliberately
                    if (File.Exists(destSpecPath + ".pspc") == false
                            && File.Exists(contentSpecPath + ".pspc") == true
                            && File.Exists(contentSpecPath + ".pspx") == true)
                    {
                        // The .pspc is copied before the .pspx. An IOException on the second copy
                        // leaves the .pspc without its .pspx. Later runs then skip both files,
                        // because the check looks only for the .pspc in the project.
                        try
                        {
                            File.Copy(contentSpecPath + ".pspc", destSpecPath + ".pspc", true);
                            File.Copy(contentSpecPath + ".pspx", destSpecPath + ".pspx", true);
                        }
                        catch (IOException)
                        {
                            // ignore copy exceptions...one 'file-clash' is enough
                        }
                    }
                }
                #endregion

                #region "Update any isometric styles and copy any migrated styles into styles folder"

                // Passes the piping project and the label "2013" to the isometric style processor,
                // which does the style updating and copying.
                MigrateIsoStyles migIsoStyles = new MigrateIsoStyles(pipingProject);
                migIsoStyles.ProcessIsoStyles("2013");

                #endregion
            }

            return retVal;
        }

        /// <summary>
        /// Nothing in a project drawing needs changing for this step; returning true lets the
        /// migration continue.
        /// </summary>
        public override bool MigrateProjectDrawing(Database target, Database pss, Project prj)
        {
            return true;
        }
        /// <summary>
        /// Styles drawings likewise need no change here.
        /// </summary>
        public override bool MigrateProjectStylesDrawing(Database targetPss, Database sourcePss, Project prj)
        {
            return true;
        }

        /// <summary>
        /// No other project files are touched; true signals success.
        /// </summary>
        public override bool MigrateOther(string strFileName, PlantProject prj)
        {
            return true;
        }


        #region "Private Functions"
        /// <summary>
        /// Returns true without doing any work.
        /// </summary>
        private bool MigrateIsometricStyles(string sProjDir)
        {
            bool bRetVal = true;

            return bRetVal;
        }

        /// <summary>
        /// Builds the Isogen folder path by plain concatenation, so "C:\P" gives "C:\P\Isogen\"
        /// with a trailing separator. Returns null for a null or empty input, or when that folder
        /// does not exist.
        /// </summary>
        private string GetIsogenPath(string sProjDir)
        {
            if (String.IsNullOrEmpty(sProjDir) == true)
            {
                return null;
            }

            string isogenDir = sProjDir + @"\Isogen\";

            if (Directory.Exists(isogenDir) == false)
            {
                return null;
            }

            return isogenDir;
        }

        /// <summary>
        /// Takes the project folder from the XML file's path. The resource folder is the vertical
        /// path joined with the current UI culture name, for example "en-US". Both are passed to
        /// Util with the "Isometric" label. A null project returns at once.
        /// </summary>
        private void CreateIsometricFolders(PipingProject prj)
        {
            if (prj == null)
            {
                return;
            }

            string sProjDir = Path.GetDirectoryName(prj.ProjectXmlFile);

            string sVerticalPath = RegUtils.GetLocalMachineVerticalEnvPath();
            CultureInfo ci = CultureInfo.CurrentUICulture;
            string resourceDir = Path.Combine(sVerticalPath, ci.Name);

            Util.CreateIsometricDirectories(sProjDir, resourceDir, prj, "Isometric");
        }

        /// <summary>
        /// Always reports false without doing any work.
        /// </summary>
        private bool MigrateFilesAndFolders(Project prj)
        {
            return false;
        }

        /// <summary>
        /// Reports true as soon as a SignalLines or PipeLines table exists, even if no column was
        /// actually added or changed. A null database returns false, so MigrateDatabase then skips
        /// accepting changes for this step.
        /// </summary>
        private static bool MigratePnIdDCF(Project resPrj)
        {
            bool bRetVal = false;
            // migrate any PnID datalink in the project to add the new properties added for pnid in 2013
            PnPDatabase pnpDb = resPrj.DataLinksManager.GetPnPDatabase();
            if (pnpDb == null)
                return bRetVal;

            // add From and To columns to signallines
            if (pnpDb.Tables.Contains("SignalLines"))
            {
                bRetVal = true;
                PnPTable sigLinesTable = pnpDb.Tables["SignalLines"];

                // The display, visibility, read-only, removable and type attributes of From are
                // set only when SafeAddColumn returns true, and the same holds for To below.
                if (SafeAddColumn(
                    sigLinesTable,
                    "From",
                    typeof(string),
                    PnPDatabase.DefaultStringValueLength))
                {
                    SafeSetColumnAttribute(sigLinesTable, "From", "DISPLAYNAME", "From");
                    SafeSetColumnAttribute(sigLinesTable, "From", "ISHIDDEN", "FALSE");
                    SafeSetColumnAttribute(sigLinesTable, "From", "ISREADONLY", "FALSE");
                    SafeSetColumnAttribute(sigLinesTable, "From", "ISREMOVABLE", "FALSE");
                    SafeSetColumnAttribute(sigLinesTable, "From", "TYPE", "PnPStringType");
                }

                if (SafeAddColumn(
                    sigLinesTable,
                    "To",
                    typeof(string),
                    PnPDatabase.DefaultStringValueLength))
                {
                    SafeSetColumnAttribute(sigLinesTable, "To", "DISPLAYNAME", "To");
                    SafeSetColumnAttribute(sigLinesTable, "To", "ISHIDDEN", "FALSE");
                    SafeSetColumnAttribute(sigLinesTable, "To", "ISREADONLY", "FALSE");
                    SafeSetColumnAttribute(sigLinesTable, "To", "ISREMOVABLE", "FALSE");
                    SafeSetColumnAttribute(sigLinesTable, "To", "TYPE", "PnPStringType");
                }
            }

            // make the PipeLines table From & To columns not removable
            if (pnpDb.Tables.Contains("PipeLines"))
            {
                bRetVal = true;
                PnPTable pipeLinesTable = pnpDb.Tables["PipeLines"];

                // Existing From and To columns on PipeLines are only marked non-removable; columns
                // that are absent are not created here.
                if (pipeLinesTable.Columns.Contains("From"))
                {
                    SafeSetColumnAttribute(pipeLinesTable, "From", "ISREMOVABLE", "FALSE");
                }

                if (pipeLinesTable.Columns.Contains("To"))
                {
                    SafeSetColumnAttribute(pipeLinesTable, "To", "ISREMOVABLE", "FALSE");
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns false on every path, so an ortho part never causes changes to be accepted on its
        /// own.
        /// </summary>
        private static bool MigrateOrthoDCF(Project resPrj)
        {
            bool retVal = false;
            PnPDatabase pnpDb = resPrj.DataLinksManager.GetPnPDatabase();
            if (pnpDb == null)
                return false;

            return retVal;
        }

        /// <summary>
        /// Sets isChanged only when a column or table is reported as added, so MigrateDatabase
        /// accepts changes only when something really changed. The database is used without a null
        /// check.
        /// </summary>
        private static bool MigratePipingDCF(Project resPrj)
        {
            bool isChanged = false;

            PnPDatabase pnpDb = resPrj.DataLinksManager.GetPnPDatabase();

            #region "Add PipingExtentions'FlangeThickness"
            {
                StringCollection pipingTbls = new StringCollection();
                {
                    String[] pipingTlbNames = 
                    { 
                        "EngineeringItems", 
                        ("Port") 
                    };
                    pipingTbls.AddRange(pipingTlbNames);
                }

                #region "2012 Migration"
                foreach (string pipingTbl in pipingTbls)
                {
                    // FlangeThickness is a double column, created with -1 as its length argument.
                    // It is added to EngineeringItems and Port, whichever of them exist.
                    string columnName = "FlangeThickness";
                    if (pnpDb.Tables.Contains(pipingTbl) == true)
                    {
                        PnPTable etTable = pnpDb.Tables[pipingTbl];
                        if (SafeAddColumn(etTable,
                            columnName,
                            typeof(double),
                            -1) == true)
                        {
                            // These attributes are set directly on the table rather than through
                            // SafeSetColumnAttribute, and only when the column was just added.
                            etTable.SetColumnAttribute(columnName, "UNITTYPE", "LengthUnit");
                            etTable.SetColumnAttribute(columnName, "PORTNAME", "Principal");
                            etTable.SetColumnAttribute(columnName, "ISREADONLY", "TRUE");
                            etTable.SetColumnAttribute(columnName, "ISREMOVABLE", "FALSE");

                            isChanged = true;
                        }
                    }
                }
                #endregion "2012 Migration"
            }
            #endregion

            #region "add new 'BoltStd' in PnID.BoltSet" and update table Schema
            // BoltSet gets a string column BoltCompatibleStd with no attributes set; a missing
            // BoltSet table is skipped.
            if (pnpDb.Tables.Contains("BoltSet") == true)
            {
                string boltStdCol = "BoltCompatibleStd";
                if (SafeAddColumn(pnpDb.Tables["BoltSet"],
                        boltStdCol,
                        typeof(string),
                        PnPDatabase.DefaultStringValueLength) == true)
                {
                    isChanged = true;
                }

            }
            #endregion "add new 'BoltStd' in PnID.BoltSet" and update table schema

            #region "add new pipe bend table with cut length"
            // The PipeBend table is created only when absent, passing "Elbow" and false to
            // SafeAddTable. An existing PipeBend table is therefore never given a CutLength column
            // by this code.
            if (pnpDb.Tables.Contains("PipeBend") == false)
            {
                if (SafeAddTable(
                                pnpDb,
                                "PipeBend",
                                "Elbow",
                                false) == true)
                {
                    isChanged = true;

                    PnPTable pnPBendTable = pnpDb.Tables["PipeBend"];
                    // CutLength is a double column added with length 0, then marked non-removable,
                    // read-only and in length units.
                    if (SafeAddColumn(
                                        pnPBendTable,
                                        "CutLength",
                                        typeof(double),
                                        0) == true)
                    {
                        SafeSetColumnAttribute(
                                                    pnPBendTable,
                                                    "CutLength",
                                                    "ISREMOVABLE",
                                                    "FALSE"
                                                    );
                        SafeSetColumnAttribute(
                                                    pnPBendTable,
                                                    "CutLength",
                                                    "ISREADONLY",
                                                    "TRUE"
                                                    );
                        SafeSetColumnAttribute(
                                                    pnPBendTable,
                                                    "CutLength",
                                                    "UNITTYPE",
                                                    "LengthUnit"
                                                    );
                    }
                }
            }
            #endregion "add new pipe bend table with cut length"

            #region "Add new 'PipeSupportsLayerTemplate'"
            // LayerColorSchemeAssignment, when present, gets a string column
            // PipeSupportsLayerTemplate with no attributes set.
            if (pnpDb.Tables.Contains("LayerColorSchemeAssignment"))
            {
                string colLayerTemplate = "PipeSupportsLayerTemplate";
                if (SafeAddColumn(
                                            pnpDb.Tables["LayerColorSchemeAssignment"],
                                            colLayerTemplate,
                                            typeof(string),
                                            PnPDatabase.DefaultStringValueLength) == true)
                {
                    isChanged = true;
                }

            }
            #endregion "Add new 'PipeSupportsLayerTemplate'"

            // True when any piping table or column above was added, otherwise false.
            return isChanged;
        }
        #endregion "Private Functions"
    }

}
