using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.PartsList;
using Autodesk.ProcessPower.Iso.Config;


namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// Slove possible intersections among components in the model and resize the model if possible
    /// </summary>
    public class IntersectionSolver : ResizeSolver
    {
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="controller"></param>
        public IntersectionSolver(Controller controller)
            : base(controller)
        {
            // This is the only difference from ResizeSolver: intersection processing is turned on.
            ProcessIntersections = true;
        }
        #endregion
    }
}
