/*
 * An XML-serializable model for a tabbed property tree. The root carries a project path attribute
 * and two tabs, one for object properties and one for sheet properties. Each tab holds a list of
 * tree nodes, and each tree node holds child nodes and property name/value pairs. XmlSerializer
 * maps the marked properties to elements and attributes, and the parent links are left out of the
 * XML.
 */
using System.Collections;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// XMLRootNode contains the XML structure information for the tree
    /// view of the general properties UI
    /// </summary>
    [XmlRoot(Namespace="", IsNullable=false)]
	public class XMLRootNode
	{
		private XMLTabNode					m_ObjectProperties;
		private XMLTabNode					m_SheetProperties;
		private string						m_ProjectPathName;


        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public XMLTabNode ObjectProperties
		{
			get {return m_ObjectProperties;}
			set {m_ObjectProperties = value;}
		}

        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLTabNode SheetProperties
		{
			get {return m_SheetProperties;}
			set {m_SheetProperties = value;}
		}

        /// <summary>
        /// Written as an attribute of the root element, and left out when null.
        /// </summary>
        [XmlAttribute()]
        public string ProjectPathName
		{
			get {return m_ProjectPathName;}
			set {m_ProjectPathName = value;}
		}
	}	

    /// <summary>
    /// XMLTabNode contains the XML structure information for a tab of the tree
    /// view of the general properties UI
    /// </summary>
    [XmlRoot(Namespace="", IsNullable=false)]
    public class XMLTabNode
    {
        private ArrayList                   m_SubTreeNodes;
        private string						m_TabName;

        public XMLTabNode()
        {
            // The list is created here so AddSubTreeNode works on a new instance. If the setter
            // later replaces it with null, adding throws.
            m_SubTreeNodes = new ArrayList();
        }

        public int AddSubTreeNode(XMLTreeNode SubTreeNode)
        {
            // Returns the index that ArrayList.Add gives, so the third node added returns 2.
            return m_SubTreeNodes.Add(SubTreeNode);
        }

        /// <summary>
        /// The ArrayList is untyped, so the item type must be named here for XmlSerializer to write
        /// each entry as an XMLTreeNode element. Serializing an entry of any other type fails.
        /// </summary>
        [XmlArrayItem("XMLTreeNode", typeof(XMLTreeNode)),
        XmlArray(Namespace="", IsNullable=true)]
        public ArrayList SubTreeNodes
        {
            get { return m_SubTreeNodes; }
            set { m_SubTreeNodes = value; }
        }

        [XmlAttribute()]
        public string TabName
        {
            get { return m_TabName; }
            set { m_TabName = value; }
        }

   
    }	

    /// <summary>
    /// XMLTreeNode contains the XML structure information for the tree
    /// view of the general properties UI
    /// </summary>
    [XmlRoot(Namespace="", IsNullable=false)]
    public class XMLTreeNode
    {
        private ArrayList                   m_SubTreeNodes;
        private ArrayList                   m_XMLNameValuePairs;
        private string						m_TreeNodeName;
        private XMLTreeNode                 m_ParentTreeNode;

        public XMLTreeNode()
        {
            m_SubTreeNodes = new ArrayList();
            m_XMLNameValuePairs = new ArrayList();
        }

        public int AddSubTreeNode(XMLTreeNode SubTreeNode)
        {
            // The child's ParentTreeNode is not set here, so callers that need the back link must
            // assign it themselves.
            return m_SubTreeNodes.Add(SubTreeNode);
        }

        public int AddPropertyNameValuePair(XMLNameValuePair xmlNameValuePair)
        {
            return m_XMLNameValuePairs.Add( xmlNameValuePair );
        }

        // allows the UI to make a change after the metadata is loaded
        public void ChangePropertyNameValuePair(string strName, string strValue)
        {
            // Updates every pair whose name matches, not just the first, using case-sensitive
            // string equality. If no name matches, nothing changes and no pair is added.
            foreach(XMLNameValuePair xnvp in this.m_XMLNameValuePairs)
            {
                if (xnvp.PropertyName == strName)
                {
                    xnvp.PropertyValue = strValue;
                }
            }
        }

        [XmlArrayItem("XMLTreeNode", typeof(XMLTreeNode)),
        XmlArray(Namespace="", IsNullable=true)]
        public ArrayList SubTreeNodes
        {
            get { return m_SubTreeNodes; }
            set { m_SubTreeNodes = value; }
        }

        [XmlAttribute()]
        public string TreeNodeName
        {
            get { return m_TreeNodeName ; }
            set { m_TreeNodeName = value; }
        }

        [XmlArrayItem("XMLNameValuePair", typeof(XMLNameValuePair)),
        XmlArray(Namespace="", IsNullable=true)]
        public ArrayList NameValuePairs
        {
            get { return m_XMLNameValuePairs; }
            set { m_XMLNameValuePairs = value; }
        }

        /// <summary>
        /// Excluded from XML because a child pointing back to its parent would make a cycle the
        /// serializer cannot write. After deserialization it stays null until a caller sets it.
        /// </summary>
        [XmlIgnore()]
        public XMLTreeNode ParentTreeNode
        {
            get { return m_ParentTreeNode ; }
            set { m_ParentTreeNode = value; }
        }

    }	

	/// <summary>
	/// A single property, stored as two attributes on its own element inside NameValuePairs.
	/// </summary>
	[XmlRoot(Namespace="", IsNullable=false)]
    public class XMLNameValuePair
    {
        private string						m_PropertyName;
        private string						m_PropertyValue;

        [XmlAttribute()]
        public string PropertyName
        {
            get {return m_PropertyName;}
            set {m_PropertyName = value;}
        }

        [XmlAttribute()]
        public string PropertyValue
        {
            get {return m_PropertyValue;}
            set {m_PropertyValue = value;}
        }
    }	
}
