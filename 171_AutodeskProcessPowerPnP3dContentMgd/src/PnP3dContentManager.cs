using System.Data;
using System.Drawing;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dContentMgd
{
    /// <summary>The content adapters by the content domain whose shapes they draw ("P3D", the scripted shapes; "BLK", blocks).</summary>
    public class PnP3dContentManager
    {
        private static PnP3dContentManager s_manager;
        private readonly Dictionary<string, PnP3dContentAdapter> m_adapters = new Dictionary<string, PnP3dContentAdapter>(StringComparer.OrdinalIgnoreCase);

        private PnP3dContentManager()
        {
            PnP3dACPAdapter acp = new PnP3dACPAdapter();
            m_adapters[acp.Domain] = acp;
            PnP3dGenericAdapter blk = new PnP3dGenericAdapter();
            m_adapters[blk.Domain] = blk;
        }

        public static PnP3dContentManager getContentManager()
        {
            return s_manager ?? (s_manager = new PnP3dContentManager());
        }

        /// <summary>The adapter of a content domain (compared without case), or null.</summary>
        public PnP3dContentAdapter findAdapterByContentDomain(string domain)
        {
            PnP3dContentAdapter adapter;
            return domain != null && m_adapters.TryGetValue(domain, out adapter) ? adapter : null;
        }
    }

    /// <summary>
    /// What draws a content domain's shapes: here their images, files in the domain's folder of the common
    /// content pack named after the shape (preview &lt;shape&gt;.&lt;type&gt;, sizing &lt;shape&gt;_sizing.png).
    /// </summary>
    public partial class PnP3dContentAdapter
    {
        public enum imageType
        {
            TYPE_BMP,
            TYPE_PNGT,
            TYPE_GIF,
            TYPE_PNG,
            PNG = TYPE_PNG
        }

        public PnP3dContentAdapter(string domain)
        {
            Domain = domain;
        }

        public string Domain { get; private set; }

        /// <summary>The folder of the domain's content: &lt;common pack&gt;\&lt;domain&gt;.</summary>
        public string ContentFolder
        {
            get { return System.IO.Path.Combine(PnP3dContentConfig.GetInstance().CPackCommon.Path, Domain); }
        }

        public Bitmap getPreviewImage(Part part)
        {
            return part == null ? null : LoadImage(part.Geometry.Name + ".png");
        }

        public Bitmap getSizingImage(Part part)
        {
            return part == null ? null : LoadImage(part.Geometry.Name + "_sizing.png");
        }

        /// <summary>A shape's image of the given type (bmp, png for PNGT and PNG, gif), or null when there is none.</summary>
        public Bitmap getImage(string shapeName, imageType type)
        {
            string extension = type == imageType.TYPE_BMP ? ".bmp" : type == imageType.TYPE_GIF ? ".gif" : ".png";
            return string.IsNullOrEmpty(shapeName) ? null : LoadImage(shapeName + extension);
        }

        protected Bitmap LoadImage(string fileName)
        {
            string path = System.IO.Path.Combine(ContentFolder, fileName);
            if (!File.Exists(path))
                return null;
            using (Image image = Image.FromFile(path))
                return new Bitmap(image);
        }
    }

    /// <summary>
    /// The scripted shapes' adapter (domain "P3D"): its scripts are listed, with their group and short tip, in
    /// ScriptGroups.xml (a data set whose first table has the columns ScriptName, Group and ShortTip) in its
    /// content folder.
    /// </summary>
    public partial class PnP3dACPAdapter : PnP3dContentAdapter
    {
        public const string ScriptGroupsFile = "ScriptGroups.xml";

        public PnP3dACPAdapter()
            : base("P3D")
        {
        }

        /// <summary>The scripts and their groups: a data set of one table (ScriptName, Group, ShortTip), empty when there is no list.</summary>
        public static DataSet ScriptGroupDataSet
        {
            get
            {
                DataSet set = new DataSet("ScriptGroups");
                string file = System.IO.Path.Combine(new PnP3dACPAdapter().ContentFolder, ScriptGroupsFile);
                if (File.Exists(file))
                    set.ReadXml(file);
                if (set.Tables.Count == 0)
                {
                    DataTable table = set.Tables.Add("Script");
                    table.Columns.Add("ScriptName", typeof(string));
                    table.Columns.Add("Group", typeof(string));
                    table.Columns.Add("ShortTip", typeof(string));
                }
                return set;
            }
        }

        /// <summary>What the list says of a script, or null when it does not list it.</summary>
        public PnP3dACPScript getMetaData(string scriptName)
        {
            DataTable table = ScriptGroupDataSet.Tables[0];
            if (!table.Columns.Contains("ScriptName"))
                return null;
            DataRow row = table.Rows.Cast<DataRow>().FirstOrDefault(r => string.Equals(r["ScriptName"] as string, scriptName, StringComparison.OrdinalIgnoreCase));
            if (row == null)
                return null;
            PnP3dACPScript script = new PnP3dACPScript(scriptName, Read(row, "Group"), Read(row, "ShortTip"));
            script.ReadParams(Read(row, "Params"), Read(row, "ConnPortNum"));
            return script;
        }

        private static string Read(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? row[column].ToString() : string.Empty;
        }
    }

    /// <summary>A scripted shape as its adapter lists it.</summary>
    public partial class PnP3dACPScript
    {
        public PnP3dACPScript(string name, string group, string shortTip)
        {
            Name = name;
            Group = group;
            ShortTip = shortTip;
        }

        public string Name { get; private set; }
        public string Group { get; private set; }
        public string ShortTip { get; private set; }
    }
}
