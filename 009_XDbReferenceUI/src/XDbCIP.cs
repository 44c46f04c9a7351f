using Autodesk.ProcessPower.ProjectManager;

namespace XDbReferenceUI
{
    /// <summary>
    /// helper class to log CIP messsages for XDb usage
    /// </summary>
    public class XDbCIP
    {
        /// <summary>
        /// create a CIP wat point for XDb
        /// </summary>
        public static PnPCIPWayPoint CreateWayPoint(string opType)
        {
            // define a cip logging for this command
            PnPCIPWayPoint wayPoint = new PnPCIPWayPoint(PnPCIPWayPoint.s_XDB + ".LEGACY", opType, false/*bRaw*/);
            // Way points go under the XDB category with ".LEGACY" added. The false argument is
            // passed as bRaw.
            return wayPoint;
        }

        /// <summary>
        /// log selected XDb option
        /// </summary>
        public static void LogSelectedXDBOption(string option)
        {
            // Any logging failure is swallowed so recording usage never breaks the calling UI
            // action.
            try
            {
                PnPCIPWayPoint wp = CreateWayPoint(XDbCIP.OP_SELECTOPTION);
                if (wp != null)
                {
                    wp.AddAttribute(XDbCIP.State_OPTION, XDbCIP.Attribute_SELECTED, option);
                }
                wp.LogCIP();
            }
            catch
            {
            }
        }

        #region constants
        /// <summary>
        /// Operation, state and attribute keys used to build the way point in LogSelectedXDBOption.
        /// </summary>
        public const string OP_SELECTOPTION = "SELECTOPTION";

        public const string State_OPTION = "OPTION";

        public const string Attribute_SELECTED = "SELECTED";
        #endregion
    }
}
