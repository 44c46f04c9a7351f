/*
 * Names the twelve calendar months, numbered 1 through 12 rather than from zero.
 */
using System.Runtime.CompilerServices;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
	public enum SpecUpdateMonth
	{
		January = 1,
		February,
		March,
		April,
		May,
		June,
		July,
		August,
		September,
		October,
		November,
		December
	}
}
