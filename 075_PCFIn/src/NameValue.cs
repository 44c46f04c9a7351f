using Autodesk.ProcessPower.PartsRepository;

namespace PCFIn
{
    /// <summary>
    /// This class will store a name value pair.
    /// </summary>
    public class NameValue
    {
        public string Name;
        public string Value;

        /// <summary>
        /// Both fields start empty rather than null.
        /// </summary>
        public NameValue()
        {
            Name = string.Empty;
            Value = string.Empty;
        }

        public NameValue(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
