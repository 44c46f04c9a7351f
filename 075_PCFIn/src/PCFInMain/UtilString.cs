/*
 * Groups string constants for field names in two schemes: DataScheme holds property names such as
 * Number, Tag and the tracing and insulation specs, while PCFScheme holds upper-case hyphenated
 * keys for tracing and insulation specs.
 */
namespace PCFInMain
{
    internal static class UtilString
    {
        public static class DataScheme
        {
            public const string NUMBER = "Number";
            public const string TAG = "Tag";
            public const string TRACING_SPEC = "TracingSpec";
            public const string INSULATION_SPEC = "InsulationSpec";
        }

        public static class PCFScheme
        {
            public const string TRACING_SPEC = "TRACING-SPEC";
            public const string INSULATION_SPEC = "INSULATION-SPEC ";
        }
    }
}
