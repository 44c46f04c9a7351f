// Stands in for DevExpress.Spreadsheet.DocumentFormat (DevExpress is not served).
namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat
    {
        Xls
    }
}
