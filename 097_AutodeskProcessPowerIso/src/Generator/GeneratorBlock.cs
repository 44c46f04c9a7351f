/*
 * Chains a fixed sequence of generator filters into one composite IsoModel filter. Init rebuilds
 * the list and links each generator's Source to the one before it, with the first reading from
 * this block's own Source. Read pulls the model through that chain by asking the last generator,
 * so each generator transforms the output of its predecessor. Source must be assigned before Init,
 * because Init copies it into the first generator at that moment. ProcessIsoModel does nothing
 * itself, since all the work happens inside the chained generators.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Generator
{
    public class GeneratorBlock : IsoModelFilter
    {
        /// <summary>
        /// Returns the list of generators, which are part of GeneratorBlock
        /// </summary>
        public List<IFilter<IsoModel>> Generators { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controller">Reference to controller</param>
        public GeneratorBlock(Controller controller) : base(controller)
        {
            Generators = new List<IFilter<IsoModel>>();
        }


        /// <summary>
        /// Constructor for GeneratorBlock
        /// </summary>
        /// <param name="controller">Reference to controller</param>
        /// <param name="generators">List of generator filters</param>
        public GeneratorBlock(Controller controller, List<IFilter<IsoModel>> generators)
            : base(controller)
        {
            if (generators == null)
            {
                throw new System.ArgumentNullException();
            }
            Generators = generators;
        }

        /// <summary>
        /// Initializes all generators in the correct order
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Clearing discards any list supplied through the second constructor, so after Init
            // the block always holds exactly the seven generators added below.
            Generators.Clear();
            #region Initialize Generators

            // The order of these additions is the processing order: each later generator receives
            // the model already changed by the earlier ones.
            Generators.Add(new AccessoriesGenerator(Controller));
            Generators.Add(new AdvancedAnnotationDimensionGenerator(Controller));
            Generators.Add(new PipeGapGenerator(Controller));
            Generators.Add(new TableGenerator(Controller));
            Generators.Add(new Autodesk.ProcessPower.Iso.Solver.ConfigThemeSolver(Controller));
            Generators.Add(new SymbolSolver(Controller));
            Generators.Add(new InsulationGenerator(Controller));

            #endregion

            if (Generators.Count > 0)
            {
                // The Source is copied here, so a Source assigned to the block after Init does not
                // reach the chain.
                Generators.First().Source = this.Source;
            }

            // Starting at index 1 links each generator to its predecessor, e.g. PipeGapGenerator
            // reads from AdvancedAnnotationDimensionGenerator.
            for (int i = 1; i < Generators.Count; i++)
            {
                Generators[i].Source = Generators[i - 1];
            }

            // Generators are initialized only after all links exist, so each one already has its
            // Source during its own Init.
            foreach (IFilter<IsoModel> gen in Generators)
            {
                gen.Init();
            }
        }

        ///<inherit-doc/>
        public override void Terminate()
        {
            foreach (IFilter<IsoModel> gen in Generators)
            {
                gen.Terminate();
            }
            // Children are terminated before the base, which is the reverse of Init, where the
            // base initializes first.
            base.Terminate();
        }

        ///<inherit-doc/>
        public override IsoModel Read()
        {
            if (Source == null)
            {
                throw new SourceNullException();
            }

            // With an empty list, for example when Init has not run after the default constructor,
            // the block reads as a plain filter.
            if (Generators.Count == 0)
            {
                return base.Read();
            }

            // Reading the last generator pulls the model back through every linked Source down to
            // the block's own Source.
            return Generators.Last().Read();
        }

        ///<inherit-doc/>
        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            return isomodel;
        }
    }
}
