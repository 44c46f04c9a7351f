using System.Windows;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Create New Component (catalog editor): the component editor for the catalog set on CompEditor; Create adds
    /// the new part family to the catalog and keeps its id in NewCreatedFamilyID for the catalog tab to select.
    /// </summary>
    public partial class ComponentEditorDlg : Window
    {
        private readonly SnCManager m_SnCManager;

        public ComponentEditorDlg(ref SnCManager snCManager)
        {
            InitializeComponent();
            m_SnCManager = snCManager;
        }

        public string NewCreatedFamilyID { get; private set; }

        private void Create_Click(object sender, RoutedEventArgs e)
        {
            string familyId = CompEditor.CreateComponent();
            if (familyId == null)
                return;
            NewCreatedFamilyID = familyId;
            DialogResult = true;
        }
    }
}
