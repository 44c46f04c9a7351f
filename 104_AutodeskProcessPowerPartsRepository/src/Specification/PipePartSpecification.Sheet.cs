/*
 * Each getter creates its object on first read and stores it in its field, so every later read
 * returns that same instance and edits to it last as long as this spec object.
 */
namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    public partial class PipePartSpecification
    {
        private SpecSheetSettings m_specSettings;
        private SpecNotes m_notes;
        private PartUsePriorities m_partPriorities;
        private BranchTable m_branchTable;

        /// <summary>How the spec's sheet is shown (kept with the open spec, from the defaults).</summary>
        public SpecSheetSettings SpecSettings
        {
            get { return m_specSettings ?? (m_specSettings = new SpecSheetSettings()); }
        }

        public SpecNotes Notes
        {
            get { return m_notes ?? (m_notes = new SpecNotes()); }
        }

        public PartUsePriorities PartPriorities
        {
            // The priorities get this spec so SetPreferred and FindSizeConflicts can select its
            // parts.
            get { return m_partPriorities ?? (m_partPriorities = new PartUsePriorities(this)); }
        }

        public BranchTable BranchTable
        {
            get { return m_branchTable ?? (m_branchTable = new BranchTable()); }
        }
    }
}
