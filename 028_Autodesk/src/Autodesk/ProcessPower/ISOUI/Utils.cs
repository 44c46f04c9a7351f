// AutoCAD objects
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Interop.Common;

// PnP related
using Autodesk.ProcessPower.ConnectionGraph;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.Specification;
using Autodesk.ProcessPower.PnP3dPipeData;

namespace Autodesk.ProcessPower.ISOUI
{
    /// <summary>
    /// Declares an empty public class with no fields or methods, so it holds no state, and none of
    /// the namespaces imported above are used here.
    /// </summary>
    public class Utils
    {
    }
}
