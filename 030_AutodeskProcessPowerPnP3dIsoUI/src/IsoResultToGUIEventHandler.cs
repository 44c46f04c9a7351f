/*
 * Declares the handler signature for events that carry IsoResultToGUIEventArgs.
 */
using Autodesk.ProcessPower.P3dIsoDataExtraction;


namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public delegate void IsoResultToGUIEventHandler(object sender, IsoResultToGUIEventArgs args);
}
