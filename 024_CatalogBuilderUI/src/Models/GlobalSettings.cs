/*
 * Persists the catalog builder's user preferences as XML in a per-user application data folder.
 * Load starts from built-in defaults and replaces them with the file contents only when the file
 * exists and the serializer accepts its root element. ToXml writes the current object back to the
 * same path. Exceptions in either direction are caught and dropped, so Load always returns a
 * settings object and ToXml never raises an error.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PartsRepository;

namespace CatalogBuilderUI.Models
{
    [Serializable]
    public class BuildCatalogDefaultSettings
    {
        public bool BCreateLispFiles { get; set; }
        public bool BAutoCreateLongDesc { get; set; }
        public string FamilyLongDescStyle { get; set; }
        public string SizeLongDescStyle { get; set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor, and the defaults set here
        /// remain for any element missing from the file.
        /// </summary>
        public BuildCatalogDefaultSettings()
        {
            Init();
        }

        private void Init()
        {
            BCreateLispFiles = true;
            BAutoCreateLongDesc = false;
            FamilyLongDescStyle = String.Empty;
            SizeLongDescStyle = String.Empty;
        }
    }

    [Serializable]
    public class GlobalSettings
    {
        /// <summary>
        /// Static path shared by Load and ToXml, computed once when the type is first used.
        /// </summary>
        private static string SettingFileName = Path.Combine(RegUtils.UserAppDataFolder("SpecEditor"), "AutoCADPlant3DCatalogBuilderConfig.xml");
        public BuildCatalogDefaultSettings BuildCatalogDefaults { get; set; }        
        public bool BOverrideDefaultValue { get; set; }
        public TemplateDefaultSettings ImperialTemplateSettings { get; set; }
        public TemplateDefaultSettings MetricTemplateSettings { get; set; }

        public GlobalSettings()
        {
            Init();
        }

        private void Init()
        {
            BOverrideDefaultValue = false;
            MetricTemplateSettings = new TemplateDefaultSettings(NominalDiameter.Metric);
            ImperialTemplateSettings = new TemplateDefaultSettings(NominalDiameter.Imperial);
            BuildCatalogDefaults = new BuildCatalogDefaultSettings();
        }

        /// <summary>
        /// Helper method to save the settings as an xml file.
        /// </summary>
        public void ToXml()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(GlobalSettings));
                StreamWriter writer = new StreamWriter(SettingFileName);
                // Only public read-write properties are serialized, so the static path is not
                // written to the file.
                serializer.Serialize(writer, this);
                writer.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Static method to load the prefrence for reading.
        /// </summary>
        public static GlobalSettings Load()
        {
            GlobalSettings settings = new GlobalSettings();

            try
            {
                if (File.Exists(SettingFileName))
                {
                    XmlTextReader reader = new XmlTextReader(SettingFileName);
                    // Prohibiting DTDs and clearing the resolver keep the reader from processing
                    // document type definitions or fetching external resources.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    reader.XmlResolver = null;
                    XmlSerializer serializer = new XmlSerializer(typeof(GlobalSettings));
                    // CanDeserialize checks that the root element matches GlobalSettings; when it
                    // does not, the defaults created at the start are returned.
                    if (serializer.CanDeserialize(reader))
                    {
                        settings = (GlobalSettings)serializer.Deserialize(reader);
                    }
                    reader.Close();
                }
            }
            catch (Exception)
            {
                return settings;
            }

            return settings;
        }
    }
}
