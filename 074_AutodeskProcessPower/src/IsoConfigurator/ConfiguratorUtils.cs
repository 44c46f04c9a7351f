/*
 * Turns the interview options cached by the configurator window into settings for a named
 * isometric style, and rebuilds that style's title block template drawing. The public
 * WriteSettings loads the style into PnPIsoSettingsAccess and sets the iso or spool drawing kind.
 * It then passes each selected option that differs from the window defaults to a SettingsWriter
 * chosen by the option's group type. The public Write* methods each call
 * ISOUIUtils.SetConfigIterators and then push values from one option into the shared
 * IsoSettingsInteractor. ResetTitleBlock opens the style's DWT file and redraws the title block,
 * drawing areas, north arrow and tables, using data staged in the static Commands cache, then
 * saves the file in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnP3dIsoUI;
using static Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.IsoConfigurator
{
    public partial class ConfiguratorUtils
    {
        #region Generic Utils

        /// <summary>
        /// Joins the machine's vertical environment path with the product UI language name, so the
        /// result is a per-language subfolder of that path.
        /// </summary>
        public static string GetConfigurationResourcePath()
        {
            string vertEnv = RegUtils.GetLocalMachineVerticalEnvPath();
            string localCulture = RegUtils.ProductUILanguage;
            return System.IO.Path.Combine(vertEnv, localCulture);
        }

        #endregion

        #region UI Settings

        /// <summary>
        /// Returns true only when at least one non-default selected option reached the writer. An
        /// exception from any write ends the loop and is not rethrown, so the result then shows
        /// whether an earlier option was written.
        /// </summary>
        public static bool WriteSettings(string strStyleName, UnitType unitType, bool bIsSpoolDwg)
        {
            // An empty style name returns false before any settings are loaded.
            if (String.IsNullOrEmpty(strStyleName))
                return false;

            // Null here means the window's selection cache is empty.
            Collection<InterviewOption> selectedOptions = GetAllSelectedOptions();
            if (null == selectedOptions || selectedOptions.Count <= 0)
                return false;

            // Initialize ISO settings container
            SetIsoSettingsContainer(strStyleName, bIsSpoolDwg);

            // Stays false unless an option passes the default check below and its write returns
            // without throwing.
            bool bWriteSuccess = false;
            try
            {
                // Write settings based on different configurationtype
                // Iterate all selected options to write their information correspondingly
                foreach (InterviewOption option in selectedOptions)
                {
                    // Options found in the window's default list are skipped. A selection left
                    // entirely at defaults returns false even though the style was loaded above.
                    if (!ConfiguratorWindow.DefaultOptions.Contains(option)) // not default
                    {
                        WriteSettings(option, strStyleName, unitType);
                        bWriteSuccess = true;
                    }
                }
            }
            catch
            { }

            return bWriteSuccess;
        }

        /// <summary>
        /// Each piping group uses the same dimension writer and differs only in the theme name
        /// constant it passes. Only the text group receives the unit type, and the ribbon plane
        /// group receives no style name. Group types not listed are ignored without any write.
        /// </summary>
        private static void WriteSettings(InterviewOption option, string strStyleName, UnitType unitType)
        {
            if (null == option || String.IsNullOrEmpty(strStyleName))
                return;

            SettingsWriter writer = new SettingsWriter();
            switch (option.GroupType)
            {
                case SettingGroupType.TitleBlockGroup:
                    writer.WriteSettingsForTitleBlockGroup(strStyleName, option);
                    break;
                case SettingGroupType.TextGroup:
                    writer.WriteSettingsForTextGroup(strStyleName, option, unitType);
                    break;
                case SettingGroupType.AnnotationGroup:
                    writer.WriteSettingsForAnnotationGroup(strStyleName, option);
                    break;
                case SettingGroupType.RibbonPlaneGroup:
                    writer.WriteSettingsForRibbonPlaneGroup(option);
                    break;
                case SettingGroupType.DefaultPipingGroup:
                    writer.WriteSettingsForDimensionGroup(DefaultThemeName, option);
                    break;
                case SettingGroupType.FittingToFittingPipingGroup:
                    writer.WriteSettingsForDimensionGroup(FitingToFitingThemeName, option);
                    break;
                case SettingGroupType.SmallBorePipingGroup:
                    writer.WriteSettingsForDimensionGroup(SmallBorePipingThemeName, option);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns null for an empty cache, otherwise one group type per non-null option. The same
        /// group type can appear more than once if several config types hold options of that group.
        /// </summary>
        public static Collection<SettingGroupType> GetAllCachedSettingGroups()
        {
            // Get the info from the cache
            SelectedItemsDictionary selectedList = ConfiguratorWindow.SelectedItems;
            if (null == selectedList || selectedList.Count <= 0)
                return null;

            Collection<SettingGroupType> groupTypes = new Collection<SettingGroupType>();
            foreach (KeyValuePair<ConfigType, InterviewOption> keyValuePair in selectedList)
            {
                InterviewOption option = keyValuePair.Value;
                if (null != option)
                    groupTypes.Add(option.GroupType);
            }
            return groupTypes;
        }

        /// <summary>
        /// Same walk as GetAllCachedSettingGroups, but it returns the options themselves in the
        /// dictionary's enumeration order, with null entries dropped.
        /// </summary>
        public static Collection<InterviewOption> GetAllSelectedOptions()
        {
            // Get the info from the cache
            SelectedItemsDictionary selectedList = ConfiguratorWindow.SelectedItems;
            if (null == selectedList || selectedList.Count <= 0)
                return null;

            Collection<InterviewOption> interviewOpts = new Collection<InterviewOption>();
            foreach (KeyValuePair<ConfigType, InterviewOption> keyValuePair in selectedList)
            {
                InterviewOption option = keyValuePair.Value;
                if (null != option)
                    interviewOpts.Add(option);
            }
            return interviewOpts;
        }


        /// <summary>
        /// Resolves the template path from the style, rebuilds its contents in a side database and
        /// writes the result back over the same file. It returns silently when the style, option or
        /// file is missing.
        /// </summary>
        public static void ResetTitleBlock(string strStyleName, InterviewOption option)
        {
            if (String.IsNullOrEmpty(strStyleName) || null == option)
                return;

            string strDwtFilePath = GetIsoDwtPath(strStyleName);
            if (String.IsNullOrEmpty(strDwtFilePath) || !File.Exists(strDwtFilePath))
                return;

            // The using block disposes the side database even when reading, rebuilding or saving
            // throws.
            using (Database originalDb = new Database(false, true))
            {
                try
                {
                    // The null argument is the password. Any failure here or in the rebuild skips
                    // SaveAs, so the file on disk is not rewritten.
                    originalDb.ReadDwgFile(strDwtFilePath, System.IO.FileShare.ReadWrite, true, null);
                    ResetTitleBlock(originalDb, option);
                    originalDb.SaveAs(strDwtFilePath, null);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// The symbol scale always goes to the Default theme, whichever style or theme the caller
        /// is working with.
        /// </summary>
        public static void WriteSymbolScale(InterviewOption option)
        {
            if (null == option)
                return;

            IsoTextInfo textInfo = option.TextInfo;
            if (null == textInfo)
                return;

            double dbSymbolScale = textInfo.SymbolScale;

            // Set the configuration information to the configuration container
            ISOUIUtils.SetConfigIterators();
            PnPIsoSettingsAccess.IsoSettingsInteractor.SetThemeSymbolScale(DefaultThemeName, dbSymbolScale);
        }

        public static void WriteAnnotationTextScale(InterviewOption option)
        {
            if (null == option)
                return;

            IsoTextInfo textInfo = option.TextInfo;
            if (null == textInfo)
                return;

            // The option's dimension text height is passed through unchanged as the theme's
            // annotation scale.
            double dbAnnoScale = textInfo.DimensionTextHeight;

            // Set the configuration information to the configuration container
            ISOUIUtils.SetConfigIterators();
            PnPIsoSettingsAccess.IsoSettingsInteractor.SetThemeAnnotationScale(DefaultThemeName, dbAnnoScale);
        }

        public static void WriteRibbonPlaneSettings(InterviewOption option)
        {
            if (null == option)
                return;

            IsoRibbonPlaneInfo ribbonInfo = option.RibbonPlaneInfo;
            if (null == ribbonInfo)
                return;

            // Offset and stacking distances are both written to the Default theme only.
            double dbRibbonPlaneOffset = ribbonInfo.OffsetDistance;
            double dbRibbonPlaneStacking = ribbonInfo.StackingDistance;

            // Set the configuration information to the configuration container
            ISOUIUtils.SetConfigIterators();
            PnPIsoSettingsAccess.IsoSettingsInteractor.SetOffsetDistance(DefaultThemeName, dbRibbonPlaneOffset);
            PnPIsoSettingsAccess.IsoSettingsInteractor.SetStackingDistance(DefaultThemeName, dbRibbonPlaneStacking);
        }

        /// <summary>
        /// The caller chooses the theme; the dispatcher above passes one of the three theme
        /// constants. Dimension types are set first, and anchor points for each type follow.
        /// </summary>
        public static void WriteDimensionSettings(InterviewOption option, string strTheme)
        {
            if (null == option)
                return;

            Collection<IsoDimensionTypeInfo> dimensionTypes = option.DimensionTypes;
            if (null == dimensionTypes || dimensionTypes.Count <= 0)
                return;

            // Set the configuration information to the configuration container
            ISOUIUtils.SetConfigIterators();
            List<IsoSettingsInteractor.DimensionTypeUI> lstTypes = GetDimensionTypes(option);
            PnPIsoSettingsAccess.IsoSettingsInteractor.SetDimensionTypes(lstTypes, strTheme);
            SetAnchorPointsInfo(strTheme, lstTypes, option);
        }

        /// <summary>
        /// Handles four annotation kinds (BOM, spool, cut piece, weld), and each one is gated by
        /// its Enabled value being exactly 1. Inside an enabled kind, each index is written only if
        /// its validator accepts it; otherwise the interactor keeps the value loaded with the
        /// style.
        /// </summary>
        public static void WriteAnnotationSettings(string strStyleName, InterviewOption option)
        {
            if (null == option)
                return;

            IsoAnnotationInfo annoInfo = option.AnnoInfo;
            if (null == annoInfo)
                return;

            // Set the configuration information to the configuration container
            ISOUIUtils.SetConfigIterators();

            // Any Enabled value other than 1, for example 0 or 2, turns BOM annotations off and
            // leaves their sub-settings untouched.
            if (option.AnnoInfo.BOMEnabled.Equals(1))
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.EnableBOMAnnotations = true;
                // Iso-plane flags are accepted only as 0 or 1, and 1 turns showing in the iso
                // plane on.
                if (IsValidIsoPlantOpt(option.AnnoInfo.BOMUseIsoPlane))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneBOM = (option.AnnoInfo.BOMUseIsoPlane == 1);
                // The integer index is cast straight to the UI enum; the validator's bounds limit
                // which values reach the cast.
                if (IsValidNumberingType(option.AnnoInfo.BOMNumberingIndex))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.BOMAnnotationsNumbering = (NumberingTypeUI)(option.AnnoInfo.BOMNumberingIndex);
                if (IsValidEnclosureType(option.AnnoInfo.BOMEnclosureIndex))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.BOMAnnotationsEnclosureType = (EnclosureTypeUI)(option.AnnoInfo.BOMEnclosureIndex);
                if (IsValidLeaderLineType(option.AnnoInfo.BOMLeaderIndex))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.BOMAnnotationsLeaderLineType = (LeaderLineTypeUI)(option.AnnoInfo.BOMLeaderIndex);
            }
            else
                PnPIsoSettingsAccess.IsoSettingsInteractor.EnableBOMAnnotations = false;

            if (option.AnnoInfo.SpoolEnabled.Equals(1))
            {
                // Spool annotations have no numbering setting, unlike BOM, cut piece and weld
                // annotations.
                PnPIsoSettingsAccess.IsoSettingsInteractor.EnableSpoolAnnotations = true;
                if (IsValidIsoPlantOpt(option.AnnoInfo.SpoolUseIsoPlane))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneSpool = (option.AnnoInfo.SpoolUseIsoPlane == 1);
                if (IsValidEnclosureType(option.AnnoInfo.SpoolEnclosureIndex))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsEnclosureType = (EnclosureTypeUI)(option.AnnoInfo.SpoolEnclosureIndex);
                if (IsValidLeaderLineType(option.AnnoInfo.SpoolLeaderIndex))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsLeaderLineType = (LeaderLineTypeUI)(option.AnnoInfo.SpoolLeaderIndex);
            }
            else
                PnPIsoSettingsAccess.IsoSettingsInteractor.EnableSpoolAnnotations = false;

            if (option.AnnoInfo.CutPiecesEnabled.Equals(1))
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.EnableCutPieceAnnotations = true;
                if (IsValidIsoPlantOpt(option.AnnoInfo.CutPiecesUseIsoPlane))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneCutPiece = (option.AnnoInfo.CutPiecesUseIsoPlane == 1);
                if (IsValidNumberingType(option.AnnoInfo.CutPiecesNumberingIndex))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.CutPieceAnnotationsNumbering = (NumberingTypeUI)(option.AnnoInfo.CutPiecesNumberingIndex);
                if (IsValidEnclosureType(option.AnnoInfo.CutPiecesEnclosureIndex))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.CutPieceAnnotationsEnclosureType = (EnclosureTypeUI)(option.AnnoInfo.CutPiecesEnclosureIndex);
                if (IsValidLeaderLineType(option.AnnoInfo.CutPiecesLeaderIndex))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.CutPieceAnnotationsLeaderLineType = (LeaderLineTypeUI)(option.AnnoInfo.CutPiecesLeaderIndex);
            }
            else
                PnPIsoSettingsAccess.IsoSettingsInteractor.EnableCutPieceAnnotations = false;

            if (option.AnnoInfo.WeldsEnabled.Equals(1))
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.EnableWeldAnnotations = true;
                if (IsValidIsoPlantOpt(option.AnnoInfo.WeldsUseIsoPlane))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneWeld = (option.AnnoInfo.WeldsUseIsoPlane == 1);
                if (IsValidNumberingType(option.AnnoInfo.WeldsNumberingIndex))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.WeldAnnotationsNumbering = (NumberingTypeUI)(option.AnnoInfo.WeldsNumberingIndex);
                // Shop and field welds each get their own enclosure type, both checked against the
                // same range.
                if (IsValidEnclosureType(option.AnnoInfo.WeldsShopEnclosureIndex))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.WeldShopAnnotationsEnclosureType = (EnclosureTypeUI)(option.AnnoInfo.WeldsShopEnclosureIndex);
                if (IsValidEnclosureType(option.AnnoInfo.WeldsFieldEnclosureIndex))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.WeldFieldAnnotationsEnclosureType = (EnclosureTypeUI)(option.AnnoInfo.WeldsFieldEnclosureIndex);
                if (IsValidLeaderLineType(option.AnnoInfo.WeldsLeaderIndex))
                    PnPIsoSettingsAccess.IsoSettingsInteractor.WeldAnnotationsLeaderLineType = (LeaderLineTypeUI)(option.AnnoInfo.WeldsLeaderIndex);
            }
            else
                PnPIsoSettingsAccess.IsoSettingsInteractor.EnableWeldAnnotations = false;

            // Valve settings are not gated by any Enabled flag, so they are written whenever their
            // indexes are valid.
            if (IsValidIsoPlantOpt(option.AnnoInfo.ControlValveUseIsoPlane))
                PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneControlValve = (option.AnnoInfo.ControlValveUseIsoPlane == 1);
            if (IsValidPlusLeaderLineType(option.AnnoInfo.ControlValveIndex))
                PnPIsoSettingsAccess.IsoSettingsInteractor.ShowAnnotationsForControlValves = (EnclosurePlusLeaderTypeUI)(option.AnnoInfo.ControlValveIndex);

            if (IsValidIsoPlantOpt(option.AnnoInfo.NoncontrolValveUseIsoPlane))
                PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneNonControlValve = (option.AnnoInfo.NoncontrolValveUseIsoPlane == 1);
            if (IsValidPlusLeaderLineType(option.AnnoInfo.NoncontrolValveIndex))
                PnPIsoSettingsAccess.IsoSettingsInteractor.ShowAnnotationsForNonControlValves = (EnclosurePlusLeaderTypeUI)(option.AnnoInfo.NoncontrolValveIndex);
        }

        /// <summary>
        /// Accepts 0 to 13 inclusive, so 14 and -1 are both rejected.
        /// </summary>
        private static bool IsValidEnclosureType(int Index)
        {
            if (Index >= 0 && Index <= 13)
                return true;

            return false;
        }

        /// <summary>
        /// Accepts 0 to 5 inclusive.
        /// </summary>
        private static bool IsValidLeaderLineType(int Index)
        {
            if (Index >= 0 && Index <= 5)
                return true;

            return false;
        }

        /// <summary>
        /// Accepts 0 to 2 inclusive.
        /// </summary>
        private static bool IsValidPlusLeaderLineType(int Index)
        {
            if (Index >= 0 && Index <= 2)
                return true;

            return false;
        }

        /// <summary>
        /// Accepts 0 to 5 inclusive, the same range as leader line types.
        /// </summary>
        private static bool IsValidNumberingType(int Index)
        {
            if (Index >= 0 && Index <= 5)
                return true;

            return false;
        }

        /// <summary>
        /// Only 0 and 1 are accepted, matching the boolean comparison the callers make against 1.
        /// </summary>
        private static bool IsValidIsoPlantOpt(int Index)
        {
            if (Index == 0 || Index == 1)
                return true;

            return false;
        }

        /// <summary>
        /// Loads the named style into the shared settings access before any option is written. It
        /// then marks the target as a spool or iso drawing.
        /// </summary>
        private static void SetIsoSettingsContainer(string strStyleName, bool bIsSpoolDwg)
        {
            PnPIsoSettingsAccess.Load(strStyleName);
            if(bIsSpoolDwg)
                PnPIsoSettingsAccess.IsoSettingsInteractor.IsoOrSpoolDrawing = IsoOrSpoolDwgUI.Spool;
            else
                PnPIsoSettingsAccess.IsoSettingsInteractor.IsoOrSpoolDrawing = IsoOrSpoolDwgUI.Iso;
        }

        /// <summary>
        /// UnitType.Both counts as metric, so only a purely non-metric unit type returns false.
        /// </summary>
        private static bool IsMetric(UnitType unitType)
        {
            if (unitType == UnitType.Both || unitType == UnitType.Metric)
                return true;
            return false;
        }

        /// <summary>
        /// The steps after ReadTitleBlockInfoToCache depend on what it staged. UpdateNorthArrow
        /// receives the Commands.NAData it sets, and GenerateTables receives the first entry of the
        /// Commands.TableAreas list it fills. Title block limits are applied last.
        /// </summary>
        private static void ResetTitleBlock(Autodesk.AutoCAD.DatabaseServices.Database db, InterviewOption option)
        {
            if (null == db || null == option)
                return;

            IsoDWTInfo dwtInfo = option.DWTInfo;
            if (null == dwtInfo)
                return;

            string strTitleBlockName = dwtInfo.TitleBlockName;
            if (String.IsNullOrEmpty(strTitleBlockName))
                return;

            // "Simple" is used only when the DWT info has no table template info; a present
            // template info supplies its name as is.
            string strBOMTemplateName = "Simple";
            IsoTableTemplateInfo tableTemplateInfo = dwtInfo.TableTemplateInfo;
            if (null != tableTemplateInfo)
                strBOMTemplateName = tableTemplateInfo.TemplateName;

            // Clear the cache
            ISOUIUtils.ClearCache();

            // Erase all the objs
            ISOUIUtils.EraseAllObjs(db);

            // Draw title block symbol
            ISOUIUtils.DrawTitleBlockSymbol(db, strTitleBlockName);
            // Records the title block name after drawing its symbol into the database.
            ISOUIUtils.SetTitleBlockSymbol(strTitleBlockName);

            // Read info, and put them into cache
            ReadTitleBlockInfoToCache(dwtInfo);

            // Draw the drawing areas
            ISOUIUtils.DrawTheDrawAreas(db);

            // Draw the NA symbol
            ISOUIUtils.DrawNorthArrowSymbol(db);

            // Update the NA
            ISOUIUtils.UpdateNorthArrow(db, Commands.NAData);

            // Draw the Table areas
            ISOUIUtils.DrawTableAreas(db);

            // Set BOM table template name
            ISOUIUtils.SetBOMTemplateName(strBOMTemplateName);

            // Create all tables, the length of the first BOM table is stored
            Autodesk.ProcessPower.Iso.Data.TableDirection dir = TableDirection.StackUp;
            List<TableArea> tableAreas = Commands.TableAreas;
            if (null != tableAreas && tableAreas.Count > 0)
                ISOUIUtils.GenerateTables(db, TableType.NewTable, Commands.TableAreas[0], ref dir);

            // The engine is written before attributes are written into the database.
            ISOUIUtils.WriteToEngine();
            ISOUIUtils.WriteAttributes(db);

            SetLimits(db, strTitleBlockName);
        }

        /// <summary>
        /// Sets the upper drawing limit by title block name, grouped by the sheet labels in the
        /// case comments. For example, "Title Block A314" gives (420, 297). A name not listed
        /// leaves Limmax unchanged, while Limmin is always reset to the origin.
        /// </summary>
        private static void SetLimits(Autodesk.AutoCAD.DatabaseServices.Database db, string strTitleBlockName)
        {
            switch (strTitleBlockName)
            {
                // 'B'
                case "Title Block B14":
                case "Title Block B04":
                case "Title Block B15":
                case "Title Block B05":
                    db.Limmax = new Point2d(17, 11);
                    break;
                // 'C'
                case "Title Block C07":
                case "Title Block C14":
                case "Title Block C25":
                    db.Limmax = new Point2d(22, 17);
                    break;
                // 'D'    
                case "Title Block D07":
                case "Title Block D14":
                case "Title Block D25":
                    db.Limmax = new Point2d(34, 22);
                    break;
                // 'A3'    
                case "Title Block A314":
                case "Title Block A304":
                case "Title Block A315":
                case "Title Block A305":
                    db.Limmax = new Point2d(420, 297);
                    break;
                // 'A2'    
                case "Title Block A207":
                case "Title Block A214":
                case "Title Block A225":
                    db.Limmax = new Point2d(594, 420);
                    break;
                // 'A1'    
                case "Title Block A107":
                case "Title Block A114":
                case "Title Block A125":
                    db.Limmax = new Point2d(841, 594);
                    break;
            }

            db.Limmin = new Point2d(0, 0);
        }

        /// <summary>
        /// Sends drawing areas to ISOUIUtils and stages north arrow and table area data in
        /// Commands. Nothing is read when the title block name is empty.
        /// </summary>
        private static void ReadTitleBlockInfoToCache(IsoDWTInfo dwtInfo)
        {
            if (null == dwtInfo)
                return;

            string strTitleBlockName = dwtInfo.TitleBlockName;
            if (String.IsNullOrEmpty(strTitleBlockName))
                return;

            Collection<IsoTitleBlockArea> drawingAreas = dwtInfo.DrawingAreas;
            Collection<IsoTitleBlockArea> tableAreas = dwtInfo.TableAreas;

            // Read drawing areas
            ISOUIUtils.ReadDrawAreas(drawingAreas);
            ReadNorthArrowInfo(dwtInfo);
            ReadTableAreas(tableAreas);
        }

        /// <summary>
        /// Appends one TableArea per input area to Commands.TableAreas without clearing it first,
        /// with index counting from 0 in collection order. An area with a bad origin or a zero size
        /// is still added, but without TableAreaData.
        /// </summary>
        private static void ReadTableAreas(Collection<IsoTitleBlockArea> tableAreas)
        {
            if (null == tableAreas || tableAreas.Count <= 0)
                return;

            int nIndex = 0;
            foreach (IsoTitleBlockArea area in tableAreas)
            {
                TableArea tableArea = new TableArea();
                tableArea.index = nIndex;

                AreaData areaData = new AreaData();

                double[] dbOrigins = area.Origin;
                // The origin must hold exactly two values, and z is fixed at 0.
                if (null != dbOrigins && dbOrigins.Length == 2)
                {
                    double dbHeight = area.Height;
                    double dbWidth = area.Width;
                    // Only zero sizes are excluded; negative sizes make the rectangle extend left
                    // or down from the origin.
                    if (dbHeight != 0 && dbWidth != 0)
                    {
                        Point3d ptStart = new Point3d(dbOrigins[0], dbOrigins[1], 0);
                        // For example, origin (10, 5) with width 100 and height 40 gives the
                        // corners (10, 5) and (110, 45).
                        Point3d ptEnd = new Point3d(ptStart.X + dbWidth, ptStart.Y + dbHeight, 0);
                        areaData.m_AreaRec = ISOUIUtils.CreateRectangle(ptStart, ptEnd);

                        // Insert AreaData into Cache
                        tableArea.TableAreaData = areaData;
                    }
                }

                Commands.TableAreas.Add(tableArea);
                nIndex++;
            }
        }

        /// <summary>
        /// Updates the existing Commands.NAData object in place when there is one, otherwise
        /// creates a new one. LastDirection is set to the same direction.
        /// </summary>
        private static void ReadNorthArrowInfo(IsoDWTInfo dwtInfo)
        {
            if (null == dwtInfo)
                return;

            IsoNorthArrowInfo isoNA = dwtInfo.NorthArrowInfo;
            if (null == isoNA)
                return;

            NorthArrowData naData = Commands.NAData;
            if (null == naData)
                naData = new NorthArrowData();

            naData.Dirction = isoNA.Direction;
            double[] dbPosition = isoNA.Position;
            // Expects Position to hold at least two values; only the first two are used, and z is
            // set to 0.
            naData.Position = new Point3d(dbPosition[0], dbPosition[1], 0);
            Commands.NAData = naData;

            Commands.LastDirection = naData.Dirction;
        }

        /// <summary>
        /// The template file name comes from the DWTTemplate of whichever style
        /// PnPIsoSettingsAccess currently holds. It is joined to the style folder with a backslash,
        /// and the result is null when that file does not exist.
        /// </summary>
        private static string GetIsoDwtPath(string strStyleName)
        {
            if (String.IsNullOrEmpty(strStyleName))
                return null;

            string strDwtFilePath = PnPIsoFilePathsManager.GetIsoFilePath(strStyleName) + "\\" + PnPIsoSettingsAccess.IsoSettingsInteractor.DWTTemplate;
            if (!File.Exists(strDwtFilePath))
                return null;

            return strDwtFilePath;
        }

        /// <summary>
        /// Returns the dimension types in the option's order, or null when there are none.
        /// </summary>
        private static List<DimensionTypeUI> GetDimensionTypes(InterviewOption option)
        {
            if (null == option)
                return null;

            Collection<IsoDimensionTypeInfo> dimensionTypes = option.DimensionTypes;
            if (null == dimensionTypes || dimensionTypes.Count <= 0)
                return null;

            List<DimensionTypeUI> types = new List<DimensionTypeUI>();
            foreach (IsoDimensionTypeInfo typeInfo in dimensionTypes)
            {
                types.Add(typeInfo.Type);
            }

            return types;
        }

        /// <summary>
        /// For each type with anchor data, all existing anchor points of that dimension in the
        /// theme are disabled before the option's anchors are set. Anchors missing from the option
        /// therefore end up disabled, while types with no anchor data keep their current anchors.
        /// </summary>
        private static void SetAnchorPointsInfo(string strTheme, List<DimensionTypeUI> types, InterviewOption option)
        {
            if (null == types || types.Count <= 0)
                return;

            foreach (DimensionTypeUI type in types)
            {
                Dictionary<DimensionComponentsUI, DimensionAnchorInfo> info = GetDimensionAnchorInfo(type, option);
                if (null != info && info.Count > 0)
                {
                    string strDimensionName = PnPIsoSettingsAccess.IsoSettingsInteractor.ConvertDimensionTypeUIToDimensionName(type);
                    PnPIsoSettingsAccess.IsoSettingsInteractor.DisableAllExistingAnchorPoints(strTheme, strDimensionName);
                    PnPIsoSettingsAccess.IsoSettingsInteractor.SetDimensionAnchorInfos(strTheme, strDimensionName, info);
                }
            }
        }

        private static Dictionary<DimensionComponentsUI, DimensionAnchorInfo> GetDimensionAnchorInfo(DimensionTypeUI type, InterviewOption option)
        {
            IsoDimensionTypeInfo typeInfo = GetDimensionType(type, option);
            if (null == typeInfo)
                return null;

            return GetDimensionAnchorInfo(typeInfo);
        }

        /// <summary>
        /// Returns the first entry whose type matches, so later duplicates of the same type are
        /// never used.
        /// </summary>
        private static IsoDimensionTypeInfo GetDimensionType(DimensionTypeUI type, InterviewOption option)
        {
            if (null == option)
                return null;

            Collection<IsoDimensionTypeInfo> dimensionTypes = option.DimensionTypes;
            if (null == dimensionTypes || dimensionTypes.Count <= 0)
                return null;

            foreach (IsoDimensionTypeInfo typeInfo in dimensionTypes)
            {
                if (typeInfo.Type == type)
                    return typeInfo;
            }

            return null;
        }

        /// <summary>
        /// Every anchor built here is enabled and keyed by component type. Dictionary.Add throws
        /// ArgumentException if two anchor points share a component type.
        /// </summary>
        private static Dictionary<DimensionComponentsUI, DimensionAnchorInfo> GetDimensionAnchorInfo(IsoDimensionTypeInfo typeInfo)
        {
            if (null == typeInfo)
                return null;

            Collection<IsoAnchorPointInfo> anchorPoints = typeInfo.AnchorPoints;
            if (null == anchorPoints || anchorPoints.Count <= 0)
                return null;

            Dictionary<DimensionComponentsUI, DimensionAnchorInfo> info = new Dictionary<DimensionComponentsUI, DimensionAnchorInfo>();
            foreach (IsoAnchorPointInfo anchorPoint in anchorPoints)
            {
                DimensionAnchorInfo dimensionInfo = new DimensionAnchorInfo();
                dimensionInfo.Enabled = true;
                dimensionInfo.EndPointType = anchorPoint.EndPointType;
                info.Add(anchorPoint.ComponentType, dimensionInfo);
            }

            return info;
        }

        /// <summary>
        /// Theme names passed to the settings interactor. The Default theme also receives the
        /// symbol scale, annotation scale and ribbon plane distances.
        /// </summary>
        private const string DefaultThemeName = "Default";
        private const string FitingToFitingThemeName = "FittingToFitting";
        private const string SmallBorePipingThemeName = "Small Bore Piping";

        #endregion
    }
}
