// Stand-in for the CAD host's persistent handle (Autodesk.AutoCAD.DatabaseServices.Handle): a 64-bit number shown in hex.
using System.Globalization;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct Handle : IEquatable<Handle>
    {
        public Handle(long value) { Value = value; }

        public long Value { get; }

        public static Handle Parse(string hex) => new Handle(long.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture));

        public bool Equals(Handle other) => Value == other.Value;
        public override bool Equals(object obj) => obj is Handle h && Equals(h);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString("X", CultureInfo.InvariantCulture);

        public static bool operator ==(Handle a, Handle b) => a.Equals(b);
        public static bool operator !=(Handle a, Handle b) => !a.Equals(b);
    }
}
