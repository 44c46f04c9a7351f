/*
 * Levels ascend numerically from eLevel1 (-1000) to eLevel9 (400), and eLevel5 is zero.
 */
namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    internal enum OPCDataRowPriority
    {
        eLevel1 = -1000,
        eLevel2 = -900,
        eLevel3 = -800,
        eLevel4 = -700,
        eLevel5 = 0,
        eLevel6 = 100,
        eLevel7 = 200,
        eLevel8 = 300,
        eLevel9 = 400,
    }
}
