/*
 * Saves and restores cross-database reference state for each project part of the current plant
 * project. Reference definitions go through each part's database XDbReferenceManager to a .edf
 * file in the project directory. Use status is the set of extension references that currently have
 * a runtime extension on their referencing table, and it goes to an XML file under the roamable
 * support folder. A lazily created single instance holds the per-part use-status list that
 * loading, replaying and saving share. The intended order is: LoadXDbUseStatusFiles reads the
 * list, InitPnPTablesExtension replays it onto tables, and UpdateXDbUseStatusFiles rebuilds it
 * from live tables and writes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;

namespace XDbReferenceManagerArx
{
    //===================================================================
    public class XDbReferencePersistManager
    {
        /// <summary>
        /// The one shared instance. It is created on the first read of PersistManager, and because
        /// the constructor is private that property is the only way to reach it.
        /// </summary>
        private static XDbReferencePersistManager s_persistMgr;
        public static XDbReferencePersistManager PersistManager
        {
            get 
            {
                if (s_persistMgr == null)
                {   // create lazily
                    s_persistMgr = new XDbReferencePersistManager();
                }
                return s_persistMgr;
            }
        }

        // The collection of persistence objects
        private List<XDbRefUseStatusPersist> m_useStatusPersists;

        /// <summary>
        /// Constructor
        /// </summary>
        private XDbReferencePersistManager()
        {
            // Holds one use-status object per project part. It is shared across calls, so
            // InitPnPTablesExtension replays whatever the most recent load or update left here.
            m_useStatusPersists = new List<XDbRefUseStatusPersist>();
        }
        #region Xml Config files Processing

        /// <summary>
        /// The persistence load function for the saved states from last section
        /// </summary>
        /// <returns></returns>
        public bool LoadXDbRefConfigFiles()
        {
            // False is returned only when no project is open or it has no parts. A failure on an
            // individual part is skipped and still leads to a true result.
            ProjectPartCollection prjParts = XDbUtils.GetAllCurrentPrjParts();
            if (prjParts == null || prjParts.Count == 0)
            {
                return false;
            }

            foreach (Project prj in prjParts)
            {
                string strFileFullName = XDbUtils.GetXDbRefDefFilePath(prj);
                // Parts without a saved .edf keep whatever definitions their reference manager
                // already has.
                if (!File.Exists(strFileFullName))
                {
                    continue;   // file not exist
                }

                // An exception from getting the database or parsing the file skips only this part,
                // and the remaining parts still load.
                try
                {
                    PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();
                    db.XDbReferenceManager.LoadXmlFile(strFileFullName);
                }
                catch (System.Exception)
                {
                    continue;	// some exception happened
                }
            }
            return true;
        }
        /// <summary>
        /// The persistence update function for the saved states for the next section
        /// </summary>
        /// <returns></returns>
        public bool UpdateXDbRefConfigFiles()
        {
            ProjectPartCollection prjParts = XDbUtils.GetAllCurrentPrjParts();
            if (prjParts == null || prjParts.Count == 0)
            {
                return false;
            }

            foreach (Project prj in prjParts)
            {
                // There is no existence check here, unlike loading. ToXmlFile is asked to write
                // the definitions for every part, creating or overwriting the .edf.
                string strFileFullName = XDbUtils.GetXDbRefDefFilePath(prj);
                try
                {
                    PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();
                    db.XDbReferenceManager.ToXmlFile(strFileFullName);
                }
                catch (System.Exception)
                {
                    continue;	// some exception happened
                }
            }
            return true;
        }
        #endregion // Xml Config files Processing

        // Load the xdb usestatus files during session and initialize the user state
        public bool LoadXDbUseStatusFiles()
        {
            ProjectPartCollection prjParts = XDbUtils.GetAllCurrentPrjParts();
            if (prjParts == null || prjParts.Count == 0)
            {
                return false;
            }

            // Clearing first means a part whose file is missing or unreadable drops out of the
            // list, so a later InitPnPTablesExtension replays only the parts that actually loaded.
            m_useStatusPersists.Clear();

            foreach (Project prj in prjParts)
            {
                string strFileFullName = XDbUtils.GetXDbUseStatusFilePath(prj);
                if (!File.Exists(strFileFullName))
                {
                    continue;   // file not exist
                }

                XDbRefUseStatusPersist usestatusObj = null;
                try
                {
                    // A malformed or unreadable XML file throws. That part is skipped and nothing
                    // is added for it.
                    usestatusObj = XDbRefUseStatusPersist.FromXmlFile(strFileFullName);
                }
                catch (System.Exception)
                {
                    continue;	// some exception happened
                }
                m_useStatusPersists.Add(usestatusObj);
            }
            return true;
        }

        // after the UI supported by g&v added to session, the use status for the PnPtables' runtime extensions may be
        // lost during LoadXDbUseStatusFiles; Therefore, we need to explicitly initialize these legacy extended tables...
        //
        public void InitPnPTablesExtension()
        {
            // Nothing to replay when no use-status file was loaded.
            if (m_useStatusPersists == null || m_useStatusPersists.Count == 0)
            {
                return;
            }

            foreach(XDbRefUseStatusPersist persiter in m_useStatusPersists)
            {
                string prjItem = persiter.PartName;
                // Parts are matched by the name saved in the file, so a part that is no longer in
                // the current project is skipped.
                Project prj = XDbUtils.GetProjectPartByName(prjItem);
                if (prj == null)
                {
                    continue;
                }
                PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();
                PnPXDbReferenceCollection refColl = db.XDbReferenceManager.References;
                if (refColl == null || refColl.Count==0)
                {
                    continue;
                }

                foreach (string use in persiter.UsedReferenceNames)
                {
                    // Only saved names that still exist and are still extensions are replayed. For
                    // example, if the file lists A and B and B has been removed, only A is added
                    // as a runtime extension on A's referencing table.
                    if (refColl.Contains(use) && refColl[use].IsExtension)
                    {
                        string tblName = refColl[use].Referencing.TableName;
                        // The referencing table may be missing from this database. Checking first
                        // avoids the indexer on an unknown name.
                        if (db.Tables.Contains(tblName))
                        {
                            db.Tables[tblName].AddRuntimeExtension(use); 
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the list from live tables, which replaces anything loaded earlier, then writes
        /// one file per part. If rebuilding finds no parts, it returns false and no file is
        /// touched.
        /// </summary>
        public bool UpdateXDbUseStatusFiles()
        {
            // do updates first
            if (!UpdateUseStatusPersists())
            {
                return false;
            }

            foreach (XDbRefUseStatusPersist persist in m_useStatusPersists)
            {
                Project prj = XDbUtils.GetProjectPartByName(persist.PartName);
                if (prj != null)
                {
                    string persistFullName = XDbUtils.GetXDbUseStatusFilePath(prj);
                    // An empty path means host services were unavailable or the support folder
                    // could not be created. That part is then skipped.
                    if (!string.IsNullOrEmpty(persistFullName))
                    {
                        try
                        {
                            // With at least one used reference, the file is written. With zero, an
                            // existing file is deleted instead of being left with an empty list,
                            // so the next load finds no file and skips the part.
                            if (persist.RefCount > 0)
                            {
                                persist.ToXmlFile(persistFullName);
                            }
                            else if (File.Exists(persistFullName))
                            {
                                File.Delete(persistFullName);
                            }
                        }
                        catch (System.Exception)
                        {
                            // A write or delete failure on one part does not stop the other parts
                            // from being saved.
                            continue;   // some error occurred
                        }
                    }
                }
            }
            return true;
        }
        private bool UpdateUseStatusPersists()
        {
            // The list is cleared before the project check, so with no parts it stays empty and
            // the caller writes nothing.
            m_useStatusPersists.Clear();

            ProjectPartCollection prjParts = XDbUtils.GetAllCurrentPrjParts();
            if (prjParts == null || prjParts.Count == 0)
            {
                return false;
            }

            foreach (Project prj in prjParts)
            {
                // Every part that reaches this line gets an entry, even with no used references. A
                // count of zero later causes its file to be deleted.
                XDbRefUseStatusPersist usestatusObj = new XDbRefUseStatusPersist(XDbUtils.GetPrjPartName(prj));

                PnPDatabase db = null;
                PnPXDbReferenceCollection refColl = null;
                try
                {
                    db = prj.DataLinksManager.GetPnPDatabase();
                    refColl = db.XDbReferenceManager.References;
                }
                catch (System.Exception)
                {
                    // If the database or reference collection cannot be obtained, the part gets no
                    // entry. Its existing use-status file is then neither rewritten nor deleted.
                    continue;	// some exception happened
                }
                foreach (PnPXDbReference xdbRef in refColl)
                {
                    string tblName = xdbRef.Referencing.TableName;
                    if (db.Tables.Contains(tblName))
                    {
                        // Only references whose referencing table exists in this database are
                        // tested. References to absent tables are left out of the saved status.
                        if (IsUsedReference(db.Tables[tblName], xdbRef))
                        {
                            usestatusObj.AddRefName(xdbRef.Name);
                        }
                    }                    
                }

                m_useStatusPersists.Add(usestatusObj);
            }

            return true;
        }

        /// <summary>
        /// A reference counts as used when it is an extension, the given table is its referencing
        /// table, and that table's runtime extensions contain the reference name. The table-name
        /// check always passes for the caller here, which looks the table up by that same name.
        /// </summary>
        private bool IsUsedReference(PnPTable table, PnPXDbReference xDbRef)
        {
            if (! xDbRef.IsExtension)
            {
                return false;
            }

            if (table.Name != xDbRef.Referencing.TableName)
            {
                return false;
            }

            if (!table.RuntimeExtensions.Contains(xDbRef.Name))
            {
                return false;
            }

            return true;
        }
    }

    //===================================================================
    // Utility class for helper functions in Xdb mgr
    public static class XDbUtils
    {
        // Get all the project parts within current project
        public static ProjectPartCollection GetAllCurrentPrjParts()
        {
            // Returns null when no plant project is open. Callers treat this the same as an empty
            // collection.
            PlantProject plantPrj = PlantApplication.CurrentProject;
            if (plantPrj == null)
            {
                return null;
            }

            return plantPrj.ProjectParts;
        }

        // Get the symbol name of the prj
        public static string GetPrjPartName(Project prj)
        {
            // Returns an empty string when the project or its owning plant project is null.
            if(prj == null)
            {
                return string.Empty;
            }
            PlantProject plantPrj = prj.OwnerPlantProject;
            if(plantPrj == null)
            {
                return string.Empty;
            }

            // The part name is looked up through the owning plant project's part collection, not
            // the current project.
            return plantPrj.ProjectParts.ProjectPartName(prj);
        }

        /// <summary>
        /// Get the prj part of the current project by its part name.
        /// </summary>
        /// <param name="sPartName"></param>
        /// <returns></returns>

        public static Project GetProjectPartByName(string sPartName)
        {
            PlantProject plantPrj = PlantApplication.CurrentProject;
            if (plantPrj == null)
            {
                return null;
            }

            // Checking first avoids indexing with an unknown name. The caller gets null and skips
            // that part.
            if (!plantPrj.ProjectParts.Contains(sPartName))
            {
                return null;
            }

            return plantPrj.ProjectParts[sPartName];
        }

        /// <summary>
        /// Returns exactly the same string as GetPrjPartName.
        /// </summary>
        public static string GetPrjPartDisplayName(Project prj)
        {
            return GetPrjPartName(prj);
        }

        /// <summary>
        /// Get the XDbRef definition file path (.edf file) by project 
        /// </summary>
        /// <param name="prj"></param>
        /// <returns></returns>
        public static string GetXDbRefDefFilePath(Project prj)
        {
            if (prj == null)
            {
                return string.Empty;
            }

            string prjPartName = GetPrjPartName(prj);
            // ChangeExtension appends or replaces the extension. For example, part name Piping in
            // project directory D gives D\Piping.edf.
            return Path.Combine( prj.ProjectDirectory, Path.ChangeExtension(prjPartName, ".edf") );
        }

        /// <summary>
        /// Get the XDbRef UseStatus file path ( .xml file) by project 
        /// </summary>
        /// <param name="prj"></param>
        /// <returns></returns>
        public static string GetXDbUseStatusFilePath(Project prj)
        {
            if (prj == null)
            {
                return string.Empty;
            }
            // Without host application services there is no roamable folder, so an empty path is
            // returned and callers skip the part.
            if (HostApplicationServices.Current == null)
            {
                return string.Empty;
            }

            string pjtName = prj.OwnerPlantProject.Name;
            string prjPartName = GetPrjPartName(prj);

 
            // The file is kept under the user's roamable root, not the shared project directory.
            // Use status is therefore kept per user profile, while the .edf definitions sit with
            // the project.
            string roamingFolder = HostApplicationServices.Current.RoamableRootFolder;
            
            // create support folder (for xml)

            string supportDir = Path.Combine(roamingFolder, @"Support\PnPProjects");
            // One subfolder per plant project name keeps parts of different projects that share a
            // part name apart.
            supportDir = Path.Combine(supportDir, pjtName);

            // Computing the path can create folders as a side effect, even during loading. If
            // creation fails, an empty path is returned instead of throwing.
            if (!Directory.Exists(supportDir))
            {
                try 
                {
                    Directory.CreateDirectory(supportDir);
                }				
                catch (System.Exception)
                {
                    return string.Empty;
                }
            }

            // For example, roaming root R, project P1 and part Piping give
            // R\Support\PnPProjects\P1\XDbMappingUseStatusPiping.xml.
            return Path.Combine(supportDir, string.Format("XDbMappingUseStatus{0}.xml", prjPartName) );
        }


    }
    //===================================================================
    [XmlRoot("XDbReferenceUseStatus", IsNullable = false)]
    public class XDbRefUseStatusPersist
    {
        /// <summary>
        /// Serialized as the ProjectPartName attribute. InitPnPTablesExtension and
        /// UpdateXDbUseStatusFiles use it to find the part again.
        /// </summary>
        private string m_prjPartName;

        /// <summary>
        /// Kept free of duplicates by AddRefName. Deserialization fills it through the get-only
        /// UsedReferenceNames property.
        /// </summary>
        private StringCollection m_useRefNames;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances when reading a
        /// file.
        /// </summary>
        public XDbRefUseStatusPersist()
        {
            m_prjPartName = string.Empty;
            m_useRefNames = new StringCollection();
        }

        public XDbRefUseStatusPersist(string sPartName)
        {
            m_prjPartName = sPartName;
            m_useRefNames = new StringCollection();
        }
  
        [XmlAttribute("ProjectPartName")]
        public string PartName
        {
            get { return m_prjPartName; }
            set { m_prjPartName = value; }
        }


        [XmlArray("UsedReferenceNames"), XmlArrayItem("UsedReferenceName", typeof(System.String))]
        public StringCollection UsedReferenceNames
        {
            get { return m_useRefNames; }
        }

        /// <summary>
        /// Derived from the list and excluded from the XML. It decides whether
        /// UpdateXDbUseStatusFiles writes or deletes the file.
        /// </summary>
        [XmlIgnore]
        public Int32 RefCount 
        { 
            get { return m_useRefNames.Count; } 
        }

        public void AddRefName(string sRefName)
        {
            // Duplicates are ignored. The comparison is case-sensitive, so names differing only in
            // case are both kept.
            if (!m_useRefNames.Contains(sRefName))
            {
                m_useRefNames.Add(sRefName);
            }
        }

        public void ToXmlFile(string fileName)
        {
            // An empty path returns without writing anything and without raising an error.
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            StreamWriter sr = null;
            try
            {
                // Opening the writer overwrites any existing file. Exceptions from here or from
                // serialization propagate to the caller, which catches them.
                sr = new StreamWriter(fileName);
                XmlSerializer serializer = new XmlSerializer(typeof(XDbRefUseStatusPersist));
 
                serializer.Serialize(sr, this );
                sr.Close();
            }				
            finally
            {
                // The finally block closes the writer even when serialization throws. Closing an
                // already closed writer has no effect.
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }

        public static XDbRefUseStatusPersist FromXmlFile(string fileName)
        {
            // Returns null only for an empty path. A missing file or bad XML throws instead, after
            // the reader is closed.
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            StreamReader reader = null;
            XmlSerializer ser = null;
            XDbRefUseStatusPersist statusObj = null;            
            try
            {
                reader = new StreamReader(fileName);
                ser = new XmlSerializer(typeof(XDbRefUseStatusPersist));
                // The cast assumes the root element matches XDbReferenceUseStatus. A different
                // root makes Deserialize throw.
                statusObj = (XDbRefUseStatusPersist)ser.Deserialize(reader);
            }				
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            return statusObj;
        }
    }
    public static class ConstStrings
    {
        //-------------------------------------
        // constants
        // PrjItem Types: ref:  PnPConstants.AddInNames
        public const string PRJPART_PNID = "PnId";
        public const string PRJPART_PIPING = "Piping";
        public const string PRJPART_ORTHO = "Ortho";
        public const string PRJPART_ISO = "Iso";
        public const string PRJPART_MISC = "Misc";
        public const string PRJPART_STRUCTURAL = "Structural";
    }

}
