/*
 * A file name and URN pair; Urn starts empty, FileName starts null.
 */
namespace Autodesk.Plant.Common.Entities.Iso
{
    public class IsoStyleFile
    {
        public string FileName { get; set; }
        public string Urn { get; set; } = string.Empty;
    }
}
