using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Add to Spec from the catalog tabs: the open specs, one check box each; OK (with one or more checked) returns
    /// their paths in IncludedSpecs and the main window adds the selected catalog parts to each.
    /// </summary>
    public partial class AddPartsToSpec : Window
    {
        public class SpecItem
        {
            public string Path { get; set; }
            public string Name { get { return System.IO.Path.GetFileNameWithoutExtension(Path); } }
            public bool Included { get; set; }
        }

        private readonly List<SpecItem> m_Specs;

        public AddPartsToSpec(StringCollection specs)
        {
            InitializeComponent();
            m_Specs = specs.Cast<string>().Select(path => new SpecItem { Path = path }).ToList();
            SpecsListBox.ItemsSource = m_Specs;
        }

        public StringCollection IncludedSpecs
        {
            get
            {
                StringCollection included = new StringCollection();
                included.AddRange(m_Specs.Where(spec => spec.Included).Select(spec => spec.Path).ToArray());
                return included;
            }
        }

        private void Spec_CheckChanged(object sender, RoutedEventArgs e)
        {
            OKButton.IsEnabled = m_Specs.Any(spec => spec.Included);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            HelpHookup.InvokeHelp(HelpHookup.P3D_TOPIC_ID_SPEC_CATALOG_UI_ADDPARTSTOSPECDIALOG);
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
                HelpHookup.InvokeHelp(HelpHookup.P3D_TOPIC_ID_SPEC_CATALOG_UI_ADDPARTSTOSPECDIALOG);
        }
    }
}
