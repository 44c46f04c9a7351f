namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>A column of a table of an outside data source, as its schema gives it.</summary>
    public class PnPXDbColumnDescriptor
    {
        public PnPXDbColumnDescriptor(string name, Type dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; }

        public Type DataType { get; }
    }
}
