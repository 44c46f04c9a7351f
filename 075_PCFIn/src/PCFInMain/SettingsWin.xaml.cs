using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PCFIn;

namespace PCFInMain
{
    /// <summary>
    /// PCF2PipeWin's settings: one row per PCF spec to map (and per PCF file with no spec), each with the
    /// project specs to choose from; GetSpecMappingDic hands the choices back after OK.
    /// </summary>
    public partial class SettingsWin : Window
    {
        private readonly Dictionary<string, ComboBox> m_SpecRows = new Dictionary<string, ComboBox>();
        private readonly Dictionary<string, ComboBox> m_FileRows = new Dictionary<string, ComboBox>();

        public SettingsWin(Dictionary<string, string> toBeMappedDic, Dictionary<string, string> missingSpecInfoDic)
        {
            InitializeComponent();
            foreach (KeyValuePair<string, string> kvp in toBeMappedDic)
                m_SpecRows.Add(kvp.Key, AddRow(string.Format(global::PCFIn.Resource.SpecNotFoundPrompt, kvp.Key), kvp.Value));
            foreach (KeyValuePair<string, string> kvp in missingSpecInfoDic)
                m_FileRows.Add(kvp.Key, AddRow(System.IO.Path.GetFileName(kvp.Key) + ": " + global::PCFIn.Resource.MissingSpecInfoSpec, kvp.Value));
        }

        /// <summary>Writes the chosen specs into the caller's spec mapping and missing-spec mapping.</summary>
        public void GetSpecMappingDic(Dictionary<string, string> specMappingDic, Dictionary<string, string> missingSpecInfoDic)
        {
            foreach (KeyValuePair<string, ComboBox> row in m_SpecRows)
                specMappingDic[row.Key] = (string)row.Value.SelectedItem;
            foreach (KeyValuePair<string, ComboBox> row in m_FileRows)
                missingSpecInfoDic[row.Key] = (string)row.Value.SelectedItem;
        }

        private ComboBox AddRow(string label, string current)
        {
            ComboBox specs = new ComboBox { Margin = new Thickness(0, 0, 0, 6) };
            specs.Items.Add(current);
            foreach (string spec in SpecPartHelper.GetAllSpecs())
                if (spec != current)
                    specs.Items.Add(spec);
            specs.SelectedIndex = 0;
            MappingPanel.Children.Add(new Label { Content = label });
            MappingPanel.Children.Add(specs);
            return specs;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
