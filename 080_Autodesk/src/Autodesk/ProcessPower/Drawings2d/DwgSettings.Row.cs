using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>The other half of DwgSettings: binding to a stored settings row, as the other business objects do.</summary>
	internal partial class DwgSettings
	{
		public DwgSettings()
		{
		}

		/// <summary>Binds to a settings row, with the sheet definitions of the row's database.</summary>
		public DwgSettings(PnPRow row)
			: this(DwgSheetDefs.CreateInstance(new DataLinksManager(row.Table.Database)), row)
		{
		}

		public DwgSettings(DwgSheetDefs sheetDefs, PnPRow row)
		{
			try
			{
				InitializeFromRow(sheetDefs, row);
			}
			catch
			{
				Dispose();
				throw;
			}
		}
	}
}
