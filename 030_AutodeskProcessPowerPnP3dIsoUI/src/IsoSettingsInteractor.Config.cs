/*
 * Translates between the settings dialog's enumerations and the string names stored in the
 * isometric configuration, and moves settings between the configuration object IsoConfigDef and
 * the state held by Commands, NorthArrowData, TableData and ISOUIUtils. ReadConfig pulls north
 * arrow, drawing area and table spacing values out of the configuration. WriteConfig pushes
 * drawing areas, the north arrow direction and table areas back in. The BOM methods find composite
 * data lists to read or rewrite their sort expressions and to read or reorder the groups of the
 * list indexed by the part-number scheme. ReadTableColumns turns a table template's column schemes
 * into checkbox grid columns plus a per-column record. Almost every method returns early, with
 * null or without changes, when IsoConfigDef or a child object it needs is null.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.Iso;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Drawing;
using Autodesk.ProcessPower.PnP3dProjectParts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class IsoSettingsInteractor
    {
        #region Convert MISC Data

        /// <summary>
        /// Only Overall, String and Locating have a name; any other enumeration value returns an
        /// empty string.
        /// </summary>
        public string ConvertDimensionTypeUIToDimensionName(DimensionTypeUI DimensionType)
        {
            string strDimensionName = string.Empty;
            switch (DimensionType)
            {
                case DimensionTypeUI.Overall:
                    strDimensionName = IsoSettingsInteractor.DimensionType_Overall;
                    break;
                case DimensionTypeUI.String:
                    strDimensionName = IsoSettingsInteractor.DimensionType_String;
                    break;
                case DimensionTypeUI.Locating:
                    strDimensionName = IsoSettingsInteractor.DimensionType_Locating;
                    break;
            }

            return strDimensionName;
        }

        /// <summary>
        /// Each comparison is ordinal and ignores case, so "weldfielditem" also yields FieldWelds.
        /// The first chain is checked in order and the first match wins; the valve section below
        /// may then overwrite that result. A string that matches nothing stays Default.
        /// </summary>
        public DimensionComponentsUI ConvertFilterStringToDimensionComponentUI(string strFilter, bool bSeparateValves)
        {
            DimensionComponentsUI Component = DimensionComponentsUI.Default;
            // "WeldFieldItem" and "Gasket" are literals rather than class constants, and
            // ConvertDimensionComponentsToFilterString uses the same literals, so a change to one
            // must be made in both.
            if (string.Compare(strFilter, "WeldFieldItem", StringComparison.OrdinalIgnoreCase) == 0)
                Component = DimensionComponentsUI.FieldWelds;
            else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_BlindFlangesAndCaps, StringComparison.OrdinalIgnoreCase) == 0)
                Component = DimensionComponentsUI.BlindFlangesAndCaps;
            else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_InlineBranches, StringComparison.OrdinalIgnoreCase) == 0)
                Component = DimensionComponentsUI.InlineBranches;
            else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_Instruments, StringComparison.OrdinalIgnoreCase) == 0)
                Component = DimensionComponentsUI.Instruments;
            else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_FLInstrument, StringComparison.OrdinalIgnoreCase) == 0)
                Component = DimensionComponentsUI.FLInstruments;
            else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_NonFLInstruments, StringComparison.OrdinalIgnoreCase) == 0)
                Component = DimensionComponentsUI.NonFLInstruments;
            else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_Fittings, StringComparison.OrdinalIgnoreCase) == 0)
                Component = DimensionComponentsUI.MiscellaneousFittings;
            else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_Olets, StringComparison.OrdinalIgnoreCase) == 0)
                Component = DimensionComponentsUI.Olets;
            else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_Supports, StringComparison.OrdinalIgnoreCase) == 0)
                Component = DimensionComponentsUI.PipeSupports;
            else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_Reducers, StringComparison.OrdinalIgnoreCase) == 0)
                Component = DimensionComponentsUI.Reducers;
            else if (string.Compare(strFilter, "Gasket", StringComparison.OrdinalIgnoreCase) == 0)
                Component = DimensionComponentsUI.Gaskets;
            else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_ValvesMPVBody, StringComparison.OrdinalIgnoreCase) == 0)
                Component = DimensionComponentsUI.Valves_Mpv;

            // Handling of differences in filter strings between multi spec and mech spec
            if (bSeparateValves)  // Multi Spec
            {
                // Multi spec recognises only exact end-type valve filters, and each of these is
                // tested after the general chain. A string equal to both a general constant and a
                // valve constant therefore ends up as the valve value.
                if (string.Compare(strFilter, IsoSettingsInteractor.Filter_ValvesThreaded, StringComparison.OrdinalIgnoreCase) == 0)
                    Component = DimensionComponentsUI.Valves_Threaded;
                else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_ValvesSocketWelded, StringComparison.OrdinalIgnoreCase) == 0)
                    Component = DimensionComponentsUI.Valves_SocketWelded;
                else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_ValvesFlangedEnds, StringComparison.OrdinalIgnoreCase) == 0)
                    Component = DimensionComponentsUI.Valves_FlangedEnds;
                else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_ValvesCompressionEnds, StringComparison.OrdinalIgnoreCase) == 0)
                    Component = DimensionComponentsUI.Valves_CompressionEnds;
                else if (string.Compare(strFilter, IsoSettingsInteractor.Filter_ValvesButtWelded, StringComparison.OrdinalIgnoreCase) == 0)
                    Component = DimensionComponentsUI.Valves_ButtWelded;
            }
            else //  Mech Spec
            {
                // Mech spec uses a substring test, so any filter that contains Filter_Valve
                // becomes Valves, overriding any match from the first chain. strFilter must be
                // non-null on this path, because IndexOf is called on it.
                if (strFilter.IndexOf(IsoSettingsInteractor.Filter_Valve, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    Component = DimensionComponentsUI.Valves;
            }

            return Component;
        }

        /// <summary>
        /// This is roughly the reverse of ConvertFilterStringToDimensionComponentUI. Values with no
        /// case here, such as Default and the mech-spec Valves, return an empty string, so those do
        /// not round-trip.
        /// </summary>
        public string ConvertDimensionComponentsToFilterString(DimensionComponentsUI DimComp)
        {
            string strFilter = string.Empty;
            switch (DimComp)
            {
                case DimensionComponentsUI.FieldWelds:
                    strFilter = "WeldFieldItem";
                    break;
                case DimensionComponentsUI.BlindFlangesAndCaps:
                    strFilter = IsoSettingsInteractor.Filter_BlindFlangesAndCaps;
                    break;
                case DimensionComponentsUI.InlineBranches:
                    strFilter = IsoSettingsInteractor.Filter_InlineBranches;
                    break;
                // Instruments and InlineInstruments both map to Filter_Instruments; the reverse
                // conversion returns Instruments for that string.
                case DimensionComponentsUI.Instruments:
                // InlineInstruments shares the Instruments filter string. Converting that string
                // back therefore always yields Instruments and never InlineInstruments.
                case DimensionComponentsUI.InlineInstruments:
                    strFilter = IsoSettingsInteractor.Filter_Instruments;
                    break;
                case DimensionComponentsUI.FLInstruments:
                    strFilter = IsoSettingsInteractor.Filter_FLInstrument;
                    break;
                case DimensionComponentsUI.NonFLInstruments:
                    strFilter = IsoSettingsInteractor.Filter_NonFLInstruments;
                    break;
                case DimensionComponentsUI.MiscellaneousFittings:
                    strFilter = IsoSettingsInteractor.Filter_Fittings;
                    break;
                case DimensionComponentsUI.Olets:
                    strFilter = IsoSettingsInteractor.Filter_Olets;
                    break;
                case DimensionComponentsUI.PipeSupports:
                    strFilter = IsoSettingsInteractor.Filter_Supports;
                    break;
                case DimensionComponentsUI.Reducers:
                    strFilter = IsoSettingsInteractor.Filter_Reducers;
                    break;
                case DimensionComponentsUI.Gaskets:
                    strFilter = "Gasket";
                    break;
                case DimensionComponentsUI.Valves_ButtWelded:
                    strFilter = IsoSettingsInteractor.Filter_ValvesButtWelded;
                    break;
                case DimensionComponentsUI.Valves_Threaded:
                    strFilter = IsoSettingsInteractor.Filter_ValvesThreaded;
                    break;
                case DimensionComponentsUI.Valves_SocketWelded:
                    strFilter = IsoSettingsInteractor.Filter_ValvesSocketWelded;
                    break;
                case DimensionComponentsUI.Valves_FlangedEnds:
                    strFilter = IsoSettingsInteractor.Filter_ValvesFlangedEnds;
                    break;
                case DimensionComponentsUI.Valves_CompressionEnds:
                    strFilter = IsoSettingsInteractor.Filter_ValvesCompressionEnds;
                    break;
                case DimensionComponentsUI.Valves_Mpv:
                    strFilter = IsoSettingsInteractor.Filter_ValvesMPVBody;
                    break;
            }

            return strFilter;
        }

        /// <summary>
        /// Butt-weld and socket-weld ends map to OneEndOnly, center-to-end maps to Center, and
        /// layout, flanged and outlet ends map to OverallLength. Any other end type returns
        /// Default.
        /// </summary>
        private DimensionOptionsUI ConvertEndPointTypeToDimensionOptionsUI(EndPointType EndPtType)
        {
            DimensionOptionsUI Option = DimensionOptionsUI.Default;
            switch (EndPtType)
            {
                case EndPointType.BUTTWELD:
                    Option = DimensionOptionsUI.OneEndOnly;
                    break;
                case EndPointType.SOCKETWELD:
                    Option = DimensionOptionsUI.OneEndOnly;
                    break;
                case EndPointType.CENTER_TO_END:
                    Option = DimensionOptionsUI.Center;
                    break;
                case EndPointType.LAYOUT:
                    Option = DimensionOptionsUI.OverallLength;
                    break;
                case EndPointType.FLANGED:
                    Option = DimensionOptionsUI.OverallLength;
                    break;
                case EndPointType.OUTLET:
                    Option = DimensionOptionsUI.OverallLength;
                    break;
            }

            return Option;
        }

        #endregion

        /// <summary>
        /// Each of the eight coordinate options maps to one end-connection annotation scheme. Error
        /// and any other value return an empty string.
        /// </summary>
        public static string ConvertShowCoordinatesUIToAnnotationSchemeName(ShowCoordinatesUI ShowCoordinates)
        {
            string strAnnotationSchemeName = string.Empty;
            switch (ShowCoordinates)
            {
                case ShowCoordinatesUI.IsoSheetFrom:
                    strAnnotationSchemeName = IsoSettingsInteractor.ComponentScheme_EndConnectionsFrom;
                    break;
                case ShowCoordinatesUI.IsoSheetTo:
                    strAnnotationSchemeName = IsoSettingsInteractor.ComponentScheme_EndConnectionsTo;
                    break;
                case ShowCoordinatesUI.OpenPipeEnds:
                    strAnnotationSchemeName = IsoSettingsInteractor.ComponentScheme_EndConnectionsOpen;
                    break;
                case ShowCoordinatesUI.ClosedPipeEnds:
                    strAnnotationSchemeName = IsoSettingsInteractor.ComponentScheme_EndConnectionsClose;
                    break;
                case ShowCoordinatesUI.ContinuationOnPipeLines:
                    strAnnotationSchemeName = IsoSettingsInteractor.ComponentScheme_EndConnectionsPipe;
                    break;
                case ShowCoordinatesUI.ConnectedEquimentNozzles:
                    strAnnotationSchemeName = IsoSettingsInteractor.ComponentScheme_EndConnectionsEquipment;
                    break;
                case ShowCoordinatesUI.Vents:
                    strAnnotationSchemeName = IsoSettingsInteractor.ComponentScheme_EndConnectionsVent;
                    break;
                case ShowCoordinatesUI.Drains:
                    strAnnotationSchemeName = IsoSettingsInteractor.ComponentScheme_EndConnectionsDrain;
                    break;
            }

            return strAnnotationSchemeName;
        }

        /// <summary>
        /// This inverts ConvertShowCoordinatesUIToAnnotationSchemeName using ordinal,
        /// case-insensitive comparison. A null name or a name that matches none of the eight
        /// schemes returns Error.
        /// </summary>
        public static ShowCoordinatesUI ConvertAnnotationSchemeNameToShowCoordinatesUI(string AnnotationSchemeName)
        {
            ShowCoordinatesUI Coordinate = ShowCoordinatesUI.Error;
            if (string.Compare(AnnotationSchemeName, IsoSettingsInteractor.ComponentScheme_EndConnectionsFrom, StringComparison.OrdinalIgnoreCase) == 0)
                Coordinate = ShowCoordinatesUI.IsoSheetFrom;
            else if (string.Compare(AnnotationSchemeName, IsoSettingsInteractor.ComponentScheme_EndConnectionsTo, StringComparison.OrdinalIgnoreCase) == 0)
                Coordinate = ShowCoordinatesUI.IsoSheetTo;
            else if (string.Compare(AnnotationSchemeName, IsoSettingsInteractor.ComponentScheme_EndConnectionsOpen, StringComparison.OrdinalIgnoreCase) == 0)
                Coordinate = ShowCoordinatesUI.OpenPipeEnds;
            else if (string.Compare(AnnotationSchemeName, IsoSettingsInteractor.ComponentScheme_EndConnectionsClose, StringComparison.OrdinalIgnoreCase) == 0)
                Coordinate = ShowCoordinatesUI.ClosedPipeEnds;
            else if (string.Compare(AnnotationSchemeName, IsoSettingsInteractor.ComponentScheme_EndConnectionsPipe, StringComparison.OrdinalIgnoreCase) == 0)
                Coordinate = ShowCoordinatesUI.ContinuationOnPipeLines;
            else if (string.Compare(AnnotationSchemeName, IsoSettingsInteractor.ComponentScheme_EndConnectionsEquipment, StringComparison.OrdinalIgnoreCase) == 0)
                Coordinate = ShowCoordinatesUI.ConnectedEquimentNozzles;
            else if (string.Compare(AnnotationSchemeName, IsoSettingsInteractor.ComponentScheme_EndConnectionsVent, StringComparison.OrdinalIgnoreCase) == 0)
                Coordinate = ShowCoordinatesUI.Vents;
            else if (string.Compare(AnnotationSchemeName, IsoSettingsInteractor.ComponentScheme_EndConnectionsDrain, StringComparison.OrdinalIgnoreCase) == 0)
                Coordinate = ShowCoordinatesUI.Drains;

            return Coordinate;
        }

        #region BOM Configuration

        /// <summary>
        /// The three readers are independent. Each one checks its own part of the configuration for
        /// null and leaves the target state alone when that part is missing.
        /// </summary>
        public void ReadConfig()
        {
            ReadNorthArrowInfo();
            ReadDrawAreas();
            SetTableSpacing();
        }

        /// <summary>
        /// Copies the view schemes and the north arrow direction from the view configuration into
        /// the UI state.
        /// </summary>
        private void ReadNorthArrowInfo()
        {
            if (IsoConfigDef == null)
                return;

            IsoViewConfig viewDef = IsoConfigDef.View;
            if (viewDef == null)
                return;

            //Set of the North Arrow ViewSchemes
            Collection<IsoScheme> viewSchemes = viewDef.Schemes;
            // Schemes are replaced only when the configuration has at least one. An empty or
            // missing collection keeps whatever NorthArrowData.ViewSchemes already held.
            if (viewSchemes != null && viewSchemes.Count > 0)
                NorthArrowData.ViewSchemes = viewSchemes;

            //NA direction
            if (viewDef.NorthArrow == null)
                return;

            // The NorthArrow object only gates this step. The direction itself is derived from
            // viewDef.Direction.
            NorthArrowDirection Direction = ISOUIUtils.GetDirectionFromVector(viewDef.Direction);
            // The live north arrow data is updated only if it exists, but LastDirection is set in
            // every case, so a later north arrow can pick up the configured direction.
            if (Commands.NAData != null)
                Commands.NAData.Dirction = Direction;
            Commands.LastDirection = Direction;
        }

        /// <summary>
        /// Hands the title block's drawing areas to ISOUIUtils.ReadDrawAreas. The DrawingAreas
        /// collection is passed as it is, even when it is null.
        /// </summary>
        private void ReadDrawAreas()
        {
            if (IsoConfigDef == null)
                return;

            IsoViewConfig viewDef = IsoConfigDef.View;
            if (viewDef == null)
                return;

            //Read drawn areas from xml
            IsoTitleBlockAreas AreasDef = viewDef.TitleBlockArea;
            if (AreasDef == null)
                return;

            ISOUIUtils.ReadDrawAreas(AreasDef.DrawingAreas);
        }

        /// <summary>
        /// The vertical spacing comes from the cut piece list table scheme. If there are no schemes
        /// or no cut piece list scheme, it falls back to 0. TableData.VerticalSpacing is
        /// overwritten on every call.
        /// </summary>
        private void SetTableSpacing()
        {
            double verticalSpacing = 0;
            Collection<TableScheme> tableSchema = GetTableSchemas();
            if (tableSchema != null && tableSchema.Count > 0)
            {
                TableScheme Schema = GetTableSchema(tableSchema, TableType.CutPieceList);
                if (Schema != null)
                    verticalSpacing = Schema.Spacing;
            }

            TableData.VerticalSpacing = verticalSpacing;
        }

        /// <summary>
        /// Order matters here. WriteDrawAreas creates viewDef.TitleBlockArea when it is missing,
        /// and WriteTableAreas then dereferences viewDef.TitleBlockArea.TableAreas without a null
        /// check.
        /// </summary>
        public void WriteConfig()
        {
            WriteDrawAreas();
            WriteNorthArrow();
            WriteTableAreas();
        }

        /// <summary>
        /// Unlike ReadNorthArrowInfo, this does not test Commands.NAData, so it must be non-null
        /// when a view configuration exists.
        /// </summary>
        private void WriteNorthArrow()
        {
            if (IsoConfigDef == null)
                return;

            IsoViewConfig viewDef = IsoConfigDef.View;
            if (viewDef == null)
                return;

            NorthArrowData data = Commands.NAData;
            viewDef.Scheme = ISOUIUtils.GetSchemeValueFromDirection(data.Dirction);
        }

        /// <summary>
        /// Rebuilds the drawing area list from scratch. It reuses the existing collection after
        /// clearing it, or creates new title block and collection objects when they are missing.
        /// The drawing area is then added as FOR_ISO and every no-draw area is added as
        /// NO_DRAW_AREA.
        /// </summary>
        private void WriteDrawAreas()
        {
            if (IsoConfigDef == null)
                return;

            IsoViewConfig viewDef = IsoConfigDef.View;
            if (viewDef == null)
                return;

            IsoTitleBlockAreas AreasDef = viewDef.TitleBlockArea;
            // Clearing means areas the user deleted do not survive; only the areas currently held
            // in Commands are written.
            Collection<IsoTitleBlockArea> DrawingAreas = null;
            if (AreasDef == null)
            {
                AreasDef = new IsoTitleBlockAreas();
                DrawingAreas = new Collection<IsoTitleBlockArea>();
            }
            else
            {
                DrawingAreas = AreasDef.DrawingAreas;
                if (DrawingAreas == null)
                    DrawingAreas = new Collection<IsoTitleBlockArea>();
                else if (DrawingAreas.Count > 0)
                    DrawingAreas.Clear();
            }
            // These assignments run even when nothing is added afterwards, which leaves an empty
            // but non-null title block for WriteTableAreas to use.
            AreasDef.DrawingAreas = DrawingAreas;
            viewDef.TitleBlockArea = AreasDef;

            //Set drawn noViewArea to ISO Project setting
            AreaData NoViewArea = Commands.DrawArea;
            // An area with zero width or zero height is treated as not drawn and skipped. For
            // example, a DrawArea of width 0 and height 50 writes no FOR_ISO entry.
            if (NoViewArea.Width != 0 && NoViewArea.Height != 0)
            {
                IsoTitleBlockArea Area = new IsoTitleBlockArea();
                Area.AreaType = AreaType.FOR_ISO;
                // Origin is stored as a new two-element array holding X then Y.
                double[] Origin = new double[2]{NoViewArea.Origin.X, NoViewArea.Origin.Y};
                Area.Origin = Origin;
                Area.Height = NoViewArea.Height;
                Area.Width = NoViewArea.Width;
                DrawingAreas.Add(Area);
            }

            // store NO_DRAW_AREAS
            foreach (AreaData Data in Commands.NoDrawAreas)
            {
                // The zero-size rule is applied to each no-draw area individually, so one empty
                // rectangle does not stop the others from being written.
                if (Data.Width != 0 && Data.Height != 0)
                {
                    IsoTitleBlockArea Area = new IsoTitleBlockArea();
                    Area.AreaType = AreaType.NO_DRAW_AREA;
                    double[] Origin = new double[2]{Data.Origin.X, Data.Origin.Y};
                    Area.Origin = Origin;
                    Area.Height = Data.Height;
                    Area.Width = Data.Width;
                    DrawingAreas.Add(Area);
                }
            }
        }

        /// <summary>
        /// Replaces the title block's table areas with the rectangles in Commands.TableAreas, each
        /// written as FOR_ISO.
        /// </summary>
        private void WriteTableAreas()
        {
            if (IsoConfigDef == null)
                return;

            IsoViewConfig viewDef = IsoConfigDef.View;
            if (viewDef == null)
                return;

            List<TableArea> TableAreas = Commands.TableAreas;
            // Because of this early return, an empty list can never clear table areas that are
            // already in the configuration.
            if (TableAreas.Count <= 0)   // if nothing to add, keep the config as it is
                return;

            // This relies on WriteDrawAreas having already run in WriteConfig, which guarantees
            // TitleBlockArea is non-null here.
            Collection<IsoTitleBlockArea> TableDrawn = viewDef.TitleBlockArea.TableAreas;
            if (TableDrawn == null)
            {
                TableDrawn = new Collection<IsoTitleBlockArea>();
                viewDef.TitleBlockArea.TableAreas = TableDrawn;
            }
            else if (TableDrawn.Count > 0)
                TableDrawn.Clear();

            foreach (TableArea TableDef in TableAreas)
            {
                AreaData TableRect = TableDef.TableAreaData;

                // Zero-width or zero-height table rectangles are skipped, as in WriteDrawAreas.
                if (TableRect.Width != 0 && TableRect.Height != 0)
                {
                    IsoTitleBlockArea tableArea = new IsoTitleBlockArea();
                    tableArea.AreaType = AreaType.FOR_ISO;
                    double[] Origin = new double [2] {TableRect.Origin.X, TableRect.Origin.Y};
                    tableArea.Origin = Origin;
                    tableArea.Width = TableRect.Width;
                    tableArea.Height = TableRect.Height;
                    TableDrawn.Add(tableArea);
                }
            }
        }

        /// <summary>
        /// Searches every composite data list, not only the part-number one, and returns the first
        /// non-empty SortBy it finds in group order. It returns null when the configuration, its
        /// data or its aggregated lists are missing. If no group has a usable sort, the result is
        /// the last empty or null SortBy seen, or an empty string when no group had a Sort at all.
        /// </summary>
        public string GetBOMSortType()
        {
            if (IsoConfigDef == null || IsoConfigDef.Data == null)
                return null;

            Collection<IsoDataListConfig> DataLists = IsoConfigDef.Data.AggregatedLists;
            if (DataLists == null || DataLists.Count <= 0)
                return null;

            string SortType = string.Empty;
            IsoCompositeDataListConfig CompositeDataList = null;
            foreach (IsoDataListConfig DataListConfig in DataLists)
            {
                CompositeDataList = DataListConfig as IsoCompositeDataListConfig;
                if (CompositeDataList != null)
                {
                    // A non-empty value from an earlier group stops both loops, so later lists are
                    // never consulted.
                    Collection<IsoGeneralDataListConfig> Groups = CompositeDataList.Groups; // [PartNumber], [NewPart], and [NewPartFabric]
                    if (Groups != null && Groups.Count > 0)
                    {
                        bool bFound = false;
                        foreach (IsoGeneralDataListConfig BomGroup in Groups)
                        {
                            if (BomGroup.Sort != null)
                            {
                                SortType = BomGroup.Sort.SortBy;
                                if (string.IsNullOrEmpty(SortType) == false)
                                {
                                    bFound = true;
                                    break;
                                }
                            }
                        }

                        if (bFound)
                        {
                            break;
                        }
                    }
                }
            }

            return SortType;
        }

        /// <summary>
        /// Rewrites the SortBy of every group that has a Sort, in every composite list. The style
        /// is flagged as modified before any lists are checked, so it is marked even when nothing
        /// changes afterwards.
        /// </summary>
        public void SetBOMSortBy(string type)
        {
            if (string.IsNullOrEmpty(type))
                return;
            if (IsoConfigDef == null || IsoConfigDef.Data == null)
                return;
            if (this.IsoTypeSettings != null)
            {
                this.IsoTypeSettings.IsoStyleModified = true;
            }

            Collection<IsoDataListConfig> DataLists = IsoConfigDef.Data.AggregatedLists;
            if (DataLists == null || DataLists.Count <= 0)
                return;

            string Sort = string.Empty;
            IsoCompositeDataListConfig CompositeDataList = null;
            foreach (IsoDataListConfig DataListConfig in DataLists)
            {
                CompositeDataList = DataListConfig as IsoCompositeDataListConfig;
                if (CompositeDataList != null)
                {
                    Collection<IsoGeneralDataListConfig> Groups = CompositeDataList.Groups;
                    if (Groups != null && Groups.Count > 0)
                    {
                        foreach (IsoGeneralDataListConfig BomGroup in Groups)
                        {
                            if (BomGroup.Sort != null)
                            {
                                // Current
                                Sort = BomGroup.Sort.SortBy;

                                // First, SortSizeStrAsc is normalised to SortSizeAsc. This step is
                                // skipped when SortSizeAsc is already present, so a string holding
                                // both keeps SortSizeStrAsc.
                                if (string.IsNullOrEmpty(Sort) == false && Sort.Contains(SortSizeStrAsc) && Sort.Contains(SortSizeAsc) == false)
                                {
                                    Sort = Sort.Replace(SortSizeStrAsc, SortSizeAsc);
                                }

                                // Change
                                if (string.IsNullOrEmpty(Sort))
                                {
                                    // The rewrite works as follows. An empty sort becomes type.
                                    // Otherwise the first token found, SortSizeAsc and then
                                    // SortDescAsc, is replaced in every occurrence. Failing both,
                                    // type is appended. For example, "A" with type T becomes
                                    // "A,T". A second call with U on "A,T" becomes "A,T,U" unless
                                    // T contains one of the tokens. Contains and Replace here are
                                    // case-sensitive.
                                    Sort = type;
                                }
                                else if (Sort.Contains(SortSizeAsc))
                                {
                                    Sort = Sort.Replace(SortSizeAsc, type);
                                }
                                else if (Sort.Contains(SortDescAsc))
                                {
                                    Sort = Sort.Replace(SortDescAsc, type);
                                }
                                else
                                {
                                    Sort = Sort + "," + type;
                                }

                                BomGroup.Sort.SortBy = Sort;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the groups of the first composite list whose index name equals
        /// ComponentScheme_PartNumber, ignoring case, and whose groups are non-empty. A list that
        /// matches by name but has no groups is passed over. If no list qualifies, it returns null.
        /// </summary>
        private Collection<IsoGeneralDataListConfig> GetBOMGroups()
        {
            if (IsoConfigDef == null || IsoConfigDef.Data == null)
                return null;

            Collection<IsoDataListConfig> DataLists = IsoConfigDef.Data.AggregatedLists;
            if (DataLists == null || DataLists.Count <= 0)
                return null;

            Collection<IsoGeneralDataListConfig> Groups = null;
            IsoCompositeDataListConfig CompositeDataList = null;
            foreach (IsoDataListConfig DataListConfig in DataLists)
            {
                CompositeDataList = DataListConfig as IsoCompositeDataListConfig;
                if (CompositeDataList != null && CompositeDataList.Index != null)
                {
                    if (string.IsNullOrEmpty(CompositeDataList.Index.Name) == false && string.Compare(CompositeDataList.Index.Name, ComponentScheme_PartNumber, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        Collection<IsoGeneralDataListConfig> GroupTemp = CompositeDataList.Groups; // [PartNumber], [NewPart], and [NewPartFabric]
                        if (GroupTemp != null && GroupTemp.Count > 0)
                        {
                            Groups = GroupTemp;
                            break;
                        }
                    }
                }
            }

            return Groups;
        }

        /// <summary>
        /// Each named group becomes a row. DisplayIndex is the group's position in the full
        /// collection, counting null or unnamed groups that were skipped, so indexes can have gaps.
        /// For example, groups [A, null, B] give A:0 and B:2. The result is null when no
        /// part-number groups exist and an empty list when every group is unnamed.
        /// </summary>
        public List<RowInfo> GetBOMRowInfos()
        {
            Collection<IsoGeneralDataListConfig> Groups = GetBOMGroups();
            if (Groups == null || Groups.Count <= 0)
                return null;

            List<RowInfo> Infos = new List<RowInfo>();
            foreach (IsoGeneralDataListConfig BomGroup in Groups)
            {
                if (BomGroup == null || string.IsNullOrEmpty(BomGroup.Name))
                    continue;

                RowInfo Info = new RowInfo();
                Info.DisplayIndex = Groups.IndexOf(BomGroup);
                Info.GroupName = BomGroup.Name;

                Infos.Add(Info);
            }

            return Infos;
        }

        /// <summary>
        /// Reorders the groups of every composite list indexed by the part-number scheme to follow
        /// rowInfos. Unlike GetBOMGroups, this does not stop at the first match. Groups not named
        /// in rowInfos are removed.
        /// </summary>
        public void SetBOMRowInfos(List<RowInfo> rowInfos)
        {
            if (rowInfos == null || rowInfos.Count <= 0)
                return;

            if (IsoConfigDef == null || IsoConfigDef.Data == null)
                return;

            if (this.IsoTypeSettings != null)
            {
                this.IsoTypeSettings.IsoStyleModified = true;
            }

            Collection<IsoDataListConfig> DataLists = IsoConfigDef.Data.AggregatedLists;
            if (DataLists == null || DataLists.Count <= 0)
                return;

            IsoCompositeDataListConfig CompositeDataList = null;
            foreach (IsoDataListConfig DataListConfig in DataLists)
            {
                CompositeDataList = DataListConfig as IsoCompositeDataListConfig;
                if (CompositeDataList != null && CompositeDataList.Index != null)
                {
                    if (string.IsNullOrEmpty(CompositeDataList.Index.Name) == false && string.Compare(CompositeDataList.Index.Name, ComponentScheme_PartNumber, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        Collection<IsoGeneralDataListConfig> Groups = CompositeDataList.Groups; // [PartNumber], [NewPart], and [NewPartFabric]
                        if (Groups != null && Groups.Count > 0)
                        {
                            UpdateBOMGroups(ref Groups, rowInfos);

                            // If no name in rowInfos matches, the new collection is empty and the
                            // list's existing groups are left as they were.
                            if (Groups != null && Groups.Count > 0)
                            {
                                // Groups now refers to the new collection built by
                                // UpdateBOMGroups, so clearing the configuration's collection does
                                // not empty the list that is being copied back into it.
                                CompositeDataList.Groups.Clear();
                                foreach (IsoGeneralDataListConfig BomGroup in Groups)
                                {
                                    CompositeDataList.Groups.Add(BomGroup);
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Builds a new collection in rowInfos order and replaces the caller's reference with it.
        /// Names that match no group are skipped, and a name listed twice adds the same group
        /// twice. For example, groups [A, B, C] with rows [B, A] become [B, A], and C is dropped.
        /// </summary>
        private void UpdateBOMGroups(ref Collection<IsoGeneralDataListConfig> groups, List<RowInfo> rowInfos)
        {
            Collection<IsoGeneralDataListConfig> Collection = new Collection<IsoGeneralDataListConfig>();
            foreach (RowInfo Info in rowInfos)
            {
                IsoGeneralDataListConfig Group = FindGroupFromName(Info.GroupName, groups);
                if (Group != null)
                    Collection.Add(Group);
            }

            groups = Collection;
        }

        /// <summary>
        /// Returns the first non-null group whose name equals name, ignoring case. Because
        /// string.Compare treats two nulls as equal, a null name matches a group whose Name is
        /// null.
        /// </summary>
        private IsoGeneralDataListConfig FindGroupFromName(string name, Collection<IsoGeneralDataListConfig> groups)
        {
            foreach (IsoGeneralDataListConfig Group in groups)
            {
                if (Group != null && string.Compare(Group.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return Group;
                }
            }

            return null;
        }

        // BOM
        public string GetCurrentBOMTemplateType()
        {
            // Returns the BOM table scheme's template name. It returns null when there are no
            // table schemes or no BOM scheme.
            Collection<TableScheme> tableSchema = GetTableSchemas();
            if (tableSchema == null || tableSchema.Count <= 0)
                return null;

            TableScheme Schema = null;
            Schema = GetTableSchema(tableSchema, TableType.BOM);
            if (Schema == null)
                return null;

            return Schema.TemplateName;
        }

        /// <summary>
        /// columnInfos is assigned before any early return, so it is always a valid collection and
        /// is empty whenever the method returns null. Column schemes with no columns are skipped,
        /// so the result can hold fewer entries than the template has schemes. For example, a
        /// scheme with three columns and no groups yields one ShowColumn entry with three checkbox
        /// columns, plus three recorded infos.
        /// </summary>
        public Collection<ColumnSchemeData> ReadTableColumns(TableType type, LayoutOption option, out Collection<RecordedIsoColumnInfo> columnInfos)
        {
            columnInfos = new Collection<RecordedIsoColumnInfo>();
            Collection<TableScheme> tableSchema = GetTableSchemas();
            if (tableSchema == null || tableSchema.Count <= 0)
                return null;

            TableScheme Schema = null;
            Schema = GetTableSchema(tableSchema, type);
            if (Schema == null)
                return null;

            IsoTableTemplate template = GetTableTemplate(Schema, option);
            if (template == null)
                return null;

            Collection<IsoColumnScheme> schemes = template.ColumnSchemes;
            if (schemes == null || schemes.Count <= 0)
                return null;

            Collection<ColumnSchemeData> list = new Collection<ColumnSchemeData>();
            string groupName = string.Empty;
            ColumnSchemeData data = null;
            foreach (IsoColumnScheme ColumnScheme in schemes)
            {
                Collection<IsoTableColumn> columns = ColumnScheme.Columns;
                if (columns != null && columns.Count > 0)
                {
                    Collection<IsoColumnGroup> columnGroup = ColumnScheme.Groups;
                    // Only the first group's name is used, and a missing or unnamed first group
                    // falls back to "ShowColumn".
                    if (columnGroup == null || columnGroup.Count <= 0 || string.IsNullOrEmpty(columnGroup[0].Name))
                        groupName = "ShowColumn"; // For default at Parts List butn.
                    else
                        groupName = columnGroup[0].Name;

                    data = new ColumnSchemeData();
                    data.GroupName = groupName;
                    DataGridViewCheckBoxColumn awf;
                    foreach (IsoTableColumn tableCol in columns)
                    {
                        // Each grid column carries only the header text. The alignment and style
                        // values are kept in the matching RecordedIsoColumnInfo, together with
                        // their Specified flags, so those values can be written back.
                        awf = new DataGridViewCheckBoxColumn();
                        awf.HeaderText = tableCol.HeaderDisplayName;
                        // Columns is created on first use. Because this loop runs only for a
                        // non-empty column list, every ColumnSchemeData added below holds at least
                        // one column.
                        if (data.Columns == null)
                            data.Columns = new Collection<DataGridViewCheckBoxColumn>();

                        data.Columns.Add(awf);

                        RecordedIsoColumnInfo info = new RecordedIsoColumnInfo();
                        info.TableType = type;
                        info.TableLayout = option;
                        info.GroupName = groupName;
                        info.ColumnHeaderName = tableCol.HeaderDisplayName;
                        info.Alignment = tableCol.Alignment;
                        info.AlignmentSpecified = tableCol.AlignmentSpecified;
                        info.StyleName = tableCol.StyleName;
                        info.StyleNameSpecified= tableCol.StyleNameSpecified;
                        columnInfos.Add(info);
                    }

                    list.Add(data);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the configuration's table schemes, or null when the configuration or its Table
        /// section is missing. Callers treat a null result the same as an empty collection.
        /// </summary>
        private Collection<TableScheme> GetTableSchemas()
        {
            if (IsoConfigDef == null || IsoConfigDef.Table == null)
                return null;

            return IsoConfigDef.Table.TableSchemes;
        }
        #endregion
    }
}
