/*
 * Holds per-project state, whether the project uses imperial units and which measurement item is
 * current, both readable and writable through properties.
 */
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class CachedInfo
    {
        private MeasurementItem m_currentMeasurementItem;

        public MeasurementItem CurrentMeasurementItem
        {
            get { return m_currentMeasurementItem; }
            set { m_currentMeasurementItem = value; }
        }

        public bool IsImperial
        {
            get { return m_bIsImperial; }
            set { m_bIsImperial = value; }
        }

        /// <summary>
        /// The true initializer never survives construction, because the only constructor
        /// overwrites it with its argument.
        /// </summary>
        private bool m_bIsImperial = true;
        public CachedInfo(bool bIsImperialProject)
        {

            // A new instance starts with no current measurement item until a caller sets one.
            m_currentMeasurementItem = null;

            m_bIsImperial = bIsImperialProject;
        }
    }
}
