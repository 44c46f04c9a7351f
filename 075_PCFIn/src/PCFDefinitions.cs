/*
 * Holds the text keywords and values used when reading PCF data, grouped as units, general
 * keywords, component types, component properties, end connections, points, directions and status.
 * Three static arrays group related names for membership checks: valve-like types, end-connection
 * keywords and the branch points. EndTypeMappings is a two-column table of paired end-type codes.
 * "SC" appears in two of its rows, so a lookup by the first column can match two second-column
 * values.
 */
namespace PCFIn
{
    /// <summary>
    /// Has no instance members, so everything is reached through the class name, as the arrays do
    /// for the valve constants.
    /// </summary>
    public class PCFDefinitions
    {
        // units
        public const string UNITS_CO_ORDS = "UNITS-CO-ORDS";
        /// <summary>
        /// The UNITS-* constants are keywords; INCH, MM, LBS and KGS below are unit values and are
        /// kept as separate constants.
        /// </summary>
        public const string UNITS_BORE = "UNITS-BORE";
        public const string UNITS_WEIGHT = "UNITS-WEIGHT";
        public const string UNITS_BOLT_DIA = "UNITS-BOLT-DIA";
        public const string UNITS_BOLT_LEN = "UNITS-BOLT-LENGTH";
        public const string UNITS_INCH = "INCH";
        public const string UNITS_MM = "MM";
        public const string UNITS_LBS = "LBS";
        public const string UNITS_KGS = "KGS";

        // general keywords
        public const string PIPELINEREFERENCE = "PIPELINE-REFERENCE";
        /// <summary>
        /// The keyword text uses hyphens, so "CO-ORDS" is not spelled like the constant name; match
        /// input against the values, not the names.
        /// </summary>
        public const string COORD_POINT = "CO-ORDS";
        public const string END_POINT = "END-POINT";
        public const string PIPING_SPEC = "PIPING-SPEC";
        public const string ITEM_DESCRIPTION = "ITEM-DESCRIPTION";

        // component types
        public const string PIPE = "PIPE";
        /// <summary>
        /// The value is "PIPE-FIXED", with the words in the opposite order from the constant name.
        /// </summary>
        public const string FIXEDPIPE = "PIPE-FIXED";
        public const string ELBOW = "ELBOW";
        public const string BEND = "BEND";
        public const string FLANGE = "FLANGE";
        public const string REDUCER = "REDUCER";
        public const string REDUCER_CONCENTRIC = "REDUCER-CONCENTRIC";
        public const string REDUCER_ECCENTRIC = "REDUCER-ECCENTRIC";
        public const string CAP = "CAP";
        public const string VALVE = "VALVE";
        public const string TEE = "TEE";
        public const string CROSS = "CROSS";
        public const string GASKET = "GASKET";
        public const string WELD = "WELD";
        public const string FLANGE_BLIND = "FLANGE-BLIND";
        public const string COUPLING = "COUPLING";
        public const string MISC_COMPONENT = "MISC-COMPONENT";
        public const string ANGLE = "ANGLE";
        public const string SKEY = "SKEY";
        public const string OLET = "OLET";
        public const string PLUG = "PLUG";
        public const string UNION = "UNION";
        public const string BEND_TEED = "BEND-TEED";
        public const string ELBOW_REDUCING = "ELBOW-REDUCING";
        public const string ELBOW_TEED = "ELBOW-TEED";
        public const string ELBOLET = "ELBOLET";
        /// <summary>
        /// Plain INSTRUMENT is not listed in ValveNames, while its 3WAY, 4WAY and ANGLE variants
        /// are.
        /// </summary>
        public const string INSTRUMENT = "INSTRUMENT";
        /// <summary>
        /// These four types, together with VALVE, form the valve entries of ValveNames.
        /// </summary>
        public const string VALVE_3WAY = "VALVE-3WAY";
        public const string VALVE_4WAY = "VALVE-4WAY";
        public const string VALVE_ANGLE = "VALVE-ANGLE";
        public const string VALVE_MULTIWAY = "VALVE-MULTIWAY";
        public const string INSTRUMENT_3WAY = "INSTRUMENT-3WAY";
        public const string INSTRUMENT_4WAY = "INSTRUMENT-4WAY";
        public const string INSTRUMENT_ANGLE = "INSTRUMENT-ANGLE";
        /// <summary>
        /// MISC-COMPONENT-ANGLE is grouped into ValveNames, whereas plain MISC-COMPONENT is not.
        /// </summary>
        public const string MISC_COMPONENT_ANGLE = "MISC-COMPONENT-ANGLE";

