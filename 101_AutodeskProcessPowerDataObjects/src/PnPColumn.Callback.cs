namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPColumn
    {
        /// <summary>The expressions of columns whose values the application computes (read only, or read and written) instead of an expression.</summary>
        public const string Callback = "#Callback";

        public const string ReadWriteCallback = "#ReadWriteCallback";
    }
}
