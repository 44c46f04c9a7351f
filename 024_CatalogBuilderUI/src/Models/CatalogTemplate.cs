/*
 * Represents a whole catalog in memory: a list of part families, a units setting and user-defined
 * properties, written to and read from an XML file with XmlSerializer. Edits go through AddFamily,
 * RemoveFamily, ReplaceFamily and ConvertUnit, which set IsModified when something changes, and
 * Save writes the file and then clears that flag. Families are looked up by Guid, class name or
 * category with linear scans over FamilyTemplates. ConvertUnit flips the catalog unit and then
 * asks every family to convert its own size range.
 */
using Autodesk.ProcessPower.PartsRepository;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;

namespace CatalogBuilderUI.Models
{
	[Serializable]
	public class CatalogTemplate
	{
		/// <summary>
		/// Not written to XML, so a loaded template starts with the false set by the constructor.
		/// </summary>
		[XmlIgnore]
		public bool IsModified { get; set; }

		/// <summary>
		/// The list of all Families defined in the catalog
		/// </summary>
		public FamilyCollection FamilyTemplates { get; set; }

		/// <summary>
		/// The settings data, such as the units setting.
		/// </summary>
		public TemplateSettings Settings { get; set; }

		public UserDefinedPropertyCollection	UserDefinedPropertyCollection	{	get;	set;	}

		/// <summary>
		/// Settings is left null here, so code that reads Settings.Unit, such as ConvertUnit, needs
		/// it assigned first.
		/// </summary>
		public CatalogTemplate()
		{
			IsModified = false;
			FamilyTemplates = new FamilyCollection();
			UserDefinedPropertyCollection = new UserDefinedPropertyCollection();
		}

		/// <summary>
		/// Shallow copy: Settings and every family and property object are shared with the source;
		/// only the two lists themselves are rebuilt.
		/// </summary>
		public void CopyInfo(CatalogTemplate template)
		{
			IsModified = template.IsModified;
			Settings = template.Settings;
			FamilyTemplates.Clear();
			foreach (FamilyTemplate family in template.FamilyTemplates)
				FamilyTemplates.Add(family);
			UserDefinedPropertyCollection.Clear();
			foreach (UserDefinedProperty userProperty in template.UserDefinedPropertyCollection)
				UserDefinedPropertyCollection.Add(userProperty);
		}

		public void Clear()
		{
			FamilyTemplates.Clear();
			UserDefinedPropertyCollection.Clear();
			Settings = null;
		}

		public void AddFamily(FamilyTemplate family)
		{
			if (family != null)
			{
				FamilyTemplates.Add(family);
				IsModified = true;
			}
		}
		public void RemoveFamily(FamilyTemplate family)
		{
			if (family != null)
			{
				if (FamilyTemplates.Remove(family))
					IsModified = true;
			}
		}

		/// <summary>
		/// IsModified is cleared only after ToXml returns, so a write that throws leaves the flag
		/// set.
		/// </summary>
		public void Save(string XMLFilePath)
		{
			ToXml(XMLFilePath);
			IsModified = false;
		}

		private void ToXml(string XMLFilePath)
		{
			XmlSerializer objSer = new XmlSerializer(typeof(CatalogTemplate));
			// Encoding.Unicode writes the file as UTF-16.
			XmlWriter objWriter = new XmlTextWriter(XMLFilePath, System.Text.Encoding.Unicode);
			objSer.Serialize(objWriter, this);
			objWriter.Flush();
			objWriter.Close();
		}

		public static CatalogTemplate LoadFromXml(string XMLFilePath)
		{
			CatalogTemplate actTmp = null;

			if (File.Exists(XMLFilePath))
			{
				XmlTextReader objReader = new XmlTextReader(XMLFilePath);
				// DTDs are ignored and no resolver is set, so the reader does not fetch external
				// references.
				objReader.DtdProcessing = DtdProcessing.Ignore;
				objReader.XmlResolver = null;
				XmlSerializer objSer = new XmlSerializer(typeof(CatalogTemplate));

				// When the file is missing or its root does not match a CatalogTemplate, the
				// method returns null instead of throwing.
				if (objSer.CanDeserialize(objReader))
					actTmp = (CatalogTemplate)objSer.Deserialize(objReader);

				objReader.Close();
			}
			return actTmp;
		}

