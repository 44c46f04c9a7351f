using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.IO;
using Microsoft.Win32;
using Autodesk.ProcessPower.ContentUpgrade;

namespace Autodesk.ProcessPower.ContentUpgrade
{
    /// <summary>
    /// Encapsulates delegates for a 3dplant content copy and upgrade operation. This method is used to signal 
    /// notifications during the copy and upgrade process.
    /// </summary>
    /// <param name="e"></param>
    public delegate void CopyAndUpgradeEvent(CopyAndUpgradeEventArgs e);

    /// <summary>
    /// This exception defines a base class for exceptions thrown by the upgrade utilities.
    /// </summary>
    public class UpgradeException:System.Exception
    {
        /// <summary>
        /// The code that is thrown, for example CannotUpgradeFromVersion when content is newer than
        /// the upgrader's target.
        /// </summary>
        private CompletionCode m_code;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="code">The completion code for the upgrade operation.</param>
        public UpgradeException(CompletionCode code)
        {
            m_code = code;
        }
        /// <summary>
        /// Gets the upgrade exception code
        /// </summary>
        public CompletionCode Code { get { return m_code; } }
    }
    /// <summary>
    /// This class is a helper class that encapsulates methods for upgrading content in P&P 3D Plant.
    /// </summary>
    public class UpgradeHelper
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UpgradeHelper()
        {
        }
        #region Registry version helper methods
        /// <summary>
        /// Registry key for accessing the root path for the content corresponding
        /// to plant2010.
        /// </summary>
        static public string REGKEY_v_1_0 = @"HKEY_LOCAL_MACHINE\SOFTWARE\Autodesk\AutoCAD\R18.0\ACAD-8017:409\P3dContent";
        /// <summary>
        /// Registry key for accessing the root path for the content corresponding
        /// to plant2011
        /// </summary>
        static public string REGKEY_v_2_0 = @"HKEY_LOCAL_MACHINE\SOFTWARE\Autodesk\AutoCAD\R18.1\ACAD-9017:409\P3dContent";
        /// <summary>
        /// Registry key for accessing the root path for the content corresponding
        /// to plant2012
        /// </summary>
        static public string REGKEY_v_3_0 = @"HKEY_LOCAL_MACHINE\SOFTWARE\Autodesk\AutoCAD\R18.2\ACAD-9017:409\P3dContent";
        #endregion

