/*
 * Stores application settings as key=value lines in a plain text file under the spec editor's
 * local app folder instead of the default settings store. Register creates a SettingManager for a
 * file name, installs it as the only provider of a settings object and points that object's
 * properties at it. The provider creates the file on construction and rewrites it whole on save.
 * On load it falls back to each property's default when no line matches.
 */
namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
	using System;
	using System.Collections.Specialized;
	using System.Configuration;
	using System.IO;
	using System.Linq;
	using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
	using System.Windows;

	/// <summary>
	/// This part is mainly for settingmanager for applicationsettingbase
	/// This is for some control client module to register in IntiliseComponent
	/// </summary>
	public static class SettingManagerHelper
	{
        /// <summary>
        /// Shared across all Register calls: a property name is bound to a provider only the first
        /// time it is seen, so a later call keeps the earlier provider for names already cached.
        /// </summary>
        static SettingsPropertyCollection cacheprops = new SettingsPropertyCollection();
		public static void Register(string appname, ApplicationSettingsBase settings = null)
		{
			var defsetting = settings ?? Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties.Settings.Default;
			var settingMg = new SettingManager(appname);
			defsetting.Providers.Clear();
			defsetting.Providers.Add(settingMg);
			// Falls back to this library's default settings properties if the given object has
			// none.
			foreach (SettingsProperty property in defsetting.Properties ?? Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties.Settings.Default.Properties)
			{
                SettingsProperty cached = cacheprops[property.Name];
                if(cached ==null)
                {                
                    property.Provider = settingMg;
                    cacheprops.Add(property);
                }  
			}
		}
	}

	/// <summary>
	/// Seperated from xml.
	/// </summary>
	public class SettingManager : SettingsProvider
	{
		private string filePath;
        public override string Name
        {
            get { return this.ApplicationName; }
        }

        public override string ApplicationName { get; set; }

        public SettingManager(string appName)
        {
            string directory = Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.GetSpecEditorLocalAppPath();
            filePath = System.IO.Path.Combine(directory, appName);
            this.ApplicationName = appName;
            // Creates an empty file so the first GetPropertyValues can read it; Close releases the
            // handle that File.Create returns.
            if (!File.Exists(this.filePath)) File.Create(this.filePath).Close();
        }

        /// <summary>
        /// Overwrite entire file with new settings.
        /// </summary>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values)
        {
            //Using NameValueCollection to store value with key and value
            NameValueCollection settings = new NameValueCollection();

            foreach (SettingsPropertyValue value in values)
            {
                settings[value.Name] = value.SerializedValue == null ? null : value.SerializedValue.ToString();
            }

            //Write key=value pair to text file.
            File.WriteAllLines(this.filePath, Array.ConvertAll(settings.AllKeys, key => key + "=" + settings[key]));
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            string[] lines = File.ReadAllLines(filePath);

            foreach (SettingsProperty property in collection)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                // A property without a matching line gets its declared default as its
                // serialized value.
                value.SerializedValue = property.DefaultValue;

                foreach (string line in lines)
                {
                    // Splitting at the first '=' only keeps '=' inside values, e.g. "Path=a=b"
                    // gives name "Path" and value "a=b"; lines without '=' are skipped.
                    string[] lineSplit = line.Split(new[] { '=' }, 2);
                    if (lineSplit.Length == 2 && lineSplit[0] == property.Name)
                    {
                        value.SerializedValue = lineSplit[1];
                        // The first matching line wins, and names are compared case-sensitively.
                        break;
                    }
                }
                values.Add(value);
            }
            return values;
        }
	}

}