		/// <summary>
		/// Class name takes priority: when it is non-empty, category is ignored. Returns null only
		/// when both are empty; no matches gives an empty collection.
		/// </summary>
		public FamilyCollection FindFamilies(string Category, string ClassName)
		{
			var className = ClassName;
			var category = Category;
			// Both category and class name cannot be null
			if (string.IsNullOrEmpty(category) && string.IsNullOrEmpty(className))
				return null;

			FamilyCollection rtnFamCol = new FamilyCollection();
			if (!string.IsNullOrEmpty(className))
			{
				// If class name is provided
				foreach (FamilyTemplate one in FamilyTemplates.Where(t => t.ClassName.Equals(className)))
				{
					rtnFamCol.Add(one);
				}
			}
			else if (!string.IsNullOrEmpty(category))
			{
				// If only category is provided
				foreach (FamilyTemplate one in FamilyTemplates.Where(t => t.Category.Equals(category)))
				{
					rtnFamCol.Add(one);
				}
			}
			return rtnFamCol;
		}

		/// <summary>
		/// Returns the position of the first family whose Guid matches, or -1 for an empty guid or
		/// no match.
		/// </summary>
		public int FindFamilyIndex(string guid)
		{
			if (string.IsNullOrEmpty(guid))
				return -1;
			foreach (FamilyTemplate one in FamilyTemplates)
			{
				if (one.Guid.Equals(guid))
					return FamilyTemplates.IndexOf(one);
			}
			return -1;
		}
		public FamilyTemplate FindFamily(string guid)
		{
			if (string.IsNullOrEmpty(guid))
				return null;
			foreach (FamilyTemplate one in FamilyTemplates)
			{
				if (one.Guid.Equals(guid))
					return one;
			}
			return null;
		}

		/// <summary>
		/// Matches by Guid and copies into the stored instance instead of swapping it, so existing
		/// references to that FamilyTemplate stay valid. Returns true when found even if nothing
		/// differed, and false for null or an unknown Guid; IsModified is set only when
		/// BeEqualCompare reports a difference.
		/// </summary>
		public bool ReplaceFamily(FamilyTemplate family)
		{
			if (family == null)
				return false;
			int iIndex = FindFamilyIndex(family.Guid);
			if (iIndex >= 0 && iIndex < FamilyTemplates.Count)
			{
				if (!FamilyTemplates[iIndex].BeEqualCompare(family))
				{
					IsModified = true;
					FamilyTemplates[iIndex].TotalCopy(family);
				}
				return true;
			}
			return false;
		}

    public bool ConvertUnit()
    {
      // Convert all Families to the other Unit
      bool bRtn = true;
      try
      {
        // Toggles the unit: HelperUtils.Inch becomes MM and any other value becomes Inch. Any
        // failure, including a null Settings, is caught and reported as false.
        string sAltUnit = Settings.Unit.Equals(HelperUtils.Inch) ? HelperUtils.MM : HelperUtils.Inch;
        Settings.Unit = sAltUnit;
        foreach (FamilyTemplate family in FamilyTemplates)
        {
          family.ConvertUnit(sAltUnit);
        }
      }
      catch (Exception)
      {
        bRtn = false;
      }
      return bRtn;
    }
    /// <summary>
    /// Get how many families are in this category
    /// </summary>
		public int GetFamilyCntInCategory(string Category)
		{
			// Exact, case-sensitive match on each family's Category.
			return FamilyTemplates.Where(t => t.Category.Equals(Category)).Count();
		}

    /// <summary>
    /// Get how many sub-classes are in this family
    /// </summary>
		public int GetSubClassCntInFamily(string FamilyName)
		{
			// Counts by ClassName, so FamilyName is compared with each family's class name.
			return FamilyTemplates.Where(t => t.ClassName.Equals(FamilyName)).Count();
		}

		/// <summary>
		/// Get the number of families in this catalog
    /// </summary>
		[XmlIgnore]
		public int FamilyCount
		{
			get
			{
				return FamilyTemplates.Count;
			}
		}
	}
}
