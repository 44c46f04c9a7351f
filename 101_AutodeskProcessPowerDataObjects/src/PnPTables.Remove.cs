namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPTables
    {
        /// <summary>Takes the table of that name out of the database; false when there is none.</summary>
        public bool Remove(string name)
        {
            if (!Contains(name))
                return false;
            Remove(this[name]);
            return true;
        }
    }
}
