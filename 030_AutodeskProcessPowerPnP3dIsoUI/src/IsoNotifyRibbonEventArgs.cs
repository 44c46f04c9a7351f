/*
 * Declares the handler signature for events that carry IsoDrawAreaEventArgs.
 */
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.P3dIsoDataExtraction;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public delegate void IsoNotifyRibbonEventHandler(object sender, IsoDrawAreaEventArgs args);

    

}
