/*
 * Splits into a left tab control, holding a class list and a data source list, and a right pane
 * (Panel2) that holds one editor at a time. That editor is an XDbDataSource for a data source or
 * an XDbExtension for a class. Initailize must be called with a database to fill the visible list;
 * selection and deletion events from the lists then build a new editor or reinitialize the current
 * one. m_dseditor and m_exteditor record which editor Panel2 holds, and each handler that fills
 * Panel2 nulls the other field first.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;

namespace XDbReferenceUI
{
    public partial class XDbReferenceManagerControl : UserControl
    {
        #region privata data

        private PnPDatabase m_db;
        /// <summary>
        /// Set only by Initialize(Project, bool). It stays null when the control is set up from a
        /// database alone, and is handed to each XDbExtension.
        /// </summary>
        private Project m_prj;

        //Keep track of the current editing control
        private XDbDataSource m_dseditor;
        private XDbExtension m_exteditor;

        /// <summary>
        /// Matched against the tab pages' Tag values, which Initailize assigns because the designer
        /// code gives the pages no tag.
        /// </summary>
        private const string TagClassDefinitions = "ClassDefinitions";
        private const string TagDataSources = "DataSources";

        #endregion

        #region constructors

        public XDbReferenceManagerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null project or data links manager passes a null database on. The project is kept
        /// for the class mapping editor's use status; the editor shows m_db.
        /// </summary>
        public void Initialize(Project prj, bool bKeepCurrentTab)
        {
            m_prj = prj;
            PnPDatabase db = prj?.DataLinksManager?.GetPnPDatabase();
            Initailize(db, bKeepCurrentTab);
        }

        /// <summary>
        /// Stores the database, tags the pages and fills only the list on the chosen tab; the other
        /// list is filled when its tab is selected.
        /// </summary>
        public void Initailize(PnPDatabase db, bool bKeepCurrentTab)
        {
            m_db = db;

            m_tabClasses.Tag = TagClassDefinitions;
            m_tabDataSources.Tag = TagDataSources;

            m_xDbDataSources.AddButton.Click += new EventHandler(AddButton_Click);

            //Select previous page
            TabPage current = m_tabCtrlSelection.SelectedTab;
            // Example: with bKeepCurrentTab true and Data Sources showing, the tab stays and only
            // the data source list is reloaded. With false, the class tab is chosen and the class
            // list is loaded.
            if (!bKeepCurrentTab || null == current)
                current = m_tabClasses;
            m_tabCtrlSelection.SelectedTab = current;

            // Initialize runs here even if selecting the tab above already raised Selected, which
            // covers the case where the tab did not change and no event fired.
            if (string.Compare((string)current.Tag, XDbReferenceManagerControl.TagClassDefinitions, StringComparison.OrdinalIgnoreCase) == 0)
            {
                //Initialize class list
                m_xDbClassView.Initialize(m_db);
                m_xDbClassView.SelectedItem = null;
            }
            else
            {
                //Initialize datasource list
                m_xDbDataSources.Initialize(m_db);
                m_xDbDataSources.SelectedItem = null;
            }
        }

        #endregion

        #region properties

        public StringCollection ClassesToDisplay
        {
            get { return m_xDbClassView.ClassesToDisplay; }
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Without a database no editor is shown. The data source editor is built or re-initialized
        /// with the database alone, without the data source name that the selection handler passes.
        /// </summary>
        private void AddButton_Click(object sender, EventArgs e)
        {
            if (null == m_db)
                return;


            m_exteditor = null;
            if (null == m_dseditor)
            {
                m_dseditor = new XDbDataSource(m_db);
                splitContainer.Panel2.Controls.Clear();
                splitContainer.Panel2.Controls.Add(m_dseditor);
                m_dseditor.Dock = DockStyle.Fill;
                // Subscribed only when the editor is created, so a reused editor does not raise
                // the handler twice.
                m_dseditor.DataSourceChangesApplied += new DataSourceChangesAppliedHandler(ds_DataSourceChangesApplied);
            }
            else
            {
                m_dseditor.Initialize(m_db);
            }
        }
        private void m_xDbClassView_ClassSelected(object sender, ClassSelectedEventArgs e)
        {
            m_dseditor = null;

            // An empty class name means nothing is selected, so the pane is cleared.
            if (string.IsNullOrEmpty(e.ClassName))
            {
                m_exteditor = null;
                splitContainer.Panel2.Controls.Clear();
                return;
            }

            if (null == m_exteditor)
            {
                m_exteditor = new XDbExtension(m_prj, e.ClassName, m_db);
                splitContainer.Panel2.Controls.Clear();
                splitContainer.Panel2.Controls.Add(m_exteditor);
                m_exteditor.Dock = DockStyle.Fill;
            }
            else
            {
                m_exteditor.Initialize(m_prj, e.ClassName, m_db);
            }
        }

        private void xDbDataSources1_DataSourceSelected(object sender, DataSourceSelectedEventArgs e)
        {
            m_exteditor = null;

            if (string.IsNullOrEmpty(e.DataSourceName))
            {
                m_dseditor = null;
                splitContainer.Panel2.Controls.Clear();
                return;
            }


            if (null == m_dseditor)
            {
                m_dseditor = new XDbDataSource(m_db, e.DataSourceName, false);
                splitContainer.Panel2.Controls.Clear();
                splitContainer.Panel2.Controls.Add(m_dseditor);
                m_dseditor.Dock = DockStyle.Fill;
                m_dseditor.DataSourceChangesApplied += new DataSourceChangesAppliedHandler(ds_DataSourceChangesApplied);
            }
            else
            {
                m_dseditor.Initialize(m_db, e.DataSourceName, false);
            }
        }

        /// <summary>
        /// After a deletion, the first remaining data source is selected by name. When none is
        /// left, the editor is dropped and the pane cleared.
        /// </summary>
        private void xDbDataSources1_DataSourceDeleted(object sender, DataSourceDeletedEventArgs e)
        {
            if (null == m_db)
                return;

            if (m_db.XDbReferenceManager.Datasources.Count > 0)
            {
                m_xDbDataSources.SelectedItem = m_db.XDbReferenceManager.Datasources[0].Name;
            }
            else
            {
                m_dseditor = null;
                splitContainer.Panel2.Controls.Clear();
            }
        }

        /// <summary>
        /// Refresh the data sources list and select the changed data source.
        /// </summary>
        private void ds_DataSourceChangesApplied(object sender, DataSourceChangesAppliedEventArgs e)
        {
            m_xDbDataSources.Refresh(true/*list only*/);
            m_xDbDataSources.SelectedItem = e.DataSourceName;
            m_xDbDataSources.Select();
        }

        private void m_tabCtrlSelection_Selected(object sender, TabControlEventArgs e)
        {
            // Nulling the field for the tab being shown makes the next selection there build a new
            // editor. On the data source tab, the pane is cleared only when its list has no
            // selection.
            if ((string)e.TabPage.Tag == TagClassDefinitions)
            {
                m_exteditor = null;
                m_xDbClassView.Initialize(m_db);
            }
            else if ((string)e.TabPage.Tag == TagDataSources)
            {
                m_dseditor = null;
                m_xDbDataSources.Initialize(m_db);
                if (string.IsNullOrEmpty(m_xDbDataSources.SelectedItem))
                    splitContainer.Panel2.Controls.Clear();
            }
        }
        #endregion
    }
}
