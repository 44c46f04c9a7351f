/*
 * Saves a UserSettingsCollection to an XML file as a list of alias and settings pairs, and adds
 * the pairs in such a file back into a collection. Both directions share one XmlSerializer for
 * List<Entry>.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// Reads and writes the user settings collection as an XML file.
    /// </summary>
    internal static class UserSettingsStorage
    {
        /// <summary>
        /// One serialized pair: the collection's key as Alias and its value as Settings. The public
        /// settable properties are what XmlSerializer reads and writes.
        /// </summary>
        public class Entry
        {
            public string Alias { get; set; }
            public UserSettingsCollection.Settings Settings { get; set; }
        }

        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(List<Entry>));

        /// <summary>Adds the file's settings to the collection.</summary>
        internal static void FromXmlFile(string path, UserSettingsCollection settings)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                foreach (Entry entry in (List<Entry>)s_serializer.Deserialize(stream))
                {
                    // Adds to whatever the collection already holds rather than replacing it, so
                    // what happens to an alias already present is decided by the collection's Add.
                    settings.Add(entry.Alias, entry.Settings);
                }
            }
        }

        internal static void ToXmlFile(string path, UserSettingsCollection settings)
        {
            // Creates the target folder first so File.Create cannot fail on a missing directory.
            // File.Create then overwrites any existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
            {
                s_serializer.Serialize(stream, settings.Entries.Select(e => new Entry { Alias = e.Key, Settings = e.Value }).ToList());
            }
        }
    }
}
