// Stand-in for the CAD host's typed value lists (Autodesk.AutoCAD.DatabaseServices.ResultBuffer / TypedValue / DxfCode):
// the data of Xrecords and xdata.
using System.Collections;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Only a subset of the host's DxfCode values is defined here, so a code the host has may be
    /// missing from this enum.
    /// </summary>
    public enum DxfCode : short
    {
        Invalid = -9999,
        Start = 0,
        Text = 1,
        XRefPath = 1,
        ShapeName = 2,
        BlockName = 2,
        AttributeTag = 2,
        SymbolTableName = 2,
        Description = 3,
        AttributePrompt = 3,
        LinetypeName = 6,
        TextStyleName = 7,
        LayerName = 8,
        XCoordinate = 10,
        YCoordinate = 20,
        ZCoordinate = 30,
        Real = 40,
        TxtSize = 40,
        Angle = 50,
        Color = 62,
        Int16 = 70,
        Int32 = 90,
        Subclass = 100,
        ControlString = 102,
        Handle = 105,
        Int64 = 160,
        Bool = 290,
        Text2 = 300,
        BinaryChunk = 310,
        ArbitraryHandle = 320,
        SoftPointerId = 330,
        HardPointerId = 340,
        SoftOwnershipId = 350,
        HardOwnershipId = 360,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
        ExtendedDataControlString = 1002,
        ExtendedDataLayerName = 1003,
        ExtendedDataBinaryChunk = 1004,
        ExtendedDataHandle = 1005,
        ExtendedDataXCoordinate = 1010,
        ExtendedDataWorldXCoordinate = 1011,
        ExtendedDataReal = 1040,
        ExtendedDataDist = 1041,
        ExtendedDataScale = 1042,
        ExtendedDataInteger16 = 1070,
        ExtendedDataInteger32 = 1071,
    }

    public struct TypedValue : IEquatable<TypedValue>
    {
        public TypedValue(int typeCode) : this(typeCode, null) { }

        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }

        public bool Equals(TypedValue other) => TypeCode == other.TypeCode && Equals(Value, other.Value);
        public override bool Equals(object obj) => obj is TypedValue t && Equals(t);
        public override int GetHashCode() => TypeCode ^ (Value?.GetHashCode() ?? 0);
        public override string ToString() => "(" + TypeCode + "," + Value + ")";
        public static bool operator ==(TypedValue a, TypedValue b) => a.Equals(b);
        public static bool operator !=(TypedValue a, TypedValue b) => !a.Equals(b);
    }

    public sealed class ResultBuffer : IEnumerable<TypedValue>, IDisposable
    {
        private readonly List<TypedValue> m_values = new List<TypedValue>();

        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { m_values.AddRange(values); }

        public void Add(TypedValue value) => m_values.Add(value);
        public void Add(object value) => m_values.Add((TypedValue)value);
        public TypedValue[] AsArray() => m_values.ToArray();
        public IEnumerator<TypedValue> GetEnumerator() => m_values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_values.GetEnumerator();
        /// <summary>
        /// Dispose does nothing in this stub, while the host's ResultBuffer wraps unmanaged memory
        /// that its Dispose frees.
        /// </summary>
        public void Dispose() { }

        public override bool Equals(object obj) => obj is ResultBuffer other && m_values.SequenceEqual(other.m_values);
        public override int GetHashCode() => m_values.Count;
    }
}
