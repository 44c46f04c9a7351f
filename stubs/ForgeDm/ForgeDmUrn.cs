// Stands in for the document management SDK's URN type (Autodesk.Forge.Dm.Client.ForgeDmUrn): a URN of the form
// "urn:adsk.<environment>:<type>:<id>", read from text.
namespace Autodesk.Forge.Dm.Client
{
    public class ForgeDmUrn
    {
        private ForgeDmUrn(string environment, string type, string id)
        {
            Environment = environment;
            Type = type;
            Id = id;
        }

        public string Environment { get; }

        public string Type { get; }

        public string Id { get; }

        /// <summary>The URN, or null when the text is not one.</summary>
        public static ForgeDmUrn TryFromString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            string[] parts = text.Split(new[] { ':' }, 4);
            if (parts.Length != 4 || parts[0] != "urn" || !parts[1].StartsWith("adsk.") || parts[2].Length == 0 || parts[3].Length == 0)
                return null;
            return new ForgeDmUrn(parts[1].Substring(5), parts[2], parts[3]);
        }

        public override string ToString() => "urn:adsk." + Environment + ":" + Type + ":" + Id;
    }
}
