using System;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>One drawing sheet: its drawing file, template, settings and views.</summary>
	public interface IDwgSheetDef : IComparable
	{
		string DwgName { get; set; }

		string DwgPath { get; }

		string DwgGuid { get; }

		string DwgTemplateName { get; set; }

		IDwgSettings DwgSettings { get; set; }

		IDwgViewDefs DwgViewDefs { get; }

		int DwgVersion { get; set; }

		void Erase();

		/// <summary>Caches the ids of the rows the view's query relates to the sheet.</summary>
		void CacheDwgQueryRelatedIds(IDwgViewDef viewDef);
	}
}
