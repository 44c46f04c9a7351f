using System.IO;
using System.Text;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using FenroNor.PlantReporter;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// The report of a report configuration: its layout comes from and goes to the configuration's
    /// ReportLayout text (the report's XML layout), and it carries the project's properties as
    /// report parameters.
    /// </summary>
    internal class XtraReportTemplate : XtraReport
    {
        /// <summary>Loads the layout from a configuration's ReportLayout text.</summary>
        internal void FromEncryptedString(string layout)
        {
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(layout)))
            {
                LoadLayout(stream);
            }
        }

        /// <summary>The layout as a configuration's ReportLayout text.</summary>
        internal string ToEncryptedString()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                SaveLayoutToXml(stream);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>Sets the project parameter of that name, adding it when the report has none.</summary>
        internal void AddProjectParameter(string name, object value, string description)
        {
            Parameter parameter = Parameters[name];
            if (parameter == null)
            {
                parameter = new ProjectParameter();
                parameter.Name = name;
                Parameters.Add(parameter);
            }
            parameter.Value = value;
            parameter.Description = description;
        }
    }
}
