// Stands in for DevExpress.DataAccess.UI.Wizard.IWizardCustomization (DevExpress is not served):
// a wizard as a customization service sees it: its model and the page it opens on.
using System;

namespace DevExpress.DataAccess.UI.Wizard
{
    public interface IWizardCustomization<TModel>
    {
        TModel Model { get; }

        Type StartPage { get; set; }
    }
}
