/*
 * Tests whether a native object id is a line segment by comparing its runtime class with the
 * native line class; the id pointer is dereferenced.
 */
using System.Security.Permissions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Exceptions;

namespace Autodesk.ProcessPower.PnIDObjects
{
    public partial class LineUtil
    {
        public unsafe static bool IsLineSegment(AcDbObjectId* lineId)
        {
            unsafe 
            {
                AcRxClass* pClass = Linemgd_unManaged.getLineClass();
                return lineId->isKindOf(pClass);
            }
        }
    }
}
