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
    }
}
