using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PlantInstance;
using RepositoryPart = Autodesk.ProcessPower.PartsRepository.Part;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    /// <summary>
    /// The current project's specs (the piping part's Spec Sheets), each opened once while the manager lives: whether a spec
    /// has a part type, and its parts of a type and size as <see cref="SpecPart"/>s.
    /// </summary>
    public partial class SpecManager : IDisposable
    {
        private readonly Dictionary<string, PipePartSpecification> m_specs = new Dictionary<string, PipePartSpecification>(StringComparer.OrdinalIgnoreCase);

        public static SpecManager GetSpecManager()
        {
            return new SpecManager();
        }

        /// <summary>Whether the spec exists and has the part type (or a type derived from it).</summary>
        public bool HasType(string specName, string partType)
        {
            PipePartSpecification spec = Open(specName);
            return spec != null && spec.PartTypeExists(partType);
        }

        /// <summary>The spec's parts of the type whose size is nd (sizes compare across units).</summary>
        public SpecPartReader SelectParts(string specName, string partType, NominalDiameter nd)
        {
            PipePartSpecification spec = Open(specName);
            if (spec == null || !spec.PartTypeExists(partType))
                return new SpecPartReader(new SpecPart[0]);
            return new SpecPartReader(spec.SelectParts(partType, nd).Select(part => ToSpecPart(specName, part)).ToList());
        }

        /// <summary>A spec part of the repository's part: its type, size, properties and ports (by PortName).</summary>
        public static SpecPart ToSpecPart(string specName, RepositoryPart part)
        {
            SpecPart specPart = new SpecPart();
            specPart.Spec = specName;
            specPart.Type = part.PartType;
            specPart.NominalDiameter = part.NominalDiameter;
            foreach (string name in part.PropertyNames)
                specPart.SetPropValue(name, part[name]);
            specPart.Name = Convert.ToString(specPart.PropValue("PartSizeLongDesc") ?? specPart.PropValue("PartFamilyLongDesc"));
            foreach (PartsRepository.Port port in part.Ports)
            {
                SpecPort specPort = new SpecPort(Convert.ToString(port["PortName"]), port.EndCondition, port.NominalDiameter);
                foreach (string name in port.PropertyNames)
                    specPort.SetPropValue(name, port[name]);
                specPart.AddPort(specPort);
            }
            return specPart;
        }

        /// <summary>The project's spec of the name, opened once and kept; null when the project has no such spec.</summary>
        public PartsRepository.PartsRepository GetRepository(string specName) => Open(specName);

        private PipePartSpecification Open(string specName)
        {
            PipePartSpecification spec;
            if (m_specs.TryGetValue(specName, out spec))
                return spec;
            PipingProject piping = PlantApplication.CurrentProject == null ? null : PlantApplication.CurrentProject.ProjectParts["Piping"] as PipingProject;
            spec = piping != null && piping.SpecExists(specName) ? PipePartSpecification.OpenSpecification(piping.GetSpecFileName(specName)) : null;
            m_specs[specName] = spec;
            return spec;
        }

        public void Dispose()
        {
            foreach (PipePartSpecification spec in m_specs.Values)
            {
                if (spec != null)
                    spec.Close();
            }
            m_specs.Clear();
        }
    }

    /// <summary>Spec parts read one by one: Next moves to the next (false at the end), Current is the one reached.</summary>
    public class SpecPartReader : IDisposable
    {
        private readonly IList<SpecPart> m_parts;
        private int m_index = -1;

        public SpecPartReader(IList<SpecPart> parts)
        {
            m_parts = parts;
        }

        public bool Next()
        {
            return ++m_index < m_parts.Count;
        }

        public SpecPart Current
        {
            get { return m_index >= 0 && m_index < m_parts.Count ? m_parts[m_index] : null; }
        }

        public void Dispose()
        {
            m_index = m_parts.Count;
        }
    }
}
