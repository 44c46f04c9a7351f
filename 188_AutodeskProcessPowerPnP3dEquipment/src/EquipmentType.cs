using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dEquipment
{
    /// <summary>
    /// An equipment type (a package or a template): its part class (PartType/PartSubType), its kind (Type: "F"
    /// fabricated from shapes, "P" parametric, "I" imported, "L" library), its shapes (Categories), nozzles, own
    /// parameters and part properties, and the length unit its values are in (EUnit). Kept as XML (the package and
    /// template files).
    /// </summary>
    [XmlType("EquipmentType")]
    public class EquipmentType : BaseInfo
    {
        public EquipmentType() { }

        /// <summary>A deep copy: shapes, nozzles, parameters and properties are copied too.</summary>
        public EquipmentType(EquipmentType other)
        {
            Name = other.Name;
            DisplayName = other.DisplayName;
            Tag = other.Tag;
            Type = other.Type;
            PartType = other.PartType;
            PartSubType = other.PartSubType;
            GUID = other.GUID;
            Orientation = other.Orientation;
            EUnit = other.EUnit;
            Elevation = other.Elevation;
            EquipmentTag = other.EquipmentTag;
            Parameters = other.Parameters.Copy();
            PartProperties = other.PartProperties.Copy();
            Categories = other.Categories.Select(c => (CategoryInfo)c.Clone()).ToList();
            Nozzles = other.Nozzles.Select(n => (NozzleInfo)n.Clone()).ToList();
        }

        [XmlAttribute] public string Type { get; set; }
        [XmlAttribute] public string PartType { get; set; }
        [XmlAttribute] public string PartSubType { get; set; }
        [XmlAttribute] public string GUID { get; set; }
        /// <summary>"H" for horizontal equipment, "V" for vertical.</summary>
        [XmlAttribute] public string Orientation { get; set; }
        /// <summary>The length unit of the values (PartsRepository.Units as a number).</summary>
        [XmlAttribute] public int EUnit { get; set; } = (int)Units.Metric;
        public double Elevation { get; set; }
        public string EquipmentTag { get; set; }
        public PropertyList PartProperties { get; set; } = new PropertyList();
        public List<CategoryInfo> Categories { get; set; } = new List<CategoryInfo>();
        public List<NozzleInfo> Nozzles { get; set; } = new List<NozzleInfo>();

        public bool IsFabricatedEquipment() { return Type == "F"; }
        public bool IsParametricEquipment() { return Type == "P"; }
        public bool IsImportedEquipment() { return Type == "I"; }
        public bool IsLibraryEquipment() { return Type == "L"; }
        public bool IsHorizontalEquipment() { return Orientation == "H"; }
        public bool IsVerticalEquipment() { return Orientation == "V"; }

        public override object Clone()
        {
            return new EquipmentType(this);
        }

        public new void InitTooltips()
        {
            base.InitTooltips();
            foreach (CategoryInfo ci in Categories)
                ci.InitTooltips();
        }

        /// <summary>
        /// Brings the lengths (parameters of the equipment, its shapes and nozzles) from the type's unit to the
        /// project's (ProjectUnit); the type is in the project's unit afterwards.
        /// </summary>
        public void ScaleToProject()
        {
            Units target = EquipmentHelper.ProjectUnit;
            double factor = NominalDiameter.GetScale((Units)EUnit, target);
            if (factor != 1)
            {
                Parameters.Scale(factor);
                foreach (CategoryInfo ci in Categories)
                    ci.Parameters.Scale(factor);
                foreach (NozzleInfo ni in Nozzles)
                    ni.Parameters.Scale(factor);
                Elevation *= factor;
            }
            EUnit = (int)target;
        }

        /// <summary>
        /// Takes a template's shapes, parameters and properties (the template must be of this equipment's class);
        /// nozzles are taken as well unless the user places them (keepNozzles), and lose the tag values that
        /// belonged to the template's equipment.
        /// </summary>
        public void MergeTemplate(EquipmentType tmplt, DataLinksManager dlm, bool keepNozzles)
        {
            Parameters = tmplt.Parameters.Copy();
            Categories = tmplt.Categories.Select(c => (CategoryInfo)c.Clone()).ToList();
            foreach (PropertyInfo pi in tmplt.PartProperties)
                PartProperties.Set(pi.Name, pi.Value);
            if (!keepNozzles)
            {
                Nozzles = tmplt.Nozzles.Select(n => (NozzleInfo)n.Clone()).ToList();
                foreach (NozzleInfo ni in Nozzles)
                    ni.ResetTagRelatedProperties(dlm);
            }
            EUnit = tmplt.EUnit;
            ScaleToProject();
        }

        /// <summary>
        /// A preview: the image named by the first key found among the content images (ImageFolder, "KEY.png"),
        /// fitted into the size; null when there is none.
        /// </summary>
        public Image GetPreviewImage(Size size, string[] keys)
        {
            foreach (string key in keys)
            {
                string file = ImageFile(key);
                if (file != null)
                {
                    using (Bitmap bmp = new Bitmap(file))
                        return GetThumbnailImage(size, bmp);
                }
            }
            return null;
        }

        /// <summary>The WPF image of the first key found among the content images, or null.</summary>
        public System.Windows.Media.ImageSource GetWPFPreviewImage(params string[] keys)
        {
            foreach (string key in keys)
            {
                string file = ImageFile(key);
                if (file != null)
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri(file));
            }
            return null;
        }

        /// <summary>The bitmap scaled to fit the size, keeping its proportions.</summary>
        public static Image GetThumbnailImage(Size size, Bitmap bitmap)
        {
            if (bitmap == null || size.Width <= 0 || size.Height <= 0)
                return null;
            double scale = Math.Min((double)size.Width / bitmap.Width, (double)size.Height / bitmap.Height);
            int w = Math.Max(1, (int)(bitmap.Width * scale));
            int h = Math.Max(1, (int)(bitmap.Height * scale));
            return new Bitmap(bitmap, new Size(w, h));
        }

        /// <summary>Where the equipment images are (the equipment content folder's "Images").</summary>
        public static string ImageFolder { get; set; }

        private static string ImageFile(string key)
        {
            if (string.IsNullOrEmpty(ImageFolder) || string.IsNullOrEmpty(key))
                return null;
            string file = System.IO.Path.Combine(ImageFolder, key.ToUpper(CultureInfo.InvariantCulture) + ".png");
            return System.IO.File.Exists(file) ? file : null;
        }

        public override bool Equals(object obj)
        {
            EquipmentType other = obj as EquipmentType;
            return other != null && string.Equals(GUID, other.GUID) && string.Equals(Name, other.Name);
        }

        public override int GetHashCode()
        {
            return (GUID ?? string.Empty).GetHashCode() ^ (Name ?? string.Empty).GetHashCode();
        }
    }

    /// <summary>A shape of fabricated equipment (cylinder, head, cone ...): its parameters and the number of outlets other shapes join.</summary>
    [XmlType("CategoryInfo")]
    public class CategoryInfo : BaseInfo
    {
        public CategoryInfo() { }

        /// <summary>A copy of the shape with its own parameters.</summary>
        public CategoryInfo(CategoryInfo other)
        {
            Name = other.Name;
            DisplayName = other.DisplayName;
            Tag = other.Tag;
            NumberOfOutlets = other.NumberOfOutlets;
            Parameters = other.Parameters.Copy();
        }

        [XmlAttribute] public int NumberOfOutlets { get; set; } = 2;
    }
}
