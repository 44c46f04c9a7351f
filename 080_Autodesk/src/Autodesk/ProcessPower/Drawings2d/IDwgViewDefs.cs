using System.Collections.Generic;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>The views placed on one drawing sheet.</summary>
	public interface IDwgViewDefs : IEnumerable<IDwgViewDef>
	{
		IDwgViewDef[] AsArray();

		bool Add(IDwgViewDef viewDef);

		bool Remove(IDwgViewDef viewDef);

		bool Contains(IDwgViewDef viewDef);
	}
}
