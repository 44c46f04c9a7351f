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
    /// This class is deprecated in 2013.
    /// This class is used to upgrade P&P Tools content in the format produced by 3dplant from version 1 (plant2010) to 
    /// version 2 (plant2011). During this upgrade process it is sometimes necessary 
    /// to call helper methods that are implemented internally by the repository by referencing
    /// the PnPDataObjects assembly, which is independent of the PartsRepository assembly. 
    /// Ordinarily this would not be necessary, as the PartsRepository wraps most of the functions
    /// implemented by the DataObjects. However, this class performs direct database level updates
    /// in some situations to optimize performance or handle cases that are not directly supported
    /// by the schema update methods within the catalog or specification classes themselves, directly.
    /// </summary>
    public class Upgrader2012 : Upgrader
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Upgrader2012()
        {
            // Both content roots start empty, so CopyCatalogDependencies does nothing unless the
            // caller sets them.
            m_originalcontentlocation = string.Empty;
            m_destcontentlocation = string.Empty;
            m_catalogs = new Dictionary<string, bool>();
        }
        /// <summary>
        /// Performs a version upgrade on the supplied repository (specification or catalog).
        /// </summary>
        /// <param name="rep">The repository object opened read-write. The object should be nontransactional</param>
        public void Upgrade(PartsRepository.PartsRepository rep)
        {
            //First retrieve the version from the opened repository
            string version = ContentVersion.RepositoryVersion(rep);
            // Only majors are compared. For this class the target is "3_0", so "1_0" and "2_0"
            // content is upgraded.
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
            // A specification contributes the catalogs it references, while a catalog contributes
            // only its own name. Other repository kinds copy no dependencies.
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
                // The map is never cleared between calls, so ReferencedCatalogs collects names
                // from every repository upgraded by this instance until ClearReferencedCatalogs is
                // called.
                m_catalogs[catalog] = false;
            }
            //Add columns and properties necessary to upgrade the repository here.
            PnPTable reptab = rep.Database.Tables["RepositoryDescriptor"];
            //Add a version column to the repository to track this properly going forward.
            if (reptab.Columns.Contains("Version") == false)
            {
                // The column must exist before rep.Version is set below, because older content has
                // no Version column to write into.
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
                // Auto-accept is disabled so that Upgrade(rep) decides when to commit through its
                // own AcceptChanges call.
                rep.AutoAccept = false;
                Upgrade(rep);
            }
        }
        /// <summary>
        /// Gets the target version to which this upgrade proceeds.
        /// </summary>
        public string TargetVersion { get { return ContentVersion.PLANT2012; } }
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
            //Update for the Crossover class changes. For 3dplant 2010 and 2011, we update to the 2011 schema.
            PnPDatabase db = rep.Database;
            //First delete the "Crossover" table if it exists, and replace it with "TeeCrossover"
            UpgradeHelper.RemoveTable(db, "Crossover", "SingleBranchFitting");
            //Add the Crossover table back, and the TeeCrossover table
            UpgradeHelper.AddTable(db, "Crossover", "PipeRunComponent");
            UpgradeHelper.AddTable(db, "TeeCrossover", "SingleBranchFitting");
            //Add the new 2011 tables
            UpgradeHelper.AddTable(db, "Adapter", "PipeRunComponent");
            UpgradeHelper.AddTable(db, "Gland", "Fasteners");
            //Add the new columns to the Swage
            UpgradeHelper.AddColumn(db, "Swage", "Eccentricity", typeof(bool), -1);
            UpgradeHelper.AddColumn(db, "Tee", "Eccentricity", typeof(bool), -1);
            
            //Update the standard columns to include the Catalog Versioning information
            UpgradeHelper.AddColumn(db, "EngineeringItems", "PartVersion", typeof(string), 255);
            // A length is passed for the Guid column, though it may not apply to that type.
            UpgradeHelper.AddColumn(db, "EngineeringItems", "CatalogPartFamilyId", typeof(System.Guid), 255);
        }
    }
}
