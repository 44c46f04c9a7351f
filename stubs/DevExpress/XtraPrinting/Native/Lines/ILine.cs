// Stands in for DevExpress.XtraPrinting.Native.Lines.ILine (DevExpress is not served): one line
// of an options dialog.
namespace DevExpress.XtraPrinting.Native.Lines
{
    public interface ILine
    {
        /// <summary>Writes the value shown back to the options.</summary>
        void Apply();
    }
}
