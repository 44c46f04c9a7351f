namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    /// <summary>How a spec offers a part: available, or the preferred one where several fit.</summary>
    public enum SpecPartUseWay
    {
        eAvailableInSpec,
        ePreferredUse,
    }

    /// <summary>A spec part family, by type, family id and family name.</summary>
    public class SpecPartReference
    {
        public SpecPartReference(string partType, string partFamilyName, string partFamilyId)
        {
            PartType = partType;
            PartFamilyId = partFamilyId;
            PartFamilyName = partFamilyName;
        }

        public string PartType { get; private set; }
        public string PartFamilyId { get; private set; }
        public string PartFamilyName { get; private set; }
    }

    /// <summary>A part of a spec's package (a content kept beside the spec's parts, saved with the spec).</summary>
    public partial interface SpecificationPackagePart
    {
    }
}
