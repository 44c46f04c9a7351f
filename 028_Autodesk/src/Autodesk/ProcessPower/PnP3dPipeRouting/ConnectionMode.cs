/*
 * Forwards the static query canMoveUnparallel to a native export and returns its boolean result
 * unchanged.
 */
using AcRx = Autodesk.AutoCAD.Runtime;

#pragma warning disable 1591

namespace Autodesk.ProcessPower.PnP3dPipeRouting
{
	[AcRx.Wrapper("AcPp3dAssetHelper::ConnectMode")]
	public partial class ConnectionMode : AcRx.DisposableWrapper
	{
		public static bool canMoveUnparallel() { bool __result0 = AcPp3dAssetHelper___exports_canMoveUnparallel(); return __result0; }
	}
}
