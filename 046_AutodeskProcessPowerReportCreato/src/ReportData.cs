/*
 * Pairs a report's DataTable with its PathVariables in one holder; only the constructor assigns
 * them, and callers can only read them.
 */
using System.Data;

namespace Autodesk.ProcessPower.ReportCreator {
    internal class ReportData {
        #region Constructor

        internal ReportData(DataTable dt, PathVariables vars) {
            DataTable = dt;
            Variables = vars;
        }

        #endregion

        #region Properties

        internal DataTable DataTable { get; private set; }
        internal PathVariables Variables { get; private set; }

        #endregion
    }
}
