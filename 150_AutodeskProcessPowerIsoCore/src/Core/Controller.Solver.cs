using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core.Service;

namespace Autodesk.ProcessPower.Iso.Core
{
    public partial class Controller
    {
        /// <summary>
        /// The data lists' running state shared by the models of one run (the last index of each list).
        /// </summary>
        public DataService Data { get; } = new DataService();

        /// <summary>
        /// Set to stop a run: the writers stop before writing the next model.
        /// </summary>
        public bool IsInterrupted { get; set; }

        /// <summary>
        /// The tolerance geometry comparisons of the layout take.
        /// </summary>
        public Tolerance PlatformTolerance => Tolerance.Global;
    }
}
