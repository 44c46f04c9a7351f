/*
 * Provides AutoCAD test commands and a LISP function that run PCF files through a Controller
 * pipeline and write the results as DWG, report, XML or DOT output, plus a command that gathers
 * the inputs for a table template. Each command prompts for an input and an output location,
 * builds a controller, chooses its filters and output writer, and then calls ProcessPCF.
 * ProcessPCF attaches a PCFReader as input and inserts the weld and end-flange generators at the
 * front of the filter list. When no output is set it installs a composite DWG/report/PCF writer,
 * then processes each file with a config picked from that file's units. Filters can also be
 * created by reflection from an XML file beside the assembly; that list replaces the controller's
 * own. These calls mutate the controller, so callers such as the LISP function read its Output
 * only after ProcessPCF returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Common;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Factory;
using Autodesk.ProcessPower.Iso.IO;
using Autodesk.ProcessPower.Iso.Generator;
using Autodesk.ProcessPower.Iso.Runtime.Extensions;
using Autodesk.ProcessPower.Iso.PCFWriter;
using Autodesk.ProcessPower.Iso.Solver;

namespace Autodesk.ProcessPower.Iso.Runtime
{
    public partial class PnPIsoTestCommands
    {
        #region WriteConfig

        /// <summary>
        /// Writes a newly constructed IsoConfigDefinition to the chosen path, so the file holds
        /// whatever defaults that constructor sets. File.Create overwrites an existing file of the
        /// same name.
        /// </summary>
        [CommandMethod("PnPIsoTest", "PlantIsoWriteConfig", CommandFlags.Modal)]
        public void WriteConfig()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var pso = new PromptSaveFileOptions(LocalResources.SaveDWG)
            {
                Filter = "Config files (*.xml)|*.xml|All files (*.*)|*.*",
                InitialFileName = "IsoConfig.xml",
                DisplaySaveOptionsMenuItem = true
            };
            var pfnr = ed.GetFileNameForSave(pso);
            if (pfnr.Status != PromptStatus.OK)
                return;

            var icd = new Config.IsoConfigDefinition();
            using (FileStream fs = File.Create(pfnr.StringResult))
            {
                Util.Serialize(fs, icd);
            }
        }
        #endregion

        #region PlantPCF2DWG
        /// <summary>
        /// Takes two string arguments, the PCF path and then the output folder, and returns null if
        /// either is missing, is not a string, or is empty.
        /// </summary>
        [LispFunction("plantpcf2dwg")]
        public ResultBuffer PlantPCF2DWG(ResultBuffer rb)
        {
            if (rb == null)
                return null;

            TypedValue[] tvs = rb.AsArray();
            if (tvs.Length < 2)
                return null;

            string inputPCF = tvs[0].Value as string;
            if (string.IsNullOrEmpty(inputPCF))
                return null;

            string outputFolder = tvs[1].Value as string;
            if (string.IsNullOrEmpty(outputFolder))
                return null;

            // Filters come from IsoFilterConfig.xml when that file loads; otherwise the controller
            // keeps the filters DefaultController gave it.
            var controller = new DefaultController();
            InstantiateFilters(controller);

            ProcessPCF(controller, inputPCF, outputFolder);

            // The controller is read after ProcessPCF has run, because ProcessPCF may install the
            // output writer itself. Any output that is not a DWGWriter makes the function return
            // null.
            var writer = controller.Output as DWGWriter;
            if (writer == null)
                return null;

            // Each generated DWG path is returned as a TypedValue with type code 5005.
            return new ResultBuffer(writer.GeneratedFiles.Select(dwg => new TypedValue(5005, dwg)).ToArray());
        }

        [CommandMethod("PnPIsoTest", "PlantPCF2DWG", CommandFlags.Modal)]
        public void PlantPCF2DWG()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // A command-line session yields a single path; otherwise a dialog allows several PCF
            // files to be selected.
            var inputPCFs = GetMultipleFilesForOpen(ed, LocalResources.OpenPCF, LocalResources.PCFFileFilter, "pcf");
            if (inputPCFs == null || inputPCFs.Length == 0)
                return;

            string outputFolder = GetFolderForSave(ed, LocalResources.SaveFolder);
            if (string.IsNullOrEmpty(outputFolder))
                return;

            // Create the controller
            var controller = new DefaultController();
            InstantiateFilters(controller);

            // Process the PCF
            ProcessPCF(controller, inputPCFs, outputFolder);
        }

        /// <summary>
        /// Output is set before ProcessPCF runs, so the DOTWriter replaces the default composite
        /// writer and writes into the chosen folder.
        /// </summary>
        [CommandMethod("PnPIsoTest", "PlantPCF2DOT", CommandFlags.Modal)]
        public void PlantPCF2DOT()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            string inputPCF = GetFileForOpen(ed, LocalResources.OpenPCF, LocalResources.PCFFileFilter);
            if (string.IsNullOrEmpty(inputPCF))
                return;

            string outputFolder = GetFolderForSave(ed, LocalResources.SaveFolder);
            if (string.IsNullOrEmpty(outputFolder))
                return;

            // Create the controller
            var controller = new Controller();
            // A plain Controller is used here instead of DefaultController, and the entity factory
            // is attached by hand.
            controller.EntityFactory = new IsoEntityFactory(controller);

            var writer = new DOTWriter(controller);
            writer.OutputPath = outputFolder;
            controller.Output = writer;

            // Process the PCF
            ProcessPCF(controller, inputPCF, outputFolder);
        }

        /// <summary>
        /// Creates report tables only. DataSolver and TableGenerator are appended after any filters
        /// DefaultController already holds, and ProcessPCF later puts WeldGenerator and
        /// EndFlangeGenerator ahead of all of them.
        /// </summary>
        [CommandMethod("PnPIsoTest", "PlantIsoExportTable", CommandFlags.Modal)]
        public void PlantIsoExportTable()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            string inputPCF = GetFileForOpen(ed, LocalResources.OpenPCF, LocalResources.PCFFileFilter);
            if (string.IsNullOrEmpty(inputPCF))
                return;

            string outputFolder = GetFolderForSave(ed, LocalResources.SaveFolder);
            if (string.IsNullOrEmpty(outputFolder))
                return;

            // Create the controller
            var controller = new DefaultController();

            controller.Filters.Add(new DataSolver(controller));
            controller.Filters.Add(new TableGenerator(controller));

            var writer = new ReportWriter(controller);
            writer.OutputPath = outputFolder;
            controller.Output = writer;

            // Process the PCF
            ProcessPCF(controller, inputPCF, outputFolder);

            // Lists the report files after the run; ProcessPCF has already printed them once per
            // input file.
            foreach (var file in writer.GeneratedFiles)
            {
                ed.WriteMessage(Environment.NewLine);
                ed.WriteMessage(file);
            }
        }

        /// <summary>
        /// Conditional("DEBUG") only removes compiled calls to this method from builds without
        /// DEBUG; the method and its CommandMethod attribute stay in place.
        /// </summary>
        [Conditional("DEBUG")]
        [CommandMethod("PnPIsoTest", "PlantPCFView", CommandFlags.Modal)]
        public void PlantPCFView()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            string inputPCF = GetFileForOpen(ed, LocalResources.OpenPCF, LocalResources.PCFFileFilter);
            if (string.IsNullOrEmpty(inputPCF))
                return;

            string outputFolder = GetFolderForSave(ed, LocalResources.SaveFolder);
            if (string.IsNullOrEmpty(outputFolder))
                return;


            // Create the controller
            var controller = new Controller();
            // No output is set, so ProcessPCF installs the composite DWG, report and PCF writer
            // for this run.
            controller.EntityFactory = new IsoEntityFactory(controller);

            // Process the PCF
            ProcessPCF(controller, inputPCF, outputFolder);
        }

        [CommandMethod("PnPIsoTest", "PlantPCF2XML", CommandFlags.Modal)]
        public void PlantPCF2XML()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            string inputPCF = GetFileForOpen(ed, LocalResources.OpenPCF, LocalResources.PCFFileFilter);
            if (string.IsNullOrEmpty(inputPCF))
                return;

            string outputFolder = GetFolderForSave(ed, LocalResources.SaveFolder);
            if (string.IsNullOrEmpty(outputFolder))
                return;

            // Create the controller
            var controller = new DefaultController();

            // Replaces the default composite writer, so the run produces only the XML writer's
            // output.
            var writer = new XmlWriter(controller);
            writer.OutputPath = outputFolder;
            controller.Output = writer;

            // Process the PCF
            ProcessPCF(controller, inputPCF, outputFolder);
        }
        /// <summary>
        /// Gathers the units, the table type and a rectangular area, then passes them to
        /// GenerateTableTemplate. Cancelling any prompt ends the command without generating
        /// anything.
        /// </summary>
        [CommandMethod("PnPIsoTest", "PlantTableTemplateGenerate", CommandFlags.Modal)]
        public void PlantTableTemplateGenerate()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            //get unittype
            var pko = new PromptKeywordOptions(LocalResources.SelectUnitType);
            pko.AppendKeywordsToMessage = true;
            pko.Keywords.Add("Imperial");
            pko.Keywords.Add("Metric");
            pko.Keywords.Default = "Imperial";

            var per = ed.GetKeywords(pko);
            if (per.Status != PromptStatus.OK)
                return;
            // Starts as imperial so the flag is set even if neither keyword matches.
            bool unitsIsImperial = true;
            if (per.StringResult == "Imperial")
                unitsIsImperial = true;
            else if (per.StringResult == "Metric")
                unitsIsImperial = false;


            //get tabletype
            pko = new PromptKeywordOptions(LocalResources.SelectTableType);
            pko.AppendKeywordsToMessage = true;
            pko.Keywords.Add("BOM");
            pko.Keywords.Add("CutPieceList");
            pko.Keywords.Add("WeldList");
            pko.Keywords.Add("SpoolList");
            pko.Keywords.Default = "BOM";

            per = ed.GetKeywords(pko);
            if (per.Status != PromptStatus.OK)
                return;
            // The else branch returns for any keyword outside the four offered, so tableType is
            // set only from a known keyword.
            TableType tableType = TableType.BOM;
            if (per.StringResult == "BOM")
                tableType = TableType.BOM;
            else if (per.StringResult == "CutPieceList")
                tableType = TableType.CutPieceList;
            else if (per.StringResult == "WeldList")
                tableType = TableType.WeldList;
            else if (per.StringResult == "SpoolList")
                tableType = TableType.SpoolList;
            else
                return;

            pko = new PromptKeywordOptions(LocalResources.AddTable);
            pko.Keywords.Add("Yes");
            pko.Keywords.Add("No");
            pko.Keywords.Default = "No";

            per = ed.GetKeywords(pko);
            if (per.Status != PromptStatus.OK)
                return;
            // Every branch below either assigns both corners or returns, which satisfies definite
            // assignment for the call at the end.
            Point3d area1, area2;
            Entity ent = null;
            bool tableFitArea = false;

            // With "Yes" the area comes from an existing hatch, and the table is flagged to fit
            // that area. With "No" the area comes from two picked corners.
            if (per.StringResult == "Yes")
            {
                PromptSelectionOptions pnrso = new PromptSelectionOptions();
                pnrso.AllowDuplicates = false;
                pnrso.AllowSubSelections = false;
                pnrso.SingleOnly = true;
                pnrso.MessageForAdding = LocalResources.SelectTableArea;
                PromptSelectionResult psr = ed.GetSelection(pnrso);
                if (psr.Status != PromptStatus.OK || psr.Value == null)
                {
                    return;
                }
                ObjectId[] ids = psr.Value.GetObjectIds();
                // SingleOnly already limits the pick to one object; this check ends the command
                // for any other count.
                if (ids.Count() != 1)
                {
                    return;
                }

                Database db = HostApplicationServices.WorkingDatabase;
                if (db == null)
                    return;


                using (var trans = db.TransactionManager.StartTransaction())
                {
                    DBObject ddd = trans.GetObject(ids.First(), OpenMode.ForRead);

                    // Only a Hatch is accepted. Any other object ends the command before the area
                    // is read.
                    var hatch = ddd as Hatch;
                    if (hatch == null)
                        return;

                    ent = hatch;
                    // The area is the hatch's axis-aligned extents. For example, a hatch spanning
                    // (2,3) to (10,7) gives area1 = (2,3) and area2 = (10,7), whatever the hatch's
                    // outline looks like.
                    Extents3d bounds = ent.GeometricExtents;
                    area1 = bounds.MinPoint;
                    area2 = bounds.MaxPoint;

                    tableFitArea = true;
                }
            }
            else if (per.StringResult == "No")
            {
                PromptPointOptions ppo = new PromptPointOptions(LocalResources.TableAreaStart);
                ppo.AllowNone = false;
                PromptPointResult ppr = ed.GetPoint(ppo);
                if (ppr.Status != PromptStatus.OK)
                    return;

                // GetCorner draws a rubber-band rectangle from the first point, and the two points
                // become opposite corners of the area.
                PromptCornerOptions pco = new PromptCornerOptions(LocalResources.TableAreaEnd, ppr.Value);
                PromptPointResult ppr2 = ed.GetCorner(pco);
                if (ppr2.Status != PromptStatus.OK)
                    return;
                area1 = ppr.Value;
                area2 = ppr2.Value;

                // Builds an in-memory solid hatch over the picked rectangle to serve as the table
                // area entity; it is not added to any database here.
                Hatch hatch = new Hatch();
                try
                {
                    hatch.Normal = Vector3d.ZAxis;
                    HatchLoop hlp1 = new HatchLoop(HatchLoopTypes.Polyline);
                    // Five vertices trace the rectangle's corners and repeat the first one to
                    // close the loop. Corners (0,0) and (4,2) give (0,0), (0,2), (4,2), (4,0),
                    // (0,0).
                    hlp1.Polyline.Add(new BulgeVertex(new Point2d(area1.X, area1.Y), 0));
                    hlp1.Polyline.Add(new BulgeVertex(new Point2d(area1.X, area2.Y), 0));
                    hlp1.Polyline.Add(new BulgeVertex(new Point2d(area2.X, area2.Y), 0));
                    hlp1.Polyline.Add(new BulgeVertex(new Point2d(area2.X, area1.Y), 0));
                    hlp1.Polyline.Add(new BulgeVertex(new Point2d(area1.X, area1.Y), 0));

                    hatch.ColorIndex = 5;
                    hatch.PatternScale = 1;
                    hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                    hatch.Elevation = 0;
                    hatch.HatchStyle = HatchStyle.Normal;
                    hatch.PatternAngle = 0;
                    hatch.Associative = false;
                    hatch.AppendLoop(hlp1);
                    // The loop must be appended before EvaluateHatch, which computes the hatch
                    // from its boundary.
                    hatch.EvaluateHatch(true);

                }
                catch (System.Exception e)
                {
                    // On any failure while building the hatch, it is disposed and the command ends
                    // with no template.
                    hatch.Dispose();
                    return;
                }
                // A drawn area is not marked as fitted, unlike an area taken from an existing
                // hatch.
                tableFitArea = false;
                ent = hatch;
            }
            else
            {
                return;
            }

            //generate the table template
            GenerateTableTemplate(tableType, ent, area1, area2, unitsIsImperial, tableFitArea);


        }

        /// <summary>
        /// Returns null when the dialog is cancelled. On the command line it returns a one-element
        /// array, and that element is null if the file prompt was cancelled.
        /// </summary>
        public static string[] GetMultipleFilesForOpen(Editor editor, string message, string filter, string extension)
        {
            if (editor.UseCommandLineInterface)
            {
                return new string[]
                {
                    GetFileForOpen(editor, message, filter)
                };
            }
            else
            {
                var ofd = new Autodesk.AutoCAD.Windows.OpenFileDialog(message, null, extension, message, Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.AllowMultiple);
                if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return null;
                return ofd.GetFilenames();
            }
        }

        /// <summary>
        /// Returns the chosen path, or null if the prompt did not end with OK.
        /// </summary>
        public static string GetFileForOpen(Editor editor, string message, string filter)
        {
            var pnr = new PromptOpenFileOptions(message) { Filter = filter };
            var pfnr = editor.GetFileNameForOpen(pnr);
            if (pfnr.Status != PromptStatus.OK)
                return null;
            return pfnr.StringResult;
        }

        public static string GetFileForSave(Editor editor, string message, string filter)
        {
            var pnr = new PromptSaveFileOptions(message) { Filter = filter, DisplaySaveOptionsMenuItem = true };
            var pfnr = editor.GetFileNameForSave(pnr);
            if (pfnr.Status != PromptStatus.OK)
                return null;
            return pfnr.StringResult;
        }

        /// <summary>
        /// On the command line the folder is asked for through a save-file prompt with no filter,
        /// and the typed path is returned as is. Otherwise a folders-only dialog returns the
        /// selected folder, or null on cancel.
        /// </summary>
        public static string GetFolderForSave(Editor editor, string message)
        {
            if (editor.UseCommandLineInterface)
            {
                return GetFileForSave(editor, message, null);
            }
            else
            {
                var ofd = new Autodesk.AutoCAD.Windows.OpenFileDialog(message, null, null, message, Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.AllowFoldersOnly);
                if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return null;
                return ofd.Filename;
            }
        }

        /// <summary>
        /// Wraps one path in an array so it takes the batch path, including units detection and the
        /// summary message.
        /// </summary>
        public static void ProcessPCF(Controller controller, string inputPCF, string outputFolder)
        {
            ProcessPCF(controller, new [] { inputPCF }, outputFolder);
        }

        /// <summary>
        /// Expects a freshly built controller, because it inserts generators at positions 0 and 1
        /// and would add them again on a second call with the same controller.
        /// </summary>
        public static void ProcessPCF(Controller controller, IEnumerable<string> inputPCFs, string outputFolder)
        {
            if (controller == null)
                throw new ArgumentNullException("controller");

            if (inputPCFs == null)
                throw new ArgumentNullException("inputPCFs");

            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // Create the PCF reader
            var pcfReader = new PCFReader(controller);
            // The reader is kept in a local variable so that each loop pass can point it at the
            // next file.
            controller.Input = pcfReader;

            // Add the Weld Generator filter
            controller.Filters.Insert(0, new WeldGenerator(controller));
            controller.Filters.Insert(1, new EndFlangeGenerator(controller));

            // Create the writers
            if (controller.Output == null)
            {
                // Used only when the caller set no output. It writes DWG, report and PCF files
                // into the same folder.
                var composite = new CompositeFileWriter<IsoModel>(controller);

                var dwgWriter = new DWGWriter(controller);
                composite.Writers.Add(dwgWriter);

                var reportWriter = new ReportWriter(controller);
                composite.Writers.Add(reportWriter);

                var pcfWriter = new PCFWriter.PnPIsoPCFWriter(controller);
                composite.Writers.Add(pcfWriter);

                composite.OutputPath = outputFolder;

                controller.Output = composite;
            }

            ILogger logger = null;
            string logFilePath = null;

            // Sorts each input path into one list by outcome. The lists feed the summary after the
            // loop.
            var result = new
            {
                Success = new List<string>(), 
                Warnings = new List<string>(),
                Failed = new List<string>()
            };

            try
            {
                // The working directory is the folder holding this assembly. Config file names and
                // the log path below are relative to it.
                var lispCDrive = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                controller.WorkingDirectory = lispCDrive;

                logger = controller.Log.GetLogger(typeof (PnPIsoTestCommands));

                var startTime = DateTime.Now;
                // Each file is handled on its own. An exception inside the inner try marks only
                // that file as failed and the loop moves on.
                foreach (var pcfPath in inputPCFs)
                {
                    // First check if the PCF has units that are incompatible with the
                    // current configuration setting

                    // Initialize the config to match units
                    var pcfMeasurementSystem = ParsePCFUnits(pcfPath);
                    // Chooses the config from the PCF's own units. Metric coordinates give
                    // "IsoConfigMetric.xml"; anything else gives "IsoConfig.xml".
                    string pcfConfig = string.Format(
                        "IsoConfig{0}.xml",
                        pcfMeasurementSystem.Coordinates.IsMetric ? "Metric" : ""
                    );

                    // Both the config path and the reader's file must be set before Init and
                    // ProcessInput run for this file.
                    controller.Config.ConfigFilePath = pcfConfig;
                    pcfReader.FilePath = pcfPath;
                    try
                    {
                        // Init runs only when the controller reports that it is not initialized;
                        // Terminate in the finally block runs after every file.
                        if (!controller.IsInitialized)
                        {
                            controller.Init();
                        }

                        // The log file path is taken once, from the first file whose Init
                        // succeeds, and is used for the summary at the end.
                        if (string.IsNullOrEmpty(logFilePath))
                        {
                            logFilePath = controller.Config.Settings.Files.LogFile;
                        }

                        ProcessPCF(controller, ed, pcfPath, outputFolder);

                        // A file that was processed but logged errors counts as a warning, not as
                        // a success.
                        if (controller.ErrorsEncountered)
                            result.Warnings.Add(pcfPath);
                        else
                            result.Success.Add(pcfPath);
                    }
                    catch (System.Exception ex)
                    {
                        // The short message goes to the log at Error level and the full exception
                        // at Debug level; the editor shows only the message.
                        if (logger != null)
                        {
                            logger.Message(LogLevel.Error, ex.Message);
                            logger.Message(LogLevel.Debug, ex);
                        }

                        ed.WriteMessage(Environment.NewLine);
                        ed.WriteMessage(LocalResources.ProcessFailed, pcfPath, ex.Message);
                        ed.WriteMessage(Environment.NewLine);

                        result.Failed.Add(pcfPath);
                    }
                    finally
                    {
                        // This cleanup runs for every file, whether it succeeded or failed. It
                        // clears the error flag so the next file is judged on its own errors,
                        // flushes the log, and terminates the controller.
                        if (controller.Log != null)
                            controller.Log.AppendToFile = true;

                        controller.ErrorsEncountered = false;

                        controller.Log.FlushLogEvents();

                        controller.Terminate();
                    }
                }
                var endTime = DateTime.Now;

                // Dropping the logger after the loop means a failure while the summary is built is
                // shown in the editor but not logged.
                logger = null;

                // Start and end times cover the whole batch, including units parsing and init for
                // every file.
                string creationSummary = LogHelper.BuildCreationSummaryMessage(startTime, endTime,
                    outputFolder, result.Success, result.Warnings, result.Failed);
                ed.WriteMessage(Environment.NewLine);
                ed.WriteMessage(creationSummary);

                if (!string.IsNullOrEmpty(logFilePath))
                {
                    // Path.Combine returns logFilePath unchanged when it is already absolute; a
                    // relative setting is resolved under the assembly folder.
                    logFilePath = Path.Combine(lispCDrive, logFilePath);
                    Util.PrependAllText(logFilePath, creationSummary);
                }
                
            }
            catch (System.Exception ex)
            {
                // Catches failures outside the per-file try, such as units parsing, which runs
                // before that try. Such a failure ends the rest of the batch.
                if (logger != null)
                {
                    logger.Message(LogLevel.Error, ex.Message);
                    logger.Message(LogLevel.Debug, ex);
                }

                ed.WriteMessage(ex.Message);
            }

        }

        /// <summary>
        /// Runs one already configured file through the controller, then prints the result and any
        /// generated files.
        /// </summary>
        public static void ProcessPCF(Controller controller, Editor ed, string inputPCF, string outputFolder)
        {
            // Only ProcessInput is timed, so the reported time leaves out Init and Terminate.
            var timer = new Stopwatch();
            timer.Start();
            controller.ProcessInput();
            timer.Stop();

            ed.WriteMessage(Environment.NewLine);
            ed.WriteMessage(LocalResources.EdMsg_OutputOK, inputPCF);

            // The file list and elapsed time are printed only when the output reports generated
            // files; other writers get just the OK line.
            var fileOutput = controller.Output as IFileWriter<IsoModel>;
            if (fileOutput != null)
            {
                foreach (var file in fileOutput.GeneratedFiles)
                {
                    ed.WriteMessage(Environment.NewLine);
                    ed.WriteMessage(file);
                }

                // Elapsed seconds are rounded to two places, so 3.14159 s prints as 3.14.
                ed.WriteMessage(Environment.NewLine + LocalResources.ElapsedTime, Math.Round(timer.Elapsed.TotalSeconds, 2));
                ed.WriteMessage(Environment.NewLine);
            }
        }

        #endregion

        /// <summary>
        /// Any exception while loading the config is swallowed, and the controller keeps its
        /// existing filters. A loaded config replaces the list outright, so a config with no valid
        /// entries leaves the controller with no filters of its own.
        /// </summary>
        public static void InstantiateFilters(Controller controller)
        {
            IEnumerable<IFilter<IsoModel>> filters = null;

            try
            {
                // The filter config is looked up beside the executing assembly, not in the working
                // directory or the document folder.
                var filterConfigPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "IsoFilterConfig.xml");
                filters = InstantiateFilters(controller, filterConfigPath);
            }
            catch (System.Exception)
            {
            }

            if (filters != null)
            {
                controller.Filters.Clear();
                controller.Filters.AddRange(filters);
            }
        }

        private static IEnumerable<IFilter<IsoModel>> InstantiateFilters(Controller controller, string configPath)
        {
            if (controller == null || string.IsNullOrEmpty(configPath))
                throw new ArgumentNullException();

            // A missing config file gives null, which the caller treats as "keep the current
            // filters".
            if (!File.Exists(configPath))
                return null;

            IsoFilterConfig config = null;
            var xs = new XmlSerializer(typeof(IsoFilterConfig));
            using (var fs = File.OpenRead(configPath))
            {
                config = (IsoFilterConfig)xs.Deserialize(fs);
            }

            if (config == null)
                return null;

            return InstantiateFilters<IFilter<IsoModel>>(controller, config);
        }

        /// <summary>
        /// Builds one filter per usable config entry, in the order the entries appear. Entries that
        /// cannot be resolved are skipped quietly.
        /// </summary>
        private static IEnumerable<T> InstantiateFilters<T>(Controller controller, IsoFilterConfig config)
        {
            if (controller == null || config == null)
                throw new ArgumentNullException();

            if (config.Filters == null)
                throw new ArgumentException();

            var filters = new List<T>();

            foreach (var filter in config.Filters)
            {
                // Entries without a class name are ignored rather than treated as errors.
                if (string.IsNullOrEmpty(filter.ClassName))
                    continue;

                Assembly asm = null;
                // A named assembly is loaded by name. Assembly.Load throws if it cannot be found,
                // and the public InstantiateFilters overload swallows that, discarding the whole
                // config. With no name, the assembly that defines DefaultController is searched.
                if (!string.IsNullOrEmpty(filter.AssemblyName))
                {
                    asm = Assembly.Load(filter.AssemblyName);
                }
                else
                {
                    asm = Assembly.GetAssembly(typeof (DefaultController));
                }

                if (asm == null)
                    continue;

                // The class name must be the full type name; types not assignable to T are
                // skipped.
                var t = asm.GetType(filter.ClassName);
                if (t == null || !typeof(T).IsAssignableFrom(t))
                    continue;

                // The constructor is looked up by the controller's runtime type, and the
                // controller is passed as its only argument.
                var argumentTypes = new Type[] { controller.GetType() };
                var ctor = t.GetConstructor(argumentTypes);
                if (ctor == null)
                    continue;

                var obj = ctor.Invoke(new object[] { controller });
                filters.Add((T)obj);
            }

            return filters;
        }

        /// <summary>
        /// Reads just the units from the PCF through PCFReader.ParseUnits, so the config can be
        /// chosen before the full read.
        /// </summary>
        public static MeasurementSystems ParsePCFUnits(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            MeasurementSystems measurementSystems;
            // The reader is disposed before returning, so the file is closed before the PCFReader
            // opens it again for processing.
            using (var reader = File.OpenText(path))
            {
                measurementSystems = PCFReader.ParseUnits(reader);
            }

            return measurementSystems;
        }
    }
}
