namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>Names of the database's own schema objects.</summary>
    public static class PnPInformationSchema
    {
        /// <summary>The base table every class table derives from.</summary>
        public const string PNPBASE = PnPDatabase.PnPBase;
    }
}
