/*
 * Upgrades parts catalog and specification content to the 2015 version. Upgrade(string) opens the
 * repository, turns off auto-accept and passes it to Upgrade(PartsRepository). That method
 * compares versions, upgrades the database, records catalog names, and writes the Version and
 * OriginalVersion columns. It then runs the schema chain, accepts the changes and copies catalog
 * dependencies between the root folders. The schema upgrade delegates to the 2014 upgrader first,
 * so earlier changes exist before the pipe minimum cut length column is added. Referenced catalog
 * names accumulate across calls until ClearReferencedCatalogs is called.
 */
namespace Autodesk.ProcessPower.ContentUpgrade
{
    using System;
    using System.Collections.Specialized;
    using System.Collections.Generic;

    using Autodesk.ProcessPower.DataObjects;
    using Autodesk.ProcessPower.PartsRepository;
    using Autodesk.ProcessPower.PartsRepository.Catalog;
    using Autodesk.ProcessPower.PartsRepository.Specification;

    /// <summary>
    /// Used to upgrade content to the 2015 version.
    /// Adds the minimum cut length to pipes.
    /// </summary>
    public class Upgrader2015 : Upgrader
    {
        private string m_originalcontentlocation;
        private string m_destcontentlocation; 
        /// <summary>
        /// Previous-version upgrader whose schema changes are applied before this version's.
        /// </summary>
        private Upgrader2014 prevUpdSchema;
        /// <summary>
        /// Catalog names gathered across every Upgrade call; only the keys are read, and values are
        /// always written false.
        /// </summary>
        private Dictionary<string, bool> m_catalogs;  
	    
	    public Upgrader2015()
	    {
            m_originalcontentlocation = string.Empty;
            m_destcontentlocation = string.Empty;  
            m_catalogs = new Dictionary<string, bool>();
            prevUpdSchema = new Upgrader2014();
        }        
        #region IUpgrader implementation

        public void Upgrade(PartsRepository rep)
        {            
            string originalversion = ContentVersion.RepositoryVersion(rep);
            // Zero means the content is already at the target; a negative result means the content
            // is newer and is rejected below.
            int ret = ContentVersion.CompareVersions(TargetVersion, originalversion);
            if (ret == 0)
            {
                // Version already installed.
                return;
            }
            if (ret < 0)
            {
                throw new UpgradeException(
                    CompletionCode.CannotUpgradeFromVersion);
            }
            // Upgrade the database to the latest version.
            // This is necessary before we can continue.
            rep.Database.Upgrade();
            
            // Starts empty, so a repository that is neither a specification nor a catalog records
            // and copies no catalogs.
            StringCollection catalogs = new StringCollection();

            if (rep is PipePartSpecification)
            {
                // A specification contributes every catalog it references, while a catalog
                // contributes only its own name.
                catalogs = (rep as PipePartSpecification).ReferencedCatalogs;               
            }
            else if (rep is PipePartCatalog)
            {
                catalogs.Add(rep.Name);
            }

            foreach (string s in catalogs )
            {
                // Indexer assignment, so a name already seen in an earlier call is overwritten
                // instead of throwing as Add would.
                m_catalogs[s] = false ;
            }
            
            PnPTable tbl = rep.Database.Tables["RepositoryDescriptor"];
            // Add the Version column if not present.
            if (!(tbl.Columns.Contains("Version")))
            {
                // Added ahead of the rep.Version assignment below, with the same string type and
                // size 32 as OriginalVersion.
                PnPColumn col = new PnPColumn("Version", typeof(string), 32);                    
                tbl.Columns.Add(col);
            }
            // Now update the Version to be up-to-date.
            rep.Version = TargetVersion;   
            // Record the version the content had before the upgrade.
            if (!(tbl.Columns.Contains("OriginalVersion")))
            {
                PnPColumn col = new PnPColumn("OriginalVersion", typeof(string), 32);
                tbl.Columns.Add(col);
            }
            // Stores the version read before any change, not the target just written.
            rep.OriginalVersion = originalversion;            
            // Update schema.            
            this.UpgradeSchema(rep);
            // With AutoAccept off, as Upgrade(string) sets it, the changes are accepted here after
            // the schema upgrade.
            rep.AcceptChanges();

            // Copies dependencies only for this call's catalogs, not the accumulated set, and
            // reads both folder properties, so they must be set before Upgrade is called.
            UpgradeHelper.CopyCatalogDependencies(catalogs, OriginalContentRootFolder, DestinationContentRootFolder, originalversion);


        }
        public void Upgrade(string fname)
        {
            // Open the database.
            using (PartsRepository rep = UpgradeHelper.OpenRepository(fname))
            {
                // Not strictly neccessary, but ensures no one calls AcceptChanges before we're done.
                rep.AutoAccept = false;
                // The using block disposes the repository even if Upgrade throws, for example on a
                // newer version.
                Upgrade(rep);
            }
        }
        public string TargetVersion
        {
            get
            {
                return ContentVersion.PLANT2015;
            }
        }
        public string OriginalContentRootFolder
        {
            get
            {
                return m_originalcontentlocation;
            }
            set
            {
                m_originalcontentlocation = value;
            }
        }

        public string DestinationContentRootFolder
        {
            get
            {
                return m_destcontentlocation;
            }
            set
            {
                m_destcontentlocation = value;
            }
        }

        public StringCollection ReferencedCatalogs
        {
            get
            {
                // Builds a fresh collection each time, so callers' changes never alter the stored
                // names.
                StringCollection str = new StringCollection();

                foreach (string s in m_catalogs.Keys)
                {
                    str.Add(s);
                }

                return str;
            }
        }

        public void ClearReferencedCatalogs()
        {
            // Forgets only the catalog names; the folder settings are kept.
            m_catalogs.Clear();
        }
        #endregion
        #region Low-level database changes
        /// <summary>
        /// Updates the schema.
        /// </summary>
        /// <param name="rep">Rep.</param>
        public void UpgradeSchema(PartsRepository rep)
        {
            // Applies the 2014 schema changes first, so this version builds on earlier ones.
            prevUpdSchema.UpgradeSchema(rep);
            PnPDatabase db = rep.Database;

            string PIPE_TABLE = "Pipe";
            string MINCUTLENGTH_COLUMN = "MinCutLength";

            // The unit attribute is added only when the Pipe table exists and AddColumn returns
            // non-null.
            if (db.Tables.Contains(PIPE_TABLE) && UpgradeHelper.AddColumn(db, PIPE_TABLE, MINCUTLENGTH_COLUMN, typeof(double), -1) != null)
            {
                UpgradeHelper.AddColumnAttribute(db, PIPE_TABLE, MINCUTLENGTH_COLUMN, "UNITTYPE", "LengthUnit");        
            }
        }
        #endregion
    }
}
