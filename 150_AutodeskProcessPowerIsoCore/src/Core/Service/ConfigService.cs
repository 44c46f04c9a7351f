using System.IO;
using System.Xml.Serialization;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.Iso.Core.Service
{
    /// <summary>
    /// The controller's settings: read at Init from ConfigFilePath (relative to the controller's
    /// working directory, as is the drawing template it names; a path whose folder is the working
    /// directory already is read as given), the job's overrides set over them. With no path set the
    /// defaults hold; a path to no file stops the run.
    /// </summary>
    public class ConfigService : ControlledService
    {
        public ConfigService(Controller controller)
            : base(controller)
        {
        }

        public string ConfigFilePath { get; set; }

        public IsoConfigOverrides Overrides { get; set; }

        public IsoConfigDefinition Settings { get; set; } = new IsoConfigDefinition();

        /// <summary>
        /// The configuration file's full path, or null when none is set.
        /// </summary>
        public string FullConfigFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(ConfigFilePath))
                    return null;
                if (Path.IsPathRooted(ConfigFilePath) || string.IsNullOrEmpty(Controller.WorkingDirectory) || Path.GetDirectoryName(ConfigFilePath) == Controller.WorkingDirectory)
                    return ConfigFilePath;
                return Path.Combine(Controller.WorkingDirectory, ConfigFilePath);
            }
        }

        public override void Init()
        {
            string path = FullConfigFilePath;
            if (path != null && !File.Exists(path))
                throw new FileNotFoundException(string.Format(Properties.Resources.MissingConfigName, path), path);
            if (path != null)
                Settings = Load(path);
            string template = Settings.Files?.DrawingTemplate;
            if (!string.IsNullOrEmpty(template) && !Path.IsPathRooted(template) && !string.IsNullOrEmpty(Controller.WorkingDirectory))
                Settings.Files.DrawingTemplate = Path.Combine(Controller.WorkingDirectory, template);
            string map = Settings.Files?.PropertyNameMap;
            if (!string.IsNullOrEmpty(map) && !Path.IsPathRooted(map) && !string.IsNullOrEmpty(Controller.WorkingDirectory))
                Settings.Files.PropertyNameMap = Path.Combine(Controller.WorkingDirectory, map);
            Overrides?.Apply(Settings);
            base.Init();
        }

        public static IsoConfigDefinition Load(string path)
        {
            var serializer = new XmlSerializer(typeof(IsoConfigDefinition));
            using (FileStream stream = File.OpenRead(path))
                return (IsoConfigDefinition)serializer.Deserialize(stream);
        }
    }
}
