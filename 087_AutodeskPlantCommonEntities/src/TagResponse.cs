/*
 * Holds a single flag, IsUnique, which is false unless set.
 */
namespace Autodesk.Plant.Common.Entities
{
    public class TagResponse
    {
        public bool IsUnique { get; set; }
    }
}
