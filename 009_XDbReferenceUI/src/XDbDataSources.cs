/*
 * A user control that lists the database's cross-database data sources by name, with Add and
 * Delete buttons. Initialize stores the database and fills the list. Refresh rebuilds it and then
 * restores either the previous selection or the first item. Selecting a name raises
 * DataSourceSelected. Delete removes the source from the database, rebuilds the list and then
 * raises DataSourceDeleted. Add has no Click handler in this class; AddButton and DeleteButton
 * hand both buttons to the host.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;

namespace XDbReferenceUI
{
    public delegate void DataSourceSelectedHandler(object sender, DataSourceSelectedEventArgs e);
    public delegate void DataSourceDeletedHandler(object sender, DataSourceDeletedEventArgs e);

    /// <summary>
    /// Summary description for XDbDataSources.
    /// </summary>
    public class XDbDataSources : System.Windows.Forms.UserControl
    {
        private PnPDatabase m_db;
        private event DataSourceSelectedHandler m_dsevents;
        private event DataSourceDeletedHandler m_dsdevents;
        private System.Windows.Forms.ListBox m_lstBoxDataSources;
        private System.Windows.Forms.Button m_btnAdd;
        private System.Windows.Forms.Button m_btmDelete;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public XDbDataSources()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        public void Initialize( PnPDatabase db )
        {
            m_db = db;
            this.Refresh( false );
        }

        /// <summary>
        /// Keeps the selected name before clearing, since Clear drops the selection; with
        /// bKeepSelection false the first item is chosen instead, or nothing when the list is
        /// empty.
        /// </summary>
        public void Refresh( bool bKeepSelection )
        {
            if ( m_db != null )
            {
                string      selected    = m_lstBoxDataSources.SelectedItem as string;
                m_lstBoxDataSources.Items.Clear();
                foreach ( PnPXDbDatasource ds in m_db.XDbReferenceManager.Datasources )
                {
                    m_lstBoxDataSources.Items.Add( ds.Name );
                }
                if (!bKeepSelection)
                {
                    if (m_lstBoxDataSources.Items.Count > 0)
                        selected = m_lstBoxDataSources.Items[0] as string;
                    else
                        selected = null;
                }
                // Reselecting raises SelectedIndexChanged, which reports the name through
                // DataSourceSelected.
                if (!string.IsNullOrEmpty( selected ))
                    m_lstBoxDataSources.SelectedItem = selected;
            }
            // This runs even without a database, which keeps both buttons disabled until
            // Initialize.
            UpdateButtonStates();
        }

        public System.Windows.Forms.Button AddButton
        {
            get { return m_btnAdd; }
        }

        public System.Windows.Forms.Button DeleteButton
        {
            get { return m_btmDelete; }
        }

        public string SelectedItem
        {
            get { return m_lstBoxDataSources.SelectedItem as string; }
            set 
            { 
                // Null is reported directly because the SelectedIndexChanged handler reports only
                // non-empty names, so clearing the selection would otherwise go unannounced.
                if (value == null)
                    FireDataSourceSelected( value );
                m_lstBoxDataSources.SelectedItem = value;
            }
        }

        /// <summary>
        /// Add needs only a database; Delete also needs a selected name.
        /// </summary>
        private void UpdateButtonStates()
        {
            if (m_db == null)
            {
                m_btmDelete.Enabled = false;
                m_btnAdd.Enabled = false;
                return;
            }
            m_btnAdd.Enabled = true;
            if (m_lstBoxDataSources.SelectedItem != null)
            {
                m_btmDelete.Enabled = true;
            }
            else
            {
                m_btmDelete.Enabled = false;
            }
        }

        #region Events
        public event DataSourceSelectedHandler DataSourceSelected
        {
            add { m_dsevents += value; }
            remove { m_dsevents -= value; }
        }
        protected void FireDataSourceSelected( string dsname )
        {
            if (m_dsevents != null)
                m_dsevents(this, new DataSourceSelectedEventArgs( dsname ));
        }

        public event DataSourceDeletedHandler DataSourceDeleted
        {
            add { m_dsdevents += value; }
            remove { m_dsdevents -= value; }
        }
        protected void FireDataSourceDeleted( string dsname )
        {
            if (m_dsdevents != null)
                m_dsdevents(this, new DataSourceDeletedEventArgs( dsname ));
        }


        #endregion

        #region Private Event Handlers
        /// <summary>
        /// Button states follow every change, but listeners hear only about real names, never about
        /// a cleared selection.
        /// </summary>
        private void m_lstBoxDataSources_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateButtonStates();
            if (!string.IsNullOrEmpty( this.SelectedItem ))
                FireDataSourceSelected( this.SelectedItem );
        }

        private void m_btmDelete_Click(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty( this.SelectedItem ))
                return;

            try
            {
                // The name is copied first because Refresh(false) moves the selection to the first
                // remaining item, after which SelectedItem would name a different source.
                string dsname = this.SelectedItem;
                m_db.XDbReferenceManager.Datasources.Remove( this.SelectedItem );
                this.Refresh( false );
                // Raised after the refresh, so listeners may already have received
                // DataSourceSelected for the new first item.
                FireDataSourceDeleted( dsname );
            }
            catch (Exception ex)
            {
                // A failure from Remove or from the refresh is shown in an error box, and
                // DataSourceDeleted is then not raised.
                MessageBox.Show( ex.Message, Properties.Resources.ErrorDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_lstBoxDataSources = new System.Windows.Forms.ListBox();
            this.m_btnAdd = new System.Windows.Forms.Button();
            this.m_btmDelete = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_lstBoxDataSources
            // 
            this.m_lstBoxDataSources.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lstBoxDataSources.FormattingEnabled = true;
            this.m_lstBoxDataSources.Location = new System.Drawing.Point(0, 0);
            this.m_lstBoxDataSources.Margin = new System.Windows.Forms.Padding(0);
            this.m_lstBoxDataSources.Name = "m_lstBoxDataSources";
            this.m_lstBoxDataSources.Size = new System.Drawing.Size(257, 264);
            this.m_lstBoxDataSources.TabIndex = 0;
            this.m_lstBoxDataSources.SelectedIndexChanged += new System.EventHandler(this.m_lstBoxDataSources_SelectedIndexChanged);
            // 
            // m_btnAdd
            // 
            this.m_btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnAdd.Enabled = false;
            this.m_btnAdd.Location = new System.Drawing.Point(102, 270);
            this.m_btnAdd.Name = "m_btnAdd";
            this.m_btnAdd.Size = new System.Drawing.Size(75, 23);
            this.m_btnAdd.TabIndex = 1;
            this.m_btnAdd.Text = "&Add";
            this.m_btnAdd.UseVisualStyleBackColor = true;
            // 
            // m_btmDelete
            // 
            this.m_btmDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btmDelete.Enabled = false;
            this.m_btmDelete.Location = new System.Drawing.Point(183, 270);
            this.m_btmDelete.Name = "m_btmDelete";
            this.m_btmDelete.Size = new System.Drawing.Size(75, 23);
            this.m_btmDelete.TabIndex = 2;
            this.m_btmDelete.Text = "&Delete";
            this.m_btmDelete.UseVisualStyleBackColor = true;
            this.m_btmDelete.Click += new System.EventHandler(this.m_btmDelete_Click);
            // 
            // XDbDataSources
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_btmDelete);
            this.Controls.Add(this.m_btnAdd);
            this.Controls.Add(this.m_lstBoxDataSources);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "XDbDataSources";
            this.Size = new System.Drawing.Size(257, 296);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
