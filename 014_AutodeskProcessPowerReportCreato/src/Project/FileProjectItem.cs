using System;
using System.IO;
using System.Xml;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Project
{
	/// <summary>
	/// Represents an item in the project file (rooted by ProjectPart).
	/// </summary>
	public class FileProjectItem : ProjectItem
	{
		private string m_fileName;
	
		private string m_relativeFileName;
		
		private string m_uncFileName;
		
		private string m_parentFileDirectory;
		private string m_resolvedFileName = string.Empty;

		private const string FileNameAttribute = "fileName";
		private const string RelFileNameAttribute = "relativeFileName";
		private const string UncFileNameAttribute = "uncFileName";
		/// <summary>
		/// Resolves the path eagerly, so ResolvedFileName is fixed at construction and never
		/// follows later changes on disk or in the file.
		/// </summary>
		internal FileProjectItem(XmlNode node, string parentFilePath) : base(node)
		{
			m_parentFileDirectory = Path.GetDirectoryName(parentFilePath);
			foreach (XmlAttribute attribute in node.Attributes)
			{
				switch (attribute.Name)
				{
					case FileNameAttribute:
						m_fileName = attribute.InnerText;
						break;
					case RelFileNameAttribute:
						m_relativeFileName = attribute.InnerText;
						break;
					case UncFileNameAttribute:
						m_uncFileName = attribute.InnerText;
						break;
					default:
						break;
				}
			}			
			ResolveFilePath();
		}

		/// <summary>
		/// Gets the name of the file.
		/// </summary>
		/// <value>The name of the file.</value>
		public string FileName
		{
			get
			{
				return m_fileName;
			}
		}

		/// <summary>
		/// Gets the relative name of the file.
		/// </summary>
		/// <value>The relative name of the file.</value>
		public string RelativeFileName
		{
			get
			{
				return m_relativeFileName;
			}
		}

		public string UncFileName
		{
			get
			{
				return m_uncFileName;
			}
		}
		/// <summary>
		/// Gets a value indicating whether this <see cref="Autodesk.ProcessPower.ReportCreatorUtils.Project.FileProjectItem" /> is valid.
		/// </summary>
		/// <value><c>true</c> if valid; otherwise, <c>false</c>.</value>
		public override bool IsValid
		{
			get
			{
				// All three attributes must be present, though only one of them needs to be
				// non-empty.
				return (m_fileName != null && m_relativeFileName != null && m_uncFileName != null
					&& (m_fileName.Length > 0 || m_relativeFileName.Length > 0 || m_uncFileName.Length > 0) && base.IsValid);
			}
		}
		public string ResolvedFileName
		{
			get { return m_resolvedFileName; }
		}

		/// <summary>
		/// This method is used to resolve the path of a file item.
		/// The file path can be specified directly by the FileName (as a rooted name)
		/// or, it can be specified as part of the RelativeFileName, in conjunction with an extension
		/// in the FileName.
		/// </summary>
		private void ResolveFilePath()
		{
			// The relative file name is only considered if presesnt
			if (!string.IsNullOrEmpty(m_relativeFileName))
			{
				try
				{
					if (Path.IsPathRooted(m_relativeFileName)==false)
					{
						string unrootedPath = Path.Combine(m_parentFileDirectory, m_relativeFileName);
						string relExt = Path.GetExtension(unrootedPath);
						// A relative name with no extension is taken as a folder, and fileName is
						// appended to it; e.g. "Dwgs" plus "A.dwg" gives "<project
						// dir>/Dwgs/A.dwg".
						if (string.IsNullOrEmpty(relExt))
						{
							if (Path.IsPathRooted(m_fileName))
								m_resolvedFileName = m_fileName;
							else
								m_resolvedFileName = Path.Combine(unrootedPath, m_fileName);
						}
						else
						{
							m_resolvedFileName = unrootedPath;
						}
					}
					else
					{
						m_resolvedFileName = string.IsNullOrEmpty(Path.GetExtension(m_relativeFileName))
							? Path.Combine(m_relativeFileName, m_fileName) : m_relativeFileName;
					}
				}
				catch (ArgumentException)
				{
				}
			}
			else if (Path.IsPathRooted(m_fileName))
				m_resolvedFileName = m_fileName;
			else if (m_fileName != null)
				m_resolvedFileName = Path.Combine(m_parentFileDirectory, m_fileName);

			// Normalises ".." segments; skipped when empty because GetFullPath throws on an empty
			// string.
			if (!string.IsNullOrEmpty(m_resolvedFileName))
				m_resolvedFileName = Path.GetFullPath(m_resolvedFileName);
		}

		/// <summary>
		/// Built from database row values, any of which may be null when the column is DBNull.
		/// </summary>
		public FileProjectItem(string dwgName, string path, string relativePath, string uncPath, string parentFilePath)
            : base(dwgName)
		{
			m_parentFileDirectory = Path.GetDirectoryName(parentFilePath);
			m_fileName = path;
			m_relativeFileName = relativePath;
			m_uncFileName = uncPath;
			ResolveFilePath();
        }
	}
}
