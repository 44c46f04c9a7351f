using System.Windows.Controls;
using System.Windows;
using Autodesk.Windows;
using Autodesk.AutoCAD.Ribbon;

namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    /// This class represents a split button that is used to change the piping structure settings.
    /// This class just changes the button width.
    /// </summary>
    public class StructureSettings : RibbonSplitButton
    {
        /// <summary>
        /// This adds only the same minimum width of 110 that ModelRepresentation uses.
        /// </summary>
        public StructureSettings()
        {
            MinWidth = 110;
        }
    }
}
