/*
 * Manages the external data source list in the project settings. It binds the UI to an
 * XDBDataSource view model and mirrors each change into the xdb reference manager's Datasources
 * collection, which WriteDataSourcesIntoConfig later writes to the definition file. Sources arrive
 * through the data-links dialog, through the static DataSourceAdded event of XDBMapPropertiesDlg,
 * or by reloading after a migration. Removing a source also deletes its mappings, and renaming is
 * done by swapping a TextBlock for a TextBox. A separate name list, m_dsNames, is kept in step
 * with every add, remove, rename and reload so that generated names stay unique.
 */
using ADODB;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPProjectSetup;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    /// <summary>
    /// Interaction logic for XDBDataSourcesControl.xaml
    /// </summary>
    public partial class XDBDataSourcesControl : UserControl
    {
        /// <summary>
        /// Used as the base name when XDBUtils derives no name from the connection string.
        /// </summary>
        public const string DefaultNamePrefix = "Data Source";

        /// <summary>
        /// Placed between a base name and its number suffix, as in "Data Source_2".
        /// </summary>
        const string NameDelimeter = "_";

        /// <summary>
        /// Names of the listed sources, checked case-insensitively by GetDataSourceName so that new
        /// names are not duplicated.
        /// </summary>
        private List<string> m_dsNames = new List<string>();

        /// <summary>
        /// Stays null when no persist manager exists; every later use of it is guarded for that
        /// case.
        /// </summary>
        private PnPXDbReferenceManager m_defManager = null;

        /// <summary>
        /// Supplies the owner window handle for the data-links dialog.
        /// </summary>
        private EditProjectSettingsDlg m_parentForm;

        private XDBDataSource m_source;

        public XDBDataSourcesControl(EditProjectSettingsDlg form)
        {
            InitializeComponent();

            m_source = new XDBDataSource();
            DataContext = m_source;

            XDbReferencePersistManager mgr = XDbReferencePersistManager.PersistManager;
            if (mgr == null)
            {
                // Returning here leaves m_defManager and m_parentForm null, subscribes to no
                // events and loads no sources.
                return;
            }
            m_defManager = mgr.GetXDBManager(null, false);

            // Read exist data from Current.def file
            ReadDataSourcesFromConfig();

            // If xdb manager has been refreshed, read data source configuration again
            mgr.MigrationHappened += Mgr_MigrationHappened;
            
            //attach the addition event to data source settings dialog
            XDBMapPropertiesDlg.DataSourceAdded += XDBMapPropertiesDlg_DataSourceAdded;

            m_parentForm = form;
        }

        /// <summary>
        /// After a migration, both the view model list and m_dsNames are rebuilt from the manager.
        /// </summary>
        private void Mgr_MigrationHappened(object sender, EventArgs e)
        {
            ReadDataSourcesFromConfig();
        }

        /// <summary>
        /// Log CIP for the added data source
        /// </summary>
        /// <param name="dsItem"></param>
        private void LogDSProvider(DataSourceItem dsItem)
        {
            // Any failure while logging is swallowed, so it never interrupts adding a source.
            try
            {
                if (dsItem == null)
                {
                    return;
                }
                PnPCIPWayPoint cip = XDBCIP.CreateWayPoint(ADPOperationType.AddedDataSource);
                cip.AddAttribute("DATASOURCE", "PROVIDER", dsItem.Provider);
                cip.LogCIP(1);
            }
            catch
            { }
        }

        /// <summary>
        /// Reads the static AddedDataSource that the dialog exposes; if it is null, nothing is
        /// added.
        /// </summary>
        private void XDBMapPropertiesDlg_DataSourceAdded(object sender, EventArgs e)
        {
            if (XDBMapPropertiesDlg.AddedDataSource == null)
            {
                return;
            }

            string name = XDBMapPropertiesDlg.AddedDataSource.Name;
            m_source.AddDataSource(name, XDBMapPropertiesDlg.AddedDataSource.ConnectionString);
            // Recording the name makes later generated names avoid it.
            m_dsNames.Add(name);
            LogDSProvider(XDBMapPropertiesDlg.AddedDataSource);
        }

        //Read Data source items from config file Current.def
        private void ReadDataSourcesFromConfig()
        {
            if (m_dsNames.Count > 0)
            {
                // Clearing first stops a reload from appending duplicate names.
                m_dsNames.Clear();
            }
            // If the manager yields no sources, InitializeDataSources keeps the previous list, and
            // the names are then refilled from that list.
            m_source.InitializeDataSources(m_defManager);
            m_source.DataSources?.ForEach(ds => m_dsNames.Add(ds.Name));
        }

        //Save the added data items to config file Current.def
        public void WriteDataSourcesIntoConfig()
        {
            if (m_defManager == null)
            {
                return;
            }

            // Nothing is written unless both the manager and a definition file path are present.
            string lib = XDBUtils.GetXDBDefFilePath();
            if (string.IsNullOrEmpty(lib))
            {
                return;
            }

            // Writes the manager's whole state, including any adds, removes and renames made in
            // this control.
            m_defManager.ToXmlFile(lib);
        }

        private void AddDataSourceBtn_Click(object sender, RoutedEventArgs e)
        {
            //
            //Use MSDASC.DataLinksClass lib to launch the Datalinks dialog 
            //to let user select a data source, the selected datasource 
            //will be returned with the format of [Provider], [Specific Information]
            //
            MSDASC.DataLinks dataLinks =
                (MSDASC.DataLinks)Activator.CreateInstance(
                                    Type.GetTypeFromCLSID(
                                            new Guid("2206CDB2-19C1-11D1-89E0-00C04FD7A829")));

            if (m_parentForm != null)
            {
                // Giving the dialog the settings window's handle makes that window its owner.
                dataLinks.hWnd = m_parentForm.Handle.ToInt32();
            }

            // If the result is not an ADODB Connection, the click ends and nothing is added.
            Connection conn = dataLinks.PromptNew() as Connection;
            if (conn == null)
            {
                return;
            }

            // The name is generated before adding so that it is unique against m_dsNames.
            string dSName = GetDataSourceName(conn.ConnectionString);
            // AddDataSource tries to connect; a source that cannot be reached is still added,
            // flagged as not connectable.
            DataSourceItem newDs = m_source.AddDataSource(dSName, conn.ConnectionString);
            LogDSProvider(newDs);

            m_dsNames.Add(dSName);
            
            // Without a manager, the source appears in the UI only and is never written to the
            // file.
            if (m_defManager == null)
            {
                return;
            }

            // Adds a definition only if the manager does not already hold one for this name.
            if (!m_defManager.Datasources.Contains(dSName))
            {
                m_defManager.Datasources.Add(new PnPXDbDatasource()
                {
                    Name = dSName,
                    ConnectionString = conn.ConnectionString
                });
            }
        }

        /// <summary>
        /// Needs CurrentDataSource to be set, because its Name is read directly here.
        /// </summary>
        private void RomoveDataSourceBtn_Click(object sender, RoutedEventArgs e)
        {
            m_dsNames.Remove(m_source.CurrentDataSource.Name);

            // Matches names case-insensitively; ToList copies the matches before the loop removes
            // them, so the collection is not changed while it is being enumerated.
            var dss = m_defManager?.Datasources.Where(ds => string.Compare(ds.Name, m_source.CurrentDataSource.Name, StringComparison.OrdinalIgnoreCase) == 0);
            if (dss != null)
            {
                //remove datasource
                dss.ToList()?.ForEach(s => m_defManager.Datasources.Remove(s));
            }

            //remove the relative database mapping.
            if (m_defManager != null)
            {
                // Also deletes the database mappings that refer to the source's name.
                XDBUtils.RemoveMappings(m_source.CurrentDataSource.Name, m_defManager);
            }

            // Done last, because the earlier steps all read CurrentDataSource.Name.
            m_source.RemoveDataSource(m_source.CurrentDataSource);
        }
        /// <summary>
        /// Get data source name with the form of configuration, if it is duplicate with exist one, add number as delimeter, for example, Data Souce_1
        /// If no the word configuration, use 'Data Source' as prefix
        /// </summary>
        /// <param name="conntionStr"></param>
        /// <returns></returns>
        private string GetDataSourceName(string conntionStr)
        {
            string name = XDBUtils.GetDataSourceName(conntionStr);

            if (string.IsNullOrEmpty(name))
            {
                name = DefaultNamePrefix;
            }

            // A base name not already in the list is returned as it is, even when suffixed names
            // such as "X_1" exist.
            if (m_dsNames == null || m_dsNames.Count == 0)
            {
                return name;
            }
            else if (!m_dsNames.Contains(name, StringComparer.InvariantCultureIgnoreCase))
            {
                return name;
            }

            //add '_'
            //then get the number string after last '_', then plus 1.
            name += NameDelimeter;
            List<int> numbers = new List<int>();
            // Example: with names {Data Source, Data Source_1, Data Source_3}, the prefix "Data
            // Source_" gives suffixes 1 and 3, and the loop below picks 2, so the result is "Data
            // Source_2".
            var lis = m_dsNames.Where(n => n.StartsWith(name, StringComparison.InvariantCultureIgnoreCase));
            if (lis != null)
            {
                lis.ToList()?.ForEach(n =>
                {
                    string suffix = n.Remove(0, name.Length);
                    int i = 0;
                    // Suffixes that are not numbers, such as "_old", are ignored.
                    if (int.TryParse(suffix, out i))
                    {
                        numbers.Add(i);
                    }
                });
            }

            // Takes the smallest positive number not already used, so gaps are filled before the
            // highest number is passed.
            int nextNumber = 1;
            if (numbers.Count > 0)
            {
                while (true)
                {
                    if (!numbers.Contains(nextNumber))
                    {
                        break;
                    }
                    nextNumber++;
                }
            }
            return name + nextNumber.ToString();
        }

        /// <summary>
        /// Double click on text block, show the textbox for rename
        /// </summary>
        private void DSNameTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button double click starts an edit.
            if (e.LeftButton != MouseButtonState.Pressed || e.ClickCount != 2)
            {
                return;
            }

            TextBlock tb = sender as TextBlock;
            if (tb == null)
            {
                return;
            }
            
            //disappear text block, show textbox
            tb.Visibility = Visibility.Collapsed;
            // The TextBlock's Tag is expected to hold its paired TextBox, and the TextBox's Tag to
            // hold the TextBlock.
            TextBox t = tb.Tag as TextBox;
            if (t != null)
            {
                t.Visibility = Visibility.Visible;
                t.Text = tb.Text;
                t.SelectAll();
                t.Focus();
            }
            // Marks the event handled so that it does not travel further up the tree.
            e.Handled = true;
        }

        /// <summary>
        /// Hide textbox, show text block, update name.
        /// </summary>
        private void DSNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The edit is committed when focus is lost; the typed text is taken as it is, with no
            // check here for an empty or repeated name.
            TextBox t = sender as TextBox;
            if (t == null)
            {
                return;
            }

            //disappear text box, show text block
            t.Visibility = Visibility.Collapsed;

            TextBlock tb = t.Tag as TextBlock;
            if (tb != null)
            {
                string oldName = tb.Text;
                tb.Text = t.Text;
                string newName = tb.Text;
                tb.Visibility = Visibility.Visible;

                //replace the name in list
                int index = m_dsNames.IndexOf(oldName);
                if (index != -1)
                {
                    m_dsNames.RemoveAt(index);
                    m_dsNames.Insert(index, newName);
                }

                //update datasource
                m_source.UpdateSources(oldName, newName);

                // Rebuilds the manager's definitions from the whole view model list, so the
                // renamed entry is written under its new name.
                m_defManager?.Datasources?.Clear();
                m_source.DataSources?.ForEach(ds =>
                {
                    m_defManager?.Datasources?.Add(new PnPXDbDatasource()
                    {
                        Name = ds.Name,
                        ConnectionString = ds.ConnectionString
                    });
                });
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help topic for the external database manager.
            HelpHookup.InvokeHelp("PLANTXDBMANAGER");
        }
    }
}
