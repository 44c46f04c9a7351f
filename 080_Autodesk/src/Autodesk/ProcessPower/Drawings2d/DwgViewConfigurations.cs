/*
 * Exposes the rows of the view configuration table as a collection of DwgViewConfiguration
 * wrappers. Every member reads the table afresh through the project database of the owning sheet
 * definitions, so no state is cached apart from that owner. Lookup by name builds an equality
 * filter on the configuration name column. Removal finds the wrapper and deletes it as a
 * BusinessObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.Drawings2d
{
	internal class DwgViewConfigurations : IDwgViewConfigurations
	{
		protected DwgSheetDefs m_sheetDefs;

		internal DwgViewConfigurations(DwgSheetDefs sheetDef)
		{
			m_sheetDefs = sheetDef;
		}

		/// <summary>
		/// Enumerates a snapshot taken by AsArray, so rows added or deleted during the loop are not
		/// seen.
		/// </summary>
		public virtual IEnumerator<IDwgViewConfiguration> GetEnumerator()
		{
			return new DwgViewConfigurationEnumerator(this.AsArray());
		}

		internal virtual IEnumerator GetEnumerator1()
		{
			return GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator1();
		}

		/// <summary>
		/// Selects every row of the table and wraps each one in a new DwgViewConfiguration. An
		/// empty table returns an empty array, not null.
		/// </summary>
		public virtual IDwgViewConfiguration[] AsArray()
		{
			int index;
			PnPRow[] rows = ProjectDatabase.Tables[DwgViewConfiguration.s_DwgViewConfTBLNAME].Select();
			int rowCount = rows.Length;
			IDwgViewConfiguration[] configurations = new IDwgViewConfiguration[rowCount];
			index = 0;

			if (0 < rowCount)
			{
				do
				{
					DwgViewConfiguration dwgViewConfiguration = new DwgViewConfiguration(m_sheetDefs, rows[index]);
					configurations[index] = dwgViewConfiguration;
					index++;
				}
				while (index < rows.Length);
			}
			return configurations;
		}

		/// <summary>
		/// Deletes only the first row the indexer finds for the name. It returns false when no row
		/// has that name.
		/// </summary>
		public virtual bool Remove(string name)
		{
			if (Contains(name))
			{
				(this[name] as BusinessObject).Delete();
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Membership is tested by name alone, but the object passed in is the one deleted.
		/// </summary>
		public virtual bool Remove(IDwgViewConfiguration viewConf)
		{
			if (Contains(viewConf))
			{
				(viewConf as BusinessObject).Delete();
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// A null name returns false without a query. The name goes through ToSQLLiteral before it
		/// is put into the filter, so it is matched as a literal value.
		/// </summary>
		public virtual bool Contains(string name)
		{
			bool result = false;
			if (null != name)
			{
				PnPRow[] array = ProjectDatabase.Tables[DwgViewConfiguration.s_DwgViewConfTBLNAME].Select(string.Format("{0}={1}", DwgViewConfiguration.s_ViewConfNameCOLNAME
													, PnPDatabase.ToSQLLiteral(name)));
				if (array != null)
				{
					result = ((array.Length > 0) ? true : false);
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// This is a match by name, so a different object with the same configuration name also
		/// counts as contained.
		/// </summary>
		public virtual bool Contains(IDwgViewConfiguration viewConf)
		{
			if (viewConf != null)
			{
				bool result = Contains(viewConf.ViewConfigurationName);
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// When several rows share the name, the first one returned wins. When none match, the
		/// result is null.
		/// </summary>
		public virtual IDwgViewConfiguration this[string name]
		{
			get
			{
				PnPRow[] array = ProjectDatabase.Tables[DwgViewConfiguration.s_DwgViewConfTBLNAME].Select(string.Format("{0}={1}", DwgViewConfiguration.s_ViewConfNameCOLNAME
													, PnPDatabase.ToSQLLiteral(name)));
				if (array != null && array.Length != 0)
					return new DwgViewConfiguration(m_sheetDefs, array[0]);
				GC.KeepAlive(this);
				return null;
			}
		}

		/// <summary>
		/// Each table query in this class goes through this property to reach the database of the
		/// sheet definitions.
		/// </summary>
		public PnPDatabase ProjectDatabase
		{
			get
			{
				PnPDatabase result = m_sheetDefs.ProjectDatabase;
				GC.KeepAlive(this);
				return result;
			}
		}
	}
}
