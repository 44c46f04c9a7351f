// Stands in for DevExpress.XtraReports.Wizards.Presenters.MasterDetailSelectDataMembersPage
// (DevExpress is not served): the wizard page choosing the data members a report shows.
namespace DevExpress.XtraReports.Wizards.Presenters
{
    public class MasterDetailSelectDataMembersPage<TModel>
    {
    }
}
