using System.Collections;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>
	/// The sheet definitions kept in a project part's database (the PnPDwg2d_* tables): the sheets,
	/// the view configurations, the rows changed since the last AcceptChanges (the save set) and, per
	/// sheet, the ids cached for a drawing update (DwgSheetDef.CacheViewRelatedIds and callers).
	/// </summary>
	internal class DwgSheetDefs : IDwgSheetDefs
	{
		private readonly PnPDatabase m_projectDb;
		private readonly PnPRowIdArray m_saveSet = new PnPRowIdArray();
		private readonly Dictionary<int, PnPRowIdArray> m_sheetCaches = new Dictionary<int, PnPRowIdArray>();

		private DwgSheetDefs(PnPDatabase projectDb)
		{
			m_projectDb = projectDb;
		}

		public static DwgSheetDefs CreateInstance(DataLinksManager dlm)
		{
			return new DwgSheetDefs(dlm.GetPnPDatabase());
		}

		/// <summary>
		/// Makes the view and view configuration tables where missing (the sheet, settings, query and
		/// moniker tables are made with their first row), and adds the sheet table's later columns.
		/// </summary>
		public static DwgSheetDefs CreateDatabaseSchema(DataLinksManager dlm)
		{
			DwgSheetDefs sheetDefs = CreateInstance(dlm);
			PnPDatabase db = sheetDefs.ProjectDatabase;
			DwgViewDef.CreateDatabaseSchema(db);
			DwgViewConfiguration.CreateDatabaseSchema(db);
			if (db.Tables.Contains(DwgSheetDef.TableName))
				DwgSheetDef.CreateDatabaseSchema(db);
			return sheetDefs;
		}

		public PnPDatabase ProjectDatabase
		{
			get { return m_projectDb; }
		}

		public IDwgViewConfigurations ViewConfigurations
		{
			get { return new DwgViewConfigurations(this); }
		}

		/// <summary>Marks a row as changed, to be written by AcceptChanges.</summary>
		public void AddToSaveSet(int rowId)
		{
			if (rowId != -1 && !m_saveSet.Contains(rowId))
				m_saveSet.AddLast(rowId);
		}

		public void Add(IDwgSheetDef sheetDef)
		{
			// a sheet enlisted as a drawing of the part: its relationships are made with the first one
			if (!m_projectDb.RelationshipTypes.Contains(DwgSheetDef.m_SheetDefToViewDefsRELNAME))
				DwgSheetDef.CreateDatabaseSchema(m_projectDb);
			AddToSaveSet(((DwgSheetDef)sheetDef).GetRowId());
		}

		public void ClearSaveSet()
		{
			m_saveSet.Clear();
		}

		/// <summary>Writes the rows changed since the last call.</summary>
		public void AcceptChanges()
		{
			PnPRowIdArray rowIds = new PnPRowIdArray(m_saveSet);
			m_saveSet.Clear();
			m_projectDb.AcceptChanges(rowIds);
		}

		/// <summary>The ids cached for a sheet, made on first use.</summary>
		public PnPRowIdArray GetSheetCache(int sheetRowId)
		{
			PnPRowIdArray rowIds;
			if (!m_sheetCaches.TryGetValue(sheetRowId, out rowIds))
			{
				rowIds = new PnPRowIdArray();
				m_sheetCaches[sheetRowId] = rowIds;
			}
			return rowIds;
		}

		public void ClearSheetCache(int sheetRowId)
		{
			m_sheetCaches.Remove(sheetRowId);
		}

		/// <summary>After a drawing is synchronized the cached sheet ids may be stale: they are made again on next use.</summary>
		public void DrawingEventOccurred(object sender, Autodesk.ProcessPower.DataLinks.DrawingEventArgs e)
		{
			if (e.Type == Autodesk.ProcessPower.DataLinks.DrawingEventType.AfterSynchronized)
				m_sheetCaches.Clear();
		}

		public IEnumerator<IDwgSheetDef> GetEnumerator()
		{
			List<IDwgSheetDef> sheets = new List<IDwgSheetDef>();
			if (m_projectDb.Tables.Contains(DwgSheetDef.TableName))
			{
				foreach (PnPRow row in m_projectDb.Tables[DwgSheetDef.TableName].Select())
					sheets.Add(new DwgSheetDef(this, row));
			}
			return new DwgSheetDefEnumerator(sheets.ToArray());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
