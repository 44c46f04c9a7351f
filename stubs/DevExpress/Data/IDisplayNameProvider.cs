// Stands in for DevExpress.Data.IDisplayNameProvider (DevExpress is not served): a data source
// that names itself and its fields for the report designer's field list.
namespace DevExpress.Data
{
    public interface IDisplayNameProvider
    {
        string GetDataSourceDisplayName();
        string GetFieldDisplayName(string[] fieldAccessors);
    }
}
