using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>The XDb references of a database, also by name (without case).</summary>
    [XmlRoot("XDbReferences")]
    public class PnPXDbReferenceCollection : Collection<PnPXDbReference>
    {
        public PnPXDbReference this[string name]
        {
            get { return this.FirstOrDefault(reference => string.Equals(reference.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public bool Remove(string name)
        {
            PnPXDbReference reference = this[name];
            return reference != null && Remove(reference);
        }
    }
}
