/*
 * A user control that edits one cross-database data source's name and connection string, leaving
 * the database untouched until Apply. Initialize, called directly or by a constructor, keeps a
 * detached PnPXDbDatasource in m_ds as the working copy. Define opens the Data Link dialog through
 * late-bound COM objects. It puts the chosen connection string on a fresh copy, enables Apply and
 * calls Connect on the copy. Apply either adds that copy under the typed name or writes its
 * connection string onto the stored source of that name, then raises DataSourceChangesApplied.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using System.Runtime.InteropServices;

namespace XDbReferenceUI
{
    public delegate void DataSourceChangesAppliedHandler(object sender, DataSourceChangesAppliedEventArgs e);
    /// <summary>
    /// Summary description for XDbDataSource.
    /// </summary>
    public class XDbDataSource : System.Windows.Forms.UserControl
    {
        private PnPDatabase         m_db;
        private PnPXDbDatasource    m_ds;
        /// <summary>
        /// True while the edited source is not yet in the database; Apply uses it to choose between
        /// adding and updating, and clears it after an add.
        /// </summary>
        private bool                m_bNew;

        private event DataSourceChangesAppliedHandler m_dsaevent;

        private System.Windows.Forms.Label m_lblNameTag;
        private System.Windows.Forms.Label m_lblConnectionStringTag;
        private System.Windows.Forms.Label m_lblConnecitonString;
        private System.Windows.Forms.Button m_btnDefine;
        private System.Windows.Forms.Button m_btnApply;
        private System.Windows.Forms.TextBox m_edtName;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public XDbDataSource()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
        public XDbDataSource( PnPDatabase db, string dsname, bool bNew )
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            Initialize( db, dsname, bNew );
        }
        public XDbDataSource( PnPDatabase db )
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            Initialize( db );
        }
        /// <summary>
        /// Prepares a brand-new source with a unique default name in an editable name box; nothing
        /// is added to the database here.
        /// </summary>
        public void Initialize( PnPDatabase db )
        {
            m_db = db;
            m_bNew = true;

            // Auto-generate a data source name
            string      basename    = "Data Source";
            // The suffix starts at 1 and climbs past names already taken: with Data Source1 and
            // Data Source2 in use, the loop stops at Data Source3.
            int         count       = 1;
            string      dsname      = string.Format( "{0}{1}", basename, count );
            while ( m_db.XDbReferenceManager.Datasources.Contains( dsname ) )
            {
                count++;
                dsname      = string.Format( "{0}{1}", basename, count );
            }
            m_ds = new PnPXDbDatasource( dsname );
            m_edtName.Text = dsname;
            m_edtName.Enabled = true;

            m_lblConnecitonString.Text = m_ds.ConnectionString;
            // Apply stays disabled until Define has produced a connection string.
            m_btnApply.Enabled = false;
        }
        /// <summary>
        /// Loads a named source for editing; the name box is disabled in both branches, so the name
        /// can be edited only after the other overload.
        /// </summary>
        public void Initialize( PnPDatabase db, string dsname, bool bNew )
        {
            m_db        = db;
            m_edtName.Text  = dsname;
            m_bNew      = bNew;
            
            if ( bNew )
            {
                m_edtName.Enabled = false;
                m_ds = new PnPXDbDatasource( dsname );
            }
            else
            {
                m_edtName.Enabled = false;
                // Copies the stored source's connection string onto a detached object so that
                // edits stay local until Apply writes them back.
                PnPXDbDatasource        ds   = m_db.XDbReferenceManager.Datasources[dsname];
                m_ds = new PnPXDbDatasource( dsname );
                m_ds.ConnectionString = ds.ConnectionString;
            }

            m_lblConnecitonString.Text = m_ds.ConnectionString;
            m_btnApply.Enabled = false;
        }

        #region Event Provisions
        public event DataSourceChangesAppliedHandler DataSourceChangesApplied
        {
            add { m_dsaevent += value; }
            remove { m_dsaevent -= value; }
        }
        protected void FireDataSourceChangesApplied( string dsname, bool bNew )
        {
            if ( m_dsaevent != null )
                m_dsaevent(this, new DataSourceChangesAppliedEventArgs( dsname, bNew ));
        }
        #endregion

        #region Private Event Handlers
        /// <summary>
        /// Without a working copy the dialog starts empty through PromptNew; otherwise PromptEdit
        /// starts from the current connection string, and cancelling leaves everything as it was.
        /// </summary>
        private void m_btnDefine_Click(object sender, System.EventArgs e)
        {
            // The class that we want to instantiate is referenced in msdasc.dll
            // We create it late-bound from its CLSID
            MSDASC.DataLinks datalink = (MSDASC.DataLinks)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2206CDB2-19C1-11D1-89E0-00C04FD7A829")));
            ADODB.Connection conn = (ADODB.Connection)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00000514-0000-0010-8000-00AA006D2EA4")));
            if ( m_ds == null )
            {
                conn = datalink.PromptNew() as ADODB.Connection;
            }
            else
            {
                // PromptEdit takes the connection by ref as an object; conn is read afterwards,
                // relying on the dialog editing that same instance.
                object obj = conn;
                conn.ConnectionString = m_ds.ConnectionString;
                if ( !datalink.PromptEdit(ref obj))
                    conn = null;
            }

            if ( conn != null)
            {
                try
                {
                    // Open a PnPDatasource. We do not want to save any changes to the database
                    // until the user presses Apply. If we open a data source PnPDatabase will
                    // add it to its list and save when the database is saved. We can't have that.
                    m_ds = new PnPXDbDatasource(m_edtName.Text);
                    m_ds.ConnectionString = conn.ConnectionString;
                    m_lblConnecitonString.Text = m_ds.ConnectionString;
                    // Apply is enabled before Connect, so a connection string that fails to
                    // connect is still shown and can be applied; the failure only produces a
                    // message box.
                    m_btnApply.Enabled = true;

                    m_ds.Connect(string.Empty, string.Empty);
                }
                catch ( Exception ex )
                {
                    MessageBox.Show( ex.Message, Properties.Resources.ErrorDialogTitle );
                }
            }
        
        }

        /// <summary>
        /// A new source is added under the current name and its name locked. An existing one receives only the
        /// connection string.
        /// </summary>
        private void m_btnApply_Click(object sender, System.EventArgs e)
        {
            // The new source is rebuilt from the name box at click time, so a name typed after
            // Define is the one that gets added.
            if ( m_bNew )
            {
                string connstr = m_ds.ConnectionString;
                m_ds = new PnPXDbDatasource( m_edtName.Text );
                m_ds.ConnectionString = connstr;
                m_db.XDbReferenceManager.Datasources.Add( m_ds );
                m_bNew = false;
                m_edtName.Enabled = false;
            }
            else
            {
                // Looks the stored source up by the name box text, which is disabled for existing
                // sources and so still holds the loaded name.
                m_db.XDbReferenceManager.Datasources[m_edtName.Text].ConnectionString = m_ds.ConnectionString;
            }

            // Disabled again until the next Define, so a second click cannot add the same source
            // twice.
            m_btnApply.Enabled = false;

            FireDataSourceChangesApplied( m_edtName.Text, m_bNew );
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
            this.m_lblNameTag = new System.Windows.Forms.Label();
            this.m_lblConnectionStringTag = new System.Windows.Forms.Label();
            this.m_lblConnecitonString = new System.Windows.Forms.Label();
            this.m_btnDefine = new System.Windows.Forms.Button();
            this.m_btnApply = new System.Windows.Forms.Button();
            this.m_edtName = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_lblNameTag
            // 
            this.m_lblNameTag.AutoSize = true;
            this.m_lblNameTag.Location = new System.Drawing.Point(13, 16);
            this.m_lblNameTag.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.m_lblNameTag.Name = "m_lblNameTag";
            this.m_lblNameTag.Size = new System.Drawing.Size(38, 13);
            this.m_lblNameTag.TabIndex = 0;
            this.m_lblNameTag.Text = "&Name:";
            // 
            // m_lblConnectionStringTag
            // 
            this.m_lblConnectionStringTag.AutoSize = true;
            this.m_lblConnectionStringTag.Location = new System.Drawing.Point(13, 63);
            this.m_lblConnectionStringTag.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.m_lblConnectionStringTag.Name = "m_lblConnectionStringTag";
            this.m_lblConnectionStringTag.Size = new System.Drawing.Size(94, 13);
            this.m_lblConnectionStringTag.TabIndex = 2;
            this.m_lblConnectionStringTag.Text = "Connection String:";
            // 
            // m_lblConnecitonString
            // 
            this.m_lblConnecitonString.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblConnecitonString.BackColor = System.Drawing.SystemColors.Window;
            this.m_lblConnecitonString.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_lblConnecitonString.Location = new System.Drawing.Point(16, 78);
            this.m_lblConnecitonString.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.m_lblConnecitonString.Name = "m_lblConnecitonString";
            this.m_lblConnecitonString.Size = new System.Drawing.Size(257, 63);
            this.m_lblConnecitonString.TabIndex = 3;
            this.m_lblConnecitonString.Text = "label1";
            // 
            // m_btnDefine
            // 
            this.m_btnDefine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnDefine.Location = new System.Drawing.Point(198, 153);
            this.m_btnDefine.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.m_btnDefine.Name = "m_btnDefine";
            this.m_btnDefine.Size = new System.Drawing.Size(75, 23);
            this.m_btnDefine.TabIndex = 4;
            this.m_btnDefine.Text = "Defi&ne ...";
            this.m_btnDefine.UseVisualStyleBackColor = true;
            this.m_btnDefine.Click += new System.EventHandler(this.m_btnDefine_Click);
            // 
            // m_btnApply
            // 
            this.m_btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnApply.Location = new System.Drawing.Point(119, 153);
            this.m_btnApply.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.m_btnApply.Name = "m_btnApply";
            this.m_btnApply.Size = new System.Drawing.Size(75, 23);
            this.m_btnApply.TabIndex = 5;
            this.m_btnApply.Text = "&Apply";
            this.m_btnApply.UseVisualStyleBackColor = true;
            this.m_btnApply.Click += new System.EventHandler(this.m_btnApply_Click);
            // 
            // m_edtName
            // 
            this.m_edtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_edtName.Location = new System.Drawing.Point(16, 31);
            this.m_edtName.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.m_edtName.Name = "m_edtName";
            this.m_edtName.Size = new System.Drawing.Size(257, 20);
            this.m_edtName.TabIndex = 6;
            // 
            // XDbDataSource
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_edtName);
            this.Controls.Add(this.m_btnApply);
            this.Controls.Add(this.m_btnDefine);
            this.Controls.Add(this.m_lblConnecitonString);
            this.Controls.Add(this.m_lblConnectionStringTag);
            this.Controls.Add(this.m_lblNameTag);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "XDbDataSource";
            this.Size = new System.Drawing.Size(284, 188);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
