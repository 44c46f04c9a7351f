using System;
using System.IO;
using System.Linq;
using System.Xml;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.P3dProjectParts
{
	/// <summary>The piping part's members the project migrations (015's Migrate20xx, MissingPartsMigrator) call.</summary>
	public partial class PipingProject
	{
		private const string PipeBendConfigSection = "PipeBendConfigFile";

		/// <summary>Whether the units are ones a piping part can be set to (a defined ProjectUnitsType value).</summary>
		public static bool ValidateUnitsType(ProjectUnitsType units)
		{
			return Enum.IsDefined(typeof(ProjectUnitsType), units);
		}

		/// <summary>The part's spec sheets folder.</summary>
		public string SpecSheetsDirectory
		{
			get { return Path.Combine(ProjectDirectory ?? string.Empty, SpecSheetsFolder); }
		}

		/// <summary>The pipe bend defaults file the part uses (kept in the part's settings).</summary>
		public string PipeBendConfigFile
		{
			get
			{
				XmlElement element = DocumentElement == null ? null : DocumentElement[PipeBendConfigSection];
				return element == null ? null : element.InnerText;
			}
			set
			{
				if (DocumentElement == null)
					return;
				XmlElement element = DocumentElement[PipeBendConfigSection] ?? (XmlElement)DocumentElement.AppendChild(CreateElement(PipeBendConfigSection));
				element.InnerText = value ?? string.Empty;
			}
		}

		/// <summary>Makes a SPEC item of the part for each spec (.pspx) of the spec sheets folder the part does not list yet.</summary>
		public void CreateSpecItemsFromSpecFolder()
		{
			PnPDatabase db = CacheDatabase;
			if (db == null || !db.Tables.Contains(DRAWINGSTABLE) || !Directory.Exists(SpecSheetsDirectory))
				return;
			PnPTable table = db.Tables[DRAWINGSTABLE];
			if (!table.AllColumns.Contains(ITEMTYPECOLUMN))
			{
				table.Columns.Add(new PnPColumn(ITEMTYPECOLUMN, typeof(string), 32));
				db.AcceptSchemaChanges();
			}
			var known = GetProjectItemsByType("SPEC").Select(i => i.Name).ToList();
			PnPRowIdArray rows = new PnPRowIdArray();
			foreach (string file in Directory.GetFiles(SpecSheetsDirectory, "*.pspx"))
			{
				string name = Path.GetFileName(file);
				if (known.Contains(name, StringComparer.OrdinalIgnoreCase))
					continue;
				PnPRow row = table.NewRow();
				row[DWGNAMECOLUMN] = name;
				row[DWGGUIDPROP] = Guid.NewGuid().ToString();
				row[ITEMTYPECOLUMN] = "SPEC";
				if (table.AllColumns.Contains(DWGRELATIVEPATHCOLUMN))
					row[DWGRELATIVEPATHCOLUMN] = Path.Combine(SpecSheetsFolder, name);
				table.Rows.Add(row);
				rows.AddLast(row.RowId);
			}
			if (rows.Count > 0)
				db.AcceptChanges(rows);
		}
	}
}
