namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// One change to a database's schema or rows (a table, column, attribute or row added or removed), applied by
    /// Execute; project migration keeps a list of them in an XML file and applies them to a part's database.
    /// </summary>
    [Serializable]
    public abstract class PnPDbChange
    {
        /// <summary>Applies the change to db; false when it was not applied.</summary>
        public abstract bool Execute(PnPDatabase db);
    }
}
