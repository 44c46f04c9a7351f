// Stands in for DevExpress.Spreadsheet.Workbook (DevExpress is not served). The stand-in's Excel
// file is an XML spreadsheet (the Excel 2003 XML form, which Excel opens as .xls): one Worksheet
// element per sheet, one Row per row, cells as strings.
using System.Linq;
using System.Xml.Linq;

namespace DevExpress.Spreadsheet
{
    public class Workbook
    {
        private static readonly XNamespace Ss = "urn:schemas-microsoft-com:office:spreadsheet";

        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();

        public void LoadDocument(string path, DocumentFormat format)
        {
            Worksheets.Clear();
            foreach (XElement sheetElement in XDocument.Load(path).Root.Elements(Ss + "Worksheet"))
            {
                Worksheet sheet = Worksheets.Add((string)sheetElement.Attribute(Ss + "Name"));
                foreach (XElement row in sheetElement.Descendants(Ss + "Row"))
                    sheet.Rows.Add(row.Elements(Ss + "Cell").Select(c => (string)c.Element(Ss + "Data")).ToArray());
            }
        }

        public void SaveDocument(string path, DocumentFormat format)
        {
            XElement root = new XElement(Ss + "Workbook", new XAttribute(XNamespace.Xmlns + "ss", Ss),
                Worksheets.Select(sheet => new XElement(Ss + "Worksheet", new XAttribute(Ss + "Name", sheet.Name),
                    new XElement(Ss + "Table", sheet.Rows.Select(row => new XElement(Ss + "Row",
                        row.Select(cell => new XElement(Ss + "Cell", new XElement(Ss + "Data",
                            new XAttribute(Ss + "Type", "String"), cell)))))))));
            new XDocument(new XProcessingInstruction("mso-application", "progid=\"Excel.Sheet\""), root).Save(path);
        }
    }
}
