/*
 * Declares a ribbon item type with only an empty parameterless constructor, so everything an
 * instance does or stores comes from the RibbonItem base class and nothing is added here.
 */
using System.Windows;
using Autodesk.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dOrthoUtils;
using Util = Autodesk.ProcessPower.Ortho.Util;
using Builder = Autodesk.ProcessPower.Ortho.GeomBuilder;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PlantInstance;
using Proj = Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager;



namespace MisaVia.PnP3dWorkspace
{
    public class OrthoOffsetRotationTextBox : RibbonItem
    {
        public OrthoOffsetRotationTextBox() { }

    }
}
