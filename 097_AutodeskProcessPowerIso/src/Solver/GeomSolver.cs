/*
 * Presents a fixed chain of six sub-filters as a single filter. Init rebuilds the chain, wires the
 * first solver to this filter's Source and each later solver to the one before it, and then
 * initializes them all. Read and EndOfStream delegate to the last solver, so pulling from this
 * filter pulls each model through the whole chain. ProcessIsoModel passes models through
 * unchanged. ConfigThemeSolver runs twice, once after the spool and model split and again at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower;

namespace Autodesk.ProcessPower.Iso.Solver
{
    public class GeomSolver : IsoModelFilter
    {

        public List<IFilter<IsoModel>> Solvers
        {
            get;
            private set;
        }

        public GeomSolver(Controller controller)
            : base(controller)
        {
            Solvers = new List<IFilter<IsoModel>>();
        }

        /// <summary>
        /// The list is kept by reference, but Init clears and refills it, so any solvers supplied
        /// here are discarded.
        /// </summary>
        public GeomSolver(Controller controller, List<IFilter<IsoModel>> solvers)
            : base(controller)
        {
            if (null == solvers)
                throw new ArgumentNullException();
            Solvers = solvers;
        }

        public override void Init()
        {
            base.Init();
            // Clearing first stops repeated Init calls from stacking duplicate solvers.
            Solvers.Clear();

            Solvers.Add(new SpoolAndModelSplitSolver(Controller));
            Solvers.Add(new ConfigThemeSolver(Controller));
            Solvers.Add(new CongestionSplitSolver(Controller));
            Solvers.Add(new ModelLocationSolver(Controller));
            Solvers.Add(new SplitModelsLinkSolver(Controller));
            Solvers.Add(new ConfigThemeSolver(Controller));

            // Source has to be set before Init, because the first solver captures its current
            // value.
            if (Solvers.Count > 0)
                Solvers.First().Source = Source;

            for (int i = 1; i < Solvers.Count; i++)
                Solvers[i].Source = Solvers[i - 1];

            foreach (IFilter<IsoModel> solver in Solvers)
                solver.Init();
        }

        public override void Terminate()
        {
            // Sub-solvers are terminated before the base filter.
            foreach (IFilter<IsoModel> solver in Solvers)
                solver.Terminate();
            base.Terminate();
        }

        public override IsoModel Read()
        {
            if (null == Source)
                throw new SourceNullException();
            // This fallback is reached only if Solvers was emptied after Init.
            if (Solvers.Count == 0)
                return base.Read();
            return Solvers.Last().Read();
        }

        public override bool EndOfStream
        {
            get
            {
                if (Solvers.Count != 0)
                    return Solvers.Last().EndOfStream;
                return base.EndOfStream;
            }
        }

        //filter service implementation
        //part of implementation of ISink<IsoModel>, ISource<IsoModel>
       
        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            return isomodel;
        }


    }
}
