using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.P3dProjectParts
{
	/// <summary>
	/// What the 3D spec screens ask the piping part (its units are 070's Project.ProjectUnitsType): its specs,
	/// the specs a drawing's parts use (their Spec values) and which of those changed after the drawing's last sync.
	/// </summary>
	public partial class PipingProject
	{
		public const string SpecProperty = "Spec";

		/// <summary>The names of the specs in the part's Spec Sheets folder, without case order.</summary>
		public StringCollection GetSpecNames()
		{
			StringCollection names = new StringCollection();
			string folder = Path.Combine(ProjectDirectory, SpecSheetsFolder);
			if (Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder, "*.pspx").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
					names.Add(Path.GetFileNameWithoutExtension(file));
			}
			return names;
		}

		/// <summary>The specs (names) of the rows linked to the drawing, each once.</summary>
		public StringCollection GetSpecFilesUsedInCurrentDb(Database db)
		{
			StringCollection used = new StringCollection();
			DataLinksManager dlm = DataLinksManager;
			if (dlm == null || db == null)
				return used;
			StringCollection properties = new StringCollection { SpecProperty };
			foreach (int rowId in dlm.SelectAcPpRowIds(db))
			{
				string spec = dlm.GetProperties(rowId, properties, false)[0];
				if (!string.IsNullOrEmpty(spec) && !used.Contains(spec))
					used.Add(spec);
			}
			return used;
		}

		/// <summary>The used specs of the part whose file is newer than the drawing's last sync of it (true each).</summary>
		public Dictionary<string, bool> GetSpecFilesNeedUpdate(Database db, StringCollection usedSpecs)
		{
			Dictionary<string, bool> needUpdate = new Dictionary<string, bool>();
			Dictionary<string, long> synced = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
				if (nod.Contains(SpecSyncTimesKey))
				{
					Xrecord record = (Xrecord)tr.GetObject(nod.GetAt(SpecSyncTimesKey), OpenMode.ForRead);
					TypedValue[] values = record.Data == null ? new TypedValue[0] : record.Data.AsArray();
					for (int i = 0; i + 1 < values.Length; i += 2)
						synced[Convert.ToString(values[i].Value)] = Convert.ToInt64(values[i + 1].Value);
				}
				tr.Commit();
			}
			foreach (string spec in usedSpecs)
			{
				long time;
				if (SpecExists(spec) && (!synced.TryGetValue(spec, out time) || File.GetLastWriteTimeUtc(GetSpecFileName(spec)).Ticks > time))
					needUpdate[spec] = true;
			}
			return needUpdate;
		}
	}
}
