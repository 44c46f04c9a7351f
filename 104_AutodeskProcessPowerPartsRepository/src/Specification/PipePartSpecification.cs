using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    /// <summary>
    /// A pipe specification (.pspx file): parts taken from catalogs, each spec part naming its
    /// catalog in its CatalogId property.
    /// </summary>
    public partial class PipePartSpecification : PartsRepository
    {
        public const string CatalogIdProperty = "CatalogId";
        public const string PackageFileExtension = "pspx";
        public const string DataFileExtension = "pspc";

        protected PipePartSpecification(PnPDatabase database)
            : base(database)
        {
        }

        public static PipePartSpecification OpenSpecification(string fileName)
        {
            return new PipePartSpecification(PnPDatabase.Open(fileName));
        }

        /// <summary>
        /// Makes a new specification file holding the accepted tables and parts of the source,
        /// under the given name.
        /// </summary>
        public static PipePartSpecification CreateCopy(string name, string fileName, PipePartSpecification source)
        {
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", fileName);
            PipePartSpecification specification = new PipePartSpecification(PnPDatabase.CreateCopy(link, source.Database));
            specification.SetDescriptorValue("Name", name);
            return specification;
        }

        /// <summary>
        /// The names of the catalogs the spec parts come from, each once (names compare without
        /// case), in the order first met.
        /// </summary>
        public StringCollection ReferencedCatalogs
        {
            get
            {
                StringCollection catalogs = new StringCollection();
                HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (PnPTable table in Database.Tables.Where(t => t.AllColumns.Contains(CatalogIdProperty)))
                {
                    foreach (PnPRow row in table.Rows)
                    {
                        string catalog = row[CatalogIdProperty] as string;
                        if (!string.IsNullOrEmpty(catalog) && seen.Add(catalog))
                            catalogs.Add(catalog);
                    }
                }
                return catalogs;
            }
        }
    }
}
