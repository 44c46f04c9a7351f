/*
 * A panel that edits a link to a local database file. Reading DatabaseLink builds a new link from
 * the file box, and assigning a link copies its data source back into the box.
 */
using System.IO;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PlantReplicationManager
{
    /// <summary>
    /// Edits a local database link: the database file.
    /// </summary>
    public class SQLiteConnectionParameters : UserControl, IConnectionParameters
    {
        private TextBox txtFile = new TextBox();

        public SQLiteConnectionParameters()
        {
            TableLayoutPanel layout = new TableLayoutPanel();
            layout.Dock = DockStyle.Fill;
            layout.ColumnCount = 2;
            // This reuses the SQL Server panel's row helper, so both panels lay out their labels
            // and fields the same way.
            SqlServerConnectionParameters.AddRow(layout, "Database file:", txtFile);
            this.Controls.Add(layout);
            this.Dock = DockStyle.Fill;
        }

        public bool CheckDbExistance { get; set; }

        /// <summary>
        /// With CheckDbExistance set, a file that is not there gives FileNotFoundException.
        /// </summary>
        public PnPDatabaseLink DatabaseLink
        {
            get
            {
                // The existence check runs only when the link is read, so reading the property is
                // where the exception surfaces.
                if (CheckDbExistance && !File.Exists(txtFile.Text))
                {
                    throw new FileNotFoundException("The database file is not there.", txtFile.Text);
                }
                // A new link is built on each read, so changes to a returned link never reach the
                // panel.
                PnPDatabaseLink link = new PnPDatabaseLink();
                link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
                link.Add(PlantDatabaseReplicationManager.DataSource, txtFile.Text);
                return link;
            }
            set
            {
                // A missing or non-string parameter gives null, which the TextBox shows as empty
                // text.
                txtFile.Text = value.GetParameter(PlantDatabaseReplicationManager.DataSource) as string;
            }
        }
    }
}
