namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>
    /// Indicates the standards that are supported by P&ID.  P&ID standard can be
    /// set per setting set.
    /// </summary>
    public enum PnidStandard
    {
        /// <summary>
        /// Unknown - Used internally as a default indicator
        /// </summary>
        eUnknown = -1,

        /// <summary>
        /// PIP Imperial drawings
        /// </summary>
        ePIP_Imperial=1,

        /// <summary>
        /// ISA Imperial drawings
        /// </summary>
        eISA_Imperial=2,

        /// <summary>
        /// ISO Metric drawings
        /// </summary>
        eISO_Metric=3,

        /// <summary>
        /// DIN Metric drawings
        /// </summary>
        eDIN_Metric=4,

        /// <summary>
        /// PIP Metric drawings
        /// </summary>
        ePIP_Metric=5,

        /// <summary>
        /// JIS Metric drawings
        /// </summary>
        eJIS_Metric=6,        

        // Other names 006 reads for the same standards.
        Undefined = eUnknown,
        ISA = eISA_Imperial,
        Iso = eISO_Metric,
        Jis = eJIS_Metric,
        PnidStandard_PIP = ePIP_Imperial,
        PnidStandard_ISA = eISA_Imperial,
        PnidStandard_ISO = eISO_Metric,
        PnidStandard_DIN = eDIN_Metric,
        PnidStandard_JIS = eJIS_Metric,
        // Standards 006 reads that a project here never has (PnidStandard returns only the six above).
        PnId = 100, UScs, CNS,
        pds_BS_7_Imperial, pds_BS_7_Metric, pds_ISO_7_Imperial, pds_ISO_7_Metric, pds_BS_JIS_Metric, pds_ISO_JIS_Metric,
        // the names 015's 2011 migration reads (its metric standards)
        GB, KS,
        JIS = eJIS_Metric,
        // the names the project manager's palette choice (015) reads; Proprietary: a standard of the project's own
        PIP = ePIP_Imperial,
        ISO = eISO_Metric,
        DIN = eDIN_Metric,
        Proprietary = 200,
    }
}
