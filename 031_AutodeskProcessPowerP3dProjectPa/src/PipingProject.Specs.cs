using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.P3dProjectParts
{
	/// <summary>
	/// The part's specs: the .pspx files of its "Spec Sheets" folder, and the time each spec was
	/// last synchronized into a drawing (an Xrecord of spec name / file time pairs in the drawing's
	/// named objects dictionary).
	/// </summary>
	public partial class PipingProject
	{
		public const string SpecSheetsFolder = "Spec Sheets";
		public const string SpecSyncTimesKey = "PnPSpecSyncTimes";

		public string GetSpecFileName(string specName)
		{
			return Path.Combine(ProjectDirectory, SpecSheetsFolder, specName + ".pspx");
		}

		public bool SpecExists(string specName)
		{
			return !string.IsNullOrEmpty(specName) && File.Exists(GetSpecFileName(specName));
		}

		/// <summary>
		/// Records, for each named spec, its file's time as the drawing's sync time (other specs'
		/// times are kept).
		/// </summary>
		public void UpdateDwgSpecSyncTimes(Dictionary<string, bool> specs, Database db)
		{
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
				Dictionary<string, string> times = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				Xrecord record;
				if (nod.Contains(SpecSyncTimesKey))
				{
					record = (Xrecord)tr.GetObject(nod.GetAt(SpecSyncTimesKey), OpenMode.ForWrite);
					TypedValue[] values = record.Data == null ? new TypedValue[0] : record.Data.AsArray();
					for (int i = 0; i + 1 < values.Length; i += 2)
						times[(string)values[i].Value] = (string)values[i + 1].Value;
				}
				else
				{
					record = new Xrecord();
					nod.SetAt(SpecSyncTimesKey, record);
					tr.AddNewlyCreatedDBObject(record, true);
				}
				foreach (string spec in specs.Keys)
					times[spec] = File.GetLastWriteTimeUtc(GetSpecFileName(spec)).Ticks.ToString();
				ResultBuffer data = new ResultBuffer();
				foreach (KeyValuePair<string, string> time in times)
				{
					data.Add(new TypedValue((int)DxfCode.Text, time.Key));
					data.Add(new TypedValue((int)DxfCode.Text, time.Value));
				}
				record.Data = data;
				tr.Commit();
			}
		}
	}
}
