/*
 * Plain mutable record for one external reference, holding public fields set by callers and no
 * behavior.
 */
using System.Security.Permissions;

namespace Autodesk.ProcessPower.PnIDObjects
{
    public class XrefData
    {
        /// <summary>
        /// Strings become null and flags false; the four int fields are not set here and keep their
        /// default 0.
        /// </summary>
        public XrefData()
        {
            msFileName = null;
            msFilePath = null;
            msParent = null;
            msGuid = null;
            msOwnerName = null;
            mbResolved = false;
            mbNested = false;
        }

        public string msFileName;
        public string msFilePath;
        public string msGuid;
        public string msParent;
        public bool mbResolved;
        public bool mbNested;
        public int mnOut;
        public int mnIn;
        public int mnXrefStatus;
        public int mnNodeGraphIndex;
        public string msOwnerName;
    }
}
