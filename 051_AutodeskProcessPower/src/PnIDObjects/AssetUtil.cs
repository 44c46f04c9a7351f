/*
 * Tests whether a native object id refers to an asset by checking its runtime class against the
 * asset class fetched from native code; the id pointer is dereferenced.
 */
using System.Security.Permissions;
using Autodesk.ProcessPower.Exceptions;
using Autodesk.AutoCAD.DatabaseServices;
using msclr.interop;

namespace Autodesk.ProcessPower.PnIDObjects
{
    public partial class AssetUtil
    {
        public unsafe static bool IsAsset(AcDbObjectId* assetId)
        {
            unsafe
            {
                AcRxClass* pClass = Assetmgd_unManaged.getAssetClass();
                return assetId->isKindOf(pClass);
            }
        }
    }
}
