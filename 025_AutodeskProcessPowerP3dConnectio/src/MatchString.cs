using System.Text;

namespace Autodesk.ProcessPower.P3dConnectionManagerUI
{
    /// <summary>A property's name, the name it is shown by and the class that defines it.</summary>
    public class PnP3dPropNamePair
    {
        public PnP3dPropNamePair(string name)
            : this(name, name, string.Empty)
        {
        }

        public PnP3dPropNamePair(string name, string displayName, string className)
        {
            Name = name;
            DisplayName = displayName;
            ClassName = className;
        }

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        public string ClassName { get; private set; }

        public void SetNamePair(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }
    }

    /// <summary>
    /// A joint's match rule as it is edited: the property's names and the text of the rule's values as appended,
    /// e.g. [(2, 4), 6]; no text means the two ends' values must be equal.
    /// </summary>
    public class MatchString
    {
        private readonly StringBuilder m_values = new StringBuilder();

        public PnP3dPropNamePair Names { get; set; }

        public void Append(string text)
        {
            m_values.Append(text);
        }

        public override string ToString()
        {
            return m_values.ToString();
        }
    }
}
