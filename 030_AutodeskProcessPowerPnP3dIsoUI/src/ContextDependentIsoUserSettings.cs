/*
 * Holds one set of isometric-generation options (export switches, sheet splitting, break
 * attributes, PCF and DWG output, import offsets) and offers four ways to fill it: a blank reset,
 * a default reset that also loads the default break attributes, a copy from another instance, and
 * a load from a configuration definition. The constructor runs the blank reset and then the
 * default reset, so a new instance starts with the default break attributes. Copying and loading
 * both reset the PCF folder, the drawing to open, the open/stop/current-drawing flags, start/end
 * reversal and the north override instead of taking them from the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Internal.InfrastructureUI;

using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Iso;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Database;
using Autodesk.ProjectPackage;
using PnPIsoManagedObjects;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class ContextDependentIsoUserSettings : ICloneable
    {
        public List<string> BreakAttributes { get; set; }

        public bool ExportBOM { get; set; } = false;

        public bool ExportCutPiece { get; set; } = false;

        public bool ExportWeld { get; set; } = false;

        public bool ExportSpool { get; set; } = false;

        public bool IgnoreBreakPointsInModel { get; set; } = false;

        public bool IgnoreIsoAnnotations { get; set; } = false;

        public bool ReverseStartEnd { get; set; } = false;

        public bool OverrideDefaultNorth { get; set; } = false;

        /// <summary>
        /// None of the reset, copy or load methods sets NorthArrowDir, so a new or cloned instance
        /// holds default(NorthArrowDirection).
        /// </summary>
        public NorthArrowDirection NorthArrowDir { get; set; }

        public bool ForceOntoOneSheet { get; set; } = false;

        public bool SplitOnPropertyChange { get; set; } = false;

        /// <summary>
        /// Starts at 50.0; ClearUserSettings restores 50, while DefaultUserSettings leaves it
        /// unchanged.
        /// </summary>
        public double SplittingCongestion { get; set; } = 50.0;

        public bool OverwriteExisting { get; set; } = false;

        public bool IssueDWGs { get; set; } = false;

        public bool CreatePCF { get; set; } = false;

        public bool PCFPerDrawing { get; set; } = false;

        public string PCFOutputDir { get; set; } = string.Empty;

        public string RevisionNumber { get; set; } = string.Empty;

        /// <summary>
        /// The enum is defined on IsoUserSettings; ClearUserSettings restores Excel_xlsx and
        /// DefaultUserSettings leaves it alone.
        /// </summary>
        public IsoUserSettings.ExportFormatType ExportFormat { get; set; } = IsoUserSettings.ExportFormatType.Excel_xlsx;


        public string DwgToOpen { get; set; } = string.Empty;

        /// <summary>
        /// OutputDir has no initializer and no method here sets it, so a new or cloned instance
        /// reports null until a caller assigns it.
        /// </summary>
        public string OutputDir { get; set; }

        public bool OpenDWGs { get; set; } = false;

        public bool RunCurrentDrawingOnly { get; set; } = false;

        public bool StopOnErrors { get; set; } = false;

        public bool CreateDWF { get; set; } = false;


        // Default Offsets On Import of Iso.
        public double OffsetLocationX { get; set; } = 0.0;

        public double OffsetLocationY { get; set; } = 0.0;

        public double OffsetLocationZ { get; set; } = 0.0;

        public double OffsetRotation { get; set; } = 0.0;


        public bool IsoInOneDWG { get; set; } = false;


        public ContextDependentIsoUserSettings()
        {
            // The list must exist before ClearUserSettings runs, since that method calls Clear on
            // it and would throw on null.
            BreakAttributes = new List<string>();
            ClearUserSettings();
            // The default reset runs second, so its break attributes are what a fresh instance
            // holds; RevisionNumber, SplittingCongestion and ExportFormat keep the values the
            // blank reset gave them, because the default reset does not touch them.
            DefaultUserSettings();
        }

        public void AssignSetting(ContextDependentIsoUserSettings another)
        {
            if (another == null) { throw new ArgumentNullException(); }

            // The list is cleared and refilled further down rather than reassigned, so this
            // instance keeps its own list object and later edits to the source's list do not show
            // up here.
            BreakAttributes.Clear();

            // These fields, and the start/end and north flags below, are reset rather than copied,
            // so a copy never inherits a drawing to open, a PCF folder or the
            // open/stop/current-drawing choices.
            PCFOutputDir = string.Empty;

            DwgToOpen = string.Empty;

            OpenDWGs = false;

            RunCurrentDrawingOnly = false;

            StopOnErrors = false;

            CreateDWF = another.CreateDWF;

            IsoInOneDWG = another.IsoInOneDWG;

            OverwriteExisting = another.OverwriteExisting;

            IssueDWGs = another.IssueDWGs;

            CreatePCF = another.CreatePCF;

            ExportBOM = another.ExportBOM;

            ExportCutPiece = another.ExportCutPiece;

            ExportWeld = another.ExportWeld;

            ExportSpool = another.ExportSpool;

            IgnoreBreakPointsInModel = another.IgnoreBreakPointsInModel;

            IgnoreIsoAnnotations = another.IgnoreIsoAnnotations;

            ReverseStartEnd = false;

            OverrideDefaultNorth = false;

            ForceOntoOneSheet = another.ForceOntoOneSheet;

            SplitOnPropertyChange = another.SplitOnPropertyChange;

            SplittingCongestion = another.SplittingCongestion;

            PCFPerDrawing = another.PCFPerDrawing;

            BreakAttributes.AddRange(another.BreakAttributes);

            OffsetLocationX = another.OffsetLocationX;

            OffsetLocationY = another.OffsetLocationY;

            OffsetLocationZ = another.OffsetLocationZ;

            OffsetRotation = another.OffsetRotation;

            // OutputDir and NorthArrowDir are not copied; the target keeps whatever it held
            // before.
            RevisionNumber = another.RevisionNumber;
            ExportFormat = another.ExportFormat;
        }

        /// <summary>
        /// Builds a fresh instance, whose constructor loads the default break attributes, then
        /// overwrites it through AssignSetting, which replaces those attributes with this
        /// instance's list contents; the copy therefore shares no list with the source.
        /// </summary>
        public virtual object Clone()
        {
            ContextDependentIsoUserSettings newIsoSettings = new ContextDependentIsoUserSettings();
            newIsoSettings.AssignSetting(this);

            return newIsoSettings;
        }


        /// <summary>
        /// Blank reset: empties BreakAttributes and leaves it empty, unlike DefaultUserSettings.
        /// Offsets, OutputDir, IsoInOneDWG and NorthArrowDir are not touched.
        /// </summary>
        public void ClearUserSettings()
        {
            BreakAttributes.Clear();

            PCFOutputDir = string.Empty;

            DwgToOpen = string.Empty;

            RevisionNumber = string.Empty;

            OpenDWGs = false;

            RunCurrentDrawingOnly = false;

            StopOnErrors = false;

            CreateDWF = false;

            OverwriteExisting = false;

            IssueDWGs = false;

            // CreatePCF is the only flag this reset turns on.
            CreatePCF = true;

            ExportBOM = false;

            ExportCutPiece = false;

            ExportWeld = false;

            ExportSpool = false;

            IgnoreBreakPointsInModel = false;

            IgnoreIsoAnnotations = false;

            ReverseStartEnd = false;

            OverrideDefaultNorth = false;


            ForceOntoOneSheet = false;

            SplitOnPropertyChange = false;

            PCFPerDrawing = false;
            SplittingCongestion = 50;

            ExportFormat = IsoUserSettings.ExportFormatType.Excel_xlsx;
        }

        /// <summary>
        /// Default reset: sets the same flag values as ClearUserSettings but refills
        /// BreakAttributes from QuickIsoOptions, and leaves RevisionNumber, SplittingCongestion,
        /// ExportFormat and the offsets at their current values.
        /// </summary>
        public void DefaultUserSettings()
        {
            BreakAttributes.Clear();

            PCFOutputDir = string.Empty;

            DwgToOpen = string.Empty;

            OpenDWGs = false;

            RunCurrentDrawingOnly = false;

            StopOnErrors = false;

            CreateDWF = false;

            OverwriteExisting = false;

            IssueDWGs = false;

            CreatePCF = true;

            ExportBOM = false;

            ExportCutPiece = false;

            ExportWeld = false;

            ExportSpool = false;

            IgnoreBreakPointsInModel = false;

            IgnoreIsoAnnotations = false;

            ReverseStartEnd = false;

            OverrideDefaultNorth = false;

            ForceOntoOneSheet = false;

            SplitOnPropertyChange = false;

            PCFPerDrawing = false;

            List<string> defaultAttributes = QuickIsoOptions.FetchDefaultBreakAttributes();
            BreakAttributes.AddRange(defaultAttributes);
        }

        /// <summary>
        /// Loads the configuration's advanced defaults, with PCFPerDrawing taken from its output
        /// section instead. A null configDef, or one whose AdvancedDefault is null, throws
        /// NullReferenceException at the first member access.
        /// </summary>
        public void UserSettingsFromConfigDefinition(IsoConfigDefinition configDef)
        {
            IsoAdvancedDefaultConfig advancedDefaultSettings = configDef.AdvancedDefault;

            BreakAttributes.Clear();

            PCFOutputDir = string.Empty;

            DwgToOpen = string.Empty;

            OpenDWGs = false;

            RunCurrentDrawingOnly = false;

            StopOnErrors = false;

            CreateDWF = advancedDefaultSettings.CreateDWF;

            // This loader and AssignSetting (so Clone) set IsoInOneDWG; the reset methods leave it
            // at its current value.
            IsoInOneDWG = advancedDefaultSettings.IsoInOneDWG;
            OverwriteExisting = advancedDefaultSettings.OverwriteExisting;

            IssueDWGs = advancedDefaultSettings.IssueDWGs;

            CreatePCF = advancedDefaultSettings.CreatePCF;

            ExportBOM = advancedDefaultSettings.ExportBOM;

            ExportCutPiece = advancedDefaultSettings.ExportCutPiece;

            ExportWeld = advancedDefaultSettings.ExportWeld;

            ExportSpool = advancedDefaultSettings.ExportSpool;

            IgnoreBreakPointsInModel = advancedDefaultSettings.IgnoreBreakPointsInModel;

            IgnoreIsoAnnotations = advancedDefaultSettings.IgnoreIsoAnnotations;

            ReverseStartEnd = false;

            OverrideDefaultNorth = false;

            ForceOntoOneSheet = advancedDefaultSettings.ForceOntoOneSheet;

            SplitOnPropertyChange = advancedDefaultSettings.SplitOnPropertyChange;

            SplittingCongestion = advancedDefaultSettings.SplittingCongestion;

            PCFPerDrawing = configDef.Output.EnablePCFPerDrawing;

            List<string> defaultAttributes = QuickIsoOptions.FetchDefaultBreakAttributes();
            // Configured attributes come first, then each default not already present is appended;
            // for example, configured A, B with defaults B, C give A, B, C. Contains compares
            // strings ordinally and case-sensitively, so a default differing only in case is added
            // again.
            BreakAttributes.AddRange(advancedDefaultSettings.BreakAttributes);

            foreach (var attr in defaultAttributes)
            {
                if (!BreakAttributes.Contains(attr))
                {
                    BreakAttributes.Add(attr);
                }
            }

            OffsetLocationX = advancedDefaultSettings.OffsetLocationX;

            OffsetLocationY = advancedDefaultSettings.OffsetLocationY;

            OffsetLocationZ = advancedDefaultSettings.OffsetLocationZ;

            OffsetRotation = advancedDefaultSettings.OffsetRotation;

            RevisionNumber = advancedDefaultSettings.RevisionNumber;
            // The cast maps by underlying integer, so the config's values must follow the
            // numbering of IsoUserSettings.ExportFormatType (CSV 0, Excel_xlsx 1, Text 2); a
            // number with no match is kept as an unnamed enum value.
            ExportFormat = (IsoUserSettings.ExportFormatType)advancedDefaultSettings.ExportFormat;
        }
    }
}
