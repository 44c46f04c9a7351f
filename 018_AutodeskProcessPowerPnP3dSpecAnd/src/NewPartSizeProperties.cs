using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// The sizes a new part family is created in: from one nominal size to another in one unit family, taken from the
    /// sizes the catalog's nominal diameter map lists (both ends included).
    /// </summary>
    public class NewPartSizeRange
    {
        public NewPartSizeRange(Units unit, NominalDiameter from, NominalDiameter to)
        {
            Unit = unit;
            From = from;
            To = to;
        }

        public Units Unit { get; private set; }
        public NominalDiameter From { get; private set; }
        public NominalDiameter To { get; private set; }

        public List<NominalDiameter> Sizes(NominalDiameterMap map)
        {
            string units = Unit == Units.Metric ? NominalDiameter.Metric : NominalDiameter.Imperial;
            List<NominalDiameter> sizes = new List<NominalDiameter>();
            foreach (NominalDiameterMapEntry entry in map ?? NominalDiameterMap.DefaultMap)
            {
                if (entry.ND.Units == units && entry.ND.Value > 0 && entry.ND.Value >= From.Value && entry.ND.Value <= To.Value)
                    sizes.Add(entry.ND);
            }
            return sizes;
        }
    }

    /// <summary>
    /// The property values a new part family is created with (class, category, end type, short description ...), by
    /// property name without case, and its size range. A missing value reads as null.
    /// </summary>
    public abstract class NewPartSizePropertiesCollection
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string name]
        {
            get { return m_values.TryGetValue(name, out object value) ? value : null; }
            set { m_values[name] = value; }
        }

        public void Update(string name, object value)
        {
            m_values[name] = value;
        }

        public NewPartSizeRange SizeRange { get; set; }

        public NominalDiameterMap SizeMap { get; set; }

        public int PortCount { get; set; }

        public bool IsActuator
        {
            get { return string.Equals(this[HelperUtils.PnPClassName] as string, HelperUtils.ValveActuator, StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsBoltSet
        {
            get { return string.Equals(this[HelperUtils.PnPClassName] as string, HelperUtils.BoltSet, StringComparison.OrdinalIgnoreCase); }
        }

        public IEnumerable<NominalDiameter> SizeItems()
        {
            return SizeRange == null ? new List<NominalDiameter>() : SizeRange.Sizes(SizeMap);
        }
    }

    /// <summary>A new part family drawn by a parametric script (its script name and the definition of its parameters).</summary>
    public class Plant3DParametricPropertiesCollection : NewPartSizePropertiesCollection
    {
        public string P3dParametricScript { get; set; }
        public string P3dGeometryParamDefinition { get; set; }
    }

    /// <summary>A new part family drawn from blocks (block-based content).</summary>
    public class CustomGeometryPropertiesCollection : NewPartSizePropertiesCollection
    {
    }
}
