/*
 * Defines an interface whose implementers expose a get-only ItemInfo property.
 */
namespace Autodesk.ProcessPower.CloudService
{
    public interface CloudDocItem
    {
        Autodesk.ProcessPower.P360.Data.ProjectItemInfo ItemInfo
        {
            get;
        }
    }
}
