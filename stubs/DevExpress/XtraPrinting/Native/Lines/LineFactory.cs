// Stands in for DevExpress.XtraPrinting.Native.Lines.LineFactory (DevExpress is not served): makes
// the WinForms line for a controller.
namespace DevExpress.XtraPrinting.Native.Lines
{
    public class LineFactory : LineFactoryBase
    {
        public override ILine CreateLine(BaseLineController controller)
        {
            return new BaseLine(controller.Options, controller.Property);
        }
    }
}
