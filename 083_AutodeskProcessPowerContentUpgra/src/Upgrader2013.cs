using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.DataObjects;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.ContentUpgrade
{
    /// <summary>
    /// This class is deprecated in 2014.
    /// This class is used to upgrade P&P Tools content in the format produced by 3dplant from version 2(plant2011 and plant2012) to version 4 (plant2013). During this upgrade process it is sometimes necessary 
    /// to call helper methods that are implemented internally by the repository by referencing
    /// the PnPDataObjects assembly, which is independent of the PartsRepository assembly. 
    /// Ordinarily this would not be necessary, as the PartsRepository wraps most of the functions
    /// implemented by the DataObjects. However, this class performs direct database level updates
    /// in some situations to optimize performance or handle cases that are not directly supported
    /// by the schema update methods within the catalog or specification classes themselves, directly.
    /// </summary>
    public class Upgrader2013 : Upgrader
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Upgrader2013()
        {
            m_originalcontentlocation = string.Empty;
            m_destcontentlocation = string.Empty;
            m_catalogs = new Dictionary<string, bool>();
            // The 2013 schema upgrade is built on top of the 2012 upgrader, which is used only for
            // its schema steps and not its versioning or copying.
            prevUpdSchema = new Upgrader2012(); 
        }
        /// <summary>
        /// Performs a version upgrade on the supplied repository (specification or catalog).
        /// </summary>
        /// <param name="rep">The repository object opened read-write. The object should be nontransactional</param>
        public void Upgrade(PartsRepository.PartsRepository rep)
        {
            //First retrieve the version from the opened repository
            string version = ContentVersion.RepositoryVersion(rep);
            // The target is "4_0", so content of majors 1 to 3 is upgraded here.
            int vcomp = ContentVersion.CompareVersions(this.TargetVersion, version);
            //If the version is already up-to-date, then there is nothing to do.
            if (vcomp==0)
            {
                return;
            }
            //We cannot upgrade in reverse, so if this repository is a future version, we also do not
            //know how to proceed.
            if (vcomp < 0)
                throw new UpgradeException(CompletionCode.CannotUpgradeFromVersion);
            //Always run the database Upgrade call first, as this ensures the schema upgrade and base 
            //core asset upgrade occurs unconditionally.
            rep.Database.Upgrade();
            //Next, if this is a specification, we need to upgrade each relevant catalog that
            //is referenced.
            StringCollection catalogs = new StringCollection();
            if (rep is PipePartSpecification)
            {
                catalogs = (rep as PipePartSpecification).ReferencedCatalogs;
            }
            else if (rep is PipePartCatalog)
            {
                catalogs.Add(rep.Name);
            }
            //Add the catalogs to the map of catalogs upgraded
            foreach (string catalog in catalogs)
            {
                // Catalog names accumulate across calls on this instance. ClearReferencedCatalogs
                // resets them.
                m_catalogs[catalog] = false;
            }
            //Add columns and properties necessary to upgrade the repository here.
            PnPTable reptab = rep.Database.Tables["RepositoryDescriptor"];
            //Add a version column to the repository to track this properly going forward.
            if (reptab.Columns.Contains("Version") == false)
            {
                // Version and OriginalVersion columns are added only when missing, so content
                // already carrying them keeps its columns.
                PnPColumn verCol = new PnPColumn("Version", typeof(string), 32);
                reptab.Columns.Add(verCol);
            }
            //Set the version on the repository
            rep.Version = this.TargetVersion;
            //Also add a version column to the repository to track this properly going forward.
            if (reptab.Columns.Contains("OriginalVersion") == false)
            {
                PnPColumn verCol = new PnPColumn("OriginalVersion", typeof(string), 32);
                reptab.Columns.Add(verCol);
            }
            //Set the version on the repository
            rep.OriginalVersion = version;
            //Upgrade the catalog associated with the schema
            UpgradeSchema(rep);
            //Accept the changes
            rep.AcceptChanges();
            //Copy the catalog illustrations and other dependencies too
            UpgradeHelper.CopyCatalogDependencies(catalogs, this.OriginalContentRootFolder, this.DestinationContentRootFolder, version);
        }
        /// <summary>
        /// Performs a version upgrade on the supplied repository file (specification or catalog).
        /// </summary>
        /// <param name="fname">the name of the repository file to upgrade</param>
        public void Upgrade(string fname)
        {
            using (PartsRepository.PartsRepository rep = UpgradeHelper.OpenRepository(fname))
            {
                // Changes are held until the explicit AcceptChanges inside Upgrade(rep).
                rep.AutoAccept = false;
                Upgrade(rep);
            }
        }
        /// <summary>
        /// Gets the target version to which this upgrade proceeds.
        /// </summary>
        public string TargetVersion { get { return ContentVersion.PLANT2013; } }
        private string m_originalcontentlocation;
        /// <summary>
        /// The original content root folder location, as specified in the registry as the P3dContentRootPath value.
        /// </summary>
        public string OriginalContentRootFolder { get { return m_originalcontentlocation; } set { m_originalcontentlocation = value; } }
        private string m_destcontentlocation;
        /// <summary>
        /// The destination content root folder location. The file should be copied to this location. All assets that are
        /// copied as a result of upgrading this content (usually just the catalogs) will go here.
        /// </summary>
        public string DestinationContentRootFolder { get { return m_destcontentlocation; } set { m_destcontentlocation = value; } }
        private Upgrader2012 prevUpdSchema;
        private Dictionary<string, bool> m_catalogs;
        /// <summary>
        /// Property used internall, but made public for potential use. This property can be used to query the list of catalogs
        /// that were found during the current upgrade process.
        /// </summary>
        public StringCollection ReferencedCatalogs
        {
            get
            {
                StringCollection list = new StringCollection();
                foreach (string catalog in m_catalogs.Keys)
                {
                    list.Add(catalog);
                }
                return list;
            }
        }
        /// <summary>
        /// Clears the collection of referenced catelogs.
        /// </summary>
        public void ClearReferencedCatalogs()
        {
            m_catalogs.Clear();
        }


        /// <summary>
        /// This method updates the schema of the repository for the relevant
        /// version changes.
        /// </summary>
        /// <param name="rep">The repository</param>
        public void UpgradeSchema(PartsRepository.PartsRepository rep)
        {
            //Apply the schema changes of the previous version first.
            prevUpdSchema.UpgradeSchema(rep);
            PnPDatabase db = rep.Database;
            //Add the compatible bolt standard column to the bolt set
            UpgradeHelper.AddColumn(db, "BoltSet", "BoltCompatibleStd", typeof(string), 255);
            //Bolt length assets
            string tabName = "StandardBoltLength";
            string colName = "BoltCompatibleStd";
            // The hidden attribute is set only when the column was newly added, so a column a user
            // has made visible is not reset.
            if (UpgradeHelper.AddColumn(db, tabName, colName, typeof(string), 255)!=null)
            {
                db.Tables[tabName].SetColumnAttribute(colName, "ISHIDDEN", "TRUE");
            }
            StringCollection flangeedgedists=new StringCollection();
            flangeedgedists.AddRange(new string[]{"EngineeringItems", "Port"});
            foreach (string additionalname in flangeedgedists)
            {
                colName = "FlangeThickness";
                // Attributes are applied only to newly created FlangeThickness columns. An
                // existing column keeps its attributes.
                if (UpgradeHelper.AddColumn(db, additionalname, colName, typeof(double), -1)!=null)
                {
                    PnPTable itemtab=db.Tables[additionalname];
                    itemtab.SetColumnAttribute(colName, "UNITTYPE", "LengthUnit");
                    itemtab.SetColumnAttribute(colName, "PORTNAME", "Principal");
                    itemtab.SetColumnAttribute(colName, "ISREADONLY", "TRUE");
                    itemtab.SetColumnAttribute(colName, "ISREMOVABLE", "FALSE");
                }
            }
        }
    }
}
