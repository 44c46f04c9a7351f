using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnP3dEquipment
{
    /// <summary>
    /// The equipment types a project offers: the packages (XML files "*.eqp" in the Piping part's "Equipment" folder,
    /// read once), templates saved by users ("*" + EquipmentTemplateExtension, an equipment type and its snapshot
    /// block), and making a type ready to be placed in the project (a copy in the project's unit, with nozzles).
    /// </summary>
    public class EquipmentHelper
    {
        public const string PackageExtension = ".eqp";
        private List<EquipmentType> m_packages;

        public string EquipmentTemplateExtension
        {
            get { return ".eqt"; }
        }

        /// <summary>The folder of the equipment packages: the Piping part's project folder's "Equipment".</summary>
        public static string PackageFolder
        {
            get
            {
                ProjectManager.Project piping = PlantApplication.ProjectPart("Piping");
                return piping == null || piping.ProjectDirectory == null ? null : Path.Combine(piping.ProjectDirectory, "Equipment");
            }
        }

        /// <summary>The project's length unit family (metric unless the Piping part is imperial).</summary>
        public static Units ProjectUnit { get; set; } = Units.Metric;

        public List<EquipmentType> EquipmentPackages
        {
            get
            {
                if (m_packages == null)
                {
                    string folder = PackageFolder;
                    m_packages = folder == null || !Directory.Exists(folder) ? new List<EquipmentType>() :
                        Directory.GetFiles(folder, "*" + PackageExtension).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).Select(Read).Where(t => t != null).ToList();
                }
                return m_packages;
            }
        }

        public static EquipmentType Read(string fileName)
        {
            try
            {
                using (FileStream stream = File.OpenRead(fileName))
                    return (EquipmentType)new XmlSerializer(typeof(EquipmentType)).Deserialize(stream);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public static void Write(EquipmentType eqt, string fileName)
        {
            using (FileStream stream = File.Create(fileName))
                new XmlSerializer(typeof(EquipmentType)).Serialize(stream, eqt);
        }

        /// <summary>A copy of the type in the project's unit, its tooltips set, ready to be placed.</summary>
        public EquipmentType MakeEquipmentForProject(EquipmentType eqt)
        {
            if (eqt == null)
                return null;
            EquipmentType copy = new EquipmentType(eqt);
            copy.ScaleToProject();
            copy.InitTooltips();
            return copy;
        }

        /// <summary>A project copy of the first package of the class (PartType), or null when no package is of it.</summary>
        public EquipmentType NewImportedProjectEquipment(string partType)
        {
            EquipmentType eqt = EquipmentPackages.FirstOrDefault(t => string.Equals(t.PartType, partType, StringComparison.OrdinalIgnoreCase) && t.IsImportedEquipment())
                ?? EquipmentPackages.FirstOrDefault(t => string.Equals(t.PartType, partType, StringComparison.OrdinalIgnoreCase));
            return MakeEquipmentForProject(eqt);
        }

        /// <summary>The next free port index of the equipment's nozzles (from 1).</summary>
        public int NewNozzleIndex(EquipmentType eqt)
        {
            return eqt.Nozzles.Count == 0 ? 1 : eqt.Nozzles.Max(n => n.PortIndex) + 1;
        }

        /// <summary>A nozzle for the port: the class and location of the equipment's first nozzle (a side nozzle when it has none), no tag.</summary>
        public NozzleInfo NewNozzle(EquipmentType eqt, int portIndex, string name)
        {
            NozzleInfo like = eqt.Nozzles.FirstOrDefault();
            NozzleInfo nozzle = new NozzleInfo
            {
                Name = name,
                DisplayName = name,
                PortIndex = portIndex,
                PartSubType = like?.PartSubType ?? "Nozzle",
                LocationIndex = (int)NozzleLocation.Side,
            };
            nozzle.InitSubTypeSpecificParameters();
            return nozzle;
        }

        /// <summary>Sets the nozzle's catalog part (its size record); false when the catalog has no such part.</summary>
        public bool SetNozzlePart(EquipmentType eqt, NozzleInfo nozzle, string sizeRecordId)
        {
            string old = nozzle.SizeRecordId;
            nozzle.SizeRecordId = sizeRecordId;
            if (nozzle.RetrieveFromCatalog(UIWrapper.GetRepository(), eqt))
                return true;
            nozzle.SizeRecordId = old;
            return false;
        }

        /// <summary>Moves the nozzle to another location: the location's parameters are added, the others dropped.</summary>
        public void SetNozzleLocation(EquipmentType eqt, NozzleInfo nozzle, int location)
        {
            if (nozzle.LocationIndex == location)
                return;
            nozzle.LocationIndex = location;
            nozzle.Parameters.Clear();
            nozzle.InitSubTypeSpecificParameters();
        }

        public void InitTagRelatedProperties(EquipmentType eqt)
        {
            InitTagRelatedProperties(eqt, null);
        }

        /// <summary>
        /// Sets the equipment's tag properties from the mapped values (an imported line list), else clears the tag
        /// a copied type still holds; nozzle tags are cleared too.
        /// </summary>
        public void InitTagRelatedProperties(EquipmentType eqt, Dictionary<string, string> mappedProperties)
        {
            string tag;
            eqt.EquipmentTag = mappedProperties != null && mappedProperties.TryGetValue("Tag", out tag) ? tag : null;
            PropertyInfo pi = eqt.PartProperties["Tag"];
            if (pi != null)
                pi.Value = eqt.EquipmentTag;
            foreach (NozzleInfo ni in eqt.Nozzles)
                ni.ResetTagRelatedProperties(null);
        }

        /// <summary>The template files (equipment types saved with their snapshot) in the folder.</summary>
        public IEnumerable<string> GetEquipmentTemplates(string path)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                return new string[0];
            return Directory.GetFiles(path, "*" + EquipmentTemplateExtension).OrderBy(f => f, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Reads a template: the type, and the snapshot block name and scale kept in its properties.</summary>
        public EquipmentType LoadTemplate(string fileName, out string blockName, out double blockScale)
        {
            EquipmentType eqt = Read(fileName);
            blockName = eqt?.PartProperties["SnapshotBlock"]?.Value;
            if (eqt == null || !double.TryParse(eqt.PartProperties["SnapshotScale"]?.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out blockScale))
                blockScale = 1;
            return eqt;
        }

        /// <summary>The accessory settings (platform, ladder, ...) as the user last set them, by setting type.</summary>
        public static Dictionary<int, List<string>> Settings { get; } = new Dictionary<int, List<string>>();

        /// <summary>Opens the settings of the accessory type: here the last settings are kept and handed back.</summary>
        public static void CallSettingDialog(int settingType, bool modify, List<string> settings)
        {
            List<string> kept;
            if (settings.Count > 0)
                Settings[settingType] = new List<string>(settings);
            else if (Settings.TryGetValue(settingType, out kept))
                settings.AddRange(kept);
        }

        /// <summary>The global accessory settings (each setting type's, in order).</summary>
        public static void GetGlobalSettings(List<string> settings)
        {
            foreach (KeyValuePair<int, List<string>> kv in Settings.OrderBy(kv => kv.Key))
                settings.AddRange(kv.Value);
        }
    }

    /// <summary>The shapes fabricated equipment is built from (read from the packages' shapes: each shape name once).</summary>
    public class EquipmentPrimitives : Dictionary<string, CategoryInfo>
    {
        static private EquipmentPrimitives s_Primitives = null;
        private EquipmentPrimitives() { }

        public static EquipmentPrimitives GetPrimitives()
        {
            if (s_Primitives == null || s_Primitives.Count == 0)
            {
                s_Primitives = new EquipmentPrimitives();
                foreach (EquipmentType eqt in UIWrapper.m_EquipmentHelper.EquipmentPackages)
                {
                    foreach (CategoryInfo ci in eqt.Categories)
                    {
                        if (!s_Primitives.ContainsKey(ci.Name))
                            s_Primitives[ci.Name] = (CategoryInfo)ci.Clone();
                    }
                }
            }
            return s_Primitives;
        }
    }
}
