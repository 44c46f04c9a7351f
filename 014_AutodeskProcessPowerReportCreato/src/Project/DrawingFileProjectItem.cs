using System;
using System.Xml;
using System.IO;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Project
{
	/// <summary>
	/// Represents a virtual PNP drawing file item in the project.
	/// </summary>
	public class DrawingFileProjectItem : FileProjectItem
	{
		private string m_id;
		private string m_title;

		private const string IdAttribute = "id";
		private const string TitleAttribute = "Title";

		/// <summary>
		/// The base constructor has already resolved the path before id and Title are read here.
		/// </summary>
		internal DrawingFileProjectItem(XmlNode node, string parentFilePath) : base(node, parentFilePath)
		{
			foreach (XmlAttribute attribute in node.Attributes)
			{
				switch(attribute.Name)
				{
					case IdAttribute:
						m_id = attribute.InnerText;
						break;
					case TitleAttribute:
						m_title = attribute.InnerText;
						break;
					default:
						break;
				}
			}

		}
		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>.
		/// </summary>
		/// <param name="obj">The <see cref="T:System.Object"></see> to compare with the current <see cref="T:System.Object"></see>.</param>
		/// <returns>
		/// true if the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{
			// Exact type match, so a subclass instance never equals a DrawingFileProjectItem.
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}

			// Equality is by drawing id only; two items with null ids compare equal.
			return (obj as DrawingFileProjectItem).Id==Id;
		}
		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"></see> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"></see>.
		/// </returns>
		public override int GetHashCode()
		{
			// Hash stays reference-based, so equal items can hash differently; do not key hashed
			// collections on these items.
			return base.GetHashCode();
		}

		/// <summary>
		/// Gets the PNP Id of the drawing.
		/// </summary>
		/// <value>The id.</value>
		public string Id
		{
			get { return m_id; }
		}

		/// <summary>
		/// Gets the title of the drawing.
		/// </summary>
		/// <value>The title.</value>
		public string Title
		{
			get { return m_title; }
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Autodesk.ProcessPower.ReportCreatorUtils.Project.DrawingFileProjectItem"/> is valid.
		/// </summary>
		/// <value><c>true</c> if valid; otherwise, <c>false</c>.</value>
		public override bool IsValid
		{
			get { return (m_id != null && m_title != null && base.IsValid); }
		}

		/// <summary>
		/// Gets the size of the drawing file.
		/// </summary>
		/// <value>The size.</value>
		public long Size
		{
			get
			{
				try
				{
					FileInfo fi = new FileInfo(ResolvedFileName);
					// Reported in whole kilobytes, truncated; e.g. 2047 bytes gives 1.
					return (fi.Length/1024);
				}
				catch (ReportCreatorUtilsException)
				{
					return 0;
				}
				catch (IOException)
				{
					return 0;
				}
				catch (ArgumentException)
				{
					return 0;
				}

			}
		}
		/// <summary>
		/// Gets the name of the drawing.
		/// </summary>
		/// <value>The name of the drawing.</value>
		public string DrawingName
		{
			get
			{
				try
				{
					// Falls back to Title when the resolved path is empty or yields no file name.
					string fileName = Path.GetFileNameWithoutExtension(ResolvedFileName);
					if (!string.IsNullOrEmpty(fileName))
						return fileName;
				}
				catch (Exception)
				{
				}
				return Title;
			}
		}

		public DrawingFileProjectItem(string id, string dwgName, string path, string relativePath, string uncPath, string title, string parentFilePath)
            : base( dwgName, path, relativePath, uncPath, parentFilePath)
		{
			m_id = id;
			m_title = title;
		}
	}
}
