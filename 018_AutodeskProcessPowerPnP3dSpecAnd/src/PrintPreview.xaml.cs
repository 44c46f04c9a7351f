using System.Windows;
using System.Windows.Xps.Packaging;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Print Preview (File menu): the pages the main window laid out for printing, written into an XPS document
    /// (the spec sheet, the branch table or the catalog list), shown page by page.
    /// </summary>
    public partial class PrintPreview : Window
    {
        public PrintPreview(XpsDocument xpsDocument)
        {
            InitializeComponent();
            PreviewViewer.Document = xpsDocument.GetFixedDocumentSequence();
        }
    }
}
