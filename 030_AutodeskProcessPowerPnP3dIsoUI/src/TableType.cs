/*
 * Lists six table kinds and None, with implicit values from BOM as 0 to None as 6.
 */
namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public enum TableType
    {
        BOM,
        CutPiece,
        Weld,
        Spool,
        ShopBOM,
        FieldBOM,
        None
    }
}
