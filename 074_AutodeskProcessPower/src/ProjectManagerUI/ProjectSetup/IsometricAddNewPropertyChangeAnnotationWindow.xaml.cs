/*
 * A modal dialog for adding a property-change annotation: the constructor builds an
 * AddAnnotationData from the given names and passes it to the embedded property control together
 * with a fixed set of three class names. Add logs a waypoint, builds the result into Data and
 * closes with true. Cancel clears Data and closes with false, so Data stays null unless Add was
 * clicked.
 */
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnPProjectSetup;
using System.Collections.Generic;
using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsometricAddNewPropertyChangeAnnotationWindow : Window
    {
        private readonly AddAnnotationData m_dataSource;
        private AddDialogItem m_data = null;

        public IsometricAddNewPropertyChangeAnnotationWindow(IEnumerable<string> names, AnnotationSchemeType annotationType = AnnotationSchemeType.PipingComponnet)
        {
            m_dataSource = new AddAnnotationData(names)
            {
                DialogType = DialogType.Annotation,
                DialogCurrentTab = TabStyle.None,
                AnnotationSchemeType = annotationType
            };
            InitializeComponent();

            // The control is given the same data source that AddAnnotation_Click later builds the
            // result from.
            propUserControl.AddDataInfo = m_dataSource;

            propUserControl.ClassNames = new List<string>() { "PipeRunComponent", "Fasteners", "P3dLineGroup" };
        }

        public AddDialogItem Data
        {
            get
            {
                return m_data;
            }
        }

        private void AddAnnotation_Click(object sender, RoutedEventArgs e)
        {
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "PROPERTYCHANGESCHEME")
              .AddIsoAttribute(IsoWayPointOperation.ADD, true)
                  .LogIsoCIP();

            m_data = m_dataSource.Build();
            // Setting DialogResult closes a window shown with ShowDialog and becomes its return
            // value.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            m_data = null;
            DialogResult = false;
        }
    }
}
