/*
 * Builds and logs one isometric waypoint through a fluent chain: CreateIsoWayPoint, then any
 * number of AddIsoAttribute calls, then LogIsoCIP. The waypoint and its type string live in static
 * fields, so every IsoWayPoint instance acts on whichever waypoint the most recent
 * CreateIsoWayPoint call stored. The returned instance only carries the chain and holds no state
 * of its own. The string constants are the keys used as waypoint types or attribute names, and
 * their text is exactly what reaches the waypoint.
 */
using System;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    internal class IsoWayPoint
    {
        /// <summary>
        /// Shared by all instances. Each CreateIsoWayPoint call overwrites it, so interleaving two
        /// chains mixes their attributes into the later waypoint.
        /// </summary>
        private static PnPCIPWayPoint wp;
        /// <summary>
        /// Type string passed with every attribute. While it is empty or null, AddIsoAttribute adds
        /// nothing.
        /// </summary>
        private static string m_type = string.Empty;

        /// <summary>
        /// Renaming a constant is harmless, but changing its string value changes what is recorded.
        /// </summary>
        public const string UI_Enclosure = "ENCLOSURE";
        public const string UI_EnclosureScale = "ENCOLSURESCALE";

        public const string UI_Placement = "PLACEMENT";
        public const string UI_PropertyTab = "PROPERTYTAB";
        public const string UI_NewProperty = "NEWPROPERTY";

        public const string UI_LeaderStyle = "LEADERSTYLE";
        public const string UI_LeaderConnection = "LEADERCONNECTION";
        public const string UI_LeaderConnectComponent = "LEADERCONNECTCOMPONENT";
        public const string UI_LeaderMLeader = "LEADERMLEADER";
        public const string UI_LeaderLanding = "LEADERLANDING";

        public const string UI_EnableGrouping = "ENABLEGROUPING";
        public const string UI_GroupingOrder = "GROUPINGORDER";
        public const string UI_PlacementPosition = "PLACEMENTPOSITION";
        public const string UI_CustomBlockChange = "CUSTOMBLOCKCHANGE";
        public const string UI_Delete = "DELETE";

        public const string UI_GroupScheme = "GROUPSCHEME";
        public const string UI_Scheme = "SCHEME";
        public const string UI_PropertyChangeScheme = "PROPERTYCHANGESCHEME";
        public const string UI_Token = "TOKEN";
        public const string UI_Tab = "TAB";
        public const string UI_TableIDTabEnable = "TABLEIDTABENABLE";
        public const string UI_ConnectionTabEnable = "CONNECTIONTABENABLE";
        public const string UI_PipingTabEnable = "PIPINGTABENABLE";
        public const string UI_PropetyChangeTabEnable = "PROPETYCHANGETABENABLE";
        public const string UI_PiningAnnotationScheme = "PININGANNOTATIONSCHEME";
        public const string UI_PropetyChangeAnnotationScheme = "PROPETYCHANGEANNOTATIONSCHEME";

        public const string UI_DefaultTextHeight = "DEFAULTTEXTHEIGHT";
        public const string UI_DefaultMTextWidth = "DEFAULTMTEXTWIDTH";
        public const string UI_DefaultLeaderStyle = "DEFAULTLEADERSTYLE";
        public const string UI_DefaultEnclosure = "DEFAULTENCLOSURE";
        public const string UI_DefaultPlacement = "DEFAULTPLACEMENT";
        public const string UI_DefaultLeaderConnection = "DEFAULTLEADERCONNECTION";
        public const string UI_DefaultLeaderConnectComponent = "DEFAULTLEADERCONNECTCOMPONENT";
        public const string UI_DefaultLeaderMLeader = "DEFAULTLEADERMLEADER";
        public const string UI_DefaultLeaderLanding = "DEFAULTLEADERLANDING";
        public const string UI_DefaultGroupingOrder = "DEFAULTGROUPINGORDER";
        public const string UI_DefaultPlacementPosition = "DEFAULTPLACEMENTPOSITION";
        public const string UI_DefaultEnableGrouping = "DEFAULTENABLEGROUPING";

        public const string UI_AnnotationAdvancedFilters = "ANNOTATIONADVANCEDFILTERS";
        public const string UI_AnnotationAdvancedEnable = "ANNOTATIONADVANCEDENABLE";
        public const string UI_AnnotationCondition = "CONDITION";
        public const string UI_AnnotationEndtype = "ENDTYPE";

        public const string UI_Dimension_Add_Anchor = "ADDANCHOR";
        public const string UI_Dimension_EndPoint = "ENDPOINT";
        public const string UI_Dimension_Delete_Anchor = "DELETEANCHOR";
        public const string UI_Dimension_Gasket = "GASKETDIMENSION";
        public const string UI_Dimension_Inches_Up_To = "INCHESUPTO";
        public const string UI_Dimension_Text_Height = "TEXTHEIGHT";
        public const string UI_Dimension_Continuations = "CONTINUATIONS";
        public const string UI_Dimension_Hide_Last_String = "HIDELASTSTRING";
        public const string UI_Dimension_Show_Reference = "REFERENCE";
        public const string UI_Dimension_Gasket_Indicator = "GASKETINDICATOR";
        public const string UI_Dimension_Indicator_Offset = "INDICATOROFFSET";
        public const string UI_Dimension_Offset = "OFFSET";
        public const string UI_Dimension_Stacking = "STACKING";
        public const string UI_Dimension_Enable = "ENABLE";

        /// <summary>
        /// Private so that instances only come from CreateIsoWayPoint, which sets the shared state
        /// first.
        /// </summary>
        private IsoWayPoint() { }

        public static IsoWayPoint CreateIsoWayPoint(IsoWayPointType name, string type)
        {
            // Only Annotation and Dimension assign wp. For any other value, wp keeps whatever an
            // earlier call set, or stays null.
            switch (name)
            {
                case IsoWayPointType.Annotation:
                    wp = new PnPCIPWayPoint(PnPCIPWayPoint.s_IsoAnnotation, type, true);
                    break;
                case IsoWayPointType.Dimension:
                    wp = new PnPCIPWayPoint(PnPCIPWayPoint.s_IsoDimension, type, true);
                    break;
            }
            // Set even when the switch assigned nothing, so later attributes go to the previously
            // stored waypoint.
            m_type = type;

            return new IsoWayPoint();
        }

        /// <summary>
        /// Uses the enum member name as the attribute name. For example, an operation member named
        /// Add is sent as "Add", together with the current type and the value.
        /// </summary>
        public IsoWayPoint AddIsoAttribute(IsoWayPointOperation oper, object value)
        {
            if (!string.IsNullOrEmpty(m_type))
            {
                wp?.AddAttribute(oper.ToString(), m_type, value);
            }
            return this;
        }

        /// <summary>
        /// For example, after CreateIsoWayPoint(Dimension, "ADDANCHOR"), calling this with
        /// ("EXCLUSION", true) calls AddAttribute("EXCLUSION", "ADDANCHOR", true). It returns this
        /// so the calls can be chained.
        /// </summary>
        public IsoWayPoint AddIsoAttribute(string oper, object value)
        {
            if (!string.IsNullOrEmpty(m_type))
            {
                wp?.AddAttribute(oper, m_type, value);
            }
            return this;
        }

        /// <summary>
        /// Does nothing when no waypoint was ever created.
        /// </summary>
        public void LogIsoCIP()
        {
            if (wp == null)
                return;

            try
            {
                wp.LogCIP(1);
            }
            catch (Exception)
            {
                // On failure it calls LogCIP again with 0 and then rethrows the original
                // exception. If this second call also throws, that new exception propagates
                // instead.
                wp.LogCIP(0);
                throw;
            }
        }
    }
}
