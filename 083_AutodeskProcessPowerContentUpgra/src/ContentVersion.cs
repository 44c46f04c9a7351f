using System;
using System.Linq;

namespace Autodesk.ProcessPower.ContentUpgrade
{
    /// <summary>
    /// Controls the version and versioning assistance methods for 3dplant context content plant files.
    /// </summary>
    public class ContentVersion
    {
        /// <summary>
        /// Contains the version code corresponding to plant2010
        /// </summary>
        static public string PLANT2010 = "1_0";
        /// <summary>
        /// Contains the version code corresponding to plant2011
        /// </summary>
        static public string PLANT2011 = "2_0";
        /// <summary>
        /// Contains the version code corresponding to plant2012
        /// </summary>
        static public string PLANT2012 = "3_0";
        /// <summary>
        /// Contains the version code corresponding to plant2013
        /// </summary>
        static public string PLANT2013 = "4_0";
        /// <summary>
        /// Contains the version code corresponding to plant2014
        /// </summary>
        static public string PLANT2014 = "5_0";
        /// <summary>
        /// Contains the version code corresponding to plant2015
        /// </summary>
        static public string PLANT2015 = PLANT2014;
        /// <summary>
        /// Contains the version code corresponding to plant2016
        /// </summary>
        static public string PLANT2016 = PLANT2015;
        /// <summary>
        /// Contains the current version code
        /// </summary>
        static public string PLANTCURRENT = PLANT2016;
        /// <summary>
        /// Creates the upgrader for the current version.
        /// </summary>
        /// <returns>An instance of <see cref="Upgrader"/> for the current version.</returns>
        static public Upgrader CurrentUpgrader()
        {
            // Upgrader2015 is the upgrader used for the current version code, which is PLANT2016
            // and equal to PLANT2014 ("5_0").
            return new Upgrader2015();
        }
        /// <summary>
        /// Returns the content version associated with the associated repository object. The repository
        /// object may be open for read and/or write but must be open non-transactionally.
        /// </summary>
        /// <param name="rep">The opened repository (read/write)</param>
        /// <returns>The version string if successful, or an empty string can not retrieve the version</returns>
        static public string RepositoryVersion(Autodesk.ProcessPower.PartsRepository.PartsRepository rep)
        {
            // An empty version is treated as content saved before the descriptor held a version.
            // Such files are classified by their Crossover table rather than rejected.
            string version = rep.Version;
            //Add pre-beta hack for returning the 3d content prior to version versioning
            if (string.IsNullOrEmpty(version))
            {
                // Unversioned content defaults to "2_0". It is lowered to "1_0" only when
                // Crossover still derives from SingleBranchFitting, which is the layout the 2012
                // schema upgrade replaces.
                version = PLANT2011;
                if (rep.PartTypeExists("Crossover") && 
                    Autodesk.ProcessPower.DataObjects.PnPDatabase.CompareIdentifiers(rep.GetPartTable("Crossover").BaseTableName, "SingleBranchFitting") == 0)
                {
                    version = PLANT2010;
                }
            }
            return version;
        }
        /// <summary>
        /// Returns the content version associated with the associated repository file. 
        /// </summary>
        /// <param name="file">The repository file.</param>
        /// <returns>The version string if successful, or an empty string can not retrieve the version</returns>
        static public string FileVersion(string file)
        {
            // Any failure while opening or inspecting the file is swallowed, so callers cannot
            // tell an unreadable file from one that is not content; both give an empty string.
            try
            {
                //Open the document such that we can inspect it for version information
                using (Autodesk.ProcessPower.PartsRepository.PartsRepository rep = UpgradeHelper.OpenRepository(file))
                {
                    return RepositoryVersion(rep);
                }
            }
            catch (System.Exception )
            {
                
            }
            // An empty result means "not content or unreadable". CopyAndUpgrade relies on this to
            // return early.
            return string.Empty;
        }
        private static int SubVersion(string version, int idx)
        {
            // -1 is the sentinel for a missing or non-numeric component. For example "5_0" gives 5
            // for index 0, while "abc", "" or a null version gives -1. IsKnownVersion rejects
            // these because it requires a value greater than 0.
            int val = -1;
            try
            {
                // "5_0".Split('_') yields {"5","0"}. A version with no underscore yields one
                // element, so MinorVersion returns -1 for it.
                string[] texts = version.Split(new char[] { '_' });
                if ((texts != null) && (texts.Count() > idx))
                {
                    val = int.Parse(texts[idx]);
                }
            }
            catch (System.Exception )
            {
            }
            return val;
        }
        /// <summary>
        /// Returns the major version component as an integer.
        /// </summary>
        /// <param name="version">The version string</param>
        /// <returns>The major version component.</returns>
        public static int MajorVersion(string version)
        {
            return SubVersion(version, 0);
        }

        /// <summary>
        /// Returns the minor version component as an integer.
        /// </summary>
        /// <param name="version">The version string</param>
        /// <returns>The minor version component.</returns>
        public static int MinorVersion(string version)
        {
            return SubVersion(version, 1);
        }

        /// <summary>
        /// Compares two version strings considering major/minor rather then character based comparison.
        /// Returns the following values that have the following meaning: 
        /// -1 if version1 &lt; version2
        ///  0 if version1 == version2
        ///  1 if version1 &gt; version2
        /// </summary>        
        public static int CompareVersions(string version1, string version2)
        {
            //We only perform version major version comparison here, 
            //as the minor version is just used for internal patching-type changes within content.
            int ver1 = MajorVersion(version1);
            // Two unparseable versions both give -1 and compare as equal here.
            int ver2 = MajorVersion(version2);
            if (ver1 == ver2)
                return 0;
            // Only majors are compared, so "5_0" and "5_3" are equal; "4_0" against "5_0" gives
            // -1.
            return (ver1 > ver2) ? 1 : -1;
        }
        /// <summary>
        /// Returns true if the version is equal to the current expected version, false otherwise.
        /// </summary>
        /// <remarks>Only the major version components are compared.</remarks>
        /// <param name="version">The version string</param>
        public static bool IsCurrentVersion(string version)
        {
            // Minor revisions of the current major count as current, so they are never upgraded
            // again.
            return MajorVersion(version) == MajorVersion(ContentVersion.PLANTCURRENT);
        }
        /// <summary>
        /// Returns true if the version is among the set of known versions supported by this interface.
        /// </summary>
        /// <param name="version">The version string</param>
        public static bool IsKnownVersion(string version)
        {
            int ver = MajorVersion(version);
            // The upper bound rejects future majors. The lower bound rejects unparseable strings,
            // which give -1, and a major of 0.
            return ver > 0 && ver <= MajorVersion(ContentVersion.PLANTCURRENT);
        }
        /// <summary>
        /// Returns the content sub-folder corresponding to the supplied version
        /// </summary>
        /// <param name="version">The version</param>
        /// <returns>The content subfolder as a string</returns>
        public static string GetSubfolderNameForVersion(string version)
        {
            // An exact ordinal match is needed for the empty subfolder. A current major with a
            // different minor still gets a "Migrated Content" folder.
            if (string.CompareOrdinal(version, ContentVersion.PLANTCURRENT) == 0)
                return string.Empty;
            return string.Format("Migrated Content {0}", version);
        }
    }
}
