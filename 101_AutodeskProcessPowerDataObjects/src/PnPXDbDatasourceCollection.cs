/*
 * Adds a case-insensitive name lookup to an ordered list of data sources; Contains and Remove by
 * name rest on it and act on the first match.
 */
using System.Collections.ObjectModel;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>The outside data sources of a database, also by name (without case).</summary>
    public class PnPXDbDatasourceCollection : Collection<PnPXDbDatasource>
    {
        public PnPXDbDatasource this[string name]
        {
            get { return this.FirstOrDefault(datasource => string.Equals(datasource.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public bool Remove(string name)
        {
            PnPXDbDatasource datasource = this[name];
            // A second source with the same name stays; returns false when no name matches.
            return datasource != null && Remove(datasource);
        }
    }
}
