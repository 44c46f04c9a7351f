/*
 * Declares PartUtils as an empty public class with no fields or methods, so nothing here reads or
 * changes drawing, part or spec data.
 */
using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using ArxPipeNetwork = Autodesk.ProcessPower.PnP3dPipe.PipeNetwork;


using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dSpecEditor;
using Autodesk.ProcessPower.ConnectionGraph;

namespace Autodesk.ProcessPower.PnP3dPipeUIUtils
{
    public class PartUtils
    {
    }
}
