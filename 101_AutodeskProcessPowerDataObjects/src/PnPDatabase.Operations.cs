namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>What was done to a database object.</summary>
    public enum PnPOperationCode
    {
        Insert,
        Update,
        Delete
    }

    /// <summary>An operation on a database object: its code and the object (a row, ...).</summary>
    public class PnPOperationOccurredEventArgs : EventArgs
    {
        public PnPOperationOccurredEventArgs(PnPOperationCode code, object data)
        {
            OperationCode = code;
            OperationData = data;
        }

        public PnPOperationCode OperationCode { get; private set; }

        public object OperationData { get; private set; }
    }

    public delegate void PnPOperationOccurredEventHandler(object sender, PnPOperationOccurredEventArgs e);

    public partial class PnPDatabase
    {
        /// <summary>Raised after a row is inserted into, changed in or deleted from the database.</summary>
        public event PnPOperationOccurredEventHandler OperationOccurred;

        internal void FireOperationOccurred(PnPOperationCode code, object data)
        {
            OperationOccurred?.Invoke(this, new PnPOperationOccurredEventArgs(code, data));
        }
    }
}
