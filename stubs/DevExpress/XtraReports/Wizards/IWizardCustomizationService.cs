// Stands in for DevExpress.XtraReports.Wizards.IWizardCustomizationService (DevExpress is not
// served): lets an application shape the report and data source wizards.
using System.ComponentModel.Design;
using DevExpress.DataAccess.UI.Wizard;
using DevExpress.DataAccess.Wizard.Model;

namespace DevExpress.XtraReports.Wizards
{
    public interface IWizardCustomizationService
    {
        void CustomizeDataSourceWizard(IWizardCustomization<XtraReportModel> tool);
        void CustomizeReportWizard(IWizardCustomization<XtraReportModel> tool);
        bool TryCreateReport(IDesignerHost designerHost, XtraReportModel model, object dataSource, string dataMember);
        bool TryCreateDataSource(IDataSourceModel model, out object dataSource, out string dataMember);
    }
}
