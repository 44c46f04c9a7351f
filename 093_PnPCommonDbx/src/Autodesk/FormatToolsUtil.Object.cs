using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    public partial class FormatToolsUtil
    {
        /// <summary>The fields of the value split by the format, for the drawing object (its row in the project's data).</summary>
        public FormatField[] TokenizeValueAgainstFormatString(string format, string value, ObjectId objectId, bool bMatchCase)
        {
            DataLinksManager dlm = DataLinks;
            return TokenizeValueAgainstFormatString(format, value, bMatchCase, dlm == null ? -1 : dlm.FindAcPpRowId(objectId), dlm);
        }
    }
}
