/*
 * Holds a new tag Value and its OldValue, both nullable.
 */
namespace Autodesk.Plant.Common.Entities
{
    public class UpdateTagRequest
    {
        public string? Value { get; set; }

        public string? OldValue { get; set; }
    }
}
