using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Spec Update Settings (Tools menu): the spec editor's update settings (Helper.GetSpecEditorUpdateSetting),
    /// per part class the properties that synchronizing a spec with its catalogs updates, and whether properties
    /// the user added and geometry properties are updated. OK writes them to SpecEditorSpecUpdateSettings.xml,
    /// where the synchronization reads them.
    /// </summary>
    public partial class SpecUpdateSetting : Window
    {
        private readonly SpecUpdateSettings m_Settings;

        public SpecUpdateSetting(AppStringTableReader displayNamesReader)
        {
            InitializeComponent();
            m_Settings = Helper.GetSpecEditorUpdateSetting();
            if (m_Settings == null)
                return;
            UserAddedCheck.IsChecked = m_Settings.BeUpdateUserAddedProperty;
            GeometryCheck.IsChecked = m_Settings.BeUpdateGeometryProperty;
            List<KeyValuePair<string, string>> classes = new List<KeyValuePair<string, string>>();
            foreach (DataTable table in m_Settings.SizeSettingDataSet.Tables)
            {
                string name = table.TableName;
                displayNamesReader?.FindLocalizedString(AppStringTableReader.StringTableType.STT_Class, table.TableName, ref name);
                classes.Add(new KeyValuePair<string, string>(name, table.TableName));
            }
            ClassesListBox.ItemsSource = classes.OrderBy(item => item.Key).ToList();
            ClassesListBox.SelectedIndex = 0;
        }

        /// <summary>Where GetSpecEditorUpdateSetting reads the settings: the SpecUpdateSettingsFolder, else beside the program.</summary>
        internal static string SettingsFilePath()
        {
            string folder = Helper.GetSpecUpdateSettingsPath();
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                folder = AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(folder, "SpecEditorSpecUpdateSettings.xml");
        }

        private void ClassesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataTable table = m_Settings.getPartClassSettingDataTable(ClassesListBox.SelectedValue as string);
            PropertiesGrid.ItemsSource = table?.DefaultView;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            PropertiesGrid.CommitEdit(DataGridEditingUnit.Row, true);
            if (m_Settings != null)
            {
                m_Settings.BeUpdateUserAddedProperty = UserAddedCheck.IsChecked == true;
                m_Settings.BeUpdateGeometryProperty = GeometryCheck.IsChecked == true;
                m_Settings.ToXml(SettingsFilePath());
            }
            DialogResult = true;
        }
    }
}
