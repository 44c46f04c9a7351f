/*
 * Hosts an XDbReferenceManagerControl in a form whose File menu opens a project database and loads
 * or saves reference definitions as XML through the database's XDbReferenceManager. The dialog
 * keeps the current database in m_db and records in m_bOpened whether it opened that database
 * itself. After an open or a load, the control is re-initialized so its lists show the new state.
 * Closing the form calls CloseDatabase, which closes and disposes only a database this dialog
 * opened.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using XDbReferenceUI.Properties;

namespace XDbReferenceUI
{
    /// <summary>
    /// Form for creating and setting up external database references
    /// </summary>
    public partial class XDbReferenceDialog : Form
    {
        #region private data

        private PnPDatabase m_db;
        /// <summary>
        /// Read only when the File menu drops down, so a change made before that takes effect.
        /// </summary>
        private bool m_bEnableDatabaseOpen;
        /// <summary>
        /// True only after openToolStripMenuItem_Click opened m_db. A database passed to the
        /// constructor leaves it false, so the caller keeps ownership of that one.
        /// </summary>
        private bool m_bOpened;

        private XDbReferenceManagerControl m_xDbReferenceManagerControl;
        private MenuStrip m_menuStrip;
        private ToolStripMenuItem m_fileToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem loadToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private Button m_btnClose;
        private ToolStripSeparator toolStripSeparator1;
        #endregion

        #region constructors

        /// <summary>
        /// Default constructor.
        /// Opening a database from the dialog is not allowed.
        /// </summary>
        public XDbReferenceDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Constructor that allows to specify whether the user
        /// can open a database from the dialog.
        /// </summary>
        /// <param name="bAllowDatabaseOpen">If true, user can open a database.</param>
        public XDbReferenceDialog(bool bAllowDatabaseOpen)
        {
            this.InitializeComponent();
            this.AllowDatabaseOpen = bAllowDatabaseOpen;
        }

        /// <summary>
        /// Initailize must run after InitializeComponent because it uses the child controls that
        /// the designer code creates.
        /// </summary>
        public XDbReferenceDialog(PnPDatabase db, bool bAllowDatabaseOpen)
        {
            m_db = db;
            m_bEnableDatabaseOpen = bAllowDatabaseOpen;

            this.InitializeComponent();

            m_xDbReferenceManagerControl.Initailize(db, true);
        }

        #endregion

        #region properties

        /// <summary>
        /// Get/Set whether the user is allowed to open a database from this dialog.
        /// </summary>
        public bool AllowDatabaseOpen
        {
            get { return m_bEnableDatabaseOpen; }
            set { m_bEnableDatabaseOpen = value; }
        }

        public StringCollection ClassesToDisplay
        {
            get { return m_xDbReferenceManagerControl.ClassesToDisplay; }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Disposes m_db only when this dialog opened it, then always forgets it, so a
        /// caller-supplied database is dropped without being closed.
        /// </summary>
        private void CloseDatabase()
        {
            if (m_bOpened && (null != m_db))
            {
                m_db.Close();
                m_db.Dispose();
            }
            m_bOpened = false;
            m_db = null;
        }
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();

                dlg.Filter = Resources.FileDlgFilterDcf;
                dlg.FilterIndex = 1;
                dlg.RestoreDirectory = true;
                dlg.CheckFileExists = true;
                dlg.Multiselect = false;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Releases any earlier database first. If Open then throws, m_db stays null,
                    // so Load and Save are disabled the next time the menu opens, and the error
                    // goes to the message box.
                    CloseDatabase();

                    m_db = PnPDatabase.Open(dlg.FileName);
                    // The true argument keeps the tab the user is on, so only that tab's list is
                    // refilled now.
                    m_xDbReferenceManagerControl.Initailize(m_db, true);
                    m_bOpened = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.ErrorDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void loadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (null == m_db)
                return;

            PnPDatabase db = m_db;
            if (null == db)
            {
                //Cannot happen
                MessageBox.Show(Resources.DbNotOpenMsg);
                return;
            }

            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = Resources.FileDlgFilterEdf;
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
            dlg.CheckFileExists = true;
            dlg.Multiselect = false;

            try
            {
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    // Definitions read from the file go into the database's reference manager. The
                    // control is then re-initialized on its current tab so the lists show them; a
                    // failing load is reported in the message box.
                    db.XDbReferenceManager.LoadXmlFile(dlg.FileName);
                    m_xDbReferenceManagerControl.Initailize(m_db, true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.ErrorDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (null == m_db)
                return;

            PnPDatabase db = m_db;
            if (null == db)
            {
                //Cannot happen
                MessageBox.Show(Resources.DbNotOpenMsg);
                return;
            }

            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = Resources.FileDlgFilterEdf;
            // FilterIndex is one-based, so saving starts on the second entry of the filter string
            // while loading starts on the first.
            dlg.FilterIndex = 2;
            dlg.RestoreDirectory = true;
            // Turned off so a new file name can be typed for the output.
            dlg.CheckFileExists = false;
            dlg.Multiselect = false;

            try
            {
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    db.XDbReferenceManager.ToXmlFile(dlg.FileName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.ErrorDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Menu states are worked out each time the drop-down opens rather than on every state
        /// change. Load and Save follow whether m_db is set; Open follows AllowDatabaseOpen.
        /// </summary>
        private void m_fileToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            if (null == m_db)
            {
                loadToolStripMenuItem.Enabled = false;
                saveToolStripMenuItem.Enabled = false;
            }
            else
            {
                loadToolStripMenuItem.Enabled = true;
                saveToolStripMenuItem.Enabled = true;
            }

            if (this.AllowDatabaseOpen)
                openToolStripMenuItem.Enabled = true;
            else
                openToolStripMenuItem.Enabled = false;
        }

        #endregion

        private void m_btnClose_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// FormClosed runs for every way the form closes, including the Close button and the Cancel
        /// key, so the opened database is released in one place.
        /// </summary>
        private void XDbReferenceDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            CloseDatabase();
        }
    }
}
