/*
 * Empty class with no members or behavior.
 */
namespace Autodesk.ProcessPower.PnIDObjects
{
    public class OPCUtils
    {
    }
}
