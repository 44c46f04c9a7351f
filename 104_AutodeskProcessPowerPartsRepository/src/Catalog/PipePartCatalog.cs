using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository.Catalog
{
    /// <summary>
    /// A catalog of pipe parts (.pcat, .acat files).
    /// </summary>
    public partial class PipePartCatalog : PartsRepository
    {
        public const string DataFileExtension = "pcat";

        protected PipePartCatalog(PnPDatabase database)
            : base(database)
        {
        }

        public static PipePartCatalog OpenCatalog(string fileName)
        {
            return new PipePartCatalog(PnPDatabase.Open(fileName));
        }

        /// <summary>
        /// Makes a new catalog where the link points, with the part tables of the schema file (a
        /// database holding the tables, their columns and attributes, and no parts), and writes
        /// its name into a new RepositoryDescriptor row.
        /// </summary>
        public static PipePartCatalog CreateCatalog(string name, PnPDatabaseLink link, string schemaFile)
        {
            PnPDatabase database;
            using (PnPDatabase schema = PnPDatabase.Open(schemaFile))
                database = PnPDatabase.CreateCopy(link, schema);
            PipePartCatalog catalog = new PipePartCatalog(database);
            catalog.SetDescriptorValue("Name", name);
            return catalog;
        }

        /// <summary>
        /// Makes a new catalog where the link points holding the accepted tables and parts of the
        /// source, under the given name.
        /// </summary>
        public static PipePartCatalog CreateCopy(string name, PnPDatabaseLink link, PipePartCatalog source)
        {
            PipePartCatalog catalog = new PipePartCatalog(PnPDatabase.CreateCopy(link, source.Database));
            catalog.SetDescriptorValue("Name", name);
            return catalog;
        }
    }
}
