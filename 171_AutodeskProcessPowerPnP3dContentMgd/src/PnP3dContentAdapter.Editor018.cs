using System.Drawing;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dContentMgd
{
    /// <summary>
    /// A part's shape parameters (its ContentGeometryParamDefinition, "name=value" pairs joined by commas), what a
    /// domain's content says of a part's shape, and a family's image (&lt;family id&gt;.png in the folder of its
    /// catalog, &lt;content folder&gt;\&lt;catalog name&gt;), copied with a family into another catalog.
    /// </summary>
    public partial class PnP3dContentAdapter
    {
        public const string ParamDefinitionProperty = "ContentGeometryParamDefinition";

        /// <summary>What the domain's content says of the part's shape; null here (a scripted shape's adapter tells).</summary>
        public virtual PnP3dACPScript getMetaData(Part part)
        {
            return null;
        }

        /// <summary>The image of the part's shape (see getImage by shape name).</summary>
        public virtual Bitmap getImage(Part part, imageType type)
        {
            return part == null ? null : getImage(part.Geometry.Name, type);
        }

        /// <summary>The part's shape parameters by name.</summary>
        public Dictionary<string, string> getPartGeometryData(Part part)
        {
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string definition = part == null || !part.PropertyNames.Contains(ParamDefinitionProperty) ? null : Convert.ToString(part[ParamDefinitionProperty]);
            foreach (string pair in (definition ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                    values[pair.Substring(0, equals).Trim()] = pair.Substring(equals + 1).Trim();
                else
                    values[pair.Trim()] = string.Empty;
            }
            return values;
        }

        /// <summary>Writes the parameters into the part's shape parameters; false when the part has no such property.</summary>
        public bool setPartGeometryData(Part part, Dictionary<string, string> values)
        {
            if (part == null || values == null || !part.PropertyNames.Contains(ParamDefinitionProperty))
                return false;
            part[ParamDefinitionProperty] = string.Join(",", values.Select(pair => pair.Key + "=" + pair.Value));
            return true;
        }

        /// <summary>The folder of a catalog's family images.</summary>
        public string FamilyFolder(string catalogFileOrName)
        {
            return System.IO.Path.Combine(ContentFolder, System.IO.Path.GetFileNameWithoutExtension(catalogFileOrName ?? string.Empty));
        }

        /// <summary>Copies the family's image from the source catalog's folder to the target's, under the new family id; false without one.</summary>
        public bool MakePartFamilyImageCopy(string srcPartType, string srcPartFamilyId, string srcCatalogFile, string dstPartType, string dstPartFamilyId, string dstCatalogFile)
        {
            string source = System.IO.Path.Combine(FamilyFolder(srcCatalogFile), srcPartFamilyId.ToUpperInvariant() + ".png");
            if (!File.Exists(source))
                return false;
            string folder = FamilyFolder(dstCatalogFile);
            Directory.CreateDirectory(folder);
            File.Copy(source, System.IO.Path.Combine(folder, dstPartFamilyId.ToUpperInvariant() + ".png"), true);
            return true;
        }
    }

    public partial class PnP3dACPAdapter
    {
        public override PnP3dACPScript getMetaData(Part part)
        {
            return part == null ? null : getMetaData(part.Geometry.Name);
        }

        /// <summary>The image of a valve body with its actuator (&lt;body&gt;_&lt;actuator&gt;.png), else the body's; null without either.</summary>
        public static string getValveImage(string bodyScript, string actuatorScript)
        {
            string folder = new PnP3dACPAdapter().ContentFolder;
            foreach (string name in new[] { bodyScript + "_" + actuatorScript, bodyScript })
            {
                string path = System.IO.Path.Combine(folder, name + ".png");
                if (!string.IsNullOrEmpty(name) && File.Exists(path))
                    return path;
            }
            return null;
        }
    }

    /// <summary>
    /// The adapter of block-based content (domain "BLK"): a family's drawing and preview are &lt;family id&gt;.dwg and
    /// &lt;family id&gt;.png in its catalog's folder.
    /// </summary>
    public class PnP3dGenericAdapter : PnP3dContentAdapter
    {
        public PnP3dGenericAdapter()
            : base("BLK")
        {
        }

        public string getContentDWGPath(Part part)
        {
            return part == null || part.Repository == null ? null
                : PnP3dContentConfig.GetInstance().getBlkContentDWGPath(part.PartFamilyID.ToUpperInvariant(), part.Repository.Name, part.Repository.Version, false);
        }

        public string getPreviewImagePath(Part part)
        {
            string dwg = getContentDWGPath(part);
            return dwg == null ? null : System.IO.Path.ChangeExtension(dwg, ".png");
        }

        public override Bitmap getImage(Part part, imageType type)
        {
            string path = getPreviewImagePath(part);
            if (path == null || !File.Exists(path))
                return null;
            using (Image image = Image.FromFile(path))
                return new Bitmap(image);
        }
    }

    public partial class PnP3dContentConfig
    {
        /// <summary>
        /// The drawing of a block-based family: &lt;common pack&gt;\BLK\&lt;catalog name&gt;\&lt;family id&gt;.dwg (the
        /// catalog's version does not change it); with bCreate, its folder is made.
        /// </summary>
        public string getBlkContentDWGPath(string partFamilyId, string catalogName, string catalogVersion, bool bCreate)
        {
            if (string.IsNullOrEmpty(partFamilyId) || string.IsNullOrEmpty(catalogName))
                return null;
            string folder = System.IO.Path.Combine(CPackCommon.Path, "BLK", catalogName);
            if (bCreate)
                Directory.CreateDirectory(folder);
            return System.IO.Path.Combine(folder, partFamilyId + ".dwg");
        }

        /// <summary>The content folders are read anew on each GetInstance, so there is no folder cache to drop.</summary>
        public static void clearFoldersCache()
        {
        }
    }
}
