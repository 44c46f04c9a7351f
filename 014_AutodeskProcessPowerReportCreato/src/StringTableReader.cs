using System;
using System.Collections.Generic;
using System.Xml;


namespace Autodesk.ProcessPower.ReportCreatorUtils
{
    /// <summary>
    /// Description of a resource from main or custom string table file.
    /// </summary>
    internal class StringTableReader
    {
        /// <summary>
        /// One lookup per category, loaded the first time that category is requested. The class has
        /// no locking, so concurrent first lookups on one instance are not guarded.
        /// </summary>
        private Dictionary<Category, Dictionary<string, string>> m_data = new Dictionary<Category, Dictionary<string, string>>();
        private XmlDocument m_xmlDoc = null;
        private StandardType m_stdType;

        /// <summary>
        /// Create an instance of <see cref="Autodesk.ProcessPower.ReportCreatorUtils.StringTableReader"/> class.
        /// </summary>
        /// <param name="stdType">Project standard type</param>
        /// <param name="file">String table file path</param>
        /// <exception cref="System.IO.FileNotFoundException">If the file specified in <paramref name="file"/> does not exist</exception>
        /// <exception cref="System.Xml.XmlException">If there is a problem reading XML file</exception>
        public StringTableReader(StandardType stdType, string file)
        {
            m_stdType = stdType;

            m_xmlDoc = new XmlDocument();
            // A null resolver keeps the load from fetching external entities.
            m_xmlDoc.XmlResolver = null;
            m_xmlDoc.Load(file);
        }

        /// <summary>
        /// Get the localized string for the given category and value from the string table file.
        /// </summary>
        /// <param name="categ">Category to lookup in string table</param>
        /// <param name="value">Naviagte property to lookup in string table</param>
        /// <returns></returns>
        public string GetLocalizedString(Category categ, string value)
        {
            // The category prefix is added before lookup. For example, Report with "DWG_X" looks
            // up id "$$preports-DWG_X", so the ids in the file must carry the prefix.
            string name = GetCategoryPrefix(categ) + value;

            // Check if the element lookup for the category was already loaded
            if (!m_data.ContainsKey(categ))
            {
                LoadCategory(categ);
            }

            Dictionary<string, string> categData = m_data[categ];

            // If the element lookup for the category is found,
            // check if the value exists. If does then return the
            // string table equivalent else return null.
            if (categData != null && categData.ContainsKey(name))
            {
                return categData[name];
            }

            return null;
        }

        private void LoadCategory(Category categ)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // The dictionary is registered before loading, so a category with no node name, or one
            // with no entries, is cached as empty and never reloaded.
            m_data.Add(categ, dict);

            string nodeName = GetCategoryNodeName(categ);
            if (!string.IsNullOrEmpty(nodeName))
            {
                XmlNodeList nodeList = m_xmlDoc.SelectNodes("./MsgList/" + nodeName + "/data");
                if (nodeList != null)
                {
                    // Load all the values for the category from the string table file
                    foreach (XmlNode node in nodeList)
                    {
                        if (node != null && !string.IsNullOrEmpty(node.InnerText))
                        {
                            XmlAttribute att = node.Attributes.GetNamedItem("id") as XmlAttribute;
                            if (att != null && !string.IsNullOrEmpty(att.Value))
                            {
                                // A later duplicate id replaces an earlier one, so the last entry
                                // in file order wins.
                                if (dict.ContainsKey(att.Value))
                                {
                                    dict[att.Value] = node.InnerText;
                                }
                                else
                                {
                                    dict.Add(att.Value, node.InnerText);
                                }
                            }
                        }
                    }
                }

                // Entries for the project standard are applied on top of the base entries,
                // replacing base values with the same id.
                if (m_stdType != StandardType.Unknown)
                {
                    XmlNode overrideRoot = null;
                    nodeList = m_xmlDoc.SelectNodes("./MsgList/Overrides/Override");
                    if (nodeList != null)
                    {
                        foreach (XmlNode node in nodeList)
                        {
                            XmlAttribute att = node.Attributes.GetNamedItem("standard") as XmlAttribute;
                            // The standard attribute is compared case-insensitively with the enum
                            // name, for example "DIN".
                            if
                            (
                                att != null &&
                                !string.IsNullOrEmpty(att.Value) &&
                                m_stdType.ToString().Equals(att.Value, StringComparison.InvariantCultureIgnoreCase)
                            )
                            {
                                // When several Override elements match, the last one wins; only
                                // one override block is applied.
                                overrideRoot = node;
                            }
                        }
                    }

                    if (overrideRoot != null)
                    {
                        nodeList = overrideRoot.SelectNodes("./" + nodeName + "/data");
                        if (nodeList != null)
                        {
                            foreach (XmlNode node in nodeList)
                            {
                                if (node != null && !string.IsNullOrEmpty(node.InnerText))
                                {
                                    XmlAttribute att = node.Attributes.GetNamedItem("id") as XmlAttribute;
                                    if (att != null && !string.IsNullOrEmpty(att.Value))
                                    {
                                        if (dict.ContainsKey(att.Value))
                                        {
                                            dict[att.Value] = node.InnerText;
                                        }
                                        else
                                        {
                                            dict.Add(att.Value, node.InnerText);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private static string GetCategoryPrefix(Category categ)
        {
            switch (categ)
            {
                case Category.ClassOrProperty:
                    return "$$dn-";

                case Category.Report:
                    return "$$preports-";

                case Category.DrawingProperty:
                    return "$$dwg-";

                case Category.ProjectProperty:
                    return "$$pprops-";

                case Category.ProjectCategory:
                    return "$$pdetails-";
            }

            return string.Empty;
        }

        private static string GetCategoryNodeName(Category categ)
        {
            switch (categ)
            {
                case Category.ClassOrProperty:
                    return "Tables";

                case Category.Report:
                    return "PnPProjectReports";

                case Category.ProjectProperty:
                    return "PnPProjectProperties";

                case Category.ProjectCategory:
                    return "PnPProjectDetails";

                case Category.DrawingProperty:
                    return "PnPDrawings";

                default:
                    return null;
            }
        }
    }
}
