/*
 * Shared string constants for project comparison (category names, item status labels, weld and
 * pipe setting names, and sharing states), plus an interface for objects told about acceptance
 * changes by index.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Strings that needs to be used multiple times throughout this application
    /// </summary>
    public static class ConstStrings
    {
        public const string CategoryProject = "Project";
        public const string CategoryPnId = "PnId";
        public const string CategoryPiping = "Piping";
        public const string CategoryIso = "Iso";
        public const string CategoryOrtho = "Ortho";
        public const string CategoryMisc = "Misc";
        public const string CategoryReports = "Reports";
        public const string CategorySpecs = "Specs";

        /// <summary>
        /// Status labels are compared by value. Because they are const, their values are compiled
        /// into every assembly that uses them, so changing one needs those assemblies rebuilt.
        /// </summary>
        public const string Missing = "Missing";
        public const string Modified = "Modified";
        public const string Unchanged = "Unchanged";
        public const string MissingSource = "MissingSource";
        public const string Incompatible = "Incompatible";

        public const string USEWELDGAPS = "USEWELDGAPS";
        public const string WELDGAPSIZE = "WELDGAPSIZE";
        public const string WELDDIAMETER = "WELDDIAMETER";
        public const string MINPIPELENGTH = "MINPIPELENGTH";
        public const string WAFERBOLTROUNDING = "WAFERBOLTROUNDING";

        /// <summary>
        /// Sharing states, kept here as constants so the same spelling is used everywhere.
        /// </summary>
        public const string Shared = "Shared";
        public const string Unshared = "Unshared";
    }

    /// <summary>
    /// Implementers store an index in NotifyIdx, and AcceptionChanged receives an index of the same
    /// kind.
    /// </summary>
    public interface INotifyAcceptionChanged
    {
        int NotifyIdx { get; set; }
        void AcceptionChanged(int notifyIdx);
    }
}
