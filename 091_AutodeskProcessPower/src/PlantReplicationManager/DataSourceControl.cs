/*
 * Shows a DBMS-type dropdown and, when the selection changes, puts a matching connection-parameter
 * control in the panel. That control, held as IConnectionParameters, stores the database link and
 * receives the existence-check flag. Setting the combo text in the constructor fires the selection
 * handler, so a SQL Server parameters control exists before EditLink or DatabaseLink is used.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PlantReplicationManager
{
    public partial class DataSourceControl : UserControl
    {
        public DataSourceControl()
        {
            InitializeComponent();
            // Default to SQL Server
            cmbDbmsType.Text = "SQL Server";
        }

        IConnectionParameters m_params;

        public void EditLink(PnPDatabaseLink dlink)
        {
            // Selecting an engine first swaps in the matching parameters control, so the link is
            // given to that control. An unrecognised engine leaves the current control and type in
            // place.
            if (String.Compare(dlink.DatabaseEngine, Autodesk.ProcessPower.DataObjects.PnPDatabase.MsSQLEngineClass) == 0)
            {
                this.cmbDbmsType.Text = "SQL Server";
            }
            else if (String.Compare(dlink.DatabaseEngine, Autodesk.ProcessPower.DataObjects.PnPDatabase.SQLiteEngineClass) == 0)
            {
                this.cmbDbmsType.Text = "SQLite";
            }
            m_params.DatabaseLink = dlink;
            // Locks the type so the edited link cannot be moved to a different parameters control.
            this.cmbDbmsType.Enabled = false;
        }

        public PnPDatabaseLink DatabaseLink
        {
            get { return m_params.DatabaseLink; }
        }

        /// <summary>
        /// Kept here as well as on the control so each newly created parameters control can be
        /// given the current value.
        /// </summary>
        bool m_bCheckExistance = true;

        public bool CheckDbExistance
        {
            get { return this.m_bCheckExistance; }
            set
            {
                this.m_bCheckExistance = value;
                // Transfer to any already loaded UI
                if (this.m_params != null)
                {
                    this.m_params.CheckDbExistance = value;
                }
            }
        }

        private void cmbDbmsType_SelectedIndexChanged(object sender, EventArgs e)
        {
            UserControl params_ui = null;
            if (String.Compare(this.cmbDbmsType.Text, "SQL Server") == 0)
            {
                params_ui = new SqlServerConnectionParameters();
            }
            else if (String.Compare(this.cmbDbmsType.Text, "SQLite") == 0)
            {
                params_ui = new SQLiteConnectionParameters();
            }
            if (params_ui != null)
            {
                this.panelDataSource.Controls.Clear();
                this.panelDataSource.Controls.Add(params_ui);
            }
            // Stays null if the created control does not implement IConnectionParameters.
            this.m_params = params_ui as IConnectionParameters;
            if (this.m_params != null)
            {
                // Initialize it
                this.m_params.CheckDbExistance = this.CheckDbExistance;
            }
        }
    }
}
