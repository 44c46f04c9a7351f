/*
 * Carries a single tag string in Value, null until assigned.
 */
namespace Autodesk.Plant.Common.Entities
{
    public class TagRequest
    {
        public string Value { get; set; }
    }
}
