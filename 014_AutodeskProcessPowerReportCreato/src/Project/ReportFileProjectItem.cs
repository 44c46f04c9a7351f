using System;
using System.Xml;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Project
{
	/// <summary>
	/// Represents a virtual Report file item in the project.
	/// </summary>
	public class ReportFileProjectItem : FileProjectItem
	{
		private string m_name;
		private bool m_isSystem;

		private const string NameAttribute = "name";
		private const string IsSystemAttribute = "isSystem";

		internal ReportFileProjectItem(XmlNode node, string parentFilePath) : base(node, parentFilePath)
		{
			foreach (XmlAttribute attribute in node.Attributes)
			{
				switch (attribute.Name)
				{
					case NameAttribute:
						m_name = attribute.InnerText;
						break;
					case IsSystemAttribute:
						// Only a case-insensitive "true" sets the flag; absent or any other text
						// leaves it false.
						m_isSystem = string.Compare(attribute.InnerText, bool.TrueString, StringComparison.OrdinalIgnoreCase) == 0;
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
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}

			// Equality is by report name only; two items with null names compare equal.
			return (obj as ReportFileProjectItem).Name == Name;
		}
		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"></see> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"></see>.
		/// </returns>
		public override int GetHashCode()
		{
			// Hash stays reference-based and so does not follow Equals; avoid hashed collections
			// here.
			return base.GetHashCode();
		}


		/// <summary>
		/// Gets the name of the report.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get { return m_name; }
		}

		public bool IsSystem
		{
			get { return m_isSystem; }
		}
		/// <summary>
		/// Gets a value indicating whether this <see cref="Autodesk.ProcessPower.ReportCreatorUtils.Project.ReportFileProjectItem"/> is valid.
		/// </summary>
		/// <value><c>true</c> if valid; otherwise, <c>false</c>.</value>
		public override bool IsValid
		{
			// Name is required on top of the file attribute rules of the base class.
			get { return (m_name != null && base.IsValid); }
		}

	}

}
