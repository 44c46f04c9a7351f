/*
 * A string-keyed dictionary of CategoryInfo values. The constructor is private, so instances can
 * only be made inside the class, and the static s_Primitives field starts out null.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.Windows.ToolPalette;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Internal.Dispatch;
using Autodesk.ProcessPower.PnP3dCommunication;

namespace Autodesk.ProcessPower.PnP3dEquipment
{
    public class EquipmentPrimitives : Dictionary<string, CategoryInfo>
    {
        static private EquipmentPrimitives s_Primitives = null;
        private EquipmentPrimitives() { }
    }
}
