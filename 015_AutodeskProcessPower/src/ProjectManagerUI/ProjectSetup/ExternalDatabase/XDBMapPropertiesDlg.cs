/*
 * A WPF window built in code that edits one mapping from a class's table to a table of an external
 * data source. The constructor fills the source list from the project-level manager (the one
 * GetXDBManager(null, false) reads from the definitions file) and the key and property lists from
 * the table's columns, then loads any reference the part database's manager already holds for the
 * table. AddSource turns a connection string into a name, publishes it through the static
 * AddedDataSource and DataSourceAdded pair, and selects it. OK collects the fields and calls the
 * static Apply. Apply checks them, replaces the table's reference and adds the data source to the
 * part manager if it is missing there. Apply can also be called without the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    /// <summary>
    /// Maps the properties of a class to the columns of a table of an external data source: the data source (one of
    /// the project's, or one added here by its connection string), the external table, the key pair the rows are
    /// matched by, and property = column pairs. OK writes them as one reference of the part database's external
    /// database manager (the one XDBUtils reads the mappings from).
    /// </summary>
    public class XDBMapPropertiesDlg : Window
    {
        /// <summary>Raised when a data source is added here (AddedDataSource holds it); the data sources panel lists it.</summary>
        public static event EventHandler DataSourceAdded;

        /// <summary>The data source last added here.</summary>
        public static DataSourceItem AddedDataSource { get; private set; }

        /// <summary>
        /// The table and project that OK passes to Apply.
        /// </summary>
        private readonly PnPTable m_table;
        private readonly Project m_project;
        private readonly ComboBox m_comboSource = new ComboBox { Margin = new Thickness(4) };
        private readonly TextBox m_textConnection = new TextBox { Margin = new Thickness(4) };
        private readonly TextBox m_textTable = new TextBox { Margin = new Thickness(4) };
        private readonly ComboBox m_comboLocalKey = new ComboBox { Margin = new Thickness(4) };
        private readonly TextBox m_textExternalKey = new TextBox { Margin = new Thickness(4) };
        private readonly ComboBox m_comboProperty = new ComboBox { Margin = new Thickness(4) };
        private readonly TextBox m_textColumn = new TextBox { Margin = new Thickness(4) };
        private readonly ListBox m_listPairs = new ListBox { Margin = new Thickness(4), Height = 120 };
        private readonly TextBlock m_textError = new TextBlock { Margin = new Thickness(4), TextWrapping = TextWrapping.Wrap };

        public XDBMapPropertiesDlg(PnPTable table, Project prj)
        {
            m_table = table;
            m_project = prj;
            Title = table.Name;
            Width = 460;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            // Only data sources from the project-level definitions are listed here, not the part
            // manager's. If no manager exists the list stays empty until AddSource adds a name.
            PnPXDbReferenceManager projectMgr = XDbReferencePersistManager.PersistManager?.GetXDBManager(null, false);
            if (projectMgr != null)
                foreach (PnPXDbDatasource ds in projectMgr.Datasources)
                    m_comboSource.Items.Add(ds.Name);
            // Both lists get the same column names, so the key column can also be chosen as a
            // mapped property.
            foreach (PnPColumn column in table.AllColumns)
            {
                m_comboLocalKey.Items.Add(column.Name);
                m_comboProperty.Items.Add(column.Name);
            }
            // Only the first key on each side is loaded, because the dialog edits a single key
            // pair, and Apply writes back exactly one key per side.
            PnPXDbReference existing = FindReference(PartManager(prj), table);
            if (existing != null)
            {
                m_comboSource.SelectedItem = existing.Referenced.DatasourceName;
                m_textTable.Text = existing.Referenced.TableName;
                if (existing.Referencing.ForeignKey.Count > 0)
                    m_comboLocalKey.SelectedItem = existing.Referencing.ForeignKey[0];
                if (existing.Referenced.PrimaryKey.Count > 0)
                    m_textExternalKey.Text = existing.Referenced.PrimaryKey[0];
                foreach (PnPXDbColumnMapEntry entry in existing.ColumnMap)
                    m_listPairs.Items.Add(new KeyValuePair<string, string>(entry.LocalColumn, entry.ExternalColumn));
            }

            Button addSource = new Button { Content = "Add data source", Margin = new Thickness(4) };
            addSource.Click += (s, e) => AddSource();
            Button addPair = new Button { Content = "Add", Margin = new Thickness(4) };
            // A pair needs a selected property and a column that is not blank; duplicates are not
            // checked, so each added pair becomes its own column map entry.
            addPair.Click += (s, e) =>
            {
                if (m_comboProperty.SelectedItem != null && !string.IsNullOrWhiteSpace(m_textColumn.Text))
                    m_listPairs.Items.Add(new KeyValuePair<string, string>((string)m_comboProperty.SelectedItem, m_textColumn.Text.Trim()));
            };
            Button removePair = new Button { Content = "Remove", Margin = new Thickness(4) };
            removePair.Click += (s, e) =>
            {
                if (m_listPairs.SelectedItem != null)
                    m_listPairs.Items.Remove(m_listPairs.SelectedItem);
            };
            // IsDefault lets Enter trigger OK; the Cancel button's IsCancel closes the window
            // without calling Apply.
            Button ok = new Button { Content = "OK", Width = 75, Margin = new Thickness(4), IsDefault = true };
            ok.Click += (s, e) => OnOK();
            Button cancel = new Button { Content = "Cancel", Width = 75, Margin = new Thickness(4), IsCancel = true };

            StackPanel panel = new StackPanel { Margin = new Thickness(4) };
            panel.Children.Add(new TextBlock { Text = "Data source:", Margin = new Thickness(4) });
            panel.Children.Add(m_comboSource);
            panel.Children.Add(m_textConnection);
            panel.Children.Add(addSource);
            panel.Children.Add(new TextBlock { Text = "External table:", Margin = new Thickness(4) });
            panel.Children.Add(m_textTable);
            panel.Children.Add(new TextBlock { Text = "Key (property, external column):", Margin = new Thickness(4) });
            panel.Children.Add(m_comboLocalKey);
            panel.Children.Add(m_textExternalKey);
            panel.Children.Add(new TextBlock { Text = "Mapped properties (property, external column):", Margin = new Thickness(4) });
            panel.Children.Add(m_comboProperty);
            panel.Children.Add(m_textColumn);
            StackPanel pairButtons = new StackPanel { Orientation = Orientation.Horizontal };
            pairButtons.Children.Add(addPair);
            pairButtons.Children.Add(removePair);
            panel.Children.Add(pairButtons);
            panel.Children.Add(m_listPairs);
            panel.Children.Add(m_textError);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            panel.Children.Add(buttons);
            Content = panel;
        }

        /// <summary>
        /// Nothing is written to a manager here; the new source reaches the part manager only
        /// through Apply, which reads its connection string from AddedDataSource.
        /// </summary>
        private void AddSource()
        {
            string connection = m_textConnection.Text.Trim();
            // The name is the Initial Catalog if there is one, else the Data Source's file name
            // without extension: "Provider=X;Data Source=C:\db\parts.mdb" gives "parts".
            string name = XDBUtils.GetDataSourceName(connection);
            if (name == null)
            {
                m_textError.Text = "The connection string names no data source.";
                return;
            }
            // AddedDataSource is static, so it holds the last source added by any instance of this
            // window.
            AddedDataSource = new DataSourceItem() { Name = name, ConnectionString = connection };
            DataSourceAdded?.Invoke(this, EventArgs.Empty);
            // Adding a name that is already listed does not duplicate it; it is only selected
            // again.
            if (!m_comboSource.Items.Contains(name))
                m_comboSource.Items.Add(name);
            m_comboSource.SelectedItem = name;
        }

        private void OnOK()
        {
            // When nothing is selected, "as string" gives null, and Apply returns its "Choose ..."
            // message instead of writing anything.
            string sError = Apply(m_project, m_table, m_comboSource.SelectedItem as string, m_textTable.Text.Trim(),
                m_comboLocalKey.SelectedItem as string, m_textExternalKey.Text.Trim(),
                m_listPairs.Items.Cast<KeyValuePair<string, string>>());
            // On an error the window stays open and shows the message, so the user can correct the
            // fields.
            if (sError != null)
            {
                m_textError.Text = sError;
                return;
            }
            DialogResult = true;
        }

        /// <summary>
        /// Writes the class's mapping: one reference of the part database's manager from the class's table (matched by
        /// localKey) to the data source's table (matched by externalKey) with the property = column pairs; it replaces
        /// the class's earlier reference. Returns what is missing, or null when written.
        /// </summary>
        public static string Apply(Project prj, PnPTable table, string dataSource, string externalTable, string localKey, string externalKey,
            IEnumerable<KeyValuePair<string, string>> pairs)
        {
            // Every check runs before the old reference is removed, so a failed call leaves the
            // manager unchanged.
            PnPXDbReferenceManager mgr = PartManager(prj);
            if (mgr == null)
                return "The project part has no database.";
            if (string.IsNullOrEmpty(dataSource) || string.IsNullOrEmpty(externalTable) || string.IsNullOrEmpty(localKey) || string.IsNullOrEmpty(externalKey))
                return "Choose a data source, an external table and the key.";
            // The old reference is removed first, so the table keeps at most the one reference
            // this method writes.
            PnPXDbReference old = FindReference(mgr, table);
            if (old != null)
                mgr.References.Remove(old);
            // The reference name joins the three names: table "Pump", source "parts" and external
            // table "PumpData" give "Pump_parts_PumpData".
            PnPXDbReference reference = new PnPXDbReference(table.Name + "_" + dataSource + "_" + externalTable);
            reference.Referencing = new PnPXDbReferencingKey(table.Name, new StringCollection { localKey });
            reference.Referenced = new PnPXDbReferencedKey(dataSource, externalTable, new StringCollection { externalKey });
            // Each pair becomes a column map entry in list order, with the property as the local
            // column.
            foreach (KeyValuePair<string, string> pair in pairs)
                reference.ColumnMap.Add(new PnPXDbColumnMapEntry(pair.Key, pair.Value));
            mgr.References.Add(reference);
            // The connection string comes from the project-level source of the same name. If there
            // is none, it is the connection string of the last source added here, or null when no
            // source was added.
            if (!mgr.Datasources.Contains(dataSource))
            {
                PnPXDbReferenceManager projectMgr = XDbReferencePersistManager.PersistManager?.GetXDBManager(null, false);
                PnPXDbDatasource source = projectMgr != null && projectMgr.Datasources.Contains(dataSource) ? projectMgr.Datasources[dataSource] : null;
                mgr.Datasources.Add(new PnPXDbDatasource(dataSource) { ConnectionString = source != null ? source.ConnectionString : AddedDataSource?.ConnectionString });
            }
            // Null means success. The changes stay in the part manager's memory; Apply itself
            // writes no file.
            return null;
        }

        /// <summary>
        /// Returns null if the project, its data links manager or its database is null.
        /// </summary>
        private static PnPXDbReferenceManager PartManager(Project prj)
        {
            PnPDatabase db = prj == null || prj.DataLinksManager == null ? null : prj.DataLinksManager.GetPnPDatabase();
            return db == null ? null : db.XDbReferenceManager;
        }

        /// <summary>
        /// Returns the first reference whose referencing table matches the table name, ignoring
        /// case. References with no referencing key are skipped, and a null manager or reference
        /// list gives null.
        /// </summary>
        private static PnPXDbReference FindReference(PnPXDbReferenceManager mgr, PnPTable table)
        {
            return mgr?.References?.FirstOrDefault(r => r.Referencing != null &&
                string.Compare(r.Referencing.TableName, table.Name, StringComparison.OrdinalIgnoreCase) == 0);
        }
    }
}
