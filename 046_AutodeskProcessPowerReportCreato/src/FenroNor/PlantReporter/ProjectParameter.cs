/*
 * Declares a DevExpress report parameter type that adds nothing to its Parameter base.
 */
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;
using CustomWizardExample.Wizard;
using DevExpress.XtraReports.Parameters;

namespace FenroNor.PlantReporter
{
    public class ProjectParameter : Parameter { }
}
