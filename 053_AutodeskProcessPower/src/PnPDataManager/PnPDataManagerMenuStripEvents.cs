using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPDataManager
{
    /// <summary>
    /// Provide a chance for application to populate the context menu strip.
    /// </summary>
    public delegate void PnPDMMenuStripEventHandler(object sender, PnPDMMenuStripEventArgs args);

    /// <summary>
    /// Provide a chance for application to handle menu item click event corresponding to a 
    /// context menu strip.
    /// </summary>
    public delegate void PnPDMMenuStripItemEventHandler(object sender, PnPDMMenuStripEventArgs args);
}
