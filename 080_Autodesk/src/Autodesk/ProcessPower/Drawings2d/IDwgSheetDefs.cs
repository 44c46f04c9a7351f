using System.Collections.Generic;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>
	/// The sheet definitions of a project part (its drawing sheets with their views), and the view
	/// configurations shared by them. Changes are kept in the part's database until AcceptChanges.
	/// </summary>
	public interface IDwgSheetDefs : IEnumerable<IDwgSheetDef>
	{
		IDwgViewConfigurations ViewConfigurations { get; }

		void AcceptChanges();

		/// <summary>The part database the sheets are kept in.</summary>
		Autodesk.ProcessPower.DataObjects.PnPDatabase ProjectDatabase { get; }

		/// <summary>Takes a new sheet into the sheets written by the next AcceptChanges.</summary>
		void Add(IDwgSheetDef sheetDef);

		/// <summary>Forgets the changes not yet written.</summary>
		void ClearSaveSet();

		/// <summary>Handles an event of a drawing of the part (the part forwards its data links manager's events).</summary>
		void DrawingEventOccurred(object sender, Autodesk.ProcessPower.DataLinks.DrawingEventArgs e);
	}
}
