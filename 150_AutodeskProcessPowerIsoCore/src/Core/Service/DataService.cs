using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Core.Service
{
    /// <summary>
    /// Data shared by the readers of one PCF.
    /// </summary>
    public partial class DataService
    {
        /// <summary>
        /// Stub-in branches tapped onto a run: the branch component's id and the tap point on the
        /// run (its TAP-CO-ORDS). Cleared for each PCF read.
        /// </summary>
        public static readonly Dictionary<long, Point3d> _dictTapConnectionInfo = new Dictionary<long, Point3d>();
    }
}
