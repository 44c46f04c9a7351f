// Stands in for DevExpress.XtraPrinting.ExportOptions (DevExpress is not served): a report's
// options for each export kind.
namespace DevExpress.XtraPrinting
{
    /// <summary>
    /// Only eight kinds are held here, and Assign copies just these; the DevExpress class also
    /// holds Xlsx, Docx and more.
    /// </summary>
    public class ExportOptions
    {
        public TextExportOptions Text { get; } = new TextExportOptions();

        public CsvExportOptions Csv { get; } = new CsvExportOptions();

        public XlsExportOptions Xls { get; } = new XlsExportOptions();

        public RtfExportOptions Rtf { get; } = new RtfExportOptions();

        public ImageExportOptions Image { get; } = new ImageExportOptions();

        public HtmlExportOptions Html { get; } = new HtmlExportOptions();

        public MhtExportOptions Mht { get; } = new MhtExportOptions();

        public PdfExportOptions Pdf { get; } = new PdfExportOptions();

        public void Assign(ExportOptions source)
        {
            Text.Assign(source.Text);
            Csv.Assign(source.Csv);
            Xls.Assign(source.Xls);
            Rtf.Assign(source.Rtf);
            Image.Assign(source.Image);
            Html.Assign(source.Html);
            Mht.Assign(source.Mht);
            Pdf.Assign(source.Pdf);
        }
    }
}
