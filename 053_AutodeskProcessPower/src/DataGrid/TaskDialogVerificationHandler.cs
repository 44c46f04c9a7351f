/*
 * Keeps the last dialog result passed to SetResult and returns it from GetResult for any dialog
 * id; dialog ids, the verification flag and SetData's arguments are ignored.
 */
using Autodesk.Internal.Windows;

namespace Autodesk.ProcessPower.DataGrid
{
    public class TaskDialogVerificationHandler : ITaskDialogVerificationHandler
    {
        private int DlgRet;
        public int GetResult(string sDlgId)
        {
            return DlgRet;
        }


        public void SetResult(string sDlgId, bool bVerification, int nDlgRet)
        {
            DlgRet = nDlgRet;
        }

        #region ITaskDialogVerificationHandler
        public void SetData(string sDlgId, string sVerificationHandlerData, string sDlgContent)
        {
        }
        #endregion


    }
}
