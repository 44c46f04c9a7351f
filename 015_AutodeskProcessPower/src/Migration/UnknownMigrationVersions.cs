using System;
using Autodesk.ProcessPower.ProjectManager;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.IO;
using System.Xml;

namespace Autodesk.ProcessPower.Migration
{
    class UnknownMigrationVersions
    {
        /// <summary>
        /// Get the list of files affected by the migration sequence.
        /// </summary>
        /// <param name="plantProj">The plant project to be migrated.</param>
        /// <param name="missingOptionalFiles">
        /// A collection that receives referenced drawing files that could not be resolved.
        /// </param>
        /// <returns>
        /// The project file, the files of each project part and any P&ID and piping drawings.
        /// </returns>
        public static StringCollection GetAffectedFiles(PlantProject plantProj, StringCollection missingOptionalFiles)
        {
            // No duplicate check is made. A name that appears twice is listed twice.
            StringCollection coll = new StringCollection();
            foreach (Project prj in plantProj.ProjectParts)
            {
                // Find the basic files
                string projpart = plantProj.ProjectPartName(prj);
                // Parts with a null or empty name are skipped entirely and contribute no files.
                if (!string.IsNullOrEmpty(projpart))
                {
                    // Part names are compared case-insensitively, so "pnid" and "PNID" are handled
                    // the same way.
                    if (string.Compare(projpart, "PnId", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The project file is added only while handling the PnId part. A project
                        // without a PnId part yields a list without it.
                        if (!string.IsNullOrEmpty(plantProj.FileName))
                        {
                            coll.Add(plantProj.FileName);
                        }
                        AddNotEmpty(coll, prj.ProjectXmlFile, true);
                        AddNotEmpty(coll, prj.DataCacheFile, true);
                        // Only the PnId part contributes a symbol and style cache.
                        AddNotEmpty(coll, prj.SymbolAndStyleCacheFile, true);

                        // Find resolved DWG files
                        GetResolvedDrawingFiles(coll, missingOptionalFiles, prj);
                    }
                    else if (string.Compare(projpart, "Piping", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddNotEmpty(coll, prj.ProjectXmlFile, true);
                        AddNotEmpty(coll, prj.DataCacheFile, true);

                        // Find resolved DWG files
                        GetResolvedDrawingFiles(coll, missingOptionalFiles, prj);
                    }
                    else if (string.Compare(projpart, "Iso", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddNotEmpty(coll, prj.ProjectXmlFile, true);
                        AddNotEmpty(coll, prj.DataCacheFile, true);
                    }
                    else if (string.Compare(projpart, "Ortho", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddNotEmpty(coll, prj.ProjectXmlFile, true);
                        AddNotEmpty(coll, prj.DataCacheFile, true);
                    }
                    else
                    {
                        // Parts of any other name contribute only their project XML file.
                        AddNotEmpty(coll, prj.ProjectXmlFile, true);
                    }
                }
            }
            return coll;
        }

        /// <summary>
        /// Adds a string value to a collection. The value will
        /// be added only if it's not empty.
        /// </summary>
        /// <param name="coll">The string collection.</param>
        /// <param name="s">The string value to add.</param>
        /// <param name="bAssert">Not used.</param>
        public static void AddNotEmpty(StringCollection coll, string s, bool bAssert)
        {
            // Null and empty names are silently skipped.
            if (!string.IsNullOrEmpty(s))
            {
                coll.Add(s);
                return;
            }
        }
        /// <summary>
        /// Adds the names of all of the files that can be resolved, given a project.
        /// </summary>
        /// <param name="files">The collection of file names to fill.</param>
        /// <param name="missingFiles">The collection to add missing files.</param>
        /// <param name="prj">The project.</param>
        public static void GetResolvedDrawingFiles(StringCollection files, StringCollection missingFiles, Project prj)
        {
            // If the project has no PnPDrawingFiles element, neither collection receives anything.
            XmlNode drawingslist = ((XmlDocument)prj).DocumentElement.SelectSingleNode("PnPDrawingFiles");
            if (drawingslist != null)
            {
                // Drawing file names are resolved relative to the folder that holds the part's
                // project XML file.
                string projectDir = Path.GetDirectoryName(prj.ProjectXmlFile);
                GetResolvedDrawingFiles(files, missingFiles, projectDir, drawingslist, prj);
            }
        }

        /// <summary>
        /// Adds the names of all of the files that can be resolved, given a folder to a collection.
        /// </summary>
        /// <param name="files">The file collection to add files in.</param>
        /// <param name="missingFiles">The collection to add missing files.</param>
        /// <param name="strDir">The document directory.</param>
        /// <param name="folder">The folder for which to resolve the file full names.</param>
        /// <param name="prj">The project.</param>
        private static void GetResolvedDrawingFiles(StringCollection files, StringCollection missingFiles, string strDir, XmlNode folder, Project prj)
        {
            foreach (XmlNode childNode in folder.ChildNodes)
            {
                // Element names are matched case-sensitively. Child nodes that are neither Folder
                // nor File are ignored.
                if (string.Compare(childNode.Name, "Folder", StringComparison.Ordinal) == 0)
                {
                    // The same base directory is passed down unchanged, so files in nested folders
                    // are still resolved against the project directory.
                    GetResolvedDrawingFiles(files, missingFiles, strDir, childNode, prj);
                }
                else if (string.Compare(childNode.Name, "File", StringComparison.Ordinal) == 0)
                {
                    string fullname = FileHelper.ResolveFileName(strDir, childNode);
                    bool bIsDrawing = false;
                    //now check to see if these are drawings, by checking in links
                    try
                    {
                        string id = PnPProjectUtils.GetXmlAttributeValue(childNode, "id");
                        // An id of -1 means the links hold no drawing for this file entry.
                        if (prj.DataLinksManager.GetDrawingId(id) != -1)
                            bIsDrawing = true;
                    }
                    catch
                    {
                        // Any failure while looking up the id counts as "not a drawing". The entry
                        // is then reported as missing rather than stopping the whole collection.
                        bIsDrawing = false;
                    }

                    // A file is kept only when it is both registered as a drawing and present on
                    // disk. Anything else, including an existing file that is not a registered
                    // drawing, goes to the missing list instead.
                    if (bIsDrawing && File.Exists(fullname))
                    {
                        files.Add(fullname);
                    }
                    else
                    {
                        missingFiles.Add(fullname);
                    }
                }
            }
        }
    }
}
