/*
 * Text box user control whose XAML bindings resolve to its own WatermarkText, InputText and
 * Tooltip properties, because the constructor makes the control its own DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /*
    * This is a domain independent, reusable control which can be used on any window
    */
    public partial class WatermarkTextbox : UserControl { 
        public string WatermarkText { get; set; }
        public string InputText { get; set; }
        public string Tooltip { get; set; }

        // *****************************************************************
        public WatermarkTextbox()
        {
            InitializeComponent();
            DataContext = this;
        }

        // *****************************************************************
        public void ClearInputText()
        {
            // Clears both the stored value and the visible box, so the two stay in step.
            InputText = string.Empty;
            InputTextBox.Clear();
        }
    }
}
