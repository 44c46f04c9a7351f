using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// One candidate state in the split search: a model, its fitness, the split points and flags
    /// about the result.
    /// </summary>
    public class SplitModelState : ICloneable
    {
        #region Properties
        // Store the Isomodel
        public IsoModel Model;
        // The Fitness for split of Isomodel
        public double Fitness;
        // The split point against which AABB to be split  
        public List<IEnumerable<IEnumerable<Point3d>>> SplitPoints;
        // Keep the state of split 
        public bool Solved;
        // Keep the state whether split will create bad fitting
        public bool Good;
        // Keep the state whether split point will split loop, closed pipe or ejector
        public bool SplitLoops;
        // Keep the state whether the model can be split
        public bool CannotSplit;
        // Keep the state whether the model to be split has sparse section
        public bool SparseSplit;
        // Splity point debug infos
        public string[] SplitPointInfos;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// Create a new instance of SplitModelState with states initialized.
        /// </summary>
        private SplitModelState()
            : this(null, 0, false)
        {
        }

        /// <summary>
        /// Constructor
        /// Create a new instance of SplitModelState with given:
        ///     The model which is used to calculate fitness and to be split
        ///     The fitness value of current state
        ///     The solve state which indicates this state is split(true) or not(fasle)
        /// </summary>
        /// <param name="model"></param>
        /// <param name="severity"></param>
        /// <param name="solved"></param>
        public SplitModelState(IsoModel model, double severity, bool solved)
            : this(model, severity, solved, false)
        {
        }

        /// <summary>
        /// Constructor
        /// Create a new instance of SplitModelState with given:
        ///     The model which is used to calculate fitness and to be split
        ///     The fitness value of current state
        ///     The solve state which indicates this state is split(true) or not(fasle)
        ///     The good state which indicates splitting at this state will create good fitting or not
        /// </summary>
        /// <param name="model"></param>
        /// <param name="severity"></param>
        /// <param name="solved"></param>
        /// <param name="bGood"></param>
        public SplitModelState(IsoModel model, double severity, bool solved, bool bGood)
        {
            // Every flag other than Good starts false and SplitPoints starts null, so a new state
            // has not been split.
            Model = model;
            Fitness = severity;
            Solved = solved;
            Good = bGood;
            SplitPoints = null;
            SplitLoops = false;
            CannotSplit = false;
            SparseSplit = false;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The model is cloned. SplitPoints is copied into a new outer list, but the inner point
        /// sequences are the same objects as in the original, so both states share them.
        /// SplitPointInfos is not copied and stays null.
        /// </summary>
        public object Clone()
        {
            SplitModelState clone = new SplitModelState();

            clone.Model = this.Model.Clone();
            clone.Fitness = this.Fitness;
            clone.Solved = this.Solved;
            clone.Good = this.Good;
            clone.SplitLoops = this.SplitLoops;
            clone.SplitPoints = null;
            clone.CannotSplit = this.CannotSplit;
            clone.SparseSplit = this.SparseSplit;

            if (this.SplitPoints != null)
            {
                clone.SplitPoints = new List<IEnumerable<IEnumerable<Point3d>>>();
                foreach (var points in this.SplitPoints)
                {
                    clone.SplitPoints.Add(points);
                }
            }
            return clone;
        }
        #endregion
    }
}
