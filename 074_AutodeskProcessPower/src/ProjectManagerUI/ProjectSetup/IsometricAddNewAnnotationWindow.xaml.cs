/*
 * WPF dialog for adding one annotation scheme. It feeds an AddAnnotationData of the requested type
 * to its add-dialog control. On Add it logs a waypoint and stores the built AddAnnotationItem for
 * the caller; the item stays null after Cancel.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsometricAddNewAnnotationWindow : System.Windows.Window
    {
        readonly AddAnnotationData m_dataSource = null;
        AddDialogItem m_data = null;

        public IsometricAddNewAnnotationWindow(IEnumerable<string> names, AnnotationSchemeType annotationType = AnnotationSchemeType.PipingComponnet)
        {
            m_dataSource = new AddAnnotationData(names) { DialogType = DialogType.Annotation, AnnotationSchemeType = annotationType };
            InitializeComponent();
            // The data is assigned after InitializeComponent because the named control does not
            // exist before that call.
            this.annotationnAddDialog.AddDataInfo = m_dataSource;
        }

        public AddAnnotationItem AddAnnotationItem { get { return this.m_data as AddAnnotationItem; } }

        void AddAnnotation_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "SCHEME").AddIsoAttribute(IsoWayPointOperation.ADD, true).LogIsoCIP();
            this.m_data = m_dataSource.Build();
            DialogResult = true;
        }

        void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.m_data = null;
            DialogResult = false;
        }
    }
}
