namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    /// <summary>The spec's parts by size: the sizes it offers and its parts of one size (sizes compare across units).</summary>
    public partial class PipePartSpecification
    {
        /// <summary>The distinct sizes of the spec's parts, smallest first.</summary>
        public NominalDiameter[] GetNominalSizes()
        {
            return DistinctSizes(SelectParts(EngineeringItemsTable, null));
        }

        /// <summary>The distinct sizes of one family of a part type, smallest first.</summary>
        public NominalDiameter[] GetPartTypePartFamilyIDNominalSizes(string partType, string partFamilyId)
        {
            return DistinctSizes(SelectPartsByFamilyGuid(partType, partFamilyId));
        }

        public PartQueryResults SelectParts(string partType, NominalDiameter size)
        {
            return new PartQueryResults(SelectParts(partType, null).Where(part => part.NominalDiameter.CompareTo(size) == 0).ToArray());
        }

        /// <summary>The parts of the size whose end type (the part's EndType, else one of its ports') is endType.</summary>
        public PartQueryResults SelectParts(string partType, NominalDiameter size, string endType)
        {
            return new PartQueryResults(SelectParts(partType, size).Where(part => HasEndType(part, endType)).ToArray());
        }

        private static NominalDiameter[] DistinctSizes(IEnumerable<Part> parts)
        {
            List<NominalDiameter> sizes = new List<NominalDiameter>();
            foreach (Part part in parts)
            {
                NominalDiameter nd = part.NominalDiameter;
                if (!nd.IsNull && !sizes.Any(s => s.CompareTo(nd) == 0))
                    sizes.Add(nd);
            }
            sizes.Sort((a, b) => a.CompareTo(b));
            return sizes.ToArray();
        }

        private static bool HasEndType(Part part, string endType)
        {
            if (part.PropertyNames.Contains("EndType"))
                return string.Equals(Convert.ToString(part["EndType"]), endType, StringComparison.OrdinalIgnoreCase);
            return part.Ports.Any(port => string.Equals(port.EndCondition, endType, StringComparison.OrdinalIgnoreCase));
        }
    }
}
