/*
 * Defines four operation kinds: none, convert, move and copy.
 */
namespace PnPSQLServerConverter {

    public enum OperateType
    {
        eNone,
        eConvert,
        eMove,
        eCopy
    }
}
