/*
 * Three-way justification with signed values running Down -1, Center 0, Up 1.
 */
using System.Runtime.CompilerServices;

namespace Autodesk.ProcessPower.PnP3dStructureObjects
{
	public enum Justification : int
	{
		Down = -1,
		Center,
		Up
	}
}
