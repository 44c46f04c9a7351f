using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.Migration
{
    ///<summary>
    /// Class for migrating Isometric iso config XML file
    ///</summary>
    internal static class MigrateIsoConfigXML
    {
        ///<summary>
        /// Get the list of ISO config files in a project
        ///</summary>
        /// <param name="isoDir">DirectoryInfo of project's Isometric directory</param>
        /// <returns> Enumerable collection of config file full name</returns>
        private static IEnumerable<string> GetAffectedIsoConfigFiles(DirectoryInfo isoDir)
        {
            List<string> isoConfigFiles = new List<string>();

            if (isoDir.Exists)
            {
                foreach (DirectoryInfo subDir in isoDir.EnumerateDirectories())
                {
                    if (subDir.Exists)
                    {
                        FileInfo[] fileInfo = subDir.GetFiles("IsoConfig.xml");
                        // Only a subfolder with exactly one IsoConfig.xml counts; folders without
                        // one are skipped.
                        if (fileInfo.Length == 1)
                        {
                            isoConfigFiles.Add(fileInfo[0].FullName);
                        }
                    }

                }
            }

            return isoConfigFiles;
        }

        ///<summary>
        /// Get the list of ISO config files for the whole project
        ///</summary>
        ///<param name="prj">Project contains isometrics to be migrated</param>
        ///<returns> Enumerable collection of config file full name for isometrics inside project </returns>
        public static IEnumerable<string> GetAffectedIsoFiles(PlantProject prj)
        {
            DirectoryInfo prjDir = new DirectoryInfo(prj.ProjectFolderPath);
            DirectoryInfo[] isoDir = prjDir.GetDirectories("Isometric");

            // A project with no Isometric folder yields an empty list, so there is nothing to
            // migrate.
            if (isoDir.Length == 1)
            {
                return GetAffectedIsoConfigFiles(isoDir[0]);
            }
            else
            {
                return new string[0];
            }
        }


        ///<summary>
        /// Migrate an individual ISO config filter
        ///</summary>
        ///<param name="isoConfigPrevious">Isometric config before migration</param>
        ///<param name="isoConfigCurrent"> template ISO filter </param>
        ///<param name="filterName"> the filter to be migrated </param>
        public static void MigrateIsoConfigFilterHelper(ref IsoConfigDefinition isoConfigPrevious, IsoConfigDefinition isoConfigCurrent, string filterName)
        {
            // Filter names are matched ignoring case; a name absent from the template leaves the
            // previous config unchanged.
            IsoFilter isoFilterNew = isoConfigCurrent.Filters.FirstOrDefault(filter => string.Compare(filterName, filter.Name, StringComparison.OrdinalIgnoreCase) == 0);
            if (isoFilterNew != null)
            {
                IsoFilter isoFilterPrevious = isoConfigPrevious.Filters.FirstOrDefault(filter => string.Compare(filterName, filter.Name, StringComparison.OrdinalIgnoreCase) == 0);

                if (isoFilterPrevious != null)
                {
                    // An existing filter keeps its name as spelled in the previous config and
                    // takes only the template's filter expression.
                    isoFilterPrevious.Filter = isoFilterNew.Filter;
                }
                else
                {
                    // A template filter missing from the previous config is appended with the
                    // template's name and expression.
                    isoConfigPrevious.Filters.Add(new IsoFilter()
                    {
                        Name = isoFilterNew.Name,
                        Filter = isoFilterNew.Filter
                    });
                }
            }
        }

        ///<summary>
        /// Migrate ISO config file for a project
        ///</summary>
        ///<param name="isoConfigFile">file name of isoconfig to be migrated</param>
        ///<param name="prj"> project that contains the isoConfigFile </param>
        ///<param name="migrator"> the migration adapter that provides logic to migration iso config. </param>
        ///<return> true if migration succeed; otherwise return false </return>
        public static bool Execute(string isoConfigFile, PlantProject prj, MigrationAdapter migrator)
        {
            IsoConfigDefinition isoConfigPrevious = null, isoConfigCurrent = null;

            //read previous iso config file
            XmlSerializer serializer = new XmlSerializer(typeof(IsoConfigDefinition));
            using (FileStream sourceStream = new FileStream(isoConfigFile, FileMode.Open))
            {
                // Only a format error is turned into the version exception; a missing or locked
                // file still fails when the stream is opened.
                try
                {
                    isoConfigPrevious = serializer.Deserialize(sourceStream) as IsoConfigDefinition;
                }
                catch (InvalidOperationException e)
                {
                    //does not expect the format of the xml file. throw exception for user to decide what to do next.
                    throw new UnsupportedIsoConfigXMLVersionException(isoConfigFile, e);
                }

                // A deserialized root of another type yields null here and stops the migration
                // without changing the file.
                if (isoConfigPrevious == null)
                {
                    return false;
                }
            }

            var shortPath = RegUtils.GetLocalMachineVerticalEnvPath();

            // The UI culture name picks the localized template folder, as in "en-US".
            var curCulture = CultureInfo.CurrentUICulture;

            //combile the path
            var appDir = Path.Combine(shortPath, curCulture.Name);
            //Get the folder name of ISO config from the file path

            //there are two configuration files located at
            //Program Files\Autodesk\C6B147AB-9016-4A9B-A6AC-C9E660700A15\en-US\ISOProjectTemplates\Imperial\Default
            //Program Files\Autodesk\C6B147AB-9016-4A9B-A6AC-C9E660700A15\en-US\ISOProjectTemplates\Metric\Default
            var filter = isoConfigFile.Substring((prj.ProjectFolderPath + @"Isometric\\").Length); // Imperial\\Default_ANSI-DN\\IsoConfig.xml
            string UnitType = null;

            //Get the unit type, Metric or Imperial
            var pipingProject = prj.ProjectParts.OfType<PipingProject>().FirstOrDefault();

            if (pipingProject != null)
            {
                switch (pipingProject.ProjectUnitsType)
                {
                    case ProjectUnitsType.English:
                        UnitType = @"Imperial\";
                        break;

                    case ProjectUnitsType.Metric:
                        UnitType = @"Metric\";
                        break;

                    // Unit types other than English or Metric use the Imperial templates.
                    default:
                        UnitType = @"Imperial\";
                        break;
                }
            }
            else
            {
                // Without a piping project, the unit type is guessed from the folder name: an
                // "_ANSI-" marker means Imperial, anything else Metric.
                if (filter.ToUpper().Contains(@"_ANSI-"))
                {
                    UnitType = @"Imperial\";
                }
                else
                {
                    UnitType = @"Metric\";
                }

            }


            //normalize the ISO config file path
            var filterFullPath = appDir + $@"\ISOProjectTemplates\{UnitType}" + filter;
            // A project template folder with no installed counterpart falls back to the Default
            // template of the same unit type.
            if (!File.Exists(filterFullPath))
            {
                string[] paths = filter.Split('\\');
                // Only a two-part remainder has a template part that can be redirected to Default;
                // any other depth fails the migration.
                if (paths.Length != 2)
                {
                    //expect there is only one "\\" in the path, something unexpected if not
                    return false;
                }
                filter = @"Default\" + paths[1];
                filterFullPath = appDir + $@"\ISOProjectTemplates\{UnitType}" + filter;
            }

            //load the ISO config file from the installed path
            using (FileStream sourceStream = new FileStream(filterFullPath,
                            FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                isoConfigCurrent = serializer.Deserialize(sourceStream) as IsoConfigDefinition;
                if (isoConfigCurrent == null)
                {
                    return false;
                }
            }

            //do migration now, based on migrationAdapter passed in
            if (!migrator.DoIsoConfigMigration(ref isoConfigPrevious, isoConfigCurrent))
            {
                return false;
            }

            //now save it. Notice: if anything goes wrong while saving the ISO file, the original is gone.
            using (FileStream sourceStream = new FileStream(filterFullPath,
                FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (sourceStream == null)
                {
                    return false;
                }

                if (File.Exists(isoConfigFile))
                {
                    File.Delete(isoConfigFile);
                }
                XmlDocument templateDoc = new XmlDocument();
                templateDoc.Load(sourceStream);
                templateDoc.Save(isoConfigFile);
            }
            // This overwrite carries the merged settings; if it throws, the file keeps the plain
            // template copy and the old settings are not recoverable from disk.
            Iso.Util.Serialize(isoConfigFile, isoConfigPrevious, true);  // overwrite with converted

            return true;
        }
    }
}
