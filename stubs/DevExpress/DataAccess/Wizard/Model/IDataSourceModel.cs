// Stands in for DevExpress.DataAccess.Wizard.Model.IDataSourceModel (DevExpress is not served):
// what the data source wizard is making.
namespace DevExpress.DataAccess.Wizard.Model
{
    public interface IDataSourceModel
    {
        object DataSource { get; set; }
    }
}
