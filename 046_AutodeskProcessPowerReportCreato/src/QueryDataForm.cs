using System.Data;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// Shows the rows a query gives.
    /// </summary>
    internal class QueryDataForm : Form
    {
        private readonly DataGridView m_dataGridView = new DataGridView();

        public QueryDataForm()
        {
            Text = Resources.ReportCreator.QryDataForm_Title;
            Width = 800;
            Height = 500;
            m_dataGridView.Dock = DockStyle.Fill;
            m_dataGridView.ReadOnly = true;
            m_dataGridView.AllowUserToAddRows = false;
            Controls.Add(m_dataGridView);
        }

        internal void SetDataSource(DataTable dt)
        {
            m_dataGridView.DataSource = dt;
        }
    }
}
