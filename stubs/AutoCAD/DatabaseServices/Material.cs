// Stand-in for the CAD host's render materials (Autodesk.AutoCAD.DatabaseServices.Material and its components,
// Database.MaterialDictionaryId): a material is a plain object kept in the drawing's ACAD_MATERIAL dictionary.
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Material : DBObject
    {
        public MaterialDiffuseComponent Diffuse { get; set; }
        public MaterialOpacityComponent Opacity { get; set; }
        public ChannelFlags ChannelFlags { get; set; }
        public string Name { get; set; } = string.Empty;
    }

    /// <summary>
    /// The map is empty here, unlike the host's material map, which carries a source, a texture and
    /// a mapper.
    /// </summary>
    public class MaterialMap { }

    public class MaterialColor
    {
        public MaterialColor(Method method, double factor, EntityColor color) { Method = method; Factor = factor; Color = color; }
        public Method Method { get; }
        public double Factor { get; }
        public EntityColor Color { get; }
    }

    public class MaterialDiffuseComponent
    {
        public MaterialDiffuseComponent(MaterialColor color, MaterialMap map) { Color = color; Map = map; }
        public MaterialColor Color { get; }
        public MaterialMap Map { get; }
    }

    public class MaterialOpacityComponent
    {
        public MaterialOpacityComponent(double percentage, MaterialMap map) { Percentage = percentage; Map = map; }
        public double Percentage { get; }
        public MaterialMap Map { get; }
    }

    public sealed partial class Database
    {
        /// <summary>The ACAD_MATERIAL dictionary, made in the named objects dictionary on first use.</summary>
        public ObjectId MaterialDictionaryId
        {
            get
            {
                var named = (DBDictionary)NamedObjectsDictionaryId.Object;
                if (named.Contains("ACAD_MATERIAL")) return named.GetAt("ACAD_MATERIAL");
                var materials = new DBDictionary();
                AddDBObject(materials, NamedObjectsDictionaryId);
                named.AddEntry("ACAD_MATERIAL", materials.ObjectId);
                return materials.ObjectId;
            }
        }
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum Method { UseCurrent = 0, Override = 1 }

    [Flags]
    public enum ChannelFlags
    {
        None = 0, UseDiffuse = 1, UseSpecular = 2, UseReflection = 4, UseOpacity = 8, UseBump = 16, UseRefraction = 32, UseNormalMap = 64,
    }
}