        #region Content copy and upgrade routines
        /// <summary>
        /// Opens a specification or catalog at the specified location, locking for ReadWrite mode.
        /// The object may subsequently be upgraded and the upgrade transaction committed (implicitly or explicitly)
        /// </summary>
        /// <param name="fname">The name of the specification or catalog to open</param>
        /// <returns>A <see cref="PipePartSpecification"/> or <see cref="PipePartCatalog"/> object, based upon the kind of
        /// file that is opened.</returns>
        static public PartsRepository.PartsRepository OpenRepository(string fname)
        {
            // Dispatch is by extension only and ignores case. Anything other than .pspx, .pcat or
            // .acat is opened as a plain repository.
            string ext = Path.GetExtension(fname);
            if (string.Compare(ext, @".pspx", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return PipePartSpecification.OpenSpecification(fname);
            }
            else if ((string.Compare(ext, @".pcat", StringComparison.OrdinalIgnoreCase) == 0) || string.Compare(ext, @".acat", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return PipePartCatalog.OpenCatalog(fname);
            }
            else
            {
                return PartsRepository.PartsRepository.Open(fname);
            }
        }
        /// <summary>
        /// Copies and upgrades the content file supplied in the first argument. 
        /// This method is used to create a new, upgraded copy of a content file and any
        /// associated catalog content. If the original content file is subsequently upgraded
        /// then all catalogs that it references are upgraded with it.
        /// </summary>
        /// <param name="upg">The <see cref="Upgrader"/> object that defines the upgrade process. A valid object
        /// must be supplied.</param>
        /// <param name="cfile">The catalog file name</param>
        /// <param name="sourcecontentroot">The optional string that defines the folder where the content
        /// resides. This is the root folder relative to which referenced catalogs are located. If and empty
        /// string is supplied, the method attempts to locate associated catalog content in the "original"
        /// content location.</param>
        /// <param name="destfolderroot">The root folder where the new, upgraded content will be copied. A 
        /// subfolder will be created inside this folder corresponding to the version of the content that
        /// was upgraded, uniquely naming the folder for the content in question.</param>
        /// <param name="copy">Flag indicating whether to copy the content file to the target location, iff true. 
        /// If false, the file supplied in the cfile argument is upgraded in place, and no copy of the original
        /// content is created. Editing this flag is important, as there is no "undo" function patters to upgrading
        /// content in place.</param>
        /// <param name="eventHandler">Optional delegate that is notified prior to any "upgrade failure" conditions. This provides
        /// and opportunity to hook the operation should it fail midway, and it can be used to change the original content
        /// folder location, should the default openness for that location fail. An application can also hook into the upgrade
        /// operation to change the source and destination folder during an upgrade operation as well.</param>
        /// <returns>The full file location of the content file, if the content path is upgraded newly,
        /// or the existing content path if it is already upgraded.</returns>
        static public string CopyAndUpgrade(Upgrader upg, string cfile, string sourcecontentroot, string destfolderroot, bool copy,
            CopyAndUpgradeEvent eventHandler)
        {
            //This method locates supporting content relative to the root folder supplied in
            //the source content argument, if it is not empty. Otherwise, IFF the
            //destfolderroot is empty, the method copies the content in place.
            try
            {
                //First validate that this is a 3dplant content file, and determine its version
                string version = ContentVersion.FileVersion(cfile);
                // The version is checked in stages: unreadable, already current, unknown or
                // future, and then compared with the target of the supplied upgrader. Only content
                // older than that target goes on to be copied.
                if (string.IsNullOrEmpty(version))
                    return string.Empty; //Not content or can't handle it.
                //If this already current, there is nothing to do.
                if (ContentVersion.IsCurrentVersion(version))
                {
                    // Already current: the caller gets the unchanged input path, so a non-empty
                    // result does not always mean the file was upgraded.
                    return cfile;
                }
                //If this is a future version, we cannot handle it, so return.
                if (ContentVersion.IsKnownVersion(version) == false)
                    return string.Empty;
                //If the target version is older than the content version, again, return.
                int vcomp=ContentVersion.CompareVersions(upg.TargetVersion, version);
                // CompareVersions is called with the target first, so a positive value means the
                // content is older than the target and can be upgraded.
                if (vcomp == 0)
                {
                    return cfile;
                }
                if (vcomp < 0)
                    return string.Empty;
                //OK, we can handle it, so figure out where to go
                string archdir=string.Empty;
                if (!string.IsNullOrEmpty(destfolderroot))
                {
                    // For example, with destfolderroot "D:\out" and version "4_0", the archive
                    // folder is "D:\out\Migrated Content 4_0".
                    archdir=Path.Combine(destfolderroot, ContentVersion.GetSubfolderNameForVersion(version));
                    //Make the target directory
                    if (!Directory.Exists(archdir))
                        Directory.CreateDirectory(archdir);
                }
                //Figure out what needs to be copied.
                string filename=Path.GetFileName(cfile);
                string ext=Path.GetExtension(cfile);
                string scfile=archdir;
                string destfile=string.Empty;
                // Without a destination root there is nowhere to copy to, so the caller's copy
                // flag is forced off and the file is upgraded in place.
                if (!string.IsNullOrEmpty(scfile))
                    destfile=Path.Combine(scfile,filename);
                else
                    copy=false;

                //Now, locate the original content. This is either in the supplied
                //source content foler or in the "built in" content location
                string archcpath=sourcecontentroot;
                //If no location is supplied, check to see if we have an "original" version
                //that we can use as a "reference" for existing content. If not, the event
                //handler is asked to supply it.
                if (string.IsNullOrEmpty(archcpath))
                {
                    //Get the root path for this version and see if it exists
                    archcpath=GetContentRootForVersion(version);
                    //Validate the directory
                    if (!System.IO.Directory.Exists(archcpath))
                        archcpath=string.Empty;
                    //If that didn't work, the user is going to have to supply it
                    if (string.IsNullOrEmpty(archcpath) && eventHandler!=null)
                    {
                        //Notify about the event
                        CopyAndUpgradeEventArgs args=new CopyAndUpgradeEventArgs (CopyUpgradeEventType.OriginalContentNotFound, version) ;
                        // The handler runs only when no source root was given and the registry
                        // root is missing. It may cancel the operation or supply a path; leaving
                        // the path empty means catalog dependencies are skipped.
                        eventHandler.Invoke(args);
                        if (args.Cancel)
                        {
                            return string.Empty;
                        }
                        else 
                        {
                            // A handler's path is taken without checking that the folder exists.
                            archcpath=args.ContentPath;
                        }
                    }
                }
                //Now copy the files in.
                if (copy)
                {
                    //Copy in the actual file
                    File.Copy(cfile, destfile,true);
                    //Copy in the thumbnail file for pspx files, since the catalogs are already
                    //copied around in the upgrade method
                    if (string.CompareOrdinal(ext, @".pspx")==0)
                    {
                        // The .pspc companion is copied with overwrite. A missing .pspc throws,
                        // the outer catch turns that into an empty return, and the copied .pspx is
                        // left behind unupgraded.
                        string oldthumb=Path.ChangeExtension(cfile, @".pspc");
                        string thumb=Path.ChangeExtension(destfile, @".pspc");
                        File.Copy(oldthumb, thumb,true);
                    }
                }
                else
                {
                    //Otherwise set the destfile to the current file, and we'll upgrade it in place
                    destfile=cfile;
                }
                //Now upgrade the file
                upg.OriginalContentRootFolder=archcpath;
                // The destination is the archive folder, not the location of the upgraded file.
                // When upgrading in place it stays empty, so the upgrader copies no catalog
                // dependencies.
                upg.DestinationContentRootFolder=archdir;
                // Upgrade may throw UpgradeException or an I/O error. Both are swallowed below,
                // and the caller sees only an empty string.
                upg.Upgrade(destfile);
                return destfile;
            }
            catch (System.Exception)
            {
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns the prior content root folder for a supplied version.
        /// </summary>
        /// <param name="version">The version</param>
        /// <returns>If supplied, the result will be the registry value specified by the version's root key.
        /// If no key is specified for the version, or no value exists, the result will be an empty string.</returns>
        static public string GetContentRootForVersion(string version)
        {
            // Registry roots exist only for "1_0", "2_0" and "3_0". Any other version gets an
            // empty root.
            string regkey=string.Empty;
            string prevContentPath = string.Empty;
            //Select the appropriate version registry key
            if (string.CompareOrdinal(version, ContentVersion.PLANT2010)==0)
            {
                regkey=REGKEY_v_1_0;
            }
            else if (string.CompareOrdinal(version, ContentVersion.PLANT2011)==0)
            {
                regkey=REGKEY_v_2_0;
            }
            else if (string.CompareOrdinal(version, ContentVersion.PLANT2012)==0)
            {
                regkey=REGKEY_v_3_0;
            }
            //If we selected a key, we can get the content path
            if (!string.IsNullOrEmpty(regkey))
            {
                // Registry.GetValue returns null when the key is absent, and the supplied default
                // when only the value is absent. Both cases end up as an empty string here.
                object contentRootPath = Microsoft.Win32.Registry.GetValue(regkey, "P3dContentRootPath", string.Empty);
                if (contentRootPath != null)
                {
                    prevContentPath = contentRootPath.ToString();
                }
            }
            return prevContentPath;
        }
        #endregion
        #region Content file/folder routines
        /// <summary>
        /// Helper method that locates the catalog defined by the supplied catalog name, relative to the supplied root path.
        /// </summary>
        /// <param name="catname">The catalog name (no path or extension)</param>
        /// <param name="rootpath">The root folder</param>
        /// <returns>If successful, the result will be a fully qualified catalog filename. Otherwise,
        /// the result will be an empty string.</returns>
        static public string GetCatalogLocation(string catname, string rootpath)
        {
            //Checking the root path first could be much faster
            string[] found=System.IO.Directory.GetFiles(rootpath, string.Format("{0}.?cat", catname));
            // The "?cat" pattern matches both .pcat and .acat. When both exist, whichever the file
            // system lists first wins.
            if ( (found!=null) && (found.Length>0))
                return found[0];
            //Must be in the "Collections" folder or sub-folder here
            foreach (string subf in System.IO.Directory.GetDirectories(rootpath))
            {
                // Only one level of subfolders is searched, not the full tree. The first match in
                // enumeration order is returned.
                found=System.IO.Directory.GetFiles(subf, string.Format("{0}.?cat", catname));
                if ((found!=null) && (found.Length>0))
                    return found[0];
            }
            //Not found
            return string.Empty;
        }

        /// <summary>
        /// Copies a folder from the source to the destination folder, recursively. The flag
        /// controls whether files get overwritten or not.
        /// </summary>
        /// <param name="sourceFolder">The source folder path</param>
        /// <param name="destFolder">The destination folder path</param>
        /// <param name="overrid">The override flag to use. If set to true, then the destination folder's content will be replaced
        /// by the sourceFolder's content in all conditions. If false, the files are not overwritten.</param>
        static public void Xcopy(string sourceFolder, string destFolder, bool overrid)
        {
            // A failure part way through is swallowed, so the destination can be left partly
            // copied with no error reported.
            try
            {
                //First copy the files
                if (System.IO.Directory.Exists(sourceFolder) == false)
                    return;
                //Make the destination directory if we need to
                if (System.IO.Directory.Exists(destFolder) == false)
                    System.IO.Directory.CreateDirectory(destFolder);

                // With overrid false, existing files are kept, so a repeated copy never replaces
                // catalog images already at the destination.
                foreach (string file in System.IO.Directory.GetFiles(sourceFolder))
                {
                    string filename = System.IO.Path.GetFileName(file);
                    string destfile = System.IO.Path.Combine(destFolder, filename);
                    if (overrid || System.IO.File.Exists(destfile) == false)
                    {
                        //If we've asked to overwrite it, we do that, otherwise
                        //we copy it only if the destination file does not exist.
                        System.IO.File.Copy(file, destfile, overrid);
                    }
                }
                //Recursively copy the directories
                foreach (string sourcepath in System.IO.Directory.GetDirectories(sourceFolder))
                {
                    string destname = System.IO.Path.GetFileName(sourcepath);
                    string destpath = System.IO.Path.Combine(destFolder, destname);
                    Xcopy(sourcepath, destpath, overrid);
                }
            }
            catch (System.Exception )
            {
            }
        }
        #endregion
        /// <summary>
        /// This helper method adds a table, that is based on an existing table, to the database definition. For most cases in 3dplant
        /// this is how you can add a catalog table that refers to an xtype base type. 
        /// </summary>
        /// <param name="db">The database object to modify</param>
        /// <param name="tabname">The new table name to add</param>
        /// <param name="basetabname">The base table name.</param>
        /// <returns>The method returns the <see cref="PnPTable"/> object created, iff successful. If the new table
        /// already exists or the basetable does not exist, the result is null.</returns>
        static public PnPTable AddTable(PnPDatabase db, string tabname, string basetabname)
        {
            try
            {
                // This is a no-op when the table already exists, so repeated schema upgrades are
                // idempotent. A missing base table also gives null rather than an error.
                if ((db.Tables.Contains(tabname) == false) && (db.Tables.Contains(basetabname)))
                {
                    PnPTable basetab = db.Tables[basetabname];
                    PnPTable tab = new PnPTable(tabname, basetab, false);
                    db.Tables.Add(tab);
                    return tab;
                }
            }
            catch (System.Exception )
            {
            }
            return null;
        }
        /// <summary>
        /// This method removes a table from the database definition, iff the table name and the
        /// base table name supplied match.
        /// </summary>
        /// <param name="db">The database object to modify</param>
        /// <param name="tabname">The new table name to remove</param>
        /// <param name="basetabname">The new base table name to remove</param>
        static public void RemoveTable(PnPDatabase db, string tabname, string basetabname)
        {
            try
            {
                // A table is removed only when its base matches, so a Crossover table already
                // rebased by an earlier upgrade is left alone.
                if (db.Tables.Contains(tabname))
                {
                    //Check if the base tables are the same
                    PnPTable tab = db.Tables[tabname];
                    if (PnPDatabase.CompareIdentifiers(basetabname, tab.BaseTableName) == 0)
                    {
                        db.Tables.Remove(tab);
                    }
                }
            }
            catch (System.Exception )
            {
            }

        }
        /// <summary>
        /// This helper method adds a new column to an existing database definition, in the specified table.
        /// </summary>
        /// <param name="db">The database definition object to change</param>
        /// <param name="tabname">The existing table name</param>
        /// <param name="colname">The new column name to add</param>
        /// <param name="type">The type of the new column.</param>
        /// <param name="len">The column length to use. This may or may not be applicable, depending on the parameter.</param>
        /// <returns>The method returns the <see cref="PnPColumn"/> object created, if successful. 
        /// The method returns null if the column already exists or the table does not exist.</returns>
        static public PnPColumn AddColumn(PnPDatabase db, string tabname, string colname, System.Type type, int len)
        {
            try
            {
                if (db.Tables.Contains(tabname))
                {
                    PnPTable tab = db.Tables[tabname];
                    // AllColumns is checked, which presumably includes inherited columns. A column
                    // already present through a base table is therefore not duplicated. A null
                    // return means "already present or table missing", not failure alone.
                    if (tab.AllColumns.Contains(colname) == false)
                    {
                        PnPColumn res = new PnPColumn(colname, type, len);
                        tab.Columns.Add(res);
                        return res;
                    }
                }
            }
            catch (System.Exception )
            {
            }
            return null;
        }
        /// <summary>
        /// This method adds a new column "attribute" to the database column supplied in the parameters. An attribute
        /// is a means of controlling the run-time behavior and user interface for a part's property at run time. The 
        /// accepted attributes are defined in the database schema definition for 3dplant parts.
        /// </summary>
        /// <param name="db">The database instance</param>
        /// <param name="tabName">The table name</param>
        /// <param name="colName">The column name</param>
        /// <param name="attrName">The attribute name in question</param>
        /// <param name="attrValue">The value of the attribute to store.</param>
        static public void AddColumnAttribute(PnPDatabase db, string tabName, string colName, string attrName, string attrValue)
        {
            try
            {
                // A missing table or column is silently ignored.
                if (db.Tables.Contains(tabName))
                {
                    PnPTable tab = db.Tables[tabName];
                    if (tab.AllColumns.Contains(colName))
                    {
                        tab.SetColumnAttribute(colName, attrName, attrValue);
                    }
                }
            }
            catch (System.Exception )
            {
            }
        }
        #region catalog migration methods
        /// <summary>
        /// Copies the catalogs to the root folder, using either the 3dplant 2010 migration folder structure (1_0) or the 2011 structure (2_0).
        /// </summary>
        /// <param name="catalogs">The catalogs to copy</param>
        /// <param name="OriginalContentRootFolder">The original content root folder</param>
        /// <param name="DestinationContentRootFolder">The destination content root folder</param>
        /// <param name="ver">The repository version from which we are migrating, as a string</param>
        static public void CopyCatalogDependencies(StringCollection catalogs, string OriginalContentRootFolder, 
            string DestinationContentRootFolder, string ver)
        {
            // Only "1_0" uses the shared Images layout. Every other version, including
            // unrecognized strings, takes the per-catalog folder layout.
            if (string.CompareOrdinal(ver, ContentVersion.PLANT2010)==0)
            {
                Copy2010CatalogDependencies(catalogs, OriginalContentRootFolder, DestinationContentRootFolder);
            }
            else
            {
                Copy2011CatalogDependencies(catalogs, OriginalContentRootFolder, DestinationContentRootFolder);
            }
        }
        /// <summary>
        /// Both roots must be non-empty, so upgrades in place, or with no original content root,
        /// copy no catalog assets.
        /// </summary>
        private static void Copy2011CatalogDependencies(StringCollection catalogs, string OriginalContentRootFolder, string DestinationContentRootFolder)
        {
            //2011 means that the catalogs are placed in the root folder catalog location, in a subfolder corresponding to the
            //catalog name.
            if (!string.IsNullOrEmpty(OriginalContentRootFolder) && !(string.IsNullOrEmpty(DestinationContentRootFolder)))
            {
                foreach (string catname in catalogs)
                {

                    // For example, "X\Collections\Foo.pcat" copies its sibling folder
                    // "X\Collections\Foo" to "<dest>\Foo" without overwriting.
                    string catalogfolder = string.Empty;
                    //Find the catalog file
                    string origfile = UpgradeHelper.GetCatalogLocation(catname, OriginalContentRootFolder);
                    if (string.IsNullOrEmpty(origfile) == false)
                    {
                        //It will be in a subfolder in a collections sub-folder named after the catalog
                        catalogfolder = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(origfile), System.IO.Path.GetFileNameWithoutExtension(origfile));
                        //Copy that catalog folder to the destination folder, underneath a folder also named after the catalog itself
                        string catfolder = System.IO.Path.GetFileNameWithoutExtension(origfile);
                        UpgradeHelper.Xcopy(catalogfolder, System.IO.Path.Combine(DestinationContentRootFolder, catfolder), false);
                    }
                }
            }
        }
        /// <summary>
        /// Each catalog gets its own full copy of the shared Images folder, under a folder named
        /// after the catalog.
        /// </summary>
        private static void Copy2010CatalogDependencies(StringCollection catalogs, string OriginalContentRootFolder, string DestinationContentRootFolder)
        {
            //2010 means that the catalogs are placed in the root folder, and all the catalogs share the same images
            //folder, so we copy it if it exists and then copy each catalog to the target folder thereafter.
            if (!string.IsNullOrEmpty(OriginalContentRootFolder) && !(string.IsNullOrEmpty(DestinationContentRootFolder)))
            {
                foreach (string catname in catalogs)
                {
                    string origfile = string.Empty;
                    //Find the catalog file
                    string catalogfolder = System.IO.Path.Combine(OriginalContentRootFolder, "Images");
                    // Path.Combine with a literal second part is never empty, so this test always
                    // passes.
                    if (string.IsNullOrEmpty(catalogfolder) == false)
                    {
                        if (System.IO.Directory.Exists(catalogfolder))
                        {
                            UpgradeHelper.Xcopy(catalogfolder, System.IO.Path.Combine(DestinationContentRootFolder, catname), false);
                        }
                        else
                        {
                            //Copy the catalog thumbnails folder to the destination folder, underneath a folder also named after the catalog itself
                            origfile = UpgradeHelper.GetCatalogLocation(catname, OriginalContentRootFolder);
                            if (string.IsNullOrEmpty(origfile) == false && System.IO.File.Exists(origfile))
                            {
                                //The pspc folder is parallel to the catalog file
                                catalogfolder = System.IO.Path.ChangeExtension(origfile, string.Empty);
                                string catfolder= System.IO.Path.GetFileNameWithoutExtension(origfile);
                                UpgradeHelper.Xcopy(catalogfolder, System.IO.Path.Combine(DestinationContentRootFolder, catfolder), false);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
