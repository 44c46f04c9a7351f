// Stands in for DevExpress.XtraPrinting.Native.ExportOptionKind (DevExpress is not served): the
// settings an export options dialog shows, named as the options' properties.
namespace DevExpress.XtraPrinting.Native
{
    public enum ExportOptionKind
    {
        Separator,
        ExportMode,
        SheetName,
        Format,
        Title
    }
}
