using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.Iso.Common;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.P3dIsoDataExtraction;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// The iso commands' side of the UI: the title block areas of the current iso drawing, the one-run-at-a-time iso
    /// lock, the iso dialogs (set up and shown), and the iso runs they start: the chosen pipelines of the current
    /// model are written as PCF and sent as one job to the iso service (PnPIsoService), whose results come back
    /// through arx_resultsList2GUI/arx_results2GUI.
    /// </summary>
    public static partial class Commands
    {
        private static bool s_isoLocked;

        // the title block areas of the current iso drawing
        public static AreaData DrawArea;
        public static List<AreaData> NoDrawAreas = new List<AreaData>();
        public static List<TableArea> TableAreas = new List<TableArea>();
        public static NorthArrowData NAData;
        public static NorthArrowDirection LastDirection = NorthArrowDirection.UpperLeft;
        public static List<ATRData> AttributeList = new List<ATRData>();
        public static bool m_doesDrawAreaExist;
        public static bool m_doesNorthArrowExist;
        public static string m_strTBDwgName = string.Empty;

        /// <summary>Raised when the draw area comes or goes, for the ribbon.</summary>
        public static event EventHandler<IsoDrawAreaEventArgs> drawAreaToRibbon;

        /// <summary>The result lines of the last iso job ("###", status, input, drawings ...) and its log.</summary>
        public static List<string> LastResults { get; private set; } = new List<string>();
        public static string LastResultsLog { get; private set; }

        /// <summary>Raised when an iso job has finished (arx_results2GUI).</summary>
        public static event IsoResultToGUIEventHandler IsoJobFinished;

        public static void NotifyRibbon(bool exist)
        {
            drawAreaToRibbon?.Invoke(null, new IsoDrawAreaEventArgs(exist));
        }

        /// <summary>Takes the iso lock: false while another iso run holds it.</summary>
        public static bool LockIso()
        {
            if (s_isoLocked)
                return false;
            s_isoLocked = true;
            return true;
        }

        /// <summary>Releases the iso lock; true when it was held.</summary>
        public static bool unLockIso()
        {
            bool wasLocked = s_isoLocked;
            s_isoLocked = false;
            return wasLocked;
        }

        #region dialogs
        // The dialogs are WPF windows, held by IsoDialogs, so this class loads where WPF does not (Mono).
        public static void arx_dialogSelectQuickIsoCreate() => IsoDialogs.CreateSelectQuickIso();

        public static void arx_dialogProductionIsoCreate() => IsoDialogs.CreateProductionIso();

        public static void arx_dialogExportPCFCreate() => IsoDialogs.CreateExportPcf();

        /// <summary>The lines ("name;rowId") the dialogs list.</summary>
        public static void arx_setupLinesListUI(List<string> lines) => IsoDialogs.SetLines(lines);

        public static void arx_setupCheckedLinesListUI(List<string> lines) => IsoDialogs.SetCheckedLines(lines);

        public static void arx_setupFilterCheckedUI(bool filterChecked) => IsoDialogs.SetFilterChecked(filterChecked);

        /// <summary>The project's iso styles into the open dialogs, the last used one selected.</summary>
        public static void arx_setupIsoTypesUI() => IsoDialogs.SetIsoTypes();

        /// <summary>
        /// Quick iso by line number: the line selection, then the quick iso settings; Reselect goes back to the
        /// selection.
        /// </summary>
        public static void arx_invokeQuickIsoLineNumberDialog() => IsoDialogs.ShowQuickIsoByLineNumber();

        public static void arx_invokeProdIsoDialog() => IsoDialogs.ShowProductionIso();

        public static void arx_invokeExportPCFDialog() => IsoDialogs.ShowExportPcf();

        public static void arx_invokePCFtoIsoDialog() => IsoDialogs.ShowPcfToIso();

        /// <summary>All the project's lines into the line selection.</summary>
        public static void callArx_setupQuickIsoLinesAll() => IsoDialogs.ShowAllLines();

        /// <summary>Only the current drawing's lines into the line selection.</summary>
        public static void callArx_setupQuickIsoLinesDwg()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
                IsoDialogs.ShowLinesOf(PcfExtractor.GetLineNumbers(doc.Database));
        }
        #endregion

        #region iso runs
        public static void callArx_StartQuickIso()
        {
            StartIsoJob(true);
        }

        public static void callArx_StartProductionIso()
        {
            StartIsoJob(false);
        }

        /// <summary>The PCF files the user chose (IsoUserSettings.PCFInputFiles) made into isos.</summary>
        public static void callArx_StartPCFtoIso()
        {
            SendJob(IsoUserSettings.PCFInputFiles ?? new List<string>());
        }

        /// <summary>The pipelines written as PCF into the PCF output folder; no iso is made.</summary>
        public static void callArx_StartPCF(List<string> pipelines, List<string> pipelineIds)
        {
            try
            {
                string folder = string.IsNullOrEmpty(IsoUserSettings.PCFOutputDir) ? IsoUserSettings.OutputDir : IsoUserSettings.PCFOutputDir;
                WritePcfs(pipelines, folder);
            }
            finally
            {
                unLockIso();
            }
        }

        /// <summary>
        /// The chosen pipelines (IsoUserSettings.PipelinesNames; for a quick iso of the current selection, every line
        /// of the current drawing) written as PCF beside the output folder and sent as one job.
        /// </summary>
        private static void StartIsoJob(bool quick)
        {
            List<string> lines = IsoUserSettings.PipelinesNames;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if ((lines == null || lines.Count == 0) && quick && doc != null)
                lines = PcfExtractor.GetLineNumbers(doc.Database);
            string outputDir = IsoUserSettings.OutputDir;
            if (string.IsNullOrEmpty(outputDir))
                outputDir = quick ? PnPIsoFilePathsManager.GetQuickIsoDrawingsPath(IsoUserSettings.IsoType) : PnPIsoFilePathsManager.GetProductionIsoDrawingsPath(IsoUserSettings.IsoType);
            Directory.CreateDirectory(outputDir);
            string pcfFolder = Path.Combine(outputDir, "PCFs");
            SendJob(WritePcfs(lines ?? new List<string>(), pcfFolder));
        }

        private static List<string> WritePcfs(List<string> lines, string folder)
        {
            var files = new List<string>();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return files;
            Directory.CreateDirectory(folder);
            bool metric = PnPIsoSettingsAccess.ProjectUnit != ProjectUnitsType.Imperial && PnPIsoSettingsAccess.ProjectUnit != ProjectUnitsType.Feet;
            foreach (string line in lines)
            {
                string pcf = Path.Combine(folder, ISOUIUtils.RemoveInvalidFileNameChars(line) + ".pcf");
                if (PcfExtractor.WritePipeline(doc.Database, line, pcf, metric))
                    files.Add(pcf);
            }
            return files;
        }

        /// <summary>One job for the PCF files with the current iso style's configuration, sent to the iso service.</summary>
        private static void SendJob(List<string> pcfFiles)
        {
            var job = new Job
            {
                Id = Guid.NewGuid().ToString(),
                ConfigFilePath = PnPIsoFilePathsManager.GetIsoConfigFilePath(IsoUserSettings.IsoType),
                Overrides = new IsoConfigOverrides(),
            };
            foreach (string pcf in pcfFiles)
            {
                job.Items.Add(new JobItem
                {
                    Id = Path.GetFileNameWithoutExtension(pcf),
                    InputFilePath = pcf,
                    OutputFolderPath = IsoUserSettings.OutputDir,
                    LanguageCode = RegUtils.ProductUILanguage,
                    ProductRegroot = RegUtils.GetMachineProductRegRoot(),
                });
            }
            if (job.Items.Count == 0)
            {
                arx_results2GUI(0, false, true, false);
                return;
            }
            PnPIsoService.Start(JsonSerializer.Serialize(job));
        }

        /// <summary>The cloud job's inputs and ids (the progress of a cloud project's job).</summary>
        public static void arx_initIsoProcessForm(List<string> inputFiles, List<string> jobIds)
        {
            for (int i = 0; i < inputFiles.Count && i < jobIds.Count; i++)
                IsoCloudInformationDlg.UpdateIsoCloudInformation(jobIds[i], Path.GetFileName(inputFiles[i]));
        }

        /// <summary>Each finished item of the job ("###", status, input name, drawings ...) and the job's log.</summary>
        public static void arx_resultsList2GUI(List<string> results, string logFile)
        {
            LastResults = results ?? new List<string>();
            LastResultsLog = logFile;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            doc?.Editor.WriteMessage("\n" + string.Join("\n", LastResults.Where(r => r != "###")) + "\n");
        }

        /// <summary>The job has finished: the lock is released and the outcome reported.</summary>
        public static void arx_results2GUI(long threadId, bool canceled, bool errorsOrMissing, bool warnings)
        {
            unLockIso();
            var args = new IsoResultToGUIEventArgs(IsoUserSettings.StopOnErrors, errorsOrMissing, IsoUserSettings.IsQuickIso, IsoUserSettings.IssueDWGs,
                IsoUserSettings.IsoType, IsoUserSettings.CreateDWF, IsoUserSettings.OutputDir, threadId, false, IsoUserSettings.OverwriteExisting);
            IsoJobFinished?.Invoke(null, args);
        }
        #endregion
    }
}
