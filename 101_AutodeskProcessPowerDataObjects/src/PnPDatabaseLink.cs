using System.Globalization;
using System.Xml.Linq;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// Where a database lives: its engine and that engine's parameters (for the local engine the
    /// file as "Data Source"; for SQL Server the server, catalog and login). A link is written to
    /// and read from a small XML file, which is what a project's data cache file holds once its
    /// database has moved to a server.
    /// </summary>
    public partial class PnPDatabaseLink : ICloneable, IEnumerable<PnPDatabaseLinkParameter>
    {
        public const string DatabaseEngineParam = "DatabaseEngine";
        public const string UserIDParam = "User ID";
        public const string PasswordParam = "Password";
        public const string EncryptedPassword = "EncryptedPassword";
        internal const string DataSourceParam = "Data Source";
        internal const string RootElement = "PnPDatabaseLink";

        private List<PnPDatabaseLinkParameter> m_parameters = new List<PnPDatabaseLinkParameter>();
        private string m_name;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string DatabaseEngine
        {
            get { return GetParameter(DatabaseEngineParam) as string; }
            set
            {
                Remove(DatabaseEngineParam);
                Add(DatabaseEngineParam, value);
            }
        }

        /// <summary>
        /// The named parameter (setting its Value changes the link); a detached one whose Value is null
        /// when the link lacks it.
        /// </summary>
        public PnPDatabaseLinkParameter this[string name]
        {
            get { return m_parameters.FirstOrDefault(p => string.Compare(p.Key, name, StringComparison.OrdinalIgnoreCase) == 0) ?? new PnPDatabaseLinkParameter(name, null); }
        }

        public IEnumerator<PnPDatabaseLinkParameter> GetEnumerator()
        {
            return m_parameters.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(string name, object value)
        {
            if (Contains(name))
                throw new PnPException(PnPCompletionStatus.ERR_DUP_NAME, "The link already has a parameter " + name);
            m_parameters.Add(new PnPDatabaseLinkParameter(name, value));
        }

        public bool Remove(string name)
        {
            return m_parameters.RemoveAll(p => string.Compare(p.Key, name, StringComparison.OrdinalIgnoreCase) == 0) > 0;
        }

        public bool Contains(string name)
        {
            return m_parameters.Any(p => string.Compare(p.Key, name, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public object GetParameter(string name)
        {
            return this[name].Value;
        }

        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (PnPDatabaseLinkParameter parameter in m_parameters)
                parameters[parameter.Key] = parameter.Value;
            return parameters;
        }

        public object Clone()
        {
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.m_name = m_name;
            link.m_parameters.AddRange(m_parameters.Select(p => new PnPDatabaseLinkParameter(p.Name, p.Value)));
            return link;
        }

        public void ToXmlFile(string fileName)
        {
            XElement root = new XElement(RootElement);
            if (m_name != null)
                root.Add(new XAttribute("name", m_name));
            foreach (PnPDatabaseLinkParameter parameter in m_parameters)
            {
                object value = parameter.Value;
                root.Add(new XElement("Parameter",
                    new XAttribute("name", parameter.Key),
                    new XAttribute("type", value == null ? "null" : value.GetType().FullName),
                    Convert.ToString(value, CultureInfo.InvariantCulture)));
            }
            new XDocument(root).Save(fileName);
        }

        public static PnPDatabaseLink FromXmlFile(string fileName)
        {
            XElement root = XDocument.Load(fileName).Root;
            if (root.Name != RootElement)
                throw new PnPException(PnPCompletionStatus.InvalidDatabase, fileName + " holds no database link.");
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.m_name = (string)root.Attribute("name");
            foreach (XElement parameter in root.Elements("Parameter"))
            {
                string type = (string)parameter.Attribute("type");
                object value = type == "null" ? null : Convert.ChangeType(parameter.Value, Type.GetType(type), CultureInfo.InvariantCulture);
                link.Add((string)parameter.Attribute("name"), value);
            }
            return link;
        }

        /// <summary>
        /// True when the file is a link file rather than a database file.
        /// </summary>
        public static bool IsLinkFile(string fileName)
        {
            try
            {
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(fileName))
                    return reader.MoveToContent() == System.Xml.XmlNodeType.Element && reader.LocalName == RootElement;
            }
            catch (System.Xml.XmlException)
            {
                return false;
            }
        }
    }

    /// <summary>One parameter of a database link: its name and value.</summary>
    public class PnPDatabaseLinkParameter
    {
        public PnPDatabaseLinkParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        /// <summary>The name (as a pair's Key).</summary>
        public string Key
        {
            get { return Name; }
        }

        public object Value { get; set; }
    }
}
