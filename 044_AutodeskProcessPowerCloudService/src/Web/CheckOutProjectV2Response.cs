/*
 * Read-only holder for the check-out info from CheckOutProjectV2Request, fixed at construction.
 */
using Autodesk.ProcessPower.P360.Data;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class CheckOutProjectV2Response : P360Response
    {
        CheckOutProjectItemsInfo m_chkoutinfo;

        internal CheckOutProjectV2Response(CheckOutProjectItemsInfo chkoutinfo)
        {
            m_chkoutinfo = chkoutinfo;
        }
        /// <summary>
        /// The override releases nothing, and the held info is left as it is.
        /// </summary>
        public override void Dispose()
        {
        }

        public CheckOutProjectItemsInfo CheckOutInfo
        { get { return m_chkoutinfo; } }
    }
}
