// Stands in for DevExpress.XtraReports.UserDesigner.XRDesignRibbonFormEx (DevExpress is not
// served): the designer window with a ribbon (the stand-in has none).
namespace DevExpress.XtraReports.UserDesigner
{
    public class XRDesignRibbonFormEx : XRDesignFormExBase
    {
    }
}
