using System.Collections.Specialized;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.P3dUI
{
    /// <summary>The specs the current project's piping part offers and the sizes a spec's parts come in.</summary>
    public partial class UISettings
    {
        /// <summary>The piping part's spec names; empty without a project.</summary>
        public StringCollection AllSpecs()
        {
            PipingProject piping = PlantApplication.CurrentProject == null ? null : PlantApplication.CurrentProject.ProjectParts["Piping"] as PipingProject;
            return piping == null ? new StringCollection() : piping.GetSpecNames();
        }

        /// <summary>The sizes of the current spec.</summary>
        public StringCollection AllSizes()
        {
            return GetAllSizesFromSpecName(CurrentSpec);
        }

        /// <summary>The sizes (as shown) of the named spec's parts, smallest first; empty when the project lacks the spec.</summary>
        public StringCollection GetAllSizesFromSpecName(string specName)
        {
            StringCollection sizes = new StringCollection();
            PipingProject piping = PlantApplication.CurrentProject == null ? null : PlantApplication.CurrentProject.ProjectParts["Piping"] as PipingProject;
            if (piping == null || !piping.SpecExists(specName))
                return sizes;
            using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(piping.GetSpecFileName(specName)))
            {
                foreach (NominalDiameter nd in spec.GetNominalSizes())
                    sizes.Add(nd.ToDisplayString());
            }
            return sizes;
        }
    }
}
