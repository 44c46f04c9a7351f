// Stands in for the maker's Autodesk.Extensions.Urn: a parsed "urn:<namespace id>:<resource name>".
using System;

namespace Autodesk.Extensions
{
    public sealed class Urn
    {
        private const string Prefix = "urn:";

        private Urn(string namespaceId, string resourceName)
        {
            NamespaceId = namespaceId;
            ResourceName = resourceName;
        }

        public string NamespaceId { get; }

        public string ResourceName { get; }

        public static Maybe<Urn> TryFromString(string value)
        {
            if (string.IsNullOrWhiteSpace(value) || !value.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
            {
                return Maybe<Urn>.None;
            }

            var parts = value.Substring(Prefix.Length).Split(new[] { ':' }, 2);
            if (parts.Length != 2 || parts[0].Length == 0 || parts[1].Length == 0 || parts[0].IndexOfAny(new[] { ' ', '/' }) >= 0)
            {
                return Maybe<Urn>.None;
            }

            return new Urn(parts[0], parts[1]);
        }

        public static Urn FromString(string value)
        {
            var urn = TryFromString(value);
            if (urn.HasNoValue) throw new FormatException("Not a URN: " + value);
            return urn.Value;
        }

        public override string ToString() => Prefix + NamespaceId + ":" + ResourceName;

        public override bool Equals(object obj) => obj is Urn other && other.ToString() == ToString();

        public override int GetHashCode() => ToString().GetHashCode();
    }
}
