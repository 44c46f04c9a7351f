/*
 * Builds the lookup tables that the isometric add-dialog items read, all once, in the static
 * constructor. End types and properties map a localized display label to an internal code.
 * Components and groups map an internal code to a localized label. Pick lists map an internal
 * property code to a pick-list name. Condition3ComboItem follows the display name to a property
 * code and then to a pick list, and takes the first entry of PropertyDisplayNames and Conditions
 * as its defaults. ConditionOperatorItem takes the first entry of Operators. Static field
 * initializers run before this constructor body, so every dictionary exists, empty, by the time
 * the Initialize methods fill it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Class for the default settings.
    /// </summary>
    public static class StaticResource
    {
        /// <summary>
        /// Initializes the <see cref="StaticResource"/> class.
        /// </summary>
        static StaticResource()
        {
            // The order matters: InitializeGroupDictionary copies ComponentDictionary, so
            // components must be filled before groups.
            InitializeComponentDictionary();
            InitializePropertyDictionary();
            InitializeEndtypeDictionary();
            // If this ran before InitializeComponentDictionary, GroupDictionary would hold only
            // the BOLT, fastener and GASKET entries.
            InitializeGroupDictionary();
            // Built from the filled PropertyDictionary keys, which are localized labels, and
            // sorted with the default culture-sensitive comparer. Its first entry in sort order
            // becomes the default property of each new Condition3ComboItem.
            PropertyDisplayNames = PropertyDictionary.Keys.ToList();
            PropertyDisplayNames.Sort();
        }

        /// <summary>
        /// Initializes the endtype dictionary.
        /// </summary>
        private static void InitializeEndtypeDictionary()
        {
            // Keys are localized labels and values are fixed codes. Unlike the other initializers
            // there is no Count guard here. Dictionary.Add throws on a duplicate key, so two
            // labels that translate to the same text would make type initialization fail.
            EndTypeDictionary.Add(Local_Resources.Isometric_Anchors_Endtype_FL, "FL");
            EndTypeDictionary.Add(Local_Resources.Isometric_Anchors_Endtype_Not_FL, "Not FL");
            EndTypeDictionary.Add(Local_Resources.Isometric_Anchors_Endtype_BW, "BW");
            EndTypeDictionary.Add(Local_Resources.Isometric_Anchors_Endtype_SC, "SC");
            EndTypeDictionary.Add(Local_Resources.Isometric_Anchors_Endtype_SW, "SW");
            EndTypeDictionary.Add(Local_Resources.Isometric_Anchors_Endtype_CP, "CP");

            // Takes a list copy of the six display labels, for example for binding a selector,
            // apart from the dictionary itself.
            EndTypeNames = EndTypeDictionary.Keys?.ToList();
        }

        /// <summary>
        /// Initializes the component dictionary.
        /// </summary>
        private static void InitializeComponentDictionary()
        {
            // A non-empty dictionary is left as it is, so the method fills it at most once and
            // never adds a duplicate key.
            if (ComponentDictionary.Count > 0)
            {
                return;
            }

            // Unlike the property and end-type tables, the fixed internal code is the key here and
            // the localized label is the value.
            ComponentDictionary.Add("BEND", Local_Resources.Isometric_Anchors_Component_Bend);
            ComponentDictionary.Add("CAP", Local_Resources.Isometric_Anchors_Component_Cap);
            ComponentDictionary.Add("CLAMP", Local_Resources.Isometric_Anchors_Component_Clamp);
            ComponentDictionary.Add("COUPLING", Local_Resources.Isometric_Anchors_Component_Coupling);
            ComponentDictionary.Add("CROSS", Local_Resources.Isometric_Anchors_Component_Cross);
            ComponentDictionary.Add("ELBOW", Local_Resources.Isometric_Anchors_Component_Elbow);
            ComponentDictionary.Add("FLANGE", Local_Resources.Isometric_Anchors_Component_Flange);
            ComponentDictionary.Add("FLANGE-BLIND", Local_Resources.Isometric_Anchors_Component_Blind_Flange);
            ComponentDictionary.Add("FILTER", Local_Resources.Isometric_Anchors_Component_Filter);
            ComponentDictionary.Add("GASKET", Local_Resources.Isometric_Anchors_Component_Gasket);
            ComponentDictionary.Add("INSTRUMENT", Local_Resources.Isometric_Anchors_Component_Inline_Instrument);
            ComponentDictionary.Add("INSTRUMENT-DIAL", Local_Resources.Isometric_Anchors_Component_Offline_Instrument);
            ComponentDictionary.Add("OLET", Local_Resources.Isometric_Anchors_Component_Olet);
            ComponentDictionary.Add("PIPE", Local_Resources.Isometric_Anchors_Component_Pipe);
            ComponentDictionary.Add("PIPE-FIXED", Local_Resources.Isometric_Anchors_Component_Fixed_Length_Pipe);
            ComponentDictionary.Add("REDUCER-CONCENTRIC", Local_Resources.Isometric_Anchors_Component_Reducer_CON_);
            ComponentDictionary.Add("REDUCER-ECCENTRIC", Local_Resources.Isometric_Anchors_Component_Reducer_ECC_);
            ComponentDictionary.Add("REINFORCEMENT-PAD", Local_Resources.Isometric_Anchors_Component_Reinforcement_Pad);
            ComponentDictionary.Add("SUPPORT", Local_Resources.Isometric_Anchors_Component_Support);
            ComponentDictionary.Add("TEE", Local_Resources.Isometric_Anchors_Component_Tee);
            ComponentDictionary.Add("UNION", Local_Resources.Isometric_Anchors_Component_Union);
            ComponentDictionary.Add("VALVE", Local_Resources.Isometric_Anchors_Component_Valve);
            ComponentDictionary.Add("VALVE-ANGLE", Local_Resources.Isometric_Anchors_Component_Angle_Valve);
            ComponentDictionary.Add("VALVE-3WAY", Local_Resources.Isometric_Anchors_Component_3Way_Valve);
            ComponentDictionary.Add("VALVE-4WAY", Local_Resources.Isometric_Anchors_Component_4Way_Valve);
            ComponentDictionary.Add("VALVE-MULTIWAY", Local_Resources.Isometric_Anchors_Component_Multiport_Valve);
            ComponentDictionary.Add("WELD", Local_Resources.Isometric_Anchors_Component_Weld);
        }

        /// <summary>
        /// Initializes the property dictionary.
        /// </summary>
        private static void InitializePropertyDictionary()
        {
            // This guard also skips the PickListDictionary entries below. PickListDictionary is
            // filled only when PropertyDictionary starts out empty.
            if (PropertyDictionary.Count > 0)
            {
                return;
            }

            // The value is the internal property code. Condition3ComboItem.PropertyName resolves a
            // display label through this table and falls back to the label itself when the label
            // is not a key.
            PropertyDictionary.Add(Local_Resources.Isometric_Dimension_Add_Anchor_Property_Spec, "Spec");
            PropertyDictionary.Add(Local_Resources.Isometric_Dimension_Add_Anchor_Property_Size, "ConnectionSize");
            PropertyDictionary.Add(Local_Resources.Isometric_Dimension_Add_Anchor_Property_InsulationType, "InsulationType");
            PropertyDictionary.Add(Local_Resources.Isometric_Dimension_Add_Anchor_Property_InsulationThickness, "InsulationThickness");
            PropertyDictionary.Add(Local_Resources.Isometric_Dimension_Add_Anchor_Property_InsulationSpec, "InsulationSpec");
            PropertyDictionary.Add(Local_Resources.Isometric_Dimension_Add_Anchor_Property_TracingType, "TracingType");
            PropertyDictionary.Add(Local_Resources.Isometric_Dimension_Add_Anchor_Property_TracingSpec, "TracingSpec");
            PropertyDictionary.Add(Local_Resources.Isometric_Dimension_Add_Anchor_Property_Service, "Service");
            PropertyDictionary.Add(Local_Resources.Isometric_Dimension_Add_Anchor_Property_Manufacturer, "Manufacturer");
            PropertyDictionary.Add(Local_Resources.Isometric_Dimension_Add_Anchor_Property_Status, "Status");
            PropertyDictionary.Add(Local_Resources.Isometric_Dimension_Add_Anchor_Property_Material, "Material");
            PropertyDictionary.Add(Local_Resources.Isometric_Dimension_Add_Anchor_Property_PressureClass, "PressureClass");

            // These keys are property codes from the values above, not display labels. Spec,
            // ConnectionSize, InsulationType, InsulationThickness, TracingType, Service and Status
            // have a pick list. InsulationSpec, TracingSpec, Manufacturer, Material and
            // PressureClass have none, so IsPickList is false for them and their value list stays
            // empty. Shop_Field has no matching PropertyDictionary entry. The NominalDiameters
            // list has its "0" item skipped by Condition3ComboItem.
            PickListDictionary.Add("Spec", "SpecSheetNames");
            PickListDictionary.Add("ConnectionSize", "NominalDiameters");
            PickListDictionary.Add("InsulationType", "InsulationTypes");
            PickListDictionary.Add("InsulationThickness", "InsulationThicknesses");
            PickListDictionary.Add("TracingType", "TracingTypes");
            PickListDictionary.Add("Service", "Services");
            PickListDictionary.Add("Status", "Status");
            PickListDictionary.Add("Shop_Field", "ShopFieldTypes");
        }

        /// <summary>
        /// Initializes the group dictionary.
        /// </summary>
        private static void InitializeGroupDictionary()
        {
            if (GroupDictionary.Count > 0)
            {
                return;
            }

            // BOLT is added first and exists only in the group table, not in ComponentDictionary.
            GroupDictionary.Add("BOLT", Local_Resources.Isometric_Anchors_Component_Bolt);
            // Copies every component except GASKET, which is added again at the end. The result
            // has 29 entries: BOLT, 26 components, the fastener label and GASKET.
            foreach (var item in ComponentDictionary)
            {
                if (item.Key == "GASKET")
                {
                    continue;
                }
                GroupDictionary.Add(item.Key, item.Value);
            }
            // This entry's key is an empty string, so a lookup with an empty key returns the
            // fastener label. GASKET is added after it, keeping the two together at the end.
            GroupDictionary.Add(string.Empty, Local_Resources.Isometric_Anchors_Component_Fasterners);
            GroupDictionary.Add("GASKET", Local_Resources.Isometric_Anchors_Component_Gasket);
        }

        /// <summary>
        /// The endtype names.
        /// </summary>
        public static List<string> EndTypeNames = new List<string>();

        /// <summary>
        /// The endtype dictionary.
        /// </summary>
        public static Dictionary<string, string> EndTypeDictionary = new Dictionary<string, string>();

        /// <summary>
        /// The component dictionary.
        /// </summary>
        public static Dictionary<string, string> ComponentDictionary = new Dictionary<string, string>();

        /// <summary>
        /// The property dictionary.
        /// </summary>
        public static Dictionary<string, string> PropertyDictionary = new Dictionary<string, string>();

        /// <summary>
        /// The pick list dictionary.
        /// </summary>
        public static Dictionary<string, string> PickListDictionary = new Dictionary<string, string>();

        /// <summary>
        /// The group dictionary.
        /// </summary>
        public static Dictionary<string, string> GroupDictionary = new Dictionary<string, string>();

        /// <summary>
        /// The conditions.
        /// </summary>
        public static List<string> Conditions = 
            new List<string> { Local_Resources.Isometric_Anchors_Condition_Is, Local_Resources.Isometric_Anchors_Condition_Is_Not };

        /// <summary>
        /// The operators.
        /// </summary>
        public static List<string> Operators = 
            new List<string> { Local_Resources.Isometric_Anchors_Operator_And, Local_Resources.Isometric_Anchors_Operator_Or };

        /// <summary>
        /// The property display names.
        /// </summary>
        public static List<string> PropertyDisplayNames = new List<string>();
    }
}
