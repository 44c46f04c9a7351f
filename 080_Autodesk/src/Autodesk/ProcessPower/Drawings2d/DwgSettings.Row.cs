using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>The other half of DwgSettings: binding to a stored settings row, as the other business objects do.</summary>
	internal partial class DwgSettings
	{
		public DwgSettings()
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
