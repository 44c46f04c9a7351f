/*
 * Outcomes of a uniqueness check; TagIncomplete is zero, the default value.
 */
namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public enum UniqueStatus
    {
        TagIncomplete = 0,
        Failed = 1,
        Unique = 2,
        NotUnique = 3,
        SameRow = 4,
        NotEnforced = 5,
    }
}
