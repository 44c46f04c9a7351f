// Stands in for DevExpress.XtraPrinting.Native.Lines.LineFactoryBase (DevExpress is not served).
namespace DevExpress.XtraPrinting.Native.Lines
{
    public abstract class LineFactoryBase
    {
        public abstract ILine CreateLine(BaseLineController controller);
    }
}
