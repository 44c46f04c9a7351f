using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using AcPp = Autodesk.ProcessPower;

namespace Autodesk.ProcessPower.PnP3dCOGUI
{
    /// <summary>
    /// The COG report of the current drawing (PLANTCREATEREPORT): the weight and centre of gravity of its plant parts,
    /// one row per object or per line number, written as CSV to the file chosen. A drawing outside the open project,
    /// or without plant parts, gives no report.
    /// </summary>
    public class ReportGenerator : Form
    {
        private readonly ComboBox cbGroupBy = new ComboBox { Name = "cbGroupBy", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 12), Width = 200 };
        private readonly TextBox tbFile = new TextBox { Name = "tbFile", Location = new Point(12, 44), Width = 300 };
        private readonly Button btnBrowse = new Button { Name = "btnBrowse", Text = "...", Location = new Point(318, 42), Width = 30 };
        private readonly Button btnCreate = new Button { Name = "btnCreate", Text = "OK", Location = new Point(192, 76) };
        private readonly Button btnClose = new Button { Name = "btnClose", Text = "Cancel", Location = new Point(273, 76), DialogResult = DialogResult.Cancel };
        private readonly Label lblStatus = new Label { Name = "lblStatus", AutoSize = true, Location = new Point(12, 110) };

        public ReportGenerator()
        {
            Text = "COG Report";
            ClientSize = new Size(360, 140);
            StartPosition = FormStartPosition.CenterScreen;
            cbGroupBy.Items.AddRange(new object[] { Properties.Resources.IDS_COG_WEIGHT_REPORT_OBJECTS, Properties.Resources.IDS_COG_WEIGHT_REPORT__LINE_NUMBER });
            cbGroupBy.SelectedIndex = 0;
            btnBrowse.Click += (s, e) =>
            {
                using (SaveFileDialog dlg = new SaveFileDialog { Filter = Properties.Resources.Target_Csv, FileName = tbFile.Text })
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        tbFile.Text = dlg.FileName;
            };
            btnCreate.Click += (s, e) => lblStatus.Text = CreateReport(cbGroupBy.SelectedIndex == 1, tbFile.Text);
            Controls.AddRange(new Control[] { cbGroupBy, tbFile, btnBrowse, btnCreate, btnClose, lblStatus });
            CancelButton = btnClose;
        }

        /// <summary>Writes the report of the current drawing; the message to show.</summary>
        private static string CreateReport(bool byLineNumber, string fileName)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            AcPp.ProjectManager.Project piping = AcPp.PlantInstance.PlantApplication.ProjectPart("Piping");
            string drawingName = doc == null ? string.Empty : Path.GetFileName(doc.Name);
            if (doc == null || piping == null || piping.DataLinksManager.GetDrawingId(doc.Database) < 0)
                return Properties.Resources.InstallNotice;
            if (string.IsNullOrEmpty(fileName))
                return Properties.Resources.Select_Reports_Directory;

            StringBuilder csv = new StringBuilder();
            csv.AppendLine((byLineNumber ? Properties.Resources.IDS_COG_WEIGHT_REPORT__LINE_NUMBER : Properties.Resources.IDS_COG_WEIGHT_REPORT_OBJECTS) + ",Weight,X,Y,Z");
            using (Transaction tr = doc.Database.TransactionManager.StartOpenCloseTransaction())
            {
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(doc.Database), OpenMode.ForRead);
                List<PnP3dObjects.Part> parts = ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<PnP3dObjects.Part>().ToList();
                if (parts.Count == 0)
                    return string.Format(Properties.Resources.DWG_NotIn_Project, drawingName);
                IEnumerable<IGrouping<string, PnP3dObjects.Part>> groups = byLineNumber
                    ? parts.GroupBy(p => p.LineNumberTag)
                    : parts.GroupBy(p => p.PartType + " " + p.Handle);
                foreach (IGrouping<string, PnP3dObjects.Part> group in groups)
                {
                    PnP3dObjects.CenterOfGravity cog = new PnP3dObjects.CenterOfGravity();
                    cog.AddParts(new ObjectIdCollection(group.Select(p => p.ObjectId).ToArray()), true);
                    csv.AppendLine(string.Join(",", new[] { group.Key, cog.Weight.ToString(CultureInfo.InvariantCulture),
                        cog.Position.X.ToString(CultureInfo.InvariantCulture), cog.Position.Y.ToString(CultureInfo.InvariantCulture), cog.Position.Z.ToString(CultureInfo.InvariantCulture) }));
                }
            }
            File.WriteAllText(fileName, csv.ToString());
            return string.Format(Properties.Resources.FileNameDetermined, fileName);
        }
    }
}
