using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    /// <summary>
    /// Which part family a spec uses where several of a class offer the same size. A size offered by more than
    /// one family is a conflict; setting the preferred family for it resolves it.
    /// </summary>
    public class PartUsePriorities
    {
        private readonly PipePartSpecification m_spec;
        private readonly Dictionary<string, string> m_preferred = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal PartUsePriorities(PipePartSpecification spec)
        {
            m_spec = spec;
        }

        /// <summary>Makes the family the one used for the class's size.</summary>
        public void SetPreferred(string className, NominalDiameter size, string partFamilyId)
        {
            m_preferred[Key(className, size)] = partFamilyId;
        }

        public bool IsResolved(string className, NominalDiameter size)
        {
            return m_preferred.ContainsKey(Key(className, size));
        }

        /// <summary>
        /// The sizes of the class's parts that more than one family offers, each with those families; with
        /// unresolvedOnly, only the sizes no preferred family is set for. With includeSingleFamilies every size
        /// is listed, a conflict or not.
        /// </summary>
        public IEnumerable<KeyValuePair<NominalDiameter, LinkedList<SpecPartReference>>> FindSizeConflicts(string className, bool unresolvedOnly, bool includeSingleFamilies)
        {
            List<KeyValuePair<NominalDiameter, LinkedList<SpecPartReference>>> conflicts = new List<KeyValuePair<NominalDiameter, LinkedList<SpecPartReference>>>();
            IEnumerable<Part> parts = m_spec.SelectParts(className, null).Where(part => part.PartType == className && !part.NominalDiameter.IsNull);
            foreach (IGrouping<string, Part> size in parts.GroupBy(part => part.NominalDiameter.ToDisplayString()))
            {
                NominalDiameter nd = size.First().NominalDiameter;
                LinkedList<SpecPartReference> families = new LinkedList<SpecPartReference>();
                foreach (Part part in size.GroupBy(part => part.PartFamilyID, StringComparer.OrdinalIgnoreCase).Select(g => g.First()))
                    families.AddLast(new SpecPartReference(part.PartType, part.PartFamilyID, Convert.ToString(part.PropertyNames.Contains("PartFamilyLongDesc") ? part["PartFamilyLongDesc"] : null)));
                if (families.Count < 2 && !includeSingleFamilies)
                    continue;
                if (unresolvedOnly && IsResolved(className, nd))
                    continue;
                conflicts.Add(new KeyValuePair<NominalDiameter, LinkedList<SpecPartReference>>(nd, families));
            }
            return conflicts;
        }

        private static string Key(string className, NominalDiameter size)
        {
            return className + "|" + size.ToDisplayString();
        }
    }
}
