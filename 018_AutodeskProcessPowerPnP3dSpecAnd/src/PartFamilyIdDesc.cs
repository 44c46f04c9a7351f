using System.Data;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// A part family (or, with a size record id, one of its sizes) picked in a view: its id, long description and
    /// part type; IsGroup tells a family from a size.
    /// </summary>
    public class PartFamilyIdDesc
    {
        public PartFamilyIdDesc(string familyId, string longDescription, string partType)
        {
            FamilyId = familyId;
            LongDescription = longDescription;
            PartType = partType;
            IsGroup = true;
        }

        public string FamilyId { get; set; }
        public string LongDescription { get; set; }
        public string PartType { get; set; }
        public bool IsGroup { get; set; }
        public string SizeRecordId { get; set; }
    }

    /// <summary>A part family read for the Excel import compare: its type, id, short description and its rows.</summary>
    public class PartFamilyInfoHelper
    {
        public PartFamilyInfoHelper(string partType, string partFamilyId, string shortDescription)
        {
            PartType = partType;
            PartFamilyId = partFamilyId;
            PartFamilyShortDescription = shortDescription;
        }

        public string PartType { get; private set; }
        public string PartFamilyId { get; private set; }
        public string PartFamilyShortDescription { get; set; }
        public DataTable PartFamilyDataTable { get; set; }
    }
}
