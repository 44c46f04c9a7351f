using System.Xml.Serialization;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A reference from a table of this database to an outside database (XDb). An extension reference can be
    /// attached to its referencing table at run time (PnPTable.AddRuntimeExtension).
    /// </summary>
    [XmlType("XDbReference")]
    public partial class PnPXDbReference : ICloneable
    {
        public PnPXDbReference()
        {
        }

        public PnPXDbReference(string name)
        {
            Name = name;
        }

        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>The manager whose references hold this one (its database and data sources are read by Fill).</summary>
        internal PnPXDbReferenceManager Manager { get; set; }

        [XmlAttribute]
        public bool IsExtension { get; set; }

        /// <summary>The side of this database: the table holding the reference and its key.</summary>
        public PnPXDbReferencingKey Referencing { get; set; } = new PnPXDbReferencingKey();

        /// <summary>The outside side: data source, table and key.</summary>
        public PnPXDbReferencedKey Referenced { get; set; } = new PnPXDbReferencedKey();

        [XmlElement("ColumnMap")]
        public PnPXDbColumnMapCollection ColumnMap { get; set; } = new PnPXDbColumnMapCollection();

        /// <summary>A deep copy: editing the copy leaves this reference as it is.</summary>
        public object Clone()
        {
            PnPXDbReference copy = new PnPXDbReference(Name);
            copy.IsExtension = IsExtension;
            copy.Referencing = new PnPXDbReferencingKey(Referencing.TableName, Copy(Referencing.ForeignKey));
            copy.Referenced = new PnPXDbReferencedKey(Referenced.DatasourceName, Referenced.TableName, Copy(Referenced.PrimaryKey));
            foreach (PnPXDbColumnMapEntry entry in ColumnMap)
                copy.ColumnMap.Add(new PnPXDbColumnMapEntry(entry.LocalColumn, entry.ExternalColumn));
            return copy;
        }

        private static System.Collections.Specialized.StringCollection Copy(System.Collections.Specialized.StringCollection source)
        {
            System.Collections.Specialized.StringCollection copy = new System.Collections.Specialized.StringCollection();
            if (source != null)
                foreach (string value in source)
                    copy.Add(value);
            return copy;
        }
    }
}
