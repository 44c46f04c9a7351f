/*
 * Keeps the isometric UI's process-wide state in static members: the current UI context, one
 * shared ContextDependentIsoUserSettings instance, the selected pipeline IDs and names, and the
 * iso type. Most option properties store nothing themselves but read and write the shared
 * instance, so assigning a new instance through ContextDependentSettings changes what all of them
 * see at once. ClearUserSettings resets the context, the pipeline lists and the iso type, then
 * runs the shared instance's blank reset. The nested enums define the export formats and UI
 * contexts that both classes use.
 */
using System.Collections.Generic;

using Autodesk.Internal.InfrastructureUI;

using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Iso;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Database;
using Autodesk.ProjectPackage;
using PnPIsoManagedObjects;
using Autodesk.ProcessPower.P3dProjectParts;


namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    using Project = Autodesk.ProcessPower.ProjectManager.Project;

    public static class IsoUserSettings
    {
        // Default and advanced ISO UI output options.
        public static IsoUIContext IsoUIContext_Current
        {
            get { return m_IsoUIContext_Current; }
            set { m_IsoUIContext_Current = value; }
        }

        /// <summary>
        /// Starts in the selection-based quick context, the same value ClearUserSettings restores.
        /// </summary>
        private static IsoUIContext m_IsoUIContext_Current = IsoUIContext.isoQuick_ACADSelection;

        /// <summary>
        /// Created when this class's static fields are initialized, so the constructor's call to
        /// QuickIsoOptions.FetchDefaultBreakAttributes runs at that point.
        /// </summary>
        private static ContextDependentIsoUserSettings m_ContextDependentIsoSettings = new ContextDependentIsoUserSettings();

        public static ContextDependentIsoUserSettings ContextDependentSettings
        {
            get { return m_ContextDependentIsoSettings; }
            set { m_ContextDependentIsoSettings = value; }
        }

        // Quick Iso - piping network, piping network names, break attributes, output type, output dir.

        public static List<string> PipelinesPnPIDs
        {
            get { return m_pipelinesPnPID; }
            set { m_pipelinesPnPID = value; }
        }

        public static List<string> PipelinesNames
        {
            get { return m_pipelinesNames; }
            set { m_pipelinesNames = value; }
        }

        public static List<string> BreakAttributes
        {
            get { return m_ContextDependentIsoSettings.BreakAttributes; }
            // Replaces the list object on the current shared instance; if ContextDependentSettings
            // is swapped afterwards, the assigned list stays with the old instance.
            set { m_ContextDependentIsoSettings.BreakAttributes = value; }
        }

        private static List<string> m_pipelinesPnPID = new List<string>();

        private static List<string> m_pipelinesNames = new List<string>();

        public static string StyleFolderURN { get; set; }

        public static string OutputDir
        {
            get { return m_ContextDependentIsoSettings.OutputDir; }
            set { m_ContextDependentIsoSettings.OutputDir = value; }
        }
        public static string PCFOutputDir
        {
            get { return m_ContextDependentIsoSettings.PCFOutputDir; }
            set { m_ContextDependentIsoSettings.PCFOutputDir = value; }
        }

        public static string DwgToOpen
        {
            get { return m_ContextDependentIsoSettings.DwgToOpen; }
            set { m_ContextDependentIsoSettings.DwgToOpen = value; }
        }

        public static string IsoType
        {
            get { return m_IsoType; }
            set { m_IsoType = value; }
        }

        private static string m_IsoType = string.Empty;

        public static bool IsQuickIso
        {
            get
            {
                // True for both quick contexts, selection-based and line-number-based.
                if
                 ((IsoUIContext_Current == IsoUIContext.isoQuick_ACADSelection) || (IsoUIContext_Current == IsoUIContext.isoQuick_LineNumber))
                {
                    return true;
                }
                return false;
            }
        }

        public static bool OpenDWGs
        {
            get { return m_ContextDependentIsoSettings.OpenDWGs; }
            set { m_ContextDependentIsoSettings.OpenDWGs = value; }
        }

        public static bool RunCurrentDrawingOnly
        {
            get { return m_ContextDependentIsoSettings.RunCurrentDrawingOnly; }
            set { m_ContextDependentIsoSettings.RunCurrentDrawingOnly = value; }
        }

        public static bool StopOnErrors
        {
            get { return m_ContextDependentIsoSettings.StopOnErrors; }
            set { m_ContextDependentIsoSettings.StopOnErrors = value; }
        }

        public static bool CreateDWF
        {
            get { return m_ContextDependentIsoSettings.CreateDWF; }
            set { m_ContextDependentIsoSettings.CreateDWF = value; }
        }

        public static bool IssueDWGs
        {
            get { return m_ContextDependentIsoSettings.IssueDWGs; }
            set { m_ContextDependentIsoSettings.IssueDWGs = value; }
        }

        public static bool OverwriteExisting
        {
            get { return m_ContextDependentIsoSettings.OverwriteExisting; }
            set { m_ContextDependentIsoSettings.OverwriteExisting = value; }
        }

        /// <summary>
        /// Read-only and derived solely from IsoUIContext_Current; true only in the PCF export
        /// context.
        /// </summary>
        public static bool CreateOnlyPCF                                  // no DWGs in output folder.
        {
            get
            {
                if (IsoUIContext_Current == IsoUIContext.isoExportPCF)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The setter stores the value passed.
        /// </summary>
        public static bool CreatePCF
        {
            get { return m_ContextDependentIsoSettings.CreatePCF; }
            set { m_ContextDependentIsoSettings.CreatePCF = value; }
        }



        // Advanced ISO UI options -  Default Offsets On Import of Iso.
        public static double OffsetLocationX
        {
            get { return m_ContextDependentIsoSettings.OffsetLocationX; }
            set { m_ContextDependentIsoSettings.OffsetLocationX = value; }
        }

        public static double OffsetLocationY
        {
            get { return m_ContextDependentIsoSettings.OffsetLocationY; }
            set { m_ContextDependentIsoSettings.OffsetLocationY = value; }
        }

        public static double OffsetLocationZ
        {
            get { return m_ContextDependentIsoSettings.OffsetLocationZ; }
            set { m_ContextDependentIsoSettings.OffsetLocationZ = value; }
        }

        public static double OffsetRotation
        {
            get { return m_ContextDependentIsoSettings.OffsetRotation; }
            set { m_ContextDependentIsoSettings.OffsetRotation = value; }
        }

        /// <summary>
        /// PCFInputFiles, StyleFolderURN and A360IsoDrawingFolderUrn are plain static values that
        /// ClearUserSettings does not reset; PCFInputFiles stays null until assigned.
        /// </summary>
        public static List<string> PCFInputFiles { get; set; }

        public static string PCFsStorageLocation
        { get
            {
                // Each read resolves the path for the current iso type and creates the folder if
                // it is missing, so reading this property can write to disk, and changing IsoType
                // changes the folder returned.
                string pcfsStorageLocation = PnPIsoFilePathsManager.GetPCFsStoragePath(m_IsoType);

                if (!System.IO.Directory.Exists(pcfsStorageLocation))
                {
                    System.IO.Directory.CreateDirectory(pcfsStorageLocation);
                }

                return pcfsStorageLocation;
            }
        }

        public static string A360IsoDrawingFolderUrn { get; set; }

        public static void ClearUserSettings()
        {
            IsoUIContext_Current = IsoUIContext.isoQuick_ACADSelection;

            // The lists are cleared in place, so any caller still holding them sees them emptied.
            m_pipelinesPnPID.Clear();

            m_pipelinesNames.Clear();

            // With no Piping project the iso type stays Check_ANSI-C; with one, English units keep
            // Check_ANSI-C and any other unit type selects Check_A2. The cast throws
            // InvalidCastException if the returned part is not a PipingProject.
            Project project = PlantApplication.ProjectPart("Piping");
            m_IsoType = "Check_ANSI-C";
            if (project != null)
            {
                var pipingProject = (PipingProject)project;
                if (pipingProject.ProjectUnitsType == ProjectUnitsType.English)
                {
                    m_IsoType = "Check_ANSI-C";
                }
                else
                {
                    m_IsoType = "Check_A2";
                }
            }

            // This is the blank reset, so BreakAttributes ends up empty rather than holding the
            // default attributes, and OutputDir and the offsets keep their values.
            m_ContextDependentIsoSettings.ClearUserSettings();
        }

        /// <summary>
        /// ContextDependentIsoUserSettings casts configuration values into this type by number, so
        /// the explicit 0 start and the member order matter.
        /// </summary>
        public enum ExportFormatType
        {
            CSV = 0,
            Excel_xlsx,
            Text
        }

        /// <summary>
        /// QuickIso, ProdIso and ExportPcf are aliases with the same values as isoQuick_LineNumber,
        /// isoProd and isoExportPCF; QuickIso therefore equals only the line-number context, not
        /// isoQuick_ACADSelection, even though IsQuickIso accepts both.
        /// </summary>
        public enum IsoUIContext
        {
            isoQuick_ACADSelection = 0,
            isoQuick_LineNumber,
            isoProd,
            isoExportPCF,
            isoPCFtoIso,
            QuickIso = isoQuick_LineNumber,
            ProdIso = isoProd,
            ExportPcf = isoExportPCF
        }
    }
}
