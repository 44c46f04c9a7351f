using System;
using System.Xml;
using System.Collections.ObjectModel;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Project
{
	/// <summary>
	/// Represents the custom project view.
	/// </summary>
	public class CustomViewItem : ProjectItem
	{
		/// <summary>
		/// Encapsulates information about the project object and property for a custom view
		/// </summary>
		public class Level
		{
			/// <summary>
			/// Raw object and property names from a Level element's attributes; either stays null
			/// if its attribute is missing.
			/// </summary>
			private string m_object;
			private string m_property;

			private const string ObjectAttribute = "object";
			private const string PropertyAttribute = "property";

			public Level(XmlNode node)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					switch (attribute.Name)
					{
						case ObjectAttribute:
							m_object = attribute.InnerText;
							break;
						case PropertyAttribute:
							m_property = attribute.InnerText;
							break;
						default:
							break;
					}
				}
			}
			/// <summary>
			/// Gets or sets the object.
			/// </summary>
			/// <value>The object.</value>
			public string Object
			{
				get { return m_object; }
				set { m_object = value; }
			}
			/// <summary>
			/// Gets or sets the property.
			/// </summary>
			/// <value>The property.</value>
			public string Property
			{
				get { return m_property; }
				set { m_property = value; }
			}
		}

		private string m_name;
		private bool m_isDrawingScope;
		private string m_id;
		private Collection<Level> m_levels = new Collection<Level>();

		private const string NameAttribute = "name";
		private const string ScopeAttribute = "scope";
		private const string IdAttribute = "id";

		private const string ProjectDataViewLevelXPath = "./Levels/ProjectDataViewLevel";


		internal CustomViewItem(XmlNode node) : base(node)
		{
			// Iterate through the attributes
			foreach (XmlAttribute attribute in node.Attributes)
			{
				switch (attribute.Name)
				{
					case NameAttribute:
						m_name = attribute.InnerText;
						break;
					case ScopeAttribute:
						// Exact, case-sensitive match; any other or missing scope means not
						// drawing scope.
						m_isDrawingScope = attribute.InnerText == "Drawing";
						break;
					case IdAttribute:
						m_id = attribute.InnerText;
						break;
					default:
						break;
				}
			}

			// Level elements are kept in document order, which is the order of the view levels.
			XmlNodeList levelNodes = node.SelectNodes(ProjectDataViewLevelXPath);
			if (levelNodes != null && levelNodes.Count > 0)
			{
				foreach (XmlNode levelNode in levelNodes)
				{
					Level level = new Level(levelNode);
					m_levels.Add(level);
				}
			}

		}

		/// <summary>
		/// Gets the custom view name
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get { return m_name; }
		}
		/// <summary>
		/// Gets a value indicating whether the custom view is of Drawing Scope.
		/// </summary>
		/// <value><c>true</c> if this instance is drawing scope; otherwise, <c>false</c>.</value>
		public bool IsDrawingScope
		{
			get { return m_isDrawingScope; }
		}
		/// <summary>
		/// Gets the id.
		/// </summary>
		/// <value>The id.</value>
		public string Id
		{
			get { return m_id; }
		}
		/// <summary>
		/// Gets the levels.
		/// </summary>
		/// <value>The levels.</value>
		public Collection<Level> Levels
		{
			get { return m_levels; }
		}
	}
}
