/*
 * Typed access to the part's strings: each property looks its key up through one shared
 * ResourceManager over the assembly's embedded PnIDDataGrid.Properties.Resources.
 */
namespace PnIDDataGrid.Properties
{
    /// <summary>The part's strings (Properties/Resources.resx).</summary>
    internal class Resources
    {
        /// <summary>
        /// Created once with the class; no culture is passed to GetString, so lookups follow the
        /// current UI culture.
        /// </summary>
        static readonly global::System.Resources.ResourceManager s_rm =
            new global::System.Resources.ResourceManager("PnIDDataGrid.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Each access reads the string again; a key absent from the resources yields null.
        /// </summary>
        internal static string IDS_ANNOTATE_ENTITY_NOT_EXIST_WARNING => s_rm.GetString("IDS_ANNOTATE_ENTITY_NOT_EXIST_WARNING");
        internal static string IDS_TITLE_ERROR => s_rm.GetString("IDS_TITLE_ERROR");
        internal static string IDS_SelectAnnotationLocation_Text => s_rm.GetString("IDS_SelectAnnotationLocation_Text");
        internal static string IDS_IDConflict_Text => s_rm.GetString("IDS_IDConflict_Text");
        internal static string IDS_IDConflict_Title => s_rm.GetString("IDS_IDConflict_Title");
        internal static string IDS_TagValueNotAcceptForFormat_Text => s_rm.GetString("IDS_TagValueNotAcceptForFormat_Text");
        internal static string IDS_TagValueNotAcceptForProperty_Text => s_rm.GetString("IDS_TagValueNotAcceptForProperty_Text");
    }
}
