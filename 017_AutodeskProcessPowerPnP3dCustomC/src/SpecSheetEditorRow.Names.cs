namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>The row's values under the names the spec and catalog editor (018) reads them by.</summary>
    public partial class SpecSheetEditorRow
    {
        public string MinSize => NominalSize;
        public string To => RangeDelimiter;
        public string MaxSize => MaxNominalSize;
        public string SpecName => Text;
        public string SpecDetails => Details;
        public string SpecialRowData => Text;
    }
}
