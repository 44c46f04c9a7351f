/*
 * Defines two AutoCAD commands that turn PCF piping files into pipe objects. One is driven by
 * dialogs and the other by command-line prompts. Both call ReadPCF to fill three per-file
 * dictionaries keyed by file path: spec names, parsed models and read results. Both then create a
 * log file, pass the dictionaries to TranslateHelper and end with WriteLogInfo, which builds the
 * summary log. Progress flows through a PCFINEventManager, whose subscribed handler either clears
 * the static busy flag or prints file stages. ReadPCF clears PCFSetting first, so reading must
 * come before the translation and logging steps that consult PCFSetting.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.IO;
using System.Windows;

// PnP libs
using Autodesk.ProcessPower.PnPObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PCFIn;
using PnP3dACPUtils;

using System.Runtime;

namespace PCFIn
{
    public class Commands
    {

        #region Members

        /// <summary>
        /// Set to true just before the modeless progress window opens, and cleared only by
        /// PCF2PipeCMD_EventHandler when that window raises eCommandCompleted; while it is true,
        /// PLANTPCFTOPIPE returns at once.
        /// </summary>
        private static bool bStillInProcessFlag = false;

        #endregion Members

        #region Command

        /// <summary>
        /// CommandFlags.Session runs the command in the application context rather than in a single
        /// document's context.
        /// </summary>
        [CommandMethod("PnP3dPCFIN", "PLANTPCFTOPIPE", CommandFlags.Session)]
        public static void PlantPCFtoPipe()
        {
            // Guards against re-entry while a previous import's modeless progress window is still
            // working.
            if (bStillInProcessFlag)
                return;

            // Cleared so a path from an earlier run is not used; InitializeLogFile sets it again
            // once a new log file exists.
            PCFSetting.LogFile = string.Empty;

            //[3]1.   Choose the source directory where all the PCF (files)
            StringCollection InputFiles = Utils.SelectPCFFiles();
            // A null or empty selection ends the command before the timer starts and before
            // anything is read.
            if (InputFiles == null || InputFiles.Count == 0)
                return;

            // The timer runs while the files are read and is paused while the modal dialog is
            // open. It is started again with Restart for translation, and WriteLogInfo reports its
            // start time and elapsed time.
            PCFInTimer.Timer.Start();

            //[3]2.	Read each PCF file
            Dictionary<string, List<string>> SpecsPerPCF = new Dictionary<string, List<string>>();
            Dictionary<string, List<PCFModel>> ModelsPerPCF = new Dictionary<string, List<PCFModel>>();
            Dictionary<string, ReadPCFFileResult> ReadPCFFileResults = new Dictionary<string, ReadPCFFileResult>();
            // ReadPCF adds an entry to ReadPCFFileResults for every input path. Only files that
            // parsed get spec and model entries.
            ReadPCF(InputFiles, ref SpecsPerPCF, ref ModelsPerPCF, ref ReadPCFFileResults);

            PCFInTimer.Timer.Pause();

            // One manager is shared by both windows and by TranslateHelper, so their events all
            // reach PCF2PipeCMD_EventHandler.
            PCFINEventManager PCFIN_EventManager = new PCFINEventManager();
            PCFIN_EventManager.AddHandler(PCF2PipeCMD_EventHandler);

            //[3]2.1.	Display progress window
            PCFInMain.PCF2PipeWin win = new PCFInMain.PCF2PipeWin(PCFIN_EventManager, InputFiles, SpecsPerPCF, ModelsPerPCF, ReadPCFFileResults, false);
            bool? fOk = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, win, false);

            // A null dialog result counts as cancel through GetValueOrDefault, so closing the
            // window without a result imports nothing and creates no log.
            if (!fOk.GetValueOrDefault())
            {
                Utils.PrintDebugMessage("PlantPCFtoPipe end with cancel!");
                return;
            }
            else
            {
                // After the dialog closes, the window's references replace the local ones.
                // Translation and logging therefore use whatever the window holds, not the values
                // read before it opened.
                InputFiles = win.InputFilesReference;
                SpecsPerPCF = win.SpecsPerPCFReference;
                ModelsPerPCF = win.ModelsPerPCFReference;
                ReadPCFFileResults = win.ReadPerFileResultsReference;
                // The log file is created only after confirmation and from the final file list; if
                // it fails, the command ends before the busy flag is set.
                if (!InitializeLogFile(InputFiles))
                {
                    Utils.PrintDebugMessage("PlantPCFtoPipe end with log file error!");
                    return;
                }
                bStillInProcessFlag = true;

                // A second window gets the same data with the last argument true and is shown
                // modeless, so it can stay open while Translate runs on this thread.
                PCFInMain.PCF2PipeWin win1 = new PCFInMain.PCF2PipeWin(PCFIN_EventManager, InputFiles, SpecsPerPCF, ModelsPerPCF, ReadPCFFileResults, true);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, win1, false);

                PCFInTimer.Timer.Restart();

                TranslateHelper translateHelper = new TranslateHelper(PCFIN_EventManager, InputFiles, SpecsPerPCF, ModelsPerPCF, ReadPCFFileResults);
                // Translate runs synchronously. TranslatedFiles then lists the files it handled,
                // and AddSummaryLog marks every other read file as Cancelled.
                translateHelper.Translate();
                List<string> importedFiles = translateHelper.TranslatedFiles;

                PCFInTimer.Timer.Pause();

                WriteLogInfo(ReadPCFFileResults, SpecsPerPCF, importedFiles);

                // Raised through the shared manager only after the log has been written, so
                // subscribers are told of completion once the summary exists.
                PCFIN_EventManager.RaiseEvent(null, new PCFIN_EventArgs(PCFINEventType.eImportingCompleted, null));
                Utils.PrintDebugMessage("PlantPCFtoPipe done!");                
            }
        }

        /// <summary>
        /// Command-line form: it prompts for names instead of opening dialogs, and it reads,
        /// translates and logs each file on its own while printing progress.
        /// </summary>
        [CommandMethod("PnP3dPCFIN", "-PLANTPCFTOPIPE", CommandFlags.Session)]
        public static void PlantPCFtoPipeCLI()
        {
            Editor pCFEditor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            bool finished = false;
            // Cancel ends the command, an invalid list prompts again, and any prompt status other
            // than OK or Cancel also loops back to the prompt.
            do
            {
                PromptStringOptions pso = new PromptStringOptions(Resource.EnterPCFNamePrompt);
                // AllowSpaces lets paths with spaces be typed; the text may hold several
                // comma-separated names or patterns for GetPCFFiles.
                pso.AllowSpaces = true;
                PromptResult pr = pCFEditor.GetString(pso);
                if (pr.Status == PromptStatus.Cancel)
                {
                    return;
                }
                else if (pr.Status == PromptStatus.OK)
                {
                    // GetPCFFiles returns null when any piece lacks a .pcf or .PCF ending, and an
                    // empty collection when nothing matches; both lead back to the prompt.
                    StringCollection InputFiles = GetPCFFiles(pr.StringResult.Trim());
                    if (InputFiles == null || InputFiles.Count == 0)
                    {
                        Utils.PrintMessage(Resource.InvalidPCFPrompt);
                        continue;
                    }

                    // One log file is created for the whole list before any file is read.
                    if (!InitializeLogFile(InputFiles))
                    {
                        Utils.PrintDebugMessage("PlantPCFtoPipe end with log file error!");
                        return;
                    }
                    PCFINEventManager PCFIN_EventManager = new PCFINEventManager();
                    PCFIN_EventManager.AddHandler(PCF2PipeCLICMD_EventHandler);
                    // Each file gets a one-item collection and fresh dictionaries, so ReadPCF's
                    // PCFSetting.Clear resets the settings per file and each log summary covers
                    // only that file.
                    foreach (string inputFile in InputFiles)
                    {
                        // The CLI handler turns this eReading event into a "reading" line through
                        // PromptPCFProgress.
                        PCFIN_EventManager.RaiseEvent(null, new PCFIN_EventArgs(PCFINEventType.eUpdateFileProgress, new PCFStatusData(inputFile, ProgressType.eReading)));
                        StringCollection fileCollection = new StringCollection();
                        fileCollection.Add(inputFile);

                        Dictionary<string, List<string>> SpecsPerPCF = new Dictionary<string, List<string>>();
                        Dictionary<string, List<PCFModel>> ModelsPerPCF = new Dictionary<string, List<PCFModel>>();
                        Dictionary<string, ReadPCFFileResult> ReadPCFFileResults = new Dictionary<string, ReadPCFFileResult>();
                        ReadPCF(fileCollection, ref SpecsPerPCF, ref ModelsPerPCF, ref ReadPCFFileResults);

                        // ReadPCF adds a result for every path it is given, so this lookup finds
                        // the entry.
                        ReadPCFFileResult fileResult = ReadPCFFileResults[inputFile];
                        // Any result other than eParseOK, including eNoneResult, prints the
                        // invalid-file message, but the file still goes through spec checking and
                        // translation.
                        if (fileResult != ReadPCFFileResult.eParseOK)
                        {
                            Utils.PrintMessage(Resource.InvalidPCFPrompt);
                        }

                        // Collects this file's spec names that are absent from the project's spec
                        // list. StringCollection.Contains compares exactly, so case matters here.
                        List<string> messingspecs = new List<string>();
                        if (SpecsPerPCF.ContainsKey(inputFile))
                        {
                            List<string> specs = SpecsPerPCF[inputFile];
                            if (specs != null && specs.Count > 0)
                            {
                                StringCollection currentSpecs = SpecPartHelper.GetAllSpecs();
                                foreach (string spec in specs)
                                {
                                    if (!currentSpecs.Contains(spec))
                                    {
                                        messingspecs.Add(spec);
                                    }
                                }
                            }
                        }
                        // Each absent spec is printed on its own line, followed by a single note
                        // about placeholder adoption.
                        if (messingspecs.Count > 0)
                        {
                            foreach (string spec in messingspecs)
                            {
                                Utils.PrintMessage(Resource.PipeSpecPrompt + " " + spec + " " + Resource.SpecNotFoundPrompt);
                            }
                            Utils.PrintMessage(Resource.AdoptPlaceholderPrompt);
                        }

                        TranslateHelper translateHelper = new TranslateHelper(PCFIN_EventManager, fileCollection, SpecsPerPCF, ModelsPerPCF, ReadPCFFileResults);
                        translateHelper.Translate();

                        WriteLogInfo(ReadPCFFileResults, SpecsPerPCF, translateHelper.TranslatedFiles);

                        // Prints the log file path after each file is processed.
                        Utils.PrintMessage(PCFInLogger.Logger.GetLogFile());
                        // Set inside the loop, so the remaining files in the foreach still run,
                        // and the do-while ends once they are done.
                        finished = true;
                    }
                }
            } while (!finished);
        }

        #endregion Command

        #region Method

        /// <summary>
        /// Reads every path with one reader built from the current project's length unit. Each path
        /// gets a result entry, so a duplicate path would throw in Dictionary.Add. For eParseOK or
        /// eNoneResult, specs and models are stored only when non-empty, and the file always gets a
        /// default PCFWholePageSetting; other results store nothing more.
        /// </summary>
        private static void ReadPCF(StringCollection InputFiles, ref Dictionary<string, List<string>> SpecsPerPCF, ref Dictionary<string, List<PCFModel>> ModelsPerPCF, ref Dictionary<string, ReadPCFFileResult> ReadPCFFileResults)
        {
            // Clears settings from any earlier read before new per-file settings are added below.
            PCFSetting.Clear();

            PCFInReader pcfInReader = new PCFInReader(Utils.CurrentProjectLengthUnit);
            foreach (string pcfInputFile in InputFiles)
            {
                ReadPCFFileResult rtnResult = pcfInReader.Read(pcfInputFile);
                ReadPCFFileResults.Add(pcfInputFile, rtnResult);
                if (rtnResult == ReadPCFFileResult.eParseOK || rtnResult == ReadPCFFileResult.eNoneResult)
                {
                    List<string> SpecNames = new List<string>();
                    // Copied into new lists, so each stored entry is independent of the reader
                    // that is reused for the next file.
                    SpecNames.AddRange(pcfInReader.SpecNames);
                    if (SpecNames.Count > 0)
                        SpecsPerPCF.Add(pcfInputFile, SpecNames);

                    List<PCFModel> Models = new List<PCFModel>();
                    Models.AddRange(pcfInReader.ParsedModels);
                    if (Models.Count > 0)
                        ModelsPerPCF.Add(pcfInputFile, Models);

                    PCFSetting.SettingPerPCF.Add(pcfInputFile, new PCFWholePageSetting());
                } 
            }
        }

        /// <summary>
        /// When log creation fails, the logger is cleared and false is returned. On success the log
        /// path is stored in PCFSetting.LogFile.
        /// </summary>
        private static bool InitializeLogFile(StringCollection InputFiles)
        {
            if (!PCFInLogger.Logger.CreateLogFile(InputFiles, 1))
            {
                PCFInLogger.Logger.ClearLog();
                return false;
            }
            PCFSetting.LogFile = PCFInLogger.Logger.GetLogFile();
            return true;
        }

        /// <summary>
        /// Summary blocks are added first, then the timing values are set, and only then is the log
        /// written.
        /// </summary>
        private static void WriteLogInfo(Dictionary<string, ReadPCFFileResult> ReadPCFFileResults, Dictionary<string, List<string>> SpecsPerPCF, List<string> importedFiles)
        {
            AddSummaryLog(ReadPCFFileResults, SpecsPerPCF, importedFiles);

            PCFInLogger.Logger.SetStartTime(PCFInTimer.Timer.GetStartTimeString("dd/MM/yyy HH:mm:ss"));
            PCFInLogger.Logger.SetElapsedTime(PCFInTimer.Timer.GetEllapsedTimesString());
            PCFInLogger.Logger.WriteLog();
        }

        /// <summary>
        /// Builds summary blocks in three passes: file status, spec substitutions and missing-spec
        /// use. A file absent from importedFiles is Cancelled whatever its read result. For
        /// example, a translated file whose read result was eNoComponents becomes Failed with
        /// LogFileNoComponents, and a failure result not listed in the switch keeps the single
        /// empty message.
        /// </summary>
        private static void AddSummaryLog(Dictionary<string, ReadPCFFileResult> ReadPCFFileResults, Dictionary<string, List<string>> SpecsPerPCF, List<string> importedFiles)
        {
            foreach (string inputFile in ReadPCFFileResults.Keys)
            {
                LogSummaryBlock logSummary = new LogSummaryBlock();
                logSummary.PCFFile = inputFile;
                logSummary.HasDetailedResult = false;
                logSummary.Messages = new List<LogMessage>() { new LogMessage("", false) };
                if (!importedFiles.Contains(inputFile))
                {
                    logSummary.Status = ImportStatus.Cancelled;
                }
                else
                {
                    ReadPCFFileResult rtnResult = ReadPCFFileResults[inputFile];
                    if (rtnResult == ReadPCFFileResult.eParseOK || rtnResult == ReadPCFFileResult.eNoneResult)
                    {
                        logSummary.Status = ImportStatus.OK;
                    }
                    else
                    {
                        logSummary.Status = ImportStatus.Failed;
                        logSummary.HasDetailedResult = true;

                        switch (rtnResult)
                        {
                            case ReadPCFFileResult.eFileIsEmpty:
                                logSummary.Messages = new List<LogMessage>() { new LogMessage(Resource.LogFileIsEmpty, true) };
                                break;
                            case ReadPCFFileResult.eNoComponents:
                                logSummary.Messages = new List<LogMessage>() { new LogMessage(Resource.LogFileNoComponents, true) };
                                break;
                            case ReadPCFFileResult.eInvalidPCFFile:
                                logSummary.Messages = new List<LogMessage>() { new LogMessage(Resource.LogFileIsInvalid, true)};
                                break;
                        }
                    }
                }

                PCFInLogger.Logger.AddSummaryLog(inputFile, logSummary);
            }

            //spec substitutions
            Dictionary<string, string> specOb = new Dictionary<string, string>();
            // Compares each spec with its mapping case-insensitively. For example, "cs150" mapped
            // to "CS150" logs nothing, while a mapping to "CS300" logs a replacement, and that is
            // counted only when CS300 is not a placeholder spec part.
            foreach (string inputFile in SpecsPerPCF.Keys)
            {
                if (SpecsPerPCF[inputFile] != null)
                {
                    foreach (string pipeSpec in SpecsPerPCF[inputFile])
                    {
                        string mappingSpec = PCFSetting.GetMappingSpec(pipeSpec);
                        if (pipeSpec.ToLower() != mappingSpec.ToLower())
                        {
                            LogSummaryBlock logSummary = new LogSummaryBlock();
                            logSummary.PCFFile = inputFile;
                            logSummary.HasDetailedResult = false;
                            logSummary.Messages = new List<LogMessage>() { new LogMessage(string.Format(Resource.LogSpecReplace, mappingSpec, pipeSpec), false) };
                            if (!SpecPartHelper.IsPlaceHolderSpecPart(mappingSpec))
                            {
                                // Keys are lower-cased, so the same spec appearing in several
                                // files is counted once.
                                if (!specOb.ContainsKey(pipeSpec.ToLower()))
                                {
                                    specOb.Add(pipeSpec.ToLower(), mappingSpec);
                                }
                            }

                            PCFInLogger.Logger.AddSummaryLog(inputFile, logSummary);
                        }
                    }
                }
            }

            // Only translated files log the spec used in place of a missing one. A key already
            // present in specOb is not added again.
            foreach (string inputFile in PCFSetting.MissingSpecInfoMapping.Keys)
            {
                if (importedFiles.Contains(inputFile))
                {
                    string missingSpec = PCFSetting.MissingSpecInfoMapping[inputFile];

                    LogSummaryBlock logSummary = new LogSummaryBlock();
                    logSummary.PCFFile = inputFile;
                    logSummary.HasDetailedResult = false;
                    logSummary.Messages = new List<LogMessage>() { new LogMessage(string.Format(Resource.LogSpecUsed, missingSpec), false) };

                    PCFInLogger.Logger.AddSummaryLog(inputFile, logSummary);

                    if (!specOb.ContainsKey(inputFile))
                    {
                        specOb.Add(inputFile, missingSpec);
                    }
                }
            }

            // The substitution total reported in the log is the number of distinct entries
            // collected in specOb.
            PCFInLogger.Logger.SetSpecSubstitutions(specOb.Count);
        }

        /// <summary>
        /// Only the dialog command subscribes this handler. It reacts only when the sender is the
        /// progress window, and events of any other type are ignored.
        /// </summary>
        private static void PCF2PipeCMD_EventHandler(object sender, PCFIN_EventArgs e)
        {
            switch (e.EventType)
            {
                case PCFINEventType.eStartImporting:
                    {
                        //this event is first from the progresswin in the main thread. 
                        if (sender is PCFInMain.PCF2PipeWin)
                        {
                            Utils.PrintDebugMessage("PlantPCFtoPipe Start to import!");
                        }
                        break;
                    }
                case PCFINEventType.eCommandCompleted:
                    {
                        //this event is from the progresswrapper thread. When it is raised, the command should be finished normally.
                        if (sender is PCFInMain.PCF2PipeWin)
                        {
                            bStillInProcessFlag = false;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Only eUpdateFileProgress events with PCFStatusData, a non-empty file name and a stage
        /// other than eNone are printed.
        /// </summary>
        private static void PCF2PipeCLICMD_EventHandler(object sender, PCFIN_EventArgs e)
        {
            RootEventArgsData data = e.Data;

            switch (e.EventType)
            {
                case PCFINEventType.eUpdateFileProgress:
                    if (data is PCFStatusData)
                    {
                        PCFStatusData fpData = (PCFStatusData)(data as PCFStatusData);
                        if (!string.IsNullOrEmpty(fpData.FileName))
                        {
                            if (ProgressType.eNone != fpData.FileProgress)
                            {
                                PromptPCFProgress(fpData.FileName, fpData.FileProgress);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// eReading, eDoing and eConnecting print a prompt followed by the name, and eDone prints
        /// the name followed by the complete text. Any other stage leaves the text empty, so
        /// nothing is printed.
        /// </summary>
        private static void PromptPCFProgress(string pcfFile, ProgressType eProgress)
        {
            // For example, C:\pcf\line1.pcf becomes line1.
            string name = Path.GetFileNameWithoutExtension(pcfFile);
            string progress = "";
            if (ProgressType.eNone == eProgress)
                return;
            if (ProgressType.eReading == eProgress)
            {
                progress = Resource.ReadingPCFPrompt + " " + name + Resource.PeriodSymbol;
            }
            else if (ProgressType.eDoing == eProgress)
            {
                progress = Resource.FindingPipingPCFPrompt + " " + name + Resource.PeriodSymbol;
            }
            else if (ProgressType.eConnecting == eProgress)
            {
                progress = Resource.ConnectingPCFPrompt + " " + name + Resource.PeriodSymbol;
            }
            else if (ProgressType.eDone == eProgress)
            {
                progress = name + " " + Resource.PCFCompletePrompt;
            }

            if (!string.IsNullOrEmpty(progress))
            {
                Utils.PrintMessage(progress);
            }
        }

        /// <summary>
        /// Splits the input on commas. If any piece does not end in exactly ".pcf" or ".PCF", it
        /// returns null, so "a.pcf,b.Pcf" gives null. Pieces are not trimmed, so "a.pcf, b.pcf"
        /// passes " b.pcf" to the matcher. Matches are gathered without duplicates, and the result
        /// is empty when nothing matches.
        /// </summary>
        private static StringCollection GetPCFFiles(string inputResourceStr)
        {
            string[] rec = inputResourceStr.Split(',');
            foreach (string str in rec)
            {
                if(!str.EndsWith(".pcf", StringComparison.Ordinal) && !str.EndsWith(".PCF", StringComparison.Ordinal))
                {
                    return null;
                }
            }

            StringCollection source = new StringCollection();
            foreach (string inputResource in rec)
            {
                StringCollection MatchResult = Utils.GetMatchedFileEntries(inputResource);
                if (MatchResult != null && MatchResult.Count != 0)
                {
                    foreach (string Entry in MatchResult)
                    {
                        if (!source.Contains(Entry))
                            source.Add(Entry);
                    }
                }
            }
            return source;
        }

        #endregion Method
    }
}
