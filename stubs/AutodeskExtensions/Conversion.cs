// Stands in for the maker's Autodesk.Extensions.Conversion and .Comparison helpers.
using System.Text;

namespace Autodesk.Extensions.Conversion
{
    public static class ByteArrayExtensions
    {
        // Lower-case hex, two digits per byte.
        public static string ToHexString(this byte[] bytes)
        {
            var builder = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes) builder.Append(b.ToString("x2"));
            return builder.ToString();
        }
    }
}

namespace Autodesk.Extensions.Comparison
{
    public static class HashCodeHelper
    {
        public static int GetHashCode(params object[] values)
        {
            unchecked
            {
                var hash = 17;
                foreach (var value in values) hash = hash * 31 + (value?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }
}

namespace Autodesk.Extensions.Mocking
{
    // The source of new ids, behind an interface so callers can be given fixed ones.
    public interface IGuid
    {
        System.Guid Create();
    }

    public class SystemGuid : IGuid
    {
        public System.Guid Create() => System.Guid.NewGuid();
    }
}