        // component properties
        public const string ITEM_CODE = "ITEM-CODE";
        public const string DESCRIPTION = "DESCRIPTION";
        /// <summary>
        /// These two values are mixed case, and Schedule's value is "SCHClass", not its own name.
        /// </summary>
        public const string Schedule = "SCHClass";
        public const string PressureClass = "PressureClass";
        public const string MATERIALS = "MATERIALS";

        // end connections
        public const string END_POSITION_NULL = "END-POSITION-NULL";
        /// <summary>
        /// All seven END-* constants appear in EndConnectionNames in this order, so a new one must
        /// also be added to that array to be recognised there.
        /// </summary>
        public const string END_CONNECTION_PIPELINE = "END-CONNECTION-PIPELINE";
        public const string END_CONNECTION_EQUIPMENT = "END-CONNECTION-EQUIPMENT";
        public const string END_POSITION_OPEN = "END-POSITION-OPEN";
        public const string END_POSITION_CLOSED = "END-POSITION-CLOSED";
        public const string END_POSITION_VENT = "END-POSITION-VENT";
        public const string END_POSITION_DRAIN = "END-POSITION-DRAIN";

        // points
        public const string CENTRE_POINT = "CENTRE-POINT";
        public const string TAP_CONNECTION = "TAP-CONNECTION";
        /// <summary>
        /// Only the two branch points are collected in BRANCH_POINTS; CENTRE-POINT and
        /// TAP-CONNECTION are not.
        /// </summary>
        public const string BRANCH1_POINT = "BRANCH1-POINT";
        public const string BRANCH2_POINT = "BRANCH2-POINT";

        // directions
        public const string FLAT_DIRECTION = "FLAT-DIRECTION";
        public const string SPINDLE_DIRECTION = "SPINDLE-DIRECTION";
        /// <summary>
        /// Six direction values, two per axis, kept apart from the FLAT-DIRECTION and
        /// SPINDLE-DIRECTION keywords.
        /// </summary>
        public const string UP = "UP";
        public const string DOWN = "DOWN";
        public const string NORTH = "NORTH";
        public const string SOUTH = "SOUTH";
        public const string WEST = "WEST";
        public const string EAST = "EAST";

        // status
        public const string STATUS = "STATUS";
        public const string SPECIALSTATUS = "SPECIAL-STATUS";
        public const string EXISTING = "EXISTING";
        public const string DOTTED_DIMENSIONED = "DOTTED-DIMENSIONED";
        /// <summary>
        /// The value is "BOLT-NOT-ON-MATERIAL-LIST", which is not spelled like the constant name.
        /// </summary>
        public const string BOLTCONTINUATION = "BOLT-NOT-ON-MATERIAL-LIST";
        public const string CONTINUATION = "CONTINUATION";

        // valve definitions
        public static readonly string[] ValveNames = {
                PCFDefinitions.VALVE ,
                PCFDefinitions.VALVE_3WAY ,
                PCFDefinitions.VALVE_4WAY ,
                PCFDefinitions.VALVE_ANGLE ,
                PCFDefinitions.VALVE_MULTIWAY ,
                PCFDefinitions.INSTRUMENT_3WAY ,
                PCFDefinitions.INSTRUMENT_4WAY ,
                PCFDefinitions.INSTRUMENT_ANGLE ,
                PCFDefinitions.MISC_COMPONENT_ANGLE
        };
        // end connections definitions
        public static readonly string[] EndConnectionNames = {
                END_POSITION_NULL,
                END_CONNECTION_PIPELINE,
                END_CONNECTION_EQUIPMENT,
                END_POSITION_OPEN,
                END_POSITION_CLOSED,
                END_POSITION_VENT,
                END_POSITION_DRAIN
        };
        // Branch points names
        public static readonly string[] BRANCH_POINTS = { BRANCH1_POINT, BRANCH2_POINT };

        // end type codes
        public static readonly string[,] EndTypeMappings = new string[,]
        {    
            {"BW", "BV"},
            {"WW", "PPL"},
            {"GL", "PSW"},
            {"SC", "THDM"},
            {"SC", "THDF"},
            {"CL", "GRV"}
        };
    }
}
