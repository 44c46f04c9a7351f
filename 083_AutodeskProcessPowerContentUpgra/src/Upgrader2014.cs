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
    /// This class is deprecated in 2015.
    /// This class is used to upgrade P&P Tools content in the format produced by 3dplant from 
    /// version 4 (plant2013) to version 5 (plant2014). During this upgrade process it is sometimes necessary 
    /// to call helper methods that are implemented internally by the repository by referencing
    /// the PnPDataObjects assembly, which is independent of the PartsRepository assembly. 
    /// Ordinarily this would not be necessary, as the PartsRepository wraps most of the functions
    /// implemented by the DataObjects. However, this class performs direct database level updates
    /// in some situations to optimize performance or handle cases that are not directly supported
    /// by the schema update methods within the catalog or specification classes themselves, directly.
    /// </summary>
    public class Upgrader2014 : Upgrader
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Upgrader2014()
        {
            m_originalcontentlocation = string.Empty;
            m_destcontentlocation = string.Empty;
            m_catalogs = new Dictionary<string, bool>();
            // The chain 2014, 2013, 2012 applies every older schema step, each of which skips
            // items already present.
            prevUpdSchema = new Upgrader2013(); 
        }
        /// <summary>
        /// Performs a version upgrade on the supplied repository (specification or catalog).
        /// </summary>
        /// <param name="rep">The repository object opened read-write. The object should be nontransactional</param>
        public void Upgrade(PartsRepository.PartsRepository rep)
        {
            //First retrieve the version from the opened repository
            string version = ContentVersion.RepositoryVersion(rep);
            //Check if this is already the current version. If it is, there is nothing to do
            if (string.CompareOrdinal(version, ContentVersion.PLANT2014) == 0)
            {
                return;
            }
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
                // Catalog names accumulate across calls until ClearReferencedCatalogs is called.
                m_catalogs[catalog] = false;
            }
            //Add columns and properties necessary to upgrade the repository here.
            PnPTable reptab = rep.Database.Tables["RepositoryDescriptor"];
            //Add a version column to the repository to track this properly going forward.
            if (reptab.Columns.Contains("Version") == false)
            {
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
                rep.AutoAccept = false;
                // Auto-accept is off, so the single AcceptChanges inside Upgrade(rep) commits all
                // the schema changes together.
                Upgrade(rep);
            }
        }
        /// <summary>
        /// Gets the target version to which this upgrade proceeds.
        /// </summary>
        public string TargetVersion { get { return ContentVersion.PLANT2014; } }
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
        private Upgrader2013 prevUpdSchema;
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
            //This content version (plant2014) adds two new columns on all standard pipe and pipe run component
            //tables. These columns represent the linear weight of the corresponding parts.
            //Define the set of standard table names of interest first
            StringCollection tabs = new StringCollection();
            // cols is never filled. Only tabs drives the loops.
            StringCollection cols = new StringCollection();
            tabs.Add("Pipe");
            tabs.Add("PipeBend");
            tabs.Add("Support");
            tabs.Add("ShapeData");
            foreach (string tab in tabs)
            {
                //Not all of these tables exist in every catalog, plus the Pipe Run Components are not
                //listed explicitly because they refer to the PipeRunComponent table. Thus, we do not
                //need to list them specifically.
                if (db.Tables.Contains(tab))
                {
                    PnPTable currTable = db.Tables[tab];
                    // The UNITTYPE link is set only on a fresh LinearWeight column. The unit
                    // column itself is added whenever it is missing.
                    if (UpgradeHelper.AddColumn(db, tab, "LinearWeight", typeof(double), -1) != null)
                    {
                        UpgradeHelper.AddColumnAttribute(db, tab, "LinearWeight", "UNITTYPE", "LinearWeightUnit");
                    }
                    UpgradeHelper.AddColumn(db, tab, "LinearWeightUnit", typeof(string), 255);
                }
            }
            tabs.Clear();
            cols.Clear();
            tabs.Add("PlateThickness");
            foreach (string tab in tabs)
            {
                //Not all of these tables exist in every catalog, plus the Pipe Run Components are not
                //listed explicitly because they refer to the PipeRunComponent table. Thus, we do not
                //need to list them specifically.
                if (db.Tables.Contains(tab))
                {
                    PnPTable currTable = db.Tables[tab];
                    // This works like the linear weight loop, but applies only to PlateThickness
                    // with the area weight columns.
                    if (UpgradeHelper.AddColumn(db, tab, "AreaWeight", typeof(double), -1) != null)
                    {
                        UpgradeHelper.AddColumnAttribute(db, tab, "AreaWeight", "UNITTYPE", "AreaWeightUnit");
                    }
                    UpgradeHelper.AddColumn(db, tab, "AreaWeightUnit", typeof(string), 255);
                }
            }
        }
    }
}
