/*
 * Read-only holder for the check-out info parsed by CheckOutProjectItemsV2Request, set once
 * through an internal constructor.
 */
using Autodesk.ProcessPower.P360.Data;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class CheckOutProjectItemsV2Response : P360Response
    {
        CheckOutProjectItemsInfo m_chkinf;
        internal CheckOutProjectItemsV2Response(CheckOutProjectItemsInfo chkinfo)
        {
            m_chkinf = chkinfo;
        }

        public CheckOutProjectItemsInfo CheckOutInfo
        { get { return m_chkinf; } }
    }
}
