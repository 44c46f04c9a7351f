/*
 * Declares a project part's named view configurations as an enumerable collection, with lookup,
 * test and removal either by name or by configuration object.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>The named view configurations of a project part.</summary>
	public interface IDwgViewConfigurations : IEnumerable<IDwgViewConfiguration>
	{
		IDwgViewConfiguration[] AsArray();

		bool Remove(string name);

		bool Remove(IDwgViewConfiguration viewConf);

		bool Contains(string name);

		bool Contains(IDwgViewConfiguration viewConf);

		IDwgViewConfiguration this[string name] { get; }
	}
}
