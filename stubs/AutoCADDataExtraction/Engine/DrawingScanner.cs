// Stand-in for the host data extraction engine's drawing reader (Autodesk.AutoCAD.DataExtraction): the objects of a
// drawing's model space as object types (blocks by name, other entities by kind) and their properties.
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DataExtraction
{
    public sealed class ScannedObject
    {
        public string TypeKey;
        public string TypeName;
        public bool IsBlock;
        public Dictionary<string, object> Properties = new Dictionary<string, object>();
    }

    public static class DrawingScanner
    {
        public const string GeneralCategory = "General";
        public const string GeometryCategory = "Geometry";
        public const string AttributeCategory = "Attribute";
        public const string AttributePrefix = "Attribute:";

        /// <summary>Category of a property key.</summary>
        public static string CategoryOf(string key) =>
            key.StartsWith(AttributePrefix, StringComparison.Ordinal) ? AttributeCategory
            : key == "Layer" || key == "Color" || key == "Linetype" ? GeneralCategory : GeometryCategory;

        public static string PropertyName(string key) =>
            key.StartsWith(AttributePrefix, StringComparison.Ordinal) ? key.Substring(AttributePrefix.Length) : key;

        public static List<ScannedObject> Scan(Database database)
        {
            var result = new List<ScannedObject>();
            using (Transaction tr = database.TransactionManager.StartTransaction())
            {
                var blockTable = (BlockTable)tr.GetObject(database.BlockTableId, OpenMode.ForRead);
                var modelSpace = (BlockTableRecord)tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                foreach (ObjectId id in modelSpace)
                    result.Add(Describe((Entity)tr.GetObject(id, OpenMode.ForRead), tr));
                tr.Commit();
            }
            return result;
        }

        private static ScannedObject Describe(Entity entity, Transaction tr)
        {
            var scanned = new ScannedObject { Properties = { ["Layer"] = entity.Layer, ["Color"] = entity.Color.ColorNameForDisplay, ["Linetype"] = entity.Linetype } };
            switch (entity)
            {
                case BlockReference reference:
                    scanned.IsBlock = true;
                    scanned.TypeKey = scanned.TypeName = reference.Name;
                    AddPoint(scanned, "Position", reference.Position);
                    scanned.Properties["Rotation"] = Math.Round(reference.Rotation * 180 / Math.PI, 6);
                    foreach (ObjectId attributeId in reference.AttributeCollection)
                    {
                        var attribute = (AttributeReference)tr.GetObject(attributeId, OpenMode.ForRead);
                        scanned.Properties[AttributePrefix + attribute.Tag] = attribute.TextString;
                    }
                    break;
                case Line line:
                    Named(scanned, "Line");
                    AddPoint(scanned, "Start", line.StartPoint);
                    AddPoint(scanned, "End", line.EndPoint);
                    scanned.Properties["Length"] = line.Length;
                    break;
                case Circle circle:
                    Named(scanned, "Circle");
                    AddPoint(scanned, "Center", circle.Center);
                    scanned.Properties["Radius"] = circle.Radius;
                    break;
                case Arc arc:
                    Named(scanned, "Arc");
                    AddPoint(scanned, "Center", arc.Center);
                    scanned.Properties["Radius"] = arc.Radius;
                    break;
                case DBText text:
                    Named(scanned, "Text");
                    AddPoint(scanned, "Position", text.Position);
                    scanned.Properties["Contents"] = text.TextString;
                    break;
                default:
                    Named(scanned, entity.GetType().Name);
                    break;
            }
            return scanned;
        }

        private static void Named(ScannedObject scanned, string name) => scanned.TypeKey = scanned.TypeName = name;

        private static void AddPoint(ScannedObject scanned, string name, Point3d point)
        {
            scanned.Properties[name + " X"] = point.X;
            scanned.Properties[name + " Y"] = point.Y;
            scanned.Properties[name + " Z"] = point.Z;
        }

        public static string Format(object value) =>
            value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
