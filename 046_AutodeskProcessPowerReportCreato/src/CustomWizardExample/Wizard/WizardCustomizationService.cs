/*
 * Customizes the DevExpress report wizard so it opens on the master-detail data member selection
 * page with a standard report type. The data source wizard is left unchanged.
 */
using DevExpress.DataAccess.UI.Wizard;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.XtraReports.Wizards;
using DevExpress.XtraReports.Wizards.Presenters;
using System.ComponentModel.Design;

namespace CustomWizardExample.Wizard {
    class WizardCustomizationService : IWizardCustomizationService {
        #region IWizardCustomizationService Members
        void IWizardCustomizationService.CustomizeDataSourceWizard(IWizardCustomization<XtraReportModel> tool) {
        }
        void IWizardCustomizationService.CustomizeReportWizard(IWizardCustomization<XtraReportModel> tool) {
            tool.StartPage = typeof(MasterDetailSelectDataMembersPage<XtraReportModel>);
            tool.Model.ReportType = ReportType.Standard;
        }
        /// <summary>
        /// Both Try methods return false and create nothing themselves; TryCreateDataSource also
        /// sets its outputs to null.
        /// </summary>
        bool IWizardCustomizationService.TryCreateReport(IDesignerHost designerHost, XtraReportModel model, object dataSource, string dataMember)
        {
            return false;
        }
        bool IWizardCustomizationService.TryCreateDataSource(IDataSourceModel model, out object dataSource, out string dataMember)
        {
            dataSource = null;
            dataMember = null;
            return false;
        }
        #endregion
    }
}
