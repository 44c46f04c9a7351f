// The stand-in's own drawing file format, read and written in place of DWG. One object a line:
//   TypeName [handle=HEX] [owner=HEX] [key=NAME] field=value ...
// Values with spaces are quoted ("..." with \" and \\, line breaks as \n and \r so that a value stays on its line).
// Points are x,y,z; colours are bylayer, byblock, an index or r,g,b; typed values (Xrecord data, xdata) are repeated
// CODE:VALUE fields, an object id written as #HEX. Lines
// starting with # are comments. Without owner an entity goes to model space, a table record to its table, any other
// object into the named objects dictionary under its key. A block reference's attributes name it as owner.
// Example:
//   LayerTableRecord name=Pipes color=1
//   BlockTableRecord name=PUMP
//   AttributeDefinition owner=... tag=TAG prompt="Tag" text=P-1 position=0,0,0
//   Line start=0,0,0 end=10,0,0 layer=Pipes
//   BlockReference handle=200 block=PUMP position=10,0,0
//   AttributeReference owner=200 tag=TAG text=P-101 position=10,0,0
using System.Globalization;
using System.Text;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class DrawingFile
    {
        private const string TypeNamespace = "Autodesk.AutoCAD.DatabaseServices.";
        private const string FingerprintLine = "# fingerprint ";

        public static void Write(Database database, string fileName)
        {
            var text = new StringBuilder();
            text.AppendLine("# drawing (CAD host stand-in text format)");
            if (database.m_fingerprintGuid != null)
                text.AppendLine(FingerprintLine + database.m_fingerprintGuid);
            foreach (DBObject obj in database.Objects.Where(o => !o.IsErased))
            {
                var writer = new DrawingFileWriter();
                Type type = obj.GetType();
                NativeClass native = NativeClassOf(type);
                writer.Line.Append(native != null ? native.Name : type.Namespace + "." == TypeNamespace ? type.Name : type.FullName + "," + type.Assembly.GetName().Name);
                writer.Add("handle", obj.Handle.ToString());
                if (!obj.OwnerId.IsNull)
                    writer.Add("owner", obj.OwnerId.Handle.ToString());
                if (obj.OwnerId.Object is DBDictionary dictionary && dictionary.KeyOf(obj.ObjectId) is string key)
                    writer.Add("key", key);
                obj.WriteFields(writer);
                native?.WriteFields(obj.UnmanagedObject, writer);
                writer.AddValues("x", obj.RawXData);
                text.AppendLine(writer.Line.ToString());
            }
            File.WriteAllText(fileName, text.ToString());
        }

        public static void Read(Database database, string fileName)
        {
            var readers = new List<DrawingFileReader>();
            int lineNumber = 0;
            foreach (string rawLine in File.ReadAllLines(fileName))
            {
                lineNumber++;
                string line = rawLine.Trim();
                if (line.StartsWith(FingerprintLine, StringComparison.Ordinal))
                    database.m_fingerprintGuid = line.Substring(FingerprintLine.Length).Trim();
                if (line.Length > 0 && !line.StartsWith("#", StringComparison.Ordinal))
                    readers.Add(new DrawingFileReader(database, Tokenize(line, fileName, lineNumber), fileName, lineNumber));
            }
            // Objects without a handle get new ones above every handle the file names.
            foreach (DrawingFileReader reader in readers)
                if (reader.String("handle", null) is string handleText)
                    database.ReserveHandle(Handle.Parse(handleText));

            var records = new List<(DrawingFileReader reader, DBObject obj, bool created)>();
            foreach (DrawingFileReader reader in readers)
            {
                string handleText = reader.String("handle", null);
                DBObject obj = null;
                if (handleText != null && database.TryGetObjectId(Handle.Parse(handleText), out ObjectId existing))
                    obj = existing.Object;
                bool created = obj == null;
                if (created)
                {
                    Type type = ResolveType(reader.TypeName) ?? throw reader.Error("unknown object type " + reader.TypeName);
                    NativeClass native = NativeClassOf(type);
                    obj = native == null ? (DBObject)Activator.CreateInstance(type, true)
                        : (DBObject)Activator.CreateInstance(type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                            null, new object[] { native.Create(), true }, null);
                    if (handleText != null)
                        database.AddDBObject(obj, ObjectId.Null, Handle.Parse(handleText));
                    else
                        database.AddDBObject(obj, ObjectId.Null);
                }
                records.Add((reader, obj, created));
            }
            // Table records first, so entities can name their layer and block.
            foreach (bool tableRecords in new[] { true, false })
            {
                var group = records.Where(r => (r.obj is SymbolTableRecord) == tableRecords).ToList();
                foreach (var record in group)
                {
                    record.obj.ReadFields(record.reader);
                    NativeClassOf(record.obj.GetType())?.ReadFields(record.obj.UnmanagedObject, record.reader);
                    record.obj.RawXData = record.reader.Values("x") ?? record.obj.RawXData;
                }
                foreach (var record in group.Where(r => r.created))
                    Attach(database, record.reader, record.obj);
            }
        }

        private static void Attach(Database database, DrawingFileReader reader, DBObject obj)
        {
            ObjectId ownerId = reader.Id("owner", ObjectId.Null);
            if (ownerId.IsNull && (obj is SymbolTable || obj is DrawOrderTable))
            {
                // A table made on first use (dimension styles, viewports, draw order) has no owner: a root.
                obj.Attach(database, obj.Handle, ObjectId.Null);
                return;
            }
            if (ownerId.IsNull)
            {
                ownerId = obj switch
                {
                    Entity _ => ((BlockTable)database.BlockTableId.Object)[BlockTableRecord.ModelSpace],
                    BlockTableRecord _ => database.BlockTableId,
                    LayerTableRecord _ => database.LayerTableId,
                    RegAppTableRecord _ => database.RegAppTableId,
                    TextStyleTableRecord _ => database.TextStyleTableId,
                    LinetypeTableRecord _ => database.LinetypeTableId,
                    DimStyleTableRecord _ => database.DimStyleTableId,
                    ViewportTableRecord _ => database.ViewportTableId,
                    _ => database.NamedObjectsDictionaryId,
                };
            }
            obj.Attach(database, obj.Handle, ownerId);
            switch (ownerId.Object)
            {
                case BlockTableRecord btr when obj is Entity:
                    btr.AddEntityId(obj.ObjectId);
                    if (((Entity)obj).LayerId.IsNull)
                        ((Entity)obj).SetLayerId(database.Clayer);
                    break;
                case BlockReference reference when obj is AttributeReference attribute:
                    reference.AttributeIds.Add(obj.ObjectId);
                    if (attribute.LayerId.IsNull)
                        attribute.SetLayerId(reference.LayerId);
                    break;
                case SymbolTable table when obj is SymbolTableRecord record:
                    table.AddRecord(record);
                    break;
                case DBDictionary dictionary:
                    dictionary.AddEntry(reader.String("key", null) ?? throw reader.Error("a dictionary entry needs key="), obj.ObjectId);
                    break;
                case DBObject owner when obj is DBDictionary:
                    owner.SetExtensionDictionary(obj.ObjectId);
                    break;
                default:
                    throw reader.Error("owner " + ownerId.Handle + " cannot hold a " + obj.GetType().Name);
            }
        }

        private static Type ResolveType(string name)
        {
            Type type = typeof(DrawingFile).Assembly.GetType(TypeNamespace + name) ?? Type.GetType(name);
            if (type == null)
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    if ((type = assembly.GetType(name)) != null)
                        break;
            // A native class name: the wrapper that names it.
            if (type == null || !typeof(DBObject).IsAssignableFrom(type))
                type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(LoadableTypes)
                    .FirstOrDefault(t => IsDBObjectType(t) && NativeClassOf(t)?.Name == name);
            return type != null && typeof(DBObject).IsAssignableFrom(type) && !type.IsAbstract ? type : null;
        }

        /// <summary>Whether the type is a database object; a type whose fields' types cannot load (WPF under Mono) is not.</summary>
        private static bool IsDBObjectType(Type type)
        {
            try
            {
                return typeof(DBObject).IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        private static readonly Dictionary<Type, NativeClass> s_nativeClasses = new Dictionary<Type, NativeClass>();

        /// <summary>The native class a wrapper type names with [Wrapper], when its assembly describes it (else null).</summary>
        internal static NativeClass NativeClassOf(Type type)
        {
            lock (s_nativeClasses)
            {
                if (!s_nativeClasses.TryGetValue(type, out NativeClass native))
                {
                    string name = ((WrapperAttribute)Attribute.GetCustomAttribute(type, typeof(WrapperAttribute), false))?.Name;
                    native = name == null || type.IsAbstract ? null : LoadableTypes(type.Assembly)
                        .Where(t => typeof(NativeClass).IsAssignableFrom(t) && !t.IsAbstract)
                        .Select(t => (NativeClass)Activator.CreateInstance(t, true))
                        .FirstOrDefault(c => c.Name == name);
                    s_nativeClasses[type] = native;
                }
                return native;
            }
        }

        /// <summary>A native object's fields as a drawing file line (null for an object with no native class).</summary>
        internal static string CaptureNative(DBObject obj)
        {
            NativeClass native = NativeClassOf(obj.GetType());
            if (native == null || obj.UnmanagedObject == IntPtr.Zero)
                return null;
            var writer = new DrawingFileWriter();
            writer.Line.Append(native.Name);
            native.WriteFields(obj.UnmanagedObject, writer);
            return writer.Line.ToString();
        }

        internal static void RestoreNative(DBObject obj, string fields)
        {
            if (fields != null && obj.UnmanagedObject != IntPtr.Zero)
                NativeClassOf(obj.GetType()).ReadFields(obj.UnmanagedObject, new DrawingFileReader(obj.Database, Tokenize(fields, "(undo)", 0), "(undo)", 0));
        }

        private static IEnumerable<Type> LoadableTypes(System.Reflection.Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        private static List<KeyValuePair<string, string>> Tokenize(string line, string fileName, int lineNumber)
        {
            var tokens = new List<KeyValuePair<string, string>>();
            int i = 0;
            while (i < line.Length && !char.IsWhiteSpace(line[i])) i++;
            string typeName = line.Substring(0, i);
            while (i < line.Length)
            {
                while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
                if (i >= line.Length) break;
                int start = i;
                while (i < line.Length && !char.IsWhiteSpace(line[i]) && line[i] != '=') i++;
                string key = line.Substring(start, i - start);
                if (i >= line.Length || line[i] != '=')
                    throw new Runtime.Exception(ErrorStatus.InvalidInput, $"{fileName}:{lineNumber}: expected key=value at '{key}'");
                i++;
                var value = new StringBuilder();
                if (i < line.Length && line[i] == '"')
                {
                    i++;
                    while (i < line.Length && line[i] != '"')
                    {
                        if (line[i] == '\\' && i + 1 < line.Length)
                            value.Append(line[++i] == 'n' ? '\n' : line[i] == 'r' ? '\r' : line[i]);
                        else
                            value.Append(line[i]);
                        i++;
                    }
                    i++;
                }
                else
                {
                    while (i < line.Length && !char.IsWhiteSpace(line[i])) value.Append(line[i++]);
                }
                tokens.Add(new KeyValuePair<string, string>(key, value.ToString()));
            }
            tokens.Insert(0, new KeyValuePair<string, string>(string.Empty, typeName));
            return tokens;
        }

        internal static bool IsPointCode(int code) => (code >= 10 && code <= 39) || (code >= 110 && code <= 139) || (code >= 210 && code <= 239) || (code >= 1010 && code <= 1039);
        internal static bool IsDoubleCode(int code) => (code >= 40 && code <= 59) || (code >= 140 && code <= 149) || (code >= 460 && code <= 469) || (code >= 1040 && code <= 1042);
        internal static bool IsShortCode(int code) => (code >= 60 && code <= 79) || (code >= 170 && code <= 179) || (code >= 270 && code <= 289) || (code >= 370 && code <= 389) || (code >= 400 && code <= 409) || code == 1070;
        internal static bool IsIntCode(int code) => (code >= 90 && code <= 99) || (code >= 420 && code <= 429) || (code >= 440 && code <= 449) || code == 1071;
        internal static bool IsLongCode(int code) => (code >= 160 && code <= 169) || (code >= 450 && code <= 459);
        internal static bool IsBoolCode(int code) => code >= 290 && code <= 299;
        internal static bool IsIdCode(int code) => (code >= 330 && code <= 369) || (code >= 390 && code <= 399);
    }

    public sealed class DrawingFileWriter
    {
        public StringBuilder Line { get; } = new StringBuilder();

        public void Add(string name, object value)
        {
            Line.Append(' ').Append(name).Append('=').Append(Quote(Format(value)));
        }

        public void AddValues(string name, TypedValue[] values)
        {
            if (values == null)
                return;
            foreach (TypedValue value in values)
                Add(name, value.TypeCode.ToString(CultureInfo.InvariantCulture) + ":" + Format(value.Value));
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case null: return string.Empty;
                case string s: return s;
                case bool b: return b ? "true" : "false";
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case Point3d p: return string.Join(",", p.ToArray().Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
                case Vector3d v: return string.Join(",", v.ToArray().Select(c => c.ToString("R", CultureInfo.InvariantCulture)));
                case ObjectId id: return "#" + id.Handle;
                case Color c: return c.IsByLayer ? "bylayer" : c.IsByBlock ? "byblock" : c.IsByColor ? $"{c.Red},{c.Green},{c.Blue}" : c.ColorIndex.ToString(CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        private static string Quote(string text) =>
            text.Length > 0 && !text.Any(c => char.IsWhiteSpace(c) || c == '"' || c == '\\') ? text : "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r") + "\"";
    }

    public sealed class DrawingFileReader
    {
        private readonly Database m_database;
        private readonly List<KeyValuePair<string, string>> m_tokens;
        private readonly string m_fileName;
        private readonly int m_lineNumber;

        public DrawingFileReader(Database database, List<KeyValuePair<string, string>> tokens, string fileName, int lineNumber)
        {
            m_database = database;
            m_tokens = tokens;
            m_fileName = fileName;
            m_lineNumber = lineNumber;
        }

        public string TypeName => m_tokens[0].Value;

        public Runtime.Exception Error(string message) => new Runtime.Exception(ErrorStatus.InvalidInput, $"{m_fileName}:{m_lineNumber}: {message}");

        private string Raw(string name) => m_tokens.Skip(1).Where(t => t.Key == name).Select(t => t.Value).LastOrDefault();

        public string String(string name, string fallback) => Raw(name) ?? fallback;

        public List<string> Strings(string name) => m_tokens.Skip(1).Where(t => t.Key == name).Select(t => t.Value).ToList();

        public List<Point3d> Points(string name) => Strings(name).Select(ParsePoint).ToList();

        public bool Bool(string name, bool fallback)
        {
            string raw = Raw(name);
            return raw == null ? fallback : raw == "1" || raw.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public double Double(string name, double fallback)
        {
            string raw = Raw(name);
            if (raw == null)
                return fallback;
            if (!double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                throw Error($"{name}={raw} is not a number");
            return value;
        }

        public Point3d Point(string name, Point3d fallback)
        {
            string raw = Raw(name);
            return raw == null ? fallback : ParsePoint(raw);
        }

        private Point3d ParsePoint(string raw)
        {
            string[] parts = raw.Split(',');
            if (parts.Length < 2 || parts.Length > 3)
                throw Error($"'{raw}' is not a point x,y[,z]");
            double[] values = parts.Select(p => double.Parse(p, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(values[0], values[1], values.Length > 2 ? values[2] : 0);
        }

        public Color Color(string name, Color fallback)
        {
            string raw = Raw(name);
            if (raw == null)
                return fallback;
            if (raw.Equals("bylayer", StringComparison.OrdinalIgnoreCase))
                return Colors.Color.FromColorIndex(ColorMethod.ByLayer, 256);
            if (raw.Equals("byblock", StringComparison.OrdinalIgnoreCase))
                return Colors.Color.FromColorIndex(ColorMethod.ByBlock, 0);
            string[] rgb = raw.Split(',');
            if (rgb.Length == 3)
                return Colors.Color.FromRgb(byte.Parse(rgb[0]), byte.Parse(rgb[1]), byte.Parse(rgb[2]));
            return Colors.Color.FromColorIndex(ColorMethod.ByAci, short.Parse(raw, CultureInfo.InvariantCulture));
        }

        public List<ObjectId> Ids(string name) => Strings(name).Select(raw => ResolveHandle(raw.TrimStart('#'))).ToList();

        public ObjectId Id(string name, ObjectId fallback)
        {
            string raw = Raw(name);
            return raw == null ? fallback : ResolveHandle(raw.TrimStart('#'));
        }

        private ObjectId ResolveHandle(string hex)
        {
            if (!m_database.TryGetObjectId(Handle.Parse(hex), out ObjectId id))
                throw Error("no object with handle " + hex);
            return id;
        }

        public ObjectId Layer(string name, ObjectId fallback) => Named(m_database.LayerTableId, name, fallback);

        public ObjectId Block(string name, ObjectId fallback) => Named(m_database.BlockTableId, name, fallback);

        /// <summary>A record named in a table, or given as #HEX.</summary>
        private ObjectId Named(ObjectId tableId, string name, ObjectId fallback)
        {
            string raw = Raw(name);
            if (raw == null)
                return fallback;
            if (raw.StartsWith("#", StringComparison.Ordinal))
                return ResolveHandle(raw.Substring(1));
            var table = (SymbolTable)tableId.Object;
            if (!table.Has(raw))
                throw Error($"{name}={raw} is not defined");
            return table[raw];
        }

        public TypedValue[] Values(string name)
        {
            var values = new List<TypedValue>();
            foreach (string raw in m_tokens.Skip(1).Where(t => t.Key == name).Select(t => t.Value))
            {
                int colon = raw.IndexOf(':');
                if (colon < 0)
                    throw Error($"{name}={raw} is not CODE:VALUE");
                int code = int.Parse(raw.Substring(0, colon), CultureInfo.InvariantCulture);
                string text = raw.Substring(colon + 1);
                object value;
                // Codes outside these ranges come back as strings, so binary chunks (310-319,
                // 1004) are text here, not the byte arrays that AutoCAD's TypedValue holds.
                if (DrawingFile.IsPointCode(code)) value = ParsePoint(text);
                else if (DrawingFile.IsDoubleCode(code)) value = double.Parse(text, CultureInfo.InvariantCulture);
                else if (DrawingFile.IsShortCode(code)) value = short.Parse(text, CultureInfo.InvariantCulture);
                else if (DrawingFile.IsIntCode(code)) value = int.Parse(text, CultureInfo.InvariantCulture);
                else if (DrawingFile.IsLongCode(code)) value = long.Parse(text, CultureInfo.InvariantCulture);
                else if (DrawingFile.IsBoolCode(code)) value = text == "true" || text == "1";
                else if (DrawingFile.IsIdCode(code)) value = text.Length == 0 || text == "#0" ? ObjectId.Null : ResolveHandle(text.TrimStart('#'));
                else value = text;
                values.Add(new TypedValue(code, value));
            }
            return values.Count == 0 ? null : values.ToArray();
        }
    }
}
