// Stand-in for the CAD host's symbol tables (Autodesk.AutoCAD.DatabaseServices.SymbolTable and its kinds): named
// records, looked up without regard to case, enumerated as ids.
using System.Collections;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        private List<ObjectId> m_records = new List<ObjectId>();

        /// <summary>
        /// Here this is just a fixed true, while on the host IncludingErased gives the table as a
        /// view whose enumeration also yields erased records.
        /// </summary>
        public bool IncludingErased => true;

        public bool Has(string key) => !Find(key).IsNull;

        public bool Has(ObjectId id) => m_records.Contains(id) && !id.IsErased;

        public ObjectId this[string key]
        {
            get
            {
                ObjectId id = Find(key);
                if (id.IsNull)
                    throw new Runtime.Exception(ErrorStatus.KeyNotFound, key);
                return id;
            }
        }

        private ObjectId Find(string key) =>
            m_records.FirstOrDefault(id => !id.IsErased && string.Equals(((SymbolTableRecord)id.Object).Name, key, StringComparison.OrdinalIgnoreCase));

        public ObjectId Add(SymbolTableRecord record)
        {
            if (record == null)
                throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            AssertWriteEnabled();
            if (string.IsNullOrEmpty(record.Name) || Has(record.Name))
                throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, record.Name);
            Database.AddDBObject(record, ObjectId);
            m_records.Add(record.ObjectId);
            return record.ObjectId;
        }

        internal void AddRecord(SymbolTableRecord record) => m_records.Add(record.ObjectId);

        public SymbolTableEnumerator GetEnumerator() => new SymbolTableEnumerator(m_records.Where(id => !id.IsErased).ToList());
        IEnumerator<ObjectId> IEnumerable<ObjectId>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class SymbolTableEnumerator : IEnumerator<ObjectId>
    {
        private readonly List<ObjectId> m_ids;
        private int m_index = -1;

        internal SymbolTableEnumerator(List<ObjectId> ids) { m_ids = ids; }

        public ObjectId Current => m_ids[m_index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++m_index < m_ids.Count;
        public void Reset() => m_index = -1;
        public void Dispose() { }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        private string m_name;

        public string Name
        {
            get => m_name;
            set { AssertWriteEnabled(); m_name = value; }
        }

        public bool IsDependent => m_name != null && m_name.Contains("|");
        /// <summary>
        /// Always true in this stub. On the host it reports whether an externally referenced record
        /// has been resolved.
        /// </summary>
        public bool IsResolved => true;

        internal override void WriteFields(DrawingFileWriter writer) => writer.Add("name", m_name);
        internal override void ReadFields(DrawingFileReader reader) => m_name = reader.String("name", m_name);
    }

    public sealed class BlockTable : SymbolTable { }

    public sealed class LayerTable : SymbolTable { }

    public sealed class RegAppTable : SymbolTable { }

    public sealed class TextStyleTable : SymbolTable { }

    public sealed class LinetypeTable : SymbolTable { }

    public sealed class DimStyleTable : SymbolTable { }

    public sealed partial class DimStyleTableRecord : SymbolTableRecord { }

    public sealed class RegAppTableRecord : SymbolTableRecord { }

    public sealed class LinetypeTableRecord : SymbolTableRecord
    {
        public string AsciiDescription { get; set; }

        private readonly List<(ObjectId shapeStyle, double shapeScale)> m_dashes = new List<(ObjectId, double)>();
        /// <summary>
        /// This setter and the shape style setter below skip the write check, which the host's
        /// setters make.
        /// </summary>
        public int NumDashes { get => m_dashes.Count; set { while (m_dashes.Count < value) m_dashes.Add((ObjectId.Null, 0)); m_dashes.RemoveRange(value, m_dashes.Count - value); } }
        public ObjectId ShapeStyleAt(int index) => m_dashes[index].shapeStyle;
        public void SetShapeStyleAt(int index, ObjectId id) => m_dashes[index] = (id, m_dashes[index].shapeScale);
        public double ShapeScaleAt(int index) => m_dashes[index].shapeScale;
        public void SetShapeScaleAt(int index, double scale) { AssertWriteEnabled(); m_dashes[index] = (m_dashes[index].shapeStyle, scale); }
    }

    public sealed partial class TextStyleTableRecord : SymbolTableRecord
    {
        private double m_textSize;
        private string m_fileName = "txt";

        public double TextSize { get => m_textSize; set { AssertWriteEnabled(); m_textSize = value; } }
        public string FileName { get => m_fileName; set { AssertWriteEnabled(); m_fileName = value; } }
    }

    public sealed class LayerTableRecord : SymbolTableRecord
    {
        private Colors.Color m_color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7);
        private bool m_isOff;
        private bool m_isFrozen;
        private bool m_isLocked;
        private bool m_isHidden;
        private ObjectId m_linetypeObjectId;

        public Colors.Color Color { get => m_color; set { AssertWriteEnabled(); m_color = value; } }
        public bool IsOff { get => m_isOff; set { AssertWriteEnabled(); m_isOff = value; } }
        public bool IsFrozen { get => m_isFrozen; set { AssertWriteEnabled(); m_isFrozen = value; } }
        public bool IsLocked { get => m_isLocked; set { AssertWriteEnabled(); m_isLocked = value; } }
        public bool IsHidden { get => m_isHidden; set { AssertWriteEnabled(); m_isHidden = value; } }
        public ObjectId LinetypeObjectId { get => m_linetypeObjectId; set { AssertWriteEnabled(); m_linetypeObjectId = value; } }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("color", m_color);
            if (m_isOff) writer.Add("off", true);
            if (m_isFrozen) writer.Add("frozen", true);
            if (m_isLocked) writer.Add("locked", true);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            m_color = reader.Color("color", m_color);
            m_isOff = reader.Bool("off", false);
            m_isFrozen = reader.Bool("frozen", false);
            m_isLocked = reader.Bool("locked", false);
        }
    }
}
