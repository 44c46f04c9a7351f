using System.Collections.Specialized;
using Autodesk.ProcessPower.PartsRepository.Specification;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    public partial class SpecManager
    {
        /// <summary>
        /// The end conditions of the spec's parts of the type that pass the filter, by port name (each listed once):
        /// false when the spec lacks the type or no such part has a port.
        /// </summary>
        public bool GetEndConditionsForPart(string specName, string partType, string filter, Dictionary<string, StringCollection> ends)
        {
            PipePartSpecification spec = Open(specName);
            if (spec == null || !spec.PartTypeExists(partType))
                return false;
            using (PartsRepository.PartQueryResults parts = spec.SelectParts(partType, filter ?? string.Empty))
            {
                foreach (PartsRepository.Part part in parts)
                {
                    foreach (PartsRepository.Port port in part.Ports)
                    {
                        string portName = Convert.ToString(port["PortName"]);
                        StringCollection conditions;
                        if (!ends.TryGetValue(portName, out conditions))
                            ends[portName] = conditions = new StringCollection();
                        if (!string.IsNullOrEmpty(port.EndCondition) && !conditions.Contains(port.EndCondition))
                            conditions.Add(port.EndCondition);
                    }
                }
            }
            return ends.Count > 0;
        }
    }
}
