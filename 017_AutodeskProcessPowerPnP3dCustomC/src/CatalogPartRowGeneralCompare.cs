/*
 * Orders catalog part rows by compare key, using case-insensitive ordinal rules, and uses
 * size-expression order only when the keys tie.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class CatalogPartRowGeneralCompare : IComparer<CatalogPartRowCmpObject>
    {
        public int Compare(CatalogPartRowCmpObject x, CatalogPartRowCmpObject y)
        {
            int compareNameResult = string.Compare(x.CompareKey, y.CompareKey, System.StringComparison.OrdinalIgnoreCase);
            // Only a tie on the key reaches the size comparison.
            if (compareNameResult == 0)
                return HelperUtils.SizeExpressionCompare(x.Size, y.Size);
            else
                return compareNameResult;
        }
    }

}
