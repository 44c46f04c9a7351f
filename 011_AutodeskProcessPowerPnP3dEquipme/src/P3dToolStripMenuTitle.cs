using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using ADWin = Autodesk.AutoCAD.Windows;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    /// <summary>
    /// Represents a title item for a tool strip menu.
    /// </summary>
    /// <remarks>
    /// This menu item cannot be selected, it is intended to be used as a menu title item.
    /// </remarks>
    class P3dToolStripMenuTitle : ToolStripMenuItem
    {
        /// <summary>
        /// Gets the Can Select value of this menu item
        /// </summary>
        /// <remarks>
        /// Overrides the base type method to always return false to indicate that this menu item 
        /// cannot be selected.
        /// </remarks>
        public override bool CanSelect
        {
            get
            {
                // Returning false keeps the menu from selecting or activating this item, so it
                // serves only as a heading.
                return false;
            }
        }

        /// <summary>
        /// Initializes a new instance of a tool strip menu title item
        /// </summary>
        public P3dToolStripMenuTitle()
        {
        }
    }    
}
