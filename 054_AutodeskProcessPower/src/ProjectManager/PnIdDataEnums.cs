/*
 * Declares a class-type enumeration and the delegate signature used when the current painter style
 * changes.
 */
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>
    /// eContent is set equal to eLine, so both names share one value and compare equal.
    /// </summary>
    public enum ClassType { eLine, eAsset, eClassification, eHandValve, eActuator, eContent = eLine };

    public delegate void CurrentPainterStyleChangedEventHandler(object sender, PainterStyleEventArgs args);
}
