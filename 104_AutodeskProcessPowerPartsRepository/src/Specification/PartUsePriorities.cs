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

        internal PartUsePriorities(PipePartSpecification spec)
        {
            m_spec = spec;
        }

        /// <summary>The families' order of use set for a class's sizes (the first family is the one used).</summary>
        public PartUsePriorityCollection PartUsePriorites { get; } = new PartUsePriorityCollection();

        /// <summary>Makes the family the one used for the class's size (first in its order of use).</summary>
        public void SetPreferred(string className, NominalDiameter size, string partFamilyId)
        {
            if (!PartUsePriorites.Contains(className, size))
                PartUsePriorites.Add(new PartTypeUsePriority(className, size));
            System.Collections.ArrayList order = PartUsePriorites[className, size].PartFamilyUseOrder;
            foreach (SpecPartReference same in order.Cast<SpecPartReference>().Where(r => string.Equals(r.PartFamilyId, partFamilyId, StringComparison.OrdinalIgnoreCase)).ToList())
                order.Remove(same);
            Part part = m_spec.SelectPartsByFamilyGuid(className, partFamilyId).FirstOrDefault();
            object name = part != null && part.PropertyNames.Contains("PartFamilyLongDesc") ? part["PartFamilyLongDesc"] : null;
            order.Insert(0, new SpecPartReference(className, Convert.ToString(name), partFamilyId));
        }

        public bool IsResolved(string className, NominalDiameter size)
        {
            return PartUsePriorites.Contains(className, size) && PartUsePriorites[className, size].PartFamilyUseOrder.Count > 0;
        }

        /// <summary>
        /// The sizes of the class's parts that more than one family offers, each with those families; with
        /// unresolvedOnly, only the sizes no preferred family is set for. With includeSingleFamilies every size
        /// is listed, a conflict or not.
        /// </summary>
        /// <summary>FindSizeConflicts for one size only.</summary>
        public Dictionary<NominalDiameter, LinkedList<SpecPartReference>> FindSizeConflicts(string className, NominalDiameter size, bool unresolvedOnly, bool includeSingleFamilies)
        {
            return FindSizeConflicts(className, unresolvedOnly, includeSingleFamilies).Where(pair => pair.Key.CompareTo(size) == 0)
                .ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        public Dictionary<NominalDiameter, LinkedList<SpecPartReference>> FindSizeConflicts(string className, bool unresolvedOnly, bool includeSingleFamilies)
        {
            Dictionary<NominalDiameter, LinkedList<SpecPartReference>> conflicts = new Dictionary<NominalDiameter, LinkedList<SpecPartReference>>();
            IEnumerable<Part> parts = m_spec.SelectParts(className, null).Where(part => part.PartType == className && !part.NominalDiameter.IsNull);
            foreach (IGrouping<string, Part> size in parts.GroupBy(part => part.NominalDiameter.ToDisplayString()))
            {
                NominalDiameter nd = size.First().NominalDiameter;
                LinkedList<SpecPartReference> families = new LinkedList<SpecPartReference>();
                foreach (Part part in size.GroupBy(part => part.PartFamilyID, StringComparer.OrdinalIgnoreCase).Select(g => g.First()))
                    families.AddLast(new SpecPartReference(part.PartType, Convert.ToString(part.PropertyNames.Contains("PartFamilyLongDesc") ? part["PartFamilyLongDesc"] : null), part.PartFamilyID));
                if (families.Count < 2 && !includeSingleFamilies)
                    continue;
                if (unresolvedOnly && IsResolved(className, nd))
                    continue;
                conflicts.Add(nd, families);
            }
            return conflicts;
        }

    }

    /// <summary>The order in which a class's families are used for one size.</summary>
    public class PartTypeUsePriority
    {
        public PartTypeUsePriority(string partType, NominalDiameter size)
        {
            PartType = partType;
            NominalDiameter = size;
        }

        public string PartType { get; private set; }
        public NominalDiameter NominalDiameter { get; private set; }
        public System.Collections.ArrayList PartFamilyUseOrder { get; set; } = new System.Collections.ArrayList();

        /// <summary>Whether the user settled the order for this size (the spec editor's priority dialog sets it).</summary>
        public bool IsResolved { get; set; }
    }

    /// <summary>The use priorities of a spec, one per class and size (sizes compare as shown, classes without case).</summary>
    public class PartUsePriorityCollection : IEnumerable<PartTypeUsePriority>
    {
        private readonly List<PartTypeUsePriority> m_items = new List<PartTypeUsePriority>();

        public bool Contains(string partType, NominalDiameter size)
        {
            return Find(partType, size) != null;
        }

        public PartTypeUsePriority this[string partType, NominalDiameter size]
        {
            get { return Find(partType, size); }
            set
            {
                m_items.Remove(Find(partType, size));
                m_items.Add(value);
            }
        }

        public void Add(PartTypeUsePriority priority)
        {
            m_items.Add(priority);
        }

        public IEnumerator<PartTypeUsePriority> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private PartTypeUsePriority Find(string partType, NominalDiameter size)
        {
            return m_items.FirstOrDefault(p => string.Equals(p.PartType, partType, StringComparison.OrdinalIgnoreCase)
                && p.NominalDiameter.ToDisplayString() == size.ToDisplayString());
        }
    }
}
