using System;
using System.Xml;
using System.Collections.ObjectModel;
using System.IO;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Project
{
	/// <summary>
	/// Represents a project drawing folder (and its sub items)
	/// </summary>
	public class FolderProjectItem : ProjectItem
	{
		/// <summary>
		/// Holds the name of the folder
		/// </summary>
		private string m_name;

		/// <summary>
		/// Holds the project drawing folder name
		/// </summary>
		private string m_folderName;

		/// <summary>
		/// Holds the relative folder name
		/// </summary>
		private string m_relativeFolderName;

		/// <summary>
		/// Read from the uncDirectoryName attribute; IsValid requires it to be present.
		/// </summary>
		private string m_uncFolderName;

		/// <summary>
		/// Holds a collection of child items for this folder
		/// </summary>
		private Collection<ProjectItem> m_childItems = new Collection<ProjectItem>();

		/// <summary>
		/// Holds the parent file Directory of the project file
		/// </summary>
		private string m_parentFileDirectory;
		/// <summary>
		/// Set only by the database constructor; items read from XML have a null FolderId.
		/// </summary>
		private string m_id;
		/// <summary>
		/// The folder attribute name
		/// </summary>
		private const string NameAttribute = "name";
		/// <summary>
		/// The directory name attribute for the folder
		/// </summary>
		private const string DirectoryNameAttribute = "directoryName";
		/// <summary>
		/// The relative directory name att
		/// </summary>
		private const string RelDirectoryNameAttribute = "relativeDirectoryName";

		private const string UncDirectoryNameAttribute = "uncDirectoryName";
		/// <summary>
		/// Initializes an instance of the <see cref="FolderProjectItem"/> class using a xml node.
		/// The xml node is usually that of a ProjectPart
		/// </summary>
		/// <param name="node">The node.</param>
		/// <param name="parentFilePath">The parentfile path.</param>
		internal FolderProjectItem(XmlNode node, string parentFilePath) : base(node)
		{
			m_parentFileDirectory = Path.GetDirectoryName(parentFilePath);
			// Iterate through the attributes
			foreach (XmlAttribute attribute in node.Attributes)
			{
				switch (attribute.Name)
				{
					case NameAttribute:
						m_name = attribute.InnerText;
						break;
					case DirectoryNameAttribute:
						m_folderName = attribute.InnerText;
						break;
					case RelDirectoryNameAttribute:
						m_relativeFolderName = attribute.InnerText;
						break;
					case UncDirectoryNameAttribute:
						m_uncFolderName = attribute.InnerText;
						break;
					default:
						break;
				}
			}			
		}
		/// <summary>
		/// Gets the name of the folder.
		/// </summary>
		/// <value>The name of the folder.</value>
		public string FolderName
		{
			get
			{
				return m_folderName;
			}
		}
		/// <summary>
		/// Gets the relative name of the folder.
		/// </summary>
		/// <value>The name of the relative folder.</value>
		public string RelativeFolderName
		{
			get
			{
				return m_relativeFolderName;
			}
		}
		public string UncFolderName
		{
			get { return m_uncFolderName; }
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Autodesk.ProcessPower.ReportCreatorUtils.Project.FolderProjectItem"/> is valid.
		/// </summary>
		/// <value><c>true</c> if valid; otherwise, <c>false</c>.</value>
		public override bool IsValid
		{
			get
			{
				// Unlike FileProjectItem, empty strings pass; only a missing attribute makes the
				// folder invalid.
				return (m_folderName != null && m_relativeFolderName != null && m_uncFolderName != null && base.IsValid);
			}
		}
		/// <summary>
		/// Gets or sets the child items for this Folder.
		/// </summary>
		/// <value>The child items.</value>
		public Collection<ProjectItem> ChildItems
		{
			get
			{
				return m_childItems;
			}
			// Replaces the whole collection, so the folder then shares the instance the caller
			// passed in.
			set
			{
				m_childItems = value;
			}
		}
		/// <summary>
		/// Gets the name of the folder.
		/// </summary>
		/// <value>The name of the folder.</value>
		public string Name
		{
			get { return m_name; }
		}
		/// <summary>
		/// Adds the project item.
		/// </summary>
		/// <param name="item">The item.</param>
		internal void AddProjectItem(ProjectItem item)
		{
			// Null children are rejected so consumers of ChildItems never see a null entry.
			if (item == null)
				throw new ArgumentNullException("item");

			m_childItems.Add(item);
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="FolderProjectItem"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="folderName">Name of the folder.</param>
		/// <param name="path">The path.</param>
		/// <param name="relativePath">The relative path.</param>
		/// <param name="uncPath">The UNC path.</param>
		/// <param name="parentFilePath">The parent file path.</param>
		public FolderProjectItem(string id, string folderName, string path, string relativePath, string uncPath, string parentFilePath)
            : base("FolderProjectItem")
		{
			// Stored for symmetry with the XML constructor; this constructor resolves no path from
			// it.
			m_parentFileDirectory = Path.GetDirectoryName(parentFilePath);
			m_id = id;
			m_name = folderName;
			m_folderName = path;
			m_relativeFolderName = relativePath;
            m_uncFolderName = uncPath;
        }

		public string FolderId
		{
			get
			{
				return m_id;
			}
		}


	}

}
