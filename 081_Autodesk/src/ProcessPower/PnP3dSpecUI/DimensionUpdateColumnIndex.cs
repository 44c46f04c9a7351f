/*
 * Lists four column positions numbered 0 to 3; eLast and MaxNum_DimensionUpdateColumn both equal
 * 4, the column count.
 */
using System.Runtime.CompilerServices;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
	public enum DimensionUpdateColumnIndex
	{
		eUpdateParts,
		ePartLongDesc,
		eShowParts,
		eSpecName,
		eLast,
		MaxNum_DimensionUpdateColumn = eLast
	}
}
