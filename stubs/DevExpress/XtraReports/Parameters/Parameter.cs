// Stands in for DevExpress.XtraReports.Parameters.Parameter (DevExpress is not served): a named
// value a report prints; a visible one is asked of the user before the report is built.
namespace DevExpress.XtraReports.Parameters
{
    public class Parameter
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public object Value { get; set; }

        public bool Visible { get; set; } = true;
    }
}
