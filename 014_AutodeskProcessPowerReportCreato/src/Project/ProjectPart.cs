using System;
using System.Xml;
using System.IO;
using System.Collections.ObjectModel;
using Autodesk.ProcessPower.ReportCreatorUtils.Resources;
using System.Xml.XPath;
using Autodesk.ProcessPower.ReportCreatorUtils.Database;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Project
{
	/// <summary>
	/// Represents a part (Drawing files, reports...) of a Plant Project.
	/// </summary>
	internal class ProjectPart
	{
		/// <summary>
		/// Holds the xml document constructed from the main project FileName passed to the constructor
		/// </summary>
		protected XmlDocument m_xmlDoc;
		/// <summary>
		/// Holds the part name
		/// </summary>
		private string m_name;
		/// <summary>
		/// Holds file name of the main project file
		/// </summary>
		protected string m_filePath;

		private const string DatabaseFileXPath = @"./ProjectFiles/DataCacheFile";
		private const string ProjectDescriptionXPath = @"./ProjectDescription";
		private const string ProjectStandardTypeXPath = @"./ProjectStandardType";
		private const string DrawingsXPath = @"./PnPDrawingFiles";
		private const string ReportFileXPath = @"./ReportQueryFiles/ReportFile";
		private const string CustomViewXPath = @"./ProjectDataViews/ProjectDataView";		
		/// <summary>
		/// Initializes an instance of the <see cref="ProjectPart"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="xmlFilePath">The XML file path.</param>
		public ProjectPart(string name, string xmlFilePath)
		{
			m_name = name;
			m_filePath = xmlFilePath;

			try
			{
				// Load the xml dom
				m_xmlDoc = new XmlDocument();
				using (XmlTextReader xReader = new XmlTextReader(m_filePath))
				{
					// Disabling the resolver keeps external DTDs and entities from being fetched while
					// loading.
					xReader.XmlResolver = null;
					m_xmlDoc.Load(xReader);
				}

			}
			catch (IOException ex)
			{
				throw new FileNotFoundException( string.Format(Resources.ReportCreatorUtils.FileNotFound,m_filePath), m_filePath, ex);
			}
			catch (XmlException ex)
			{
				string message = string.Format(Autodesk.ProcessPower.ReportCreatorUtils.Resources.ReportCreatorUtils.InvalidXmlFile, m_filePath);
				throw new ReportCreatorUtilsException(ErrorCode.InvalidXmlFile,message, ex);
			}

		}
		/// <summary>
		/// Gets the part name.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get
			{
				return m_name;
			}
		}

		/// <summary>
		/// Gets the project description for this project.
		/// </summary>
		/// <value>The project description.</value>
		public string ProjectDescription
		{
			get
			{
				return GetXmlNodeInnerText(ProjectDescriptionXPath, 0);
			}
		}

		public StandardType ProjectStandard
		{
			get
			{
				string standard = GetXmlNodeInnerText(ProjectStandardTypeXPath, 0);
				return PlantProject.GetStandardTypeFromString(standard);
			}
		}

		/// <summary>
		/// Gets the database file in the xml document
		/// </summary>
		/// <value>The database file.</value>
		public string GetDatabaseFile()
		{
			FileProjectItem fileItem = null;
			try
			{
				XmlNode node = m_xmlDoc.DocumentElement.SelectSingleNode(DatabaseFileXPath);
				if (node == null)
					return null;
				// The resolved path is relative to the project file's directory.
				fileItem = new FileProjectItem(node, m_filePath);
			}
			catch (XPathException ex)
			{
				string message = string.Format(Autodesk.ProcessPower.ReportCreatorUtils.Resources.ReportCreatorUtils.InvalidXmlFile, m_filePath);
				throw new ReportCreatorUtilsException(ErrorCode.InvalidXPathExpression,message, ex);
			}
			// Can be an empty string when the path could not be resolved, as distinct from null
			// when the node is missing.
			return fileItem.ResolvedFileName;
		}

		/// <summary>
		/// Gets the drawings in the xml document.
		/// </summary>
		/// <value>The drawings.</value>
		public DrawingsProjectItem GetDrawings()
		{
			DrawingsProjectItem item = null;
			XmlNode node = m_xmlDoc.DocumentElement.SelectSingleNode(DrawingsXPath);
			if (node != null)
			{
				item = new DrawingsProjectItem(node,m_filePath);
			}
			// Null when the file has no drawings section.
			return item;
		}
		/// <summary>
		/// Performs a xmlNode selection and returns a collection of projectReports
		/// </summary>
		/// <returns></returns>
		public Collection<ReportFileProjectItem> GetProjectReports()
		{
			Collection<ReportFileProjectItem> reportFileItems = new Collection<ReportFileProjectItem>();
			XmlNodeList nodeList = m_xmlDoc.DocumentElement.SelectNodes(ReportFileXPath);
			if (nodeList != null && nodeList.Count > 0)
			{
				foreach (XmlNode reportNode in nodeList)
				{
					ReportFileProjectItem item = new ReportFileProjectItem(reportNode, m_filePath);
					reportFileItems.Add(item);
				}
			}
			return reportFileItems;
		}

		/// <summary>
		/// Performs a xmlNode selection and returns a collection of CustomView objects.
		/// </summary>
		/// <returns></returns>
		public Collection<CustomViewItem> GetCustomViews()
		{
			Collection<CustomViewItem> customViews = new Collection<CustomViewItem>();
			XmlNodeList nodeList = m_xmlDoc.DocumentElement.SelectNodes(CustomViewXPath);
			if (nodeList != null && nodeList.Count > 0)
			{
				foreach (XmlNode reportNode in nodeList)
				{
					CustomViewItem item = new CustomViewItem(reportNode);
					customViews.Add(item);
				}
			}
			return customViews;
		}

		/// <summary>
		/// Returns an empty string when the node is missing or any error occurs, never null.
		/// </summary>
		private string GetXmlNodeInnerText(string xPath, int nodeIndex)
		{
			try
			{
				if (m_xmlDoc.DocumentElement != null)
				{
					XmlNodeList nodeList = m_xmlDoc.DocumentElement.SelectNodes(xPath);
					if (nodeList != null && nodeIndex >= 0 && nodeIndex < nodeList.Count)
					{
						return nodeList[nodeIndex].InnerText;
					}
				}
			}
			catch (System.Exception)
			{
				// ignore
			}
			return string.Empty;
		}

		/// <summary>
		/// Gets the drawings in the xml document.
		/// </summary>
		/// <value>The drawings.</value>
		public DrawingsProjectItem GetDrawings(PnPTable table)
		{
			DrawingsProjectItem item = null;
			if (table != null)
			{
				item = new DrawingsProjectItem(table, m_filePath);
			}
			return item;
		}

		/// <summary>
		/// Gets the drawings table with type.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <param name="database">The database.</param>
		/// <returns></returns>
		public static bool GetDrawingsTableWithType(ref PnPTable table, PlantDatabase database)
		{
			string tableName = "PnPDrawings";
			if (!database.PnPDatabase.Tables.Contains(tableName))
				return false;

			PnPTable t = database.PnPDatabase.Tables[tableName];
			if (!t.Columns.Contains("PnPType"))
				return false;

			table = t;
			return true;
		}
	}
}
