namespace Autodesk.ProcessPower.ProjectManagerUI {

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Local_Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Local_Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Autodesk.ProcessPower.ProjectManagerUI.Local_Resources", typeof(Local_Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Colon{
            get {
                return ResourceManager.GetString("Colon", resourceCulture);
            }
        }
        
        internal static string Isometric_Add_Property_Existing_Properties{
            get {
                return ResourceManager.GetString("Isometric_Add_Property_Existing_Properties", resourceCulture);
            }
        }
        
        internal static string Isometric_Add_Property_PCF{
            get {
                return ResourceManager.GetString("Isometric_Add_Property_PCF", resourceCulture);
            }
        }
        
        internal static string Isometric_Add_Property_Symbol_Centerline{
            get {
                return ResourceManager.GetString("Isometric_Add_Property_Symbol_Centerline", resourceCulture);
            }
        }
        
        internal static string Isometric_Add_Property_Symbol_DatumPoint{
            get {
                return ResourceManager.GetString("Isometric_Add_Property_Symbol_DatumPoint", resourceCulture);
            }
        }
        
        internal static string Isometric_Add_Property_Symbol_Diameter{
            get {
                return ResourceManager.GetString("Isometric_Add_Property_Symbol_Diameter", resourceCulture);
            }
        }
        
        internal static string Isometric_AddDialog_Conditions{
            get {
                return ResourceManager.GetString("Isometric_AddDialog_Conditions", resourceCulture);
            }
        }
        
        internal static string Isometric_AddDialog_EndType{
            get {
                return ResourceManager.GetString("Isometric_AddDialog_EndType", resourceCulture);
            }
        }
        
        internal static string Isometric_AddDialog_EndType_Annotation{
            get {
                return ResourceManager.GetString("Isometric_AddDialog_EndType_Annotation", resourceCulture);
            }
        }
        
        internal static string Isometric_AddDialog_EndType_Dimension{
            get {
                return ResourceManager.GetString("Isometric_AddDialog_EndType_Dimension", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Add_Button_Dimension{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Add_Button_Dimension", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Add_Button_Exclusion{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Add_Button_Exclusion", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Add_Dialog_InputBox_Title{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Add_Dialog_InputBox_Title", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_3Way_Valve{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_3Way_Valve", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_4Way_Valve{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_4Way_Valve", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Angle_Valve{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Angle_Valve", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Bend{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Bend", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Blind_Flange{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Blind_Flange", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Bolt{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Bolt", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Cap{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Cap", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Clamp{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Clamp", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Coupling{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Coupling", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Cross{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Cross", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Elbow{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Elbow", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Fasterners{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Fasterners", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Filter{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Filter", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Fixed_Length_Pipe{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Fixed_Length_Pipe", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Flange{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Flange", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Gasket{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Gasket", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Inline_Instrument{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Inline_Instrument", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Multiport_Valve{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Multiport_Valve", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Offline_Instrument{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Offline_Instrument", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Olet{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Olet", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Pipe{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Pipe", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Prompt_Dimension{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Prompt_Dimension", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Prompt_Exclusion{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Prompt_Exclusion", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Reducer_CON_{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Reducer(CON)", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Reducer_ECC_{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Reducer(ECC)", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Reinforcement_Pad{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Reinforcement_Pad", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Support{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Support", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Tee{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Tee", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Union{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Union", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Valve{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Valve", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Component_Weld{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Component_Weld", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Condition_Is{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Condition_Is", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Condition_Is_Not{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Condition_Is_Not", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Enable_Advance_Fitler_Anchor{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Enable_Advance_Fitler_Anchor", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Enable_Advance_Fitler_Exclusion{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Enable_Advance_Fitler_Exclusion", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Endtype_BW{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Endtype_BW", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Endtype_CP{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Endtype_CP", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Endtype_FL{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Endtype_FL", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Endtype_Not_FL{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Endtype_Not_FL", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Endtype_SC{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Endtype_SC", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Endtype_SW{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Endtype_SW", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Name_And{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Name_And", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Operator_And{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Operator_And", resourceCulture);
            }
        }
        
        internal static string Isometric_Anchors_Operator_Or{
            get {
                return ResourceManager.GetString("Isometric_Anchors_Operator_Or", resourceCulture);
            }
        }
        
        internal static string Isometric_Annoation_AddDialog_BOM{
            get {
                return ResourceManager.GetString("Isometric_Annoation_AddDialog_BOM", resourceCulture);
            }
        }
        
        internal static string Isometric_Annoation_AddDialog_Prompt{
            get {
                return ResourceManager.GetString("Isometric_Annoation_AddDialog_Prompt", resourceCulture);
            }
        }
        
        internal static string Isometric_Annoation_AddDialog_Property_Prompt{
            get {
                return ResourceManager.GetString("Isometric_Annoation_AddDialog_Property_Prompt", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Add_AdvancedTab_Toggle_Prompt{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Add_AdvancedTab_Toggle_Prompt", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Add_Component_Name{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Add_Component_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Add_Dialog_InputBox_Title{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Add_Dialog_InputBox_Title", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Alignment_FlatAligned{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Alignment_FlatAligned", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Alignment_FlatHorizontal{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Alignment_FlatHorizontal", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Alignment_IsoPlane{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Alignment_IsoPlane", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Bolts{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Bolts", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Component_Name{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Component_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Connections_Close_Ends{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Connections_Close_Ends", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Connections_Drain{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Connections_Drain", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Connections_Equipment{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Connections_Equipment", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Connections_From{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Connections_From", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Connections_Open_Ends{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Connections_Open_Ends", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Connections_Pipe{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Connections_Pipe", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Connections_To{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Connections_To", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Connections_Vent{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Connections_Vent", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_East{
            get {
                return ResourceManager.GetString("Isometric_Annotation_East", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Elevation_Name{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Elevation_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_ElevationNeg{
            get {
                return ResourceManager.GetString("Isometric_Annotation_ElevationNeg", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_ElevationPos{
            get {
                return ResourceManager.GetString("Isometric_Annotation_ElevationPos", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_Breaker{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_Breaker", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_Circle{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_Circle", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_Customer{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_Customer", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_Diamond{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_Diamond", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_DiamondBrackets{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_DiamondBrackets", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_Hexagon{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_Hexagon", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_Limit{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_Limit", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_NoBracket{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_NoBracket", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_Oval{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_Oval", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_Rectangle{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_Rectangle", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_RoundBrackets{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_RoundBrackets", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_SquareBrackets{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_SquareBrackets", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_SRectangle{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_SRectangle", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Enclosure_TextOnly{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Enclosure_TextOnly", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_EndConnection_Name{
            get {
                return ResourceManager.GetString("Isometric_Annotation_EndConnection_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Flanges{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Flanges", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Gaskets{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Gaskets", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Group_Name{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Group_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Grouped_Components{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Grouped_Components", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_Alphabetic{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_Alphabetic", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_ID_Add_Component{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_ID_Add_Component", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_ID_Alphabetical{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_ID_Alphabetical", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_ID_Component_Move_Down{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_ID_Component_Move_Down", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_ID_Component_Move_Up{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_ID_Component_Move_Up", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_ID_Disable_Group{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_ID_Disable_Group", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_ID_Enable_Group{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_ID_Enable_Group", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_ID_Group_Disabled{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_ID_Group_Disabled", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_ID_No_Group_Msg{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_ID_No_Group_Msg", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_ID_Numeric{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_ID_Numeric", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_ID_Remove_Component{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_ID_Remove_Component", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_ID_Remove_Group{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_ID_Remove_Group", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_ID_Spool{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_ID_Spool", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_ID_Weld{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_ID_Weld", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_Numeric{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_Numeric", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Index_Property{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Index_Property", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Leader_Always{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Leader_Always", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Leader_No{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Leader_No", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Leader_Only_Needed{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Leader_Only_Needed", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Leader_Sub_Title{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Leader_Sub_Title", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_LineNumber_Name{
            get {
                return ResourceManager.GetString("Isometric_Annotation_LineNumber_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Map_Name{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Map_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_MText_Width_Limit{
            get {
                return ResourceManager.GetString("Isometric_Annotation_MText_Width_Limit", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Name{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_North{
            get {
                return ResourceManager.GetString("Isometric_Annotation_North", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_AnnotationFilter{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_AnnotationFilter", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_AnnotationName{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_AnnotationName", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_AnnotationScheme{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_AnnotationScheme", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_ConnectToComponent{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_ConnectToComponent", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_ExpandEnclosures{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_ExpandEnclosures", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_Grouping{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_Grouping", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_Grouping_Placement{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_Grouping_Placement", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_GroupingOrder{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_GroupingOrder", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_LeaderConnectionPoint{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_LeaderConnectionPoint", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_LeaderLanding{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_LeaderLanding", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_MarkIDOnPipe{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_MarkIDOnPipe", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_MLeader{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_MLeader", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_Placement{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_Placement", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_Placement_Position{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_Placement_Position", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Options_UseLeaderWhenNeeded{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Options_UseLeaderWhenNeeded", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Placement_Along{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Placement_Along", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Placement_Anchored{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Placement_Anchored", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Placement_Center{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Placement_Center", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Placement_Ends{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Placement_Ends", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Placement_Position_Above{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Placement_Position_Above", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Placement_Position_Anywhere{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Placement_Position_Anywhere", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Placement_Position_Below{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Placement_Position_Below", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_PropertyBreaker_Name{
            get {
                return ResourceManager.GetString("Isometric_Annotation_PropertyBreaker_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_PropertyChange_Name{
            get {
                return ResourceManager.GetString("Isometric_Annotation_PropertyChange_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_PropertyChanges_AnnotationName{
            get {
                return ResourceManager.GetString("Isometric_Annotation_PropertyChanges_AnnotationName", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_PropertyChanges_AnnotationStyle{
            get {
                return ResourceManager.GetString("Isometric_Annotation_PropertyChanges_AnnotationStyle", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_PropertyChanges_Attribute_Number_Not_Matched{
            get {
                return ResourceManager.GetString("Isometric_Annotation_PropertyChanges_Attribute_Number_Not_Matched", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_PropertyChanges_BlockName{
            get {
                return ResourceManager.GetString("Isometric_Annotation_PropertyChanges_BlockName", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_PropertyChanges_BlockPreview{
            get {
                return ResourceManager.GetString("Isometric_Annotation_PropertyChanges_BlockPreview", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_PropertyChanges_Elevation{
            get {
                return ResourceManager.GetString("Isometric_Annotation_PropertyChanges_Elevation", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_PropertyChanges_No_Block_Attributes{
            get {
                return ResourceManager.GetString("Isometric_Annotation_PropertyChanges_No_Block_Attributes", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_PropertyChanges_Property{
            get {
                return ResourceManager.GetString("Isometric_Annotation_PropertyChanges_Property", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_PropertyLimit_Name{
            get {
                return ResourceManager.GetString("Isometric_Annotation_PropertyLimit_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_PulledPipe_Name{
            get {
                return ResourceManager.GetString("Isometric_Annotation_PulledPipe_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Scheme_CutPieceNumber{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Scheme_CutPieceNumber", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Scheme_PartNumber{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Scheme_PartNumber", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Scheme_PartNumberAligned{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Scheme_PartNumberAligned", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Scheme_SpoolNumber{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Scheme_SpoolNumber", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Scheme_WeldNumberField{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Scheme_WeldNumberField", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Scheme_WeldNumberShop{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Scheme_WeldNumberShop", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_South{
            get {
                return ResourceManager.GetString("Isometric_Annotation_South", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Tab_Connections{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Tab_Connections", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Tab_List_Component{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Tab_List_Component", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Tab_List_CutPiece{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Tab_List_CutPiece", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Tab_List_Field{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Tab_List_Field", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Tab_List_Pipe{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Tab_List_Pipe", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Tab_List_Shop{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Tab_List_Shop", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Tab_List_Spool{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Tab_List_Spool", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Tab_Piping{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Tab_Piping", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Tab_PropertyChanges{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Tab_PropertyChanges", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Tab_Settings{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Tab_Settings", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Tab_TableID{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Tab_TableID", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_Text_Height_Enclosure{
            get {
                return ResourceManager.GetString("Isometric_Annotation_Text_Height_Enclosure", resourceCulture);
            }
        }
        
        internal static string Isometric_Annotation_West{
            get {
                return ResourceManager.GetString("Isometric_Annotation_West", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_Anchor_Property_InsulationSpec{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_Anchor_Property_InsulationSpec", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_Anchor_Property_InsulationThickness{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_Anchor_Property_InsulationThickness", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_Anchor_Property_InsulationType{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_Anchor_Property_InsulationType", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_Anchor_Property_Manufacturer{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_Anchor_Property_Manufacturer", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_Anchor_Property_Material{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_Anchor_Property_Material", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_Anchor_Property_PressureClass{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_Anchor_Property_PressureClass", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_Anchor_Property_Service{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_Anchor_Property_Service", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_Anchor_Property_ShopField{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_Anchor_Property_ShopField", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_Anchor_Property_Size{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_Anchor_Property_Size", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_Anchor_Property_Spec{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_Anchor_Property_Spec", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_Anchor_Property_Status{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_Anchor_Property_Status", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_Anchor_Property_TracingSpec{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_Anchor_Property_TracingSpec", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_Anchor_Property_TracingType{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_Anchor_Property_TracingType", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Add_MakeUp_Length_For_Spools{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Add_MakeUp_Length_For_Spools", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_AddAnchor_AdvancedTab_Toggle_Prompt{
            get {
                return ResourceManager.GetString("Isometric_Dimension_AddAnchor_AdvancedTab_Toggle_Prompt", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_DeleteAnchorButton{
            get {
                return ResourceManager.GetString("Isometric_Dimension_DeleteAnchorButton", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_DeleteExclusionButton{
            get {
                return ResourceManager.GetString("Isometric_Dimension_DeleteExclusionButton", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Dimension_Gaskets{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Dimension_Gaskets", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Do_Not_Dimension_Gaskets{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Do_Not_Dimension_Gaskets", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Hide_Last_String_Dimension{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Hide_Last_String_Dimension", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Include_In_Component{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Include_In_Component", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Indicator_Block_Name{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Indicator_Block_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Indicator_Offset_Distance{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Indicator_Offset_Distance", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Name{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Show_Gasket_Indicator{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Show_Gasket_Indicator", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Show_Reference_Dimensions{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Show_Reference_Dimensions", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Tab_Branch_Piping{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Tab_Branch_Piping", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Tab_Default_Piping{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Tab_Default_Piping", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Tab_Locating{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Tab_Locating", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Tab_Overall{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Tab_Overall", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Tab_Overall_Simpy{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Tab_Overall_Simpy", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Tab_Override{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Tab_Override", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Tab_Settings{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Tab_Settings", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Tab_String{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Tab_String", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Text_Height{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Text_Height", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Themes_Branch_Piping_Themes{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Themes_Branch_Piping_Themes", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Themes_Default{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Themes_Default", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Themes_Override_Themes{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Themes_Override_Themes", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_To_Continuations{
            get {
                return ResourceManager.GetString("Isometric_Dimension_To_Continuations", resourceCulture);
            }
        }
        
        internal static string Isometric_Dimension_Using_Inches_Up_To{
            get {
                return ResourceManager.GetString("Isometric_Dimension_Using_Inches_Up_To", resourceCulture);
            }
        }
        
        internal static string Isometric_Filenaming_Suffix_Prefix{
            get {
                return ResourceManager.GetString("Isometric_Filenaming_Suffix_Prefix", resourceCulture);
            }
        }
        
        internal static string Isometric_Filter_And{
            get {
                return ResourceManager.GetString("Isometric_Filter_And", resourceCulture);
            }
        }
        
        internal static string Isometric_Filter_Any_Components{
            get {
                return ResourceManager.GetString("Isometric_Filter_Any_Components", resourceCulture);
            }
        }
        
        internal static string Isometric_Filter_Or{
            get {
                return ResourceManager.GetString("Isometric_Filter_Or", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_BadInput{
            get {
                return ResourceManager.GetString("Isometric_Theme_BadInput", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_BranchPiping_Title{
            get {
                return ResourceManager.GetString("Isometric_Theme_BranchPiping_Title", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_DefaultPiping_Title{
            get {
                return ResourceManager.GetString("Isometric_Theme_DefaultPiping_Title", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_Dimension_ElbowAndTee_MakeUp{
            get {
                return ResourceManager.GetString("Isometric_Theme_Dimension_ElbowAndTee_MakeUp", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_Existing_Piping{
            get {
                return ResourceManager.GetString("Isometric_Theme_Existing_Piping", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_Information_Branch{
            get {
                return ResourceManager.GetString("Isometric_Theme_Information_Branch", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_Information_DefaultPiping{
            get {
                return ResourceManager.GetString("Isometric_Theme_Information_DefaultPiping", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_Information_Override{
            get {
                return ResourceManager.GetString("Isometric_Theme_Information_Override", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_Max_Number_Components{
            get {
                return ResourceManager.GetString("Isometric_Theme_Max_Number_Components", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_Max_Number_Pipes{
            get {
                return ResourceManager.GetString("Isometric_Theme_Max_Number_Pipes", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_Name{
            get {
                return ResourceManager.GetString("Isometric_Theme_Name", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_Override_Title{
            get {
                return ResourceManager.GetString("Isometric_Theme_Override_Title", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_Smallbore_Sizes{
            get {
                return ResourceManager.GetString("Isometric_Theme_Smallbore_Sizes", resourceCulture);
            }
        }
        
        internal static string Isometric_Theme_SymbolScale{
            get {
                return ResourceManager.GetString("Isometric_Theme_SymbolScale", resourceCulture);
            }
        }

        internal static string ORTHO_Piping_BOM{
            get {
                return ResourceManager.GetString("ORTHO_Piping_BOM", resourceCulture);
            }
        }
        
        internal static string ORTHO_Equipment_BOM{
            get {
                return ResourceManager.GetString("ORTHO_Equipment_BOM", resourceCulture);
            }
        }
        
        internal static string ORTHO_Nozzle_BOM{
            get {
                return ResourceManager.GetString("ORTHO_Nozzle_BOM", resourceCulture);
            }
        }
        
        internal static string ORTHO_Steel_BOM{
            get {
                return ResourceManager.GetString("ORTHO_Steel_BOM", resourceCulture);
            }
        }
        
        internal static string ORTHO_Spool_BOM{
            get {
                return ResourceManager.GetString("ORTHO_Spool_BOM", resourceCulture);
            }
        }
        
        internal static string ORTHO_Instruments{
            get {
                return ResourceManager.GetString("ORTHO_Instruments", resourceCulture);
            }
        }
        
        internal static string ORTHO_Simple_Layout{
            get {
                return ResourceManager.GetString("ORTHO_Simple_Layout", resourceCulture);
            }
        }
        
        internal static string ORTHO_Semicomplex_Layout{
            get {
                return ResourceManager.GetString("ORTHO_Semicomplex_Layout", resourceCulture);
            }
        }
        
        internal static string ORTHO_Complex_Layout{
            get {
                return ResourceManager.GetString("ORTHO_Complex_Layout", resourceCulture);
            }
        }
        
        internal static string ORTHO_Show_Column{
            get {
                return ResourceManager.GetString("ORTHO_Show_Column", resourceCulture);
            }
        }

        internal static string ORTHO_EQP_Blower{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Blower", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Centrifuge{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Centrifuge", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Columns{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Columns", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Compressor{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Compressor", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Conveyors{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Conveyors", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Cyclone{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Cyclone", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Dryer{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Dryer", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Filter{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Filter", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Furnace{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Furnace", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Global_Equipment{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Global_Equipment", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Heater{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Heater", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Heat_Exchanger{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Heat_Exchanger", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Mechanical_Drivers{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Mechanical_Drivers", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Misc_Equipment{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Misc_Equipment", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Mixing_Equipment{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Mixing_Equipment", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Motor{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Motor", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Pump{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Pump", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Scrubber{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Scrubber", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Strainer_Equipment{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Strainer_Equipment", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Tank{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Tank", resourceCulture);
            }
        }
        
        internal static string ORTHO_EQP_Vessel{
            get {
                return ResourceManager.GetString("ORTHO_EQP_Vessel", resourceCulture);
            }
        }
        
        internal static string ORTHO_Tag {
            get {
                return ResourceManager.GetString("ORTHO_Tag", resourceCulture);
            }
        }
        
        internal static string ORTHO_Northing_Coord {
            get {
                return ResourceManager.GetString("ORTHO_Northing_Coord", resourceCulture);
            }
        }
        
        internal static string ORTHO_Easting_Coord {
            get {
                return ResourceManager.GetString("ORTHO_Easting_Coord", resourceCulture);
            }
        }
        
        internal static string ORTHO_Nozzle {
            get {
                return ResourceManager.GetString("ORTHO_Nozzle", resourceCulture);
            }
        }
        
        internal static string ORTHO_Nozzle_Direction {
            get {
                return ResourceManager.GetString("ORTHO_Nozzle_Direction", resourceCulture);
            }
        }
        
        internal static string ORTHO_Steel_Member {
            get {
                return ResourceManager.GetString("ORTHO_Steel_Member", resourceCulture);
            }
        }
        
        internal static string ORTHO_Steel_Railing {
            get {
                return ResourceManager.GetString("ORTHO_Steel_Railing", resourceCulture);
            }
        }
        
        internal static string ORTHO_Steel_Ladder {
            get {
                return ResourceManager.GetString("ORTHO_Steel_Ladder", resourceCulture);
            }
        }
        
        internal static string ORTHO_Steel_Stair {
            get {
                return ResourceManager.GetString("ORTHO_Steel_Stair", resourceCulture);
            }
        }
        
        internal static string ORTHO_Steel_Step {
            get {
                return ResourceManager.GetString("ORTHO_Steel_Step", resourceCulture);
            }
        }
        
        internal static string ORTHO_Steel_Anchor {
            get {
                return ResourceManager.GetString("ORTHO_Steel_Anchor", resourceCulture);
            }
        }
        
        internal static string ORTHO_Steel_Plate {
            get {
                return ResourceManager.GetString("ORTHO_Steel_Plate", resourceCulture);
            }
        }
        
        internal static string ORTHO_Steel_Grating {
            get {
                return ResourceManager.GetString("ORTHO_Steel_Grating", resourceCulture);
            }
        }
        
        internal static string ORTHO_Steel_Size {
            get {
                return ResourceManager.GetString("ORTHO_Steel_Size", resourceCulture);
            }
        }
        
        internal static string ORTHO_Description_Family {
            get {
                return ResourceManager.GetString("ORTHO_Description_Family", resourceCulture);
            }
        }
        
        internal static string ORTHO_Description_Size {
            get {
                return ResourceManager.GetString("ORTHO_Description_Size", resourceCulture);
            }
        }
        
        internal static string ORTHO_Description_Custom {
            get {
                return ResourceManager.GetString("ORTHO_Description_Custom", resourceCulture);
            }
        }
        
        internal static string ORTHO_Select_LDS {
            get {
                return ResourceManager.GetString("ORTHO_Select_LDS", resourceCulture);
            }
        }
        
        internal static string ORTHO_Cutback_Angle {
            get {
                return ResourceManager.GetString("ORTHO_Cutback_Angle", resourceCulture);
            }
        }
        
        internal static string ORTHO_Cutback_Length {
            get {
                return ResourceManager.GetString("ORTHO_Cutback_Length", resourceCulture);
            }
        }
        
        internal static string ORTHO_Prop_Part_Size {
            get {
                return ResourceManager.GetString("ORTHO_Prop_Part_Size", resourceCulture);
            }
        }
        
        internal static string ORTHO_Prop_Part_Type {
            get {
                return ResourceManager.GetString("ORTHO_Prop_Part_Type", resourceCulture);
            }
        }
        
        internal static string ORTHO_Group_Spools {
            get {
                return ResourceManager.GetString("ORTHO_Group_Spools", resourceCulture);
            }
        }
        
        internal static string ORTHO_Prop_Spools {
            get {
                return ResourceManager.GetString("ORTHO_Prop_Spools", resourceCulture);
            }
        }
        
        internal static string ORTHO_CONFIG_LAYERS_ONLY {
            get {
                return ResourceManager.GetString("ORTHO_CONFIG_LAYERS_ONLY", resourceCulture);
            }
        }
        
        internal static string ORTHO_CONFIG_LAYERS_AND_PROPS {
            get {
                return ResourceManager.GetString("ORTHO_CONFIG_LAYERS_AND_PROPS", resourceCulture);
            }
        }

        internal static string IDS_ACQUIRE_TOOLSTRIP{
            get {
                return ResourceManager.GetString("IDS_ACQUIRE_TOOLSTRIP", resourceCulture);
            }
        }
        
        internal static string IDS_OVERRIDE_TOOLSTRIP{
            get {
                return ResourceManager.GetString("IDS_OVERRIDE_TOOLSTRIP", resourceCulture);
            }
        }

        internal static string ISO_PROD_ISO_CREATE_TYPE_LINE{
            get {
                return ResourceManager.GetString("ISO_PROD_ISO_CREATE_TYPE_LINE", resourceCulture);
            }
        }
        
        internal static string ISO_PROD_ISO_CREATE_TYPE_SHEET{
            get {
                return ResourceManager.GetString("ISO_PROD_ISO_CREATE_TYPE_SHEET", resourceCulture);
            }
        }
    }
}
