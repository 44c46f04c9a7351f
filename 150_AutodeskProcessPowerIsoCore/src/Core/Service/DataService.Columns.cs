namespace Autodesk.ProcessPower.Iso.Core.Service
{
    public partial class DataService
    {
        // the columns of a component data table (the names the iso UI's PCF writer builds its tables with)
        public const string Code = "Code";
        public const string Type = "Type";
        public const string Size = "Size";
        public const string ConnectionSize = "ConnectionSize";
        public const string Length = "Length";
        public const string Quantity = "Quantity";
        public const string SymbolName = "SymbolName";
        public const string Offset = "Offset";
        public const string Exists = "Exists";
        public const string NonReporting = "NonReporting";
        public const string HasInsulation = "HasInsulation";
        public const string MeasurementColumnNames = "MeasurementColumnNames";
    }
}
