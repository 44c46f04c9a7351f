// Stands in for DevExpress.XtraReports.UI.XtraReport (DevExpress is not served): a report over a
// data source whose current row the report's cells read from. Its layout is its name and the
// fields (columns of the data source) it prints, all of them when none is named. CreateDocument
// builds one page of the data source's rows; the exports write the pages' rows (a caption row,
// then one line per row) into a file of the kind asked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using DevExpress.Spreadsheet;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        /// <summary>The rows the report prints: a DataTable, a DataView or any list.</summary>
        public object DataSource { get; set; }

        /// <summary>Index of the row being printed. The stand-in has no print engine walking the
        /// rows, so whoever drives the report sets it.</summary>
        public int CurrentRowIndex { get; set; }

        public string Name { get; set; } = "Report";

        /// <summary>Names of the data source's columns the report prints, in order; all columns
        /// when empty.</summary>
        public List<string> Fields { get; } = new List<string>();

        public ParameterCollection Parameters { get; } = new ParameterCollection();

        /// <summary>Whether visible parameters are asked of the user before the document is built.</summary>
        public bool RequestParameters { get; set; } = true;

        /// <summary>Assemblies the report's scripts may use, separated by ';'.</summary>
        public string ScriptReferencesString { get; set; } = string.Empty;

        public PrintingSystem PrintingSystem { get; } = new PrintingSystem();

        public ExportOptions ExportOptions { get; } = new ExportOptions();

        public PageList Pages { get; } = new PageList();

        /// <summary>Value of the named column in the current row, or null when there is no such
        /// row or column.</summary>
        public object GetCurrentColumnValue(string fieldName)
        {
            IList rows = GetRows(DataSource);
            if (rows == null || CurrentRowIndex < 0 || CurrentRowIndex >= rows.Count)
                return null;

            object row = rows[CurrentRowIndex];
            PropertyDescriptorCollection columns = rows is ITypedList typed
                ? typed.GetItemProperties(null)
                : TypeDescriptor.GetProperties(row);
            PropertyDescriptor column = columns.Find(fieldName, true);
            return column?.GetValue(row);
        }

        internal static IList GetRows(object dataSource)
        {
            return dataSource is IListSource source ? source.GetList() : dataSource as IList;
        }

        #region Layout

        /// <summary>
        /// The stub writes only the report's name and its field list, unlike DevExpress, which
        /// saves the whole report definition with its bands and controls.
        /// </summary>
        public void SaveLayoutToXml(Stream stream)
        {
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                new XElement("XtraReport", new XAttribute("Name", Name ?? string.Empty),
                    Fields.Select(f => new XElement("Field", new XAttribute("Name", f)))).Save(writer);
        }

        /// <summary>
        /// The stub restores only the name and the field list, unlike DevExpress, which rebuilds
        /// the whole report from the saved definition.
        /// </summary>
        public void LoadLayout(Stream stream)
        {
            if (stream.CanSeek)
                stream.Position = 0;
            XElement layout = XElement.Load(stream);
            Name = (string)layout.Attribute("Name");
            Fields.Clear();
            Fields.AddRange(layout.Elements("Field").Select(f => (string)f.Attribute("Name")));
        }

        #endregion

        #region Document

        /// <summary>Builds the document: one page of the data source's rows, in the order the
        /// data source gives them (a DataTable's default view with its filter and sort).</summary>
        public void CreateDocument(bool buildPagesInBackground = false)
        {
            // The stub ignores buildPagesInBackground and always builds at once, as a single page
            // of rows. DevExpress instead lays the report's bands out over as many pages as they
            // take.
            Pages.Clear();
            IList rows = GetRows(DataSource) ?? new object[0];
            PropertyDescriptorCollection properties = rows is ITypedList typed
                ? typed.GetItemProperties(null)
                : rows.Count > 0 ? TypeDescriptor.GetProperties(rows[0]) : PropertyDescriptorCollection.Empty;
            List<PropertyDescriptor> columns = Fields.Count == 0
                ? properties.Cast<PropertyDescriptor>().ToList()
                : Fields.Select(f => properties.Find(f, true)).Where(p => p != null).ToList();

            DataTable table = DataSource as DataTable ?? (DataSource as DataView)?.Table;
            string[] captions = columns.Select(c => table != null && table.Columns.Contains(c.Name)
                ? table.Columns[c.Name].Caption : c.DisplayName).ToArray();
            List<string[]> cells = rows.Cast<object>().Select(row => columns.Select(c => Text(c.GetValue(row))).ToArray()).ToList();
            Pages.Add(new Page(captions, cells));
        }

        private static string Text(object value)
        {
            return value == null || value is DBNull ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>The caption row, then every row of every page.</summary>
        private List<string[]> DocumentLines()
        {
            if (Pages.Count == 0)
                CreateDocument();
            List<string[]> lines = new List<string[]> { Pages[0].Captions };
            foreach (Page page in Pages)
                lines.AddRange(page.Rows);
            return lines;
        }

        #endregion

        #region Export

        public void ExportToCsv(string path)
        {
            WriteSeparated(path, ExportOptions.Csv.Separator);
        }

        public void ExportToText(string path)
        {
            WriteSeparated(path, ExportOptions.Text.Separator);
        }

        private void WriteSeparated(string path, string separator)
        {
            File.WriteAllLines(path, DocumentLines().Select(line => string.Join(separator,
                line.Select(cell => cell.IndexOfAny((separator + "\"\r\n").ToCharArray()) >= 0
                    ? "\"" + cell.Replace("\"", "\"\"") + "\"" : cell))), Encoding.UTF8);
        }

        public void ExportToXls(string path)
        {
            Workbook book = new Workbook();
            book.Worksheets.Add(ExportOptions.Xls.SheetName).Rows.AddRange(DocumentLines());
            book.SaveDocument(path, DocumentFormat.Xls);
        }

        public void ExportToHtml(string path)
        {
            File.WriteAllText(path, Html(ExportOptions.Html.Title), Encoding.UTF8);
        }

        public void ExportToMht(string path)
        {
            const string boundary = "----=_NextPart_Report";
            File.WriteAllText(path, "MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"" + boundary
                + "\"; type=\"text/html\"\r\n\r\n--" + boundary + "\r\nContent-Type: text/html; charset=\"utf-8\"\r\n"
                + "Content-Transfer-Encoding: 8bit\r\n\r\n" + Html(ExportOptions.Mht.Title) + "\r\n--" + boundary + "--\r\n",
                Encoding.UTF8);
        }

        private string Html(string title)
        {
            List<string[]> lines = DocumentLines();
            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>")
                .Append(WebUtility.HtmlEncode(string.IsNullOrEmpty(title) ? Name : title)).Append("</title></head><body><table border=\"1\">");
            for (int i = 0; i < lines.Count; i++)
            {
                string tag = i == 0 ? "th" : "td";
                html.Append("<tr>").Append(string.Concat(lines[i].Select(c => "<" + tag + ">" + WebUtility.HtmlEncode(c) + "</" + tag + ">"))).Append("</tr>");
            }
            return html.Append("</table></body></html>").ToString();
        }

        public void ExportToRtf(string path)
        {
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\fs20");
            foreach (string[] line in DocumentLines())
            {
                rtf.Append(@"\trowd");
                for (int i = 1; i <= line.Length; i++)
                    rtf.Append(@"\cellx").Append(i * 2000);
                foreach (string cell in line)
                    rtf.Append(@"\intbl ").Append(RtfText(cell)).Append(@"\cell");
                rtf.Append(@"\row").AppendLine();
            }
            File.WriteAllText(path, rtf.Append("}").ToString(), Encoding.ASCII);
        }

        private static string RtfText(string text)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                    result.Append('\\').Append(c);
                else if (c > 127)
                    result.Append(@"\u").Append((int)(short)c).Append('?');
                else
                    result.Append(c);
            }
            return result.ToString();
        }

        /// <summary>A PDF of the report's text lines (cells separated by spaces), 50 lines a page.</summary>
        public void ExportToPdf(string path)
        {
            // The stub writes the padded text lines in 9-point Courier, 50 to a page, with any
            // character above 126 turned into '?'. DevExpress instead renders the report's
            // laid-out pages.
            List<string> text = PlainLines();
            int pageCount = Math.Max(1, (text.Count + 49) / 50);
            List<string> objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(0, pageCount).Select(p => (4 + 2 * p) + " 0 R")) + "] /Count " + pageCount + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Courier >>"
            };
            for (int p = 0; p < pageCount; p++)
            {
                StringBuilder content = new StringBuilder("BT /F1 9 Tf 11 TL 30 810 Td");
                foreach (string line in text.Skip(p * 50).Take(50))
                    content.Append(" (").Append(new string(line.Select(c => c > 126 ? '?' : c).ToArray())
                        .Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '");
                content.Append(" ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * p) + " 0 R >>");
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }

            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
        }

        public void ExportToImage(string path)
        {
            List<string> text = PlainLines();
            using (Font font = new Font(FontFamily.GenericMonospace, 9))
            using (Bitmap bitmap = new Bitmap(Math.Max(1, text.Max(l => l.Length)) * 8 + 20, text.Count * 15 + 20))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    for (int i = 0; i < text.Count; i++)
                        graphics.DrawString(text[i], font, Brushes.Black, 10, 10 + i * 15);
                }
                bitmap.Save(path, ExportOptions.Image.Format.ImageFormat);
            }
        }

        /// <summary>The lines as text, each column padded to its widest cell.</summary>
        private List<string> PlainLines()
        {
            List<string[]> lines = DocumentLines();
            int[] widths = Enumerable.Range(0, lines[0].Length).Select(i => lines.Max(l => i < l.Length ? l[i].Length : 0)).ToArray();
            return lines.Select(l => string.Join("  ", l.Select((c, i) => c.PadRight(widths[i]))).TrimEnd()).ToList();
        }

        #endregion

        #region Preview and print

        /// <summary>Shows the built document's rows in a window.</summary>
        public void ShowPreviewDialog()
        {
            // The stub's preview is a read-only grid of the caption row and the data rows, not the
            // print preview of laid-out pages that DevExpress shows.
            List<string[]> lines = DocumentLines();
            using (Form form = new Form { Text = Name, Width = 800, Height = 600 })
            {
                DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
                foreach (string caption in lines[0])
                    grid.Columns.Add(caption, caption);
                foreach (string[] row in lines.Skip(1))
                    grid.Rows.Add(row);
                form.Controls.Add(grid);
                form.ShowDialog();
            }
        }

        /// <summary>Asks for a printer, then prints on it.</summary>
        public void PrintDialog()
        {
            using (System.Windows.Forms.PrintDialog dialog = new System.Windows.Forms.PrintDialog { UseEXDialog = true })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    Print(dialog.PrinterSettings.PrinterName);
            }
        }

        /// <summary>Prints the document's text lines on the named printer (the default one when
        /// the name is empty).</summary>
        public void Print(string printerName)
        {
            // The stub prints the padded text lines, a page at a time until they run out, rather
            // than the laid-out report pages that DevExpress prints.
            List<string> text = PlainLines();
            int next = 0;
            using (Font font = new Font(FontFamily.GenericMonospace, 9))
            using (PrintDocument document = new PrintDocument { DocumentName = Name })
            {
                if (!string.IsNullOrEmpty(printerName))
                    document.PrinterSettings.PrinterName = printerName;
                document.PrintPage += (s, e) =>
                {
                    float y = e.MarginBounds.Top;
                    while (next < text.Count && y + font.Height <= e.MarginBounds.Bottom)
                    {
                        e.Graphics.DrawString(text[next++], font, Brushes.Black, e.MarginBounds.Left, y);
                        y += font.Height;
                    }
                    e.HasMorePages = next < text.Count;
                };
                document.Print();
            }
        }

        #endregion
    }
}
