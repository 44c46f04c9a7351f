/*
 * Holds the table, column, picklist and attribute names that the P&ID project uses to reach its
 * database, plus two hooks that widen what a project merge carries across.
 * SelectDependenciesToMerge runs after the base selection and also selects the style,
 * annotation-style and picklist conflicts that chosen tables, color settings and symbol picklists
 * refer to. PropagateSpecialPicklists reads a temporary project's database and rules. It links
 * symbol and end-connection picklist items to the style or block conflicts they name, and hangs
 * each symbol picklist under the column conflict of the class whose rule switches on it. Both
 * methods change the shared ProjectDiffs in place, so their only result is the altered conflict
 * tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using ZALRIMEX = Autodesk.ProcessPower.ProjectManager;
using SYS_LAYOUT = Autodesk.AutoCAD.DatabaseServices.Layout;
using ACDB = Autodesk.AutoCAD.DatabaseServices;
using ACAD = Autodesk.AutoCAD.ApplicationServices;
using GEOM = Autodesk.AutoCAD.Geometry;
using ACCORE = Autodesk.AutoCAD.Colors;
using AECC = Autodesk.AutoCAD.DatabaseServices;
using ACDBR = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.ProcessPower.ProjectManager
{
    public partial class PnIdProject : Project
    {

        #region Attribute Names / Database Constants
        // Table Names

        internal static string OffPageConnector = "OffPageConnector";
        internal static string OffPageLikeConnector = "Connectors";
        internal static string ConnectorsRelationship = "ConnectorsRelationship";

        internal static string PipeLineGroupRelationShip = "PipeLineGroupRelationShip";

        internal static string SignalLineGroupRelationShip = "SignalLineGroupRelationShip";

        internal static string Connector1 = "Connector1";
        internal static string Connector2 = "Connector2";

        /// <summary>
        /// Holds the same text as PIPELINESTABLE and PipeLinesTable below, so all three name one
        /// table; changing one without the others makes them refer to different tables.
        /// </summary>
        internal static string PipeLines = "PipeLines";
        internal static string PipeLine = "PipeLine";
        /// <summary>
        /// Same text as PipeLineGroupTable and PIPELINEGROUPTABLE, and
        /// DefaultPropertyServiceTableName copies PipeLineGroupTable, so these must stay in step.
        /// </summary>
        internal static string PipeLineGroup = "PipeLineGroup";

        /// <summary>
        /// Same text as SIGNALLINEGROUPTABLE; both name the signal line group table.
        /// </summary>
        internal static string SignalLineGroup = "SignalLineGroup";
        internal static string SignalLines = "SignalLines";
        internal static string SignalLine = "SignalLine";

        internal static string LineOffPageConnector = "LineOffPageConnector";
        internal static string Line = "Line";
        internal static string Lines = "Lines";

        internal static string Size_Column = "Size";
        internal static string Size2_Column = "Size2";


        // Attribute Names
        internal static string colAtt_PICKLISTNAME = "PICKLISTNAME";
        /// <summary>
        /// Shares its text with DefaultPickListName_Size_Metric, while PIPE_SIZES_IMPERIAL and
        /// DefaultPickListName_Size_Imperial hold different strings, so the constant chosen for a
        /// lookup decides which picklist is read.
        /// </summary>
        internal static string PIPE_SIZES = "Pipe_Sizes_Metric";
        internal static string PIPE_SIZES_IMPERIAL = "Pipe_Sizes_Imperial";

        // Column Names
        internal static string NominalSize_Column = "NominalSize";

        // Project properties or generic display style names.
        internal static string Spec_PickListName = "Pipe_Specs";
        internal static string SpecPropName = "Spec";
        internal static string DrawingsTableName = "PnPDrawings";


        // PicklistValues Table stuff
        private static string PicklistValuesTable = "PnPPicklistValues";
        private static string PicklistValueColumn = "PicklistValue";
        private static string PicklistIdColumn = "PicklistId";


        internal static string SIGNALLINEGROUPTABLE = "SignalLineGroup";
        internal static string PIPELINESTABLE = "PipeLines";

        internal static string FILENAMEFORMATTABLE = "FileNameFormat";
        internal static string PipeLinesTable = "PipeLines";
        internal static string PipeLineGroupTable = "PipeLineGroup";
        internal static string EngineeringItemsTable = "EngineeringItems";
        internal static string NonEngineeringItemsTable = "NonEngineeringItems";
        internal static string PickListTable = "PnPPickLists";
        internal static string PickListDisplayNameColumn = "DisplayName";

        internal static string PickListNameColumn = "PickListName";

        /// <summary>
        /// Listed in s_PnIdMetadata together with GlobalStyleTable, so renaming either also changes
        /// what that array names.
        /// </summary>
        internal static string PainterStylesTable = "PnPPainterStyles";

        internal static string GlobalStyleTable = "PnPGlobalPainterStyle";
        internal static string CurrentStyleColumn = "CurrentStyle";

        internal static string PropValueColumn = "PropValue";
        internal static string ColorValueColumn = "ColorValue";
        internal static string TransparencyColumn = "TransparencyValue";

        internal static string DefaultColorByProperty_Service = "Service";

        /// <summary>
        /// Same text as Size_Column, so coloring by size reads the Size column as long as both stay
        /// equal.
        /// </summary>
        internal static string DefaultColorByProperty_Size = "Size";
        /// <summary>
        /// Static field initializers run in textual order, and PipeLineGroupTable is declared
        /// above, so it is already set here; moving this field above PipeLineGroupTable would leave
        /// it null.
        /// </summary>
        internal static string DefaultPropertyServiceTableName =
                ZALRIMEX.PnIdProject.PipeLineGroupTable;

        // these picklists must exist and contain atleast one value. The default's value
        // will be used to set the Color By of the Default Styles. These picklists are
        // packaged as per the PnP pipeline project (these are in the picklist folders
        // and depend on the language settings.

        internal static string DefaultPickListName_Service = "Services";

        /// <summary>
        /// The imperial default is "Pipe_Sizes" while the metric default is "Pipe_Sizes_Metric";
        /// the caller picks one of the two by unit setting.
        /// </summary>
        internal static string DefaultPickListName_Size_Imperial = "Pipe_Sizes";
        internal static string DefaultPickListName_Size_Metric = "Pipe_Sizes_Metric";

        public static string ValueNotSetPropertyValue = "ValueNotSet";
        public static string ValueNotMatchPropertyValue = "ValueNotMatch";
        #endregion

        #region Project Variables

        // Name of the table.
        private static string PnPProjectVariablesTableName = "PnPProjectVariables";


        // Column names
        private static string VariableNameColumn = "Name";
        /// <summary>
        /// Project variables are stored as rows of name and value text in
        /// PnPProjectVariablesTableName, read through these two columns.
        /// </summary>
        private static string VariableValueColumn = "Value";


        // Variable Names
        private static string VarName_IsSpecDrivenProject = "IsSpecDrivenProject";


        // PnPProjecta Variable values
        public static string SpecDrivenPnIdIsOn = "On";
        public static string SpecDrivenPnIdIsOff = "Off";

        #endregion

        #region Project Settings / Style Manager data

        #region Off-spec Piping Painter Style
        // Name extension for off spec piping
        public static string EN_OffSpecPipingStyleName = "Off Spec Piping";

        // Color by options to be added to default color by settings.
        public static string EN_ColorBySizeStyleName = "Color by Size";
        public static string EN_ColorByServiceStyleName = "Color by Service";
        public static string Spec_Status = "Spec Status";
        public static string In_Spec = "In Spec";
        public static string Off_Spec = "Off Spec";

        /// <summary>
        /// A bare file name with no folder, so the folder it is resolved against is set wherever it
        /// is opened.
        /// </summary>
        public static string PIDSpecMappingFile = "PIDToSpecClassMapping.xml";
        #endregion

        #endregion

        #region Pipelinegroup/SignalLinegroup creation settings

        private static string PIPELINEGROUPACQUISITIONDICT = "PnIdPipeLineGroupAcquire";
        private static string SIGNALLINEGROUPACQUISITIONDICT = "PnIdSignaLineGroupAcquire";

        #endregion

        #region Tag registry constants

        /// <summary>
        /// Every tag column constant below holds "Tag"; each table keeps its own constant so one
        /// can be renamed without touching the rest.
        /// </summary>
        internal static string TAGREGISTRYNAME = "PnPTagRegistry";
        internal static string EQUIPMENTTAGCOLUMN = "Tag";

        internal static string NOZZLESTABLE = "Nozzles";
        internal static string NOZZLESTAGCOLUMN = "Tag";

        private static string HANDVALVESTABLE = "HandValves";
        private static string HANDVALVESTAGCOLUMN = "Tag";

        private static string INSTRUMENTATIONTABLE = "Instrumentation";
        private static string INSTRUMENTATIONTAGCOLUMN = "Tag";

        internal static string PIPELINEGROUPTABLE = "PipeLineGroup";
        private static string PIPELINEGROUPTAGCOLUMN = "Tag";

        #endregion

        #region PnPRelation constants

        /// <summary>
        /// Relation name plus the two role names used on each side of an ownership link.
        /// </summary>
        private static string ASSERTOWNERSHIPRELNAME = "AssetOwnership";
        private static string ASSERTOWNERSHIPOWNEDROLE = "Owned";
        private static string ASSERTOWNERSHIPOWNERROLE = "Owner";

        #endregion

        /// <summary>
        /// Parameterless, so PnIdPartFactory.CreateInstance can build an empty project and fill it
        /// afterwards.
        /// </summary>
        public PnIdProject()
        {
        }

        /// <summary>
        /// Built from PainterStylesTable and GlobalStyleTable, which are declared earlier and so
        /// are already set when this initializer runs; the third table name is written literally.
        /// </summary>
        internal static string[] s_PnIdMetadata = new string[] { 
            PnIdProject.PainterStylesTable, 
            PnIdProject.GlobalStyleTable, 
            "PnPPainterColorSettings" };

        private int m_nVGripsIndex = -1;

        /// <summary>
        /// Extends the base merge selection so that a selected item does not arrive without what it
        /// refers to. Three passes run in order: selected tables pull in their graphical and
        /// annotation style conflicts, selected color settings pull in their picklist, and selected
        /// symbol picklists pull in their rule's default style.
        /// </summary>
        public override void SelectDependenciesToMerge(ProjectDiffs diffs)
        {
            // The base selection runs first because every pass below only follows conflicts
            // already marked Selected; running it later would miss what it picks.
            base.SelectDependenciesToMerge(diffs);

            // Table lookups below use this project's own database, keyed by the conflict's name.
            PnPDatabase tempDB = this.DataLinksManager.GetPnPDatabase();

            foreach (Conflict conflict in diffs.TableConflicts.Values)
            {
                TableConflict tableConflict = conflict as TableConflict;
                // Only unfixed conflicts the user or the base pass selected are followed; fixed
                // ones are left as they are.
                if (!tableConflict.Fixed && tableConflict.Selected)
                {
                    ConflictType cType = tableConflict.Type;

                    // SourceMismatch covers a table that differs between the projects and Unique a
                    // table present on one side only; other conflict types pull in no styles.
                    if ((cType == ConflictType.SourceMismatch) || (cType == ConflictType.Unique))
                    {
                        // Any exception from the table lookup or below is caught, and that table
                        // is simply skipped, so one bad entry does not stop the loop.
                        try
                        {
                            PnPTable table = tempDB.Tables[tableConflict.Name];

                            // A separate try so that a failure reading the graphical style name
                            // still lets the annotation style check below run.
                            try
                            {
                                // The table's GraphicalStyleName attribute gives the key into
                                // StyleConflicts; a table without it throws and is skipped by the
                                // catch.
                                string strGraphicStyle = table.GetTableAttributeValueLocal("GraphicalStyleName");

                                if (diffs.StyleConflicts.ContainsKey(strGraphicStyle))
                                {
                                    Conflict theConflict = diffs.StyleConflicts[strGraphicStyle];

                                    // Unlike tables, only Unique style conflicts are pulled in, so
                                    // a style that exists on both sides but differs is left to the
                                    // user.
                                    if (!theConflict.Fixed && theConflict.Type == ConflictType.Unique)
                                    {
                                        theConflict.SelectWithChildren();
                                    }
                                }
                            }
                            catch
                            { }


                            // Same pattern for the annotation style, keyed into AnnoStyleConflicts
                            // by the AnnotationStyleName attribute.
                            try
                            {
                                string strAnnoStyle = table.GetTableAttributeValueLocal("AnnotationStyleName");
                                if (diffs.AnnoStyleConflicts.ContainsKey(strAnnoStyle))
                                {
                                    Conflict anoConflict = diffs.AnnoStyleConflicts[strAnnoStyle];
                                    if (!anoConflict.Fixed && anoConflict.Type == ConflictType
                                        .Unique)
                                    {
                                        anoConflict.SelectWithChildren();
                                    }
                                }
                            }
                            catch
                            { }
                        }
                        catch
                        { }
                    }
                }
            }

            // Select the picklist conflicts
            // if any color setting depends on them.
            foreach (Conflict cSetting in diffs.ColorSettingConflicts)
            {
                // Only unfixed and selected color settings are followed, and only when their
                // color-by child conflict is itself unfixed and selected.
                if (!cSetting.Fixed && cSetting.Selected)
                {
                    if (cSetting.ChildConflicts != null && cSetting.ChildConflicts.ContainsKey(ZALRIMEX.PnIdProject.ColorByColumn))
                    {
                        Conflict colorBy = cSetting.ChildConflicts[ZALRIMEX.PnIdProject.ColorByColumn];
                        if (!colorBy.Fixed && colorBy.Selected)
                        {
                            // The picklist a color setting uses is carried by its
                            // "PnPPickListType" child, whose source object holds the picklist
                            // name.
                            if (cSetting.ChildConflicts.ContainsKey("PnPPickListType"))
                            {
                                ObjectConflict picklistAsObj = cSetting.ChildConflicts["PnPPickListType"] as ObjectConflict;
                                if (null != picklistAsObj)
                                {
                                    PickListTypePropertyInfo picklistProp = picklistAsObj.SourceObject as PickListTypePropertyInfo;
                                    // The picklist name found on the property info is the key into
                                    // PiklistConflicts; a name with no conflict there leaves
                                    // nothing to select.
                                    if (null != picklistProp && diffs.PiklistConflicts.ContainsKey(picklistProp.PickListName))
                                    {
                                        Conflict thePickList = diffs.PiklistConflicts[picklistProp.PickListName];
                                        // The picklist is marked selected and then every child
                                        // item is selected with its children, without checking
                                        // Fixed on them. For example, a setting that colors by a
                                        // "Services" picklist pulls in that picklist conflict and
                                        // all of its value conflicts.
                                        thePickList.Selected = true;
                                        if (null != thePickList.ChildConflicts)
                                        {
                                            foreach (Conflict item in thePickList.ChildConflicts.Values)
                                            {
                                                item.SelectWithChildren();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } // loop for color setting conflicts

            // Merge the styles of the picklist values.
            foreach (Conflict cPickList in diffs.PiklistConflicts.Values)
            {
                // Runs after the color-setting pass, so picklists selected there are also handled
                // here.
                if (!cPickList.Fixed && cPickList.Selected)
                {
                    ObjectConflict objConflict = cPickList as ObjectConflict;
                    if (null != objConflict)
                    {
                        PnPPicklist picklist = objConflict.SourceObject as PnPPicklist;
                        // Only symbol picklists with a rule of the same name are followed; that
                        // rule decides which style an item without a match gets.
                        if (null != picklist && picklist.Type == Project.PicklistSymbol &&
                            this.Rules.Contains((picklist.Name)))
                        {
                            // get the rule and extract the switch to get its default style
                            PnPClassRule rule = this.Rules[(picklist.Name)] as PnPClassRule;

                            if (null != rule)
                            {
                                // Each cast is null-checked, so a rule whose operator is not a
                                // switch, or whose default is not a literal assignment, is skipped
                                // silently.
                                PnPSwitch op = rule.Operator as PnPSwitch;
                                if (null != op)
                                {
                                    PnPAssignment def = op.Default as PnPAssignment;
                                    if (null != def)
                                    {
                                        PnPLiteral defValue = def.Source as PnPLiteral;
                                        if (null != defValue)
                                        {
                                            // The switch default assigns a literal holding a style
                                            // name; if the rule defaults to a literal "StyleA" and
                                            // StyleConflicts has "StyleA", that style conflict is
                                            // selected.
                                            string strStyle = defValue.Value as string;
                                            if (null != strStyle && diffs.StyleConflicts.ContainsKey(strStyle))
                                            {
                                                diffs.StyleConflicts[strStyle].SelectWithChildren();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Select the children of the selected
                    // child conflicts which are not fixed.
                    if (null != cPickList.ChildConflicts)
                    {
                        // Only children already selected and unfixed are extended to their own
                        // children, so items the user cleared stay cleared.
                        foreach (Conflict item in cPickList.ChildConflicts.Values)
                        {
                            if (!item.Fixed && item.Selected)
                            {
                                item.SelectWithChildren();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links conflicts in diffs so that merging a symbol or end-connection picklist also brings
        /// the styles, blocks and column attribute it depends on. Rules and tables are read from
        /// tempPrj, not from this project.
        /// </summary>
        public void PropagateSpecialPicklists(Project tempPrj, ProjectDiffs diffs)
        {
            PnPDatabase dbPnP2 = tempPrj.DataLinksManager.GetPnPDatabase();
            foreach (Conflict conflict in diffs.PiklistConflicts.Values)
            {
                // Only picklists that differ or exist on one side are linked; matching picklists
                // need nothing carried.
                if (conflict.Type == ConflictType.SourceMismatch ||
                    conflict.Type == ConflictType.Unique)
                {
                    ObjectConflict objConfPL = conflict as ObjectConflict;
                    if (null != objConfPL)
                    {
                        PnPPicklist picklist = objConfPL.SourceObject as PnPPicklist;
                        if (null != picklist)
                        {
                            // Computed once, since the same flag picks between style links and
                            // block links for every item below and gates the column linking at the
                            // end.
                            bool isSymbol = (picklist.Type == ZALRIMEX.PnIdProject.PicklistSymbol);
                            // Besides symbol picklists, only the picklist named
                            // PicklistEndConnection is handled; every other picklist is left
                            // alone.
                            if (isSymbol || picklist.Name == ZALRIMEX.PnIdProject.PicklistEndConnection)
                            {
                                if (null != conflict.ChildConflicts)
                                {
                                    foreach (Conflict childConflict in conflict.ChildConflicts.Values)
                                    {
                                        if (childConflict.Type == ConflictType.SourceMismatch ||
                                            childConflict.Type == ConflictType.Unique)
                                        {
                                            ObjectConflict objConfPLItem = childConflict as ObjectConflict;
                                            if (null != objConfPLItem)
                                            {
                                                PnPPicklistItem pItem = objConfPLItem.SourceObject as PnPPicklistItem;
                                                if (null != pItem)
                                                {
                                                    // Symbol items are linked through their SymbolName
                                                    // to a style conflict; end-connection items are
                                                    // linked through their Description to a block
                                                    // conflict.
                                                    if (isSymbol)
                                                    {
                                                        PnPSymbolPicklistItem symbolItem = pItem as PnPSymbolPicklistItem;
                                                        // Empty symbol names are skipped, and a name with no
                                                        // style conflict adds no link.
                                                        if (null != symbolItem && !string.IsNullOrEmpty(symbolItem.SymbolName) &&
                                                            diffs.StyleConflicts.ContainsKey(symbolItem.SymbolName))
                                                        {
                                                            Conflict styleConflict = diffs.StyleConflicts[symbolItem.SymbolName];

                                                            if (styleConflict.Type == ConflictType.SourceMismatch ||
                                                                styleConflict.Type == ConflictType.Unique)
                                                            {
                                                                // The child dictionary is created only when the item
                                                                // has none, then the link is stored under the
                                                                // style's own name, so a repeated call overwrites
                                                                // rather than duplicates.
                                                                if (null == childConflict.ChildConflicts)
                                                                    childConflict.ChildConflicts = new Dictionary<string, Conflict>();
                                                                childConflict.ChildConflicts[styleConflict.Name] = styleConflict;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // For end-connection items the Description text is
                                                        // the block name used as the key into
                                                        // BlockConflicts; empty descriptions are skipped.
                                                        if (!string.IsNullOrEmpty(pItem.Description) && diffs.BlockConflicts.ContainsKey(pItem.Description))
                                                        {
                                                            Conflict blockConflict = diffs.BlockConflicts[pItem.Description];

                                                            if (blockConflict.Type == ConflictType.SourceMismatch ||
                                                                blockConflict.Type == ConflictType.Unique)
                                                            {
                                                                // Same find-or-create dictionary and keyed store as
                                                                // the style link, so the block is attached at most
                                                                // once per item.
                                                                if (null == childConflict.ChildConflicts)
                                                                    childConflict.ChildConflicts = new Dictionary<string, Conflict>();
                                                                childConflict.ChildConflicts[blockConflict.Name] = blockConflict;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    } // loop for child conflicts
                                } // if there are child conflicts

                                // The column link is made only for symbol picklists that have a
                                // rule named after the conflict in the temporary project.
                                if (isSymbol && tempPrj.Rules.Contains((conflict.Name)))
                                {
                                    // get the rule and extract the switch to get the column it switches on
                                    PnPClassRule rule = tempPrj.Rules[(conflict.Name)] as PnPClassRule;

                                    if (null != rule)
                                    {
                                        PnPSwitch op = rule.Operator as PnPSwitch;
                                        if (null != op)
                                        {
                                            // The switch must switch on a table column; any other
                                            // operand shape gives no column to link.
                                            PnPTableColumn opCol = op.SwitchOperand as PnPTableColumn;
                                            if (null != opCol)
                                            {
                                                // The rule's class name must also be a table in the
                                                // temporary project's database.
                                                if (dbPnP2.Tables.Contains(rule.Classname))
                                                {
                                                    PnPTable table = dbPnP2.Tables[rule.Classname];
                                                    string attrName = ZALRIMEX.PnIdProject.colAtt_PICKLISTNAME;
                                                    string strAtt = string.Empty;
                                                    // its the styles picklist and the switch has the properties
                                                    // get the picklist of the switch column
                                                    try
                                                    {
                                                        // Reads which picklist the switch column uses; an
                                                        // exception leaves the value empty, so the name
                                                        // check below then fails for any named picklist.
                                                        strAtt = table.GetColumnAttribute(opCol.ColumnName, attrName);
                                                    }
                                                    catch { }

                                                    // if the column uses this picklist move on
                                                    if (string.Compare(strAtt, conflict.Name, StringComparison.OrdinalIgnoreCase) == 0)
                                                    {
                                                        // Reached only when the column's picklist matches
                                                        // this conflict ignoring case, e.g. "Services" and
                                                        // "SERVICES". An existing table conflict is reused;
                                                        // otherwise a new one marked SourceMismatch in every
                                                        // category is added under the class name.
                                                        TableConflict tableConflict = null; // check if the table conflict exists ?
                                                        if (diffs.TableConflicts.ContainsKey(rule.Classname))
                                                            tableConflict = diffs.TableConflicts[rule.Classname] as TableConflict;
                                                        else // add the table to the diffs
                                                        {
                                                            tableConflict = new TableConflict();
                                                            tableConflict.Name = rule.Classname;
                                                            tableConflict.Type = ConflictType.SourceMismatch;
                                                            tableConflict.Category = ConflictCategory.All;
                                                            diffs.TableConflicts.Add(rule.Classname, tableConflict);
                                                        }

                                                        // An existing entry that is not a TableConflict
                                                        // gives null here and the linking is skipped.
                                                        if (null != tableConflict)
                                                        {
                                                            // Same find-or-create step for the column conflict,
                                                            // keyed by the switch column name.
                                                            ColumnConflict theColConflict = null;
                                                            if (tableConflict.ColumnConflicts.ContainsKey(opCol.ColumnName))
                                                            {
                                                                theColConflict = tableConflict.ColumnConflicts[opCol.ColumnName];
                                                            }
                                                            else
                                                            {
                                                                theColConflict = new ColumnConflict();
                                                                theColConflict.Name = opCol.ColumnName;
                                                                theColConflict.Type = ConflictType.SourceMismatch;
                                                                theColConflict.Category = ConflictCategory.All;
                                                                tableConflict.ColumnConflicts.Add(opCol.ColumnName, theColConflict);
                                                            }

                                                            // Attribute conflicts are a list, so the
                                                            // PICKLISTNAME entry is found by a case-insensitive
                                                            // name match and created when absent.
                                                            AttributeConflict theAttrConflict = theColConflict.AttributeConflicts.FirstOrDefault<AttributeConflict>(
                                                                x => string.Compare(x.Name, attrName, StringComparison.OrdinalIgnoreCase) == 0);
                                                            if (null == theAttrConflict)
                                                            {
                                                                theAttrConflict = new AttributeConflict();
                                                                theAttrConflict.Name = attrName;
                                                                theAttrConflict.Type = ConflictType.SourceMismatch;
                                                                theAttrConflict.Category = ConflictCategory.All;
                                                                theColConflict.AttributeConflicts.Add(theAttrConflict);
                                                            }

                                                            // add the picklist conflict to the attribute conflict
                                                            // unless it is already there.
                                                            if (theAttrConflict.PicklistConflicts.FirstOrDefault<Conflict>(x =>
                                                                string.Compare(x.Name, conflict.Name, StringComparison.OrdinalIgnoreCase) == 0) == null)
                                                            {
                                                                // The picklist conflict is added only when no
                                                                // conflict with the same name, ignoring case, is
                                                                // already there, so the chain table, column,
                                                                // attribute, picklist is built once however often
                                                                // this runs.
                                                                theAttrConflict.PicklistConflicts.Add(conflict);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
