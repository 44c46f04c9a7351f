using System;

namespace Autodesk.ProcessPower.HiPPI
{
	public static partial class HiPPiUtils
	{
		/// <summary>The primary monitor's horizontal scale against the standard 96 DPI.</summary>
		public static double GetMonitorDpiXScale()
		{
			return GetMonitorDpiXScale(IntPtr.Zero);
		}

		/// <summary>The primary monitor's vertical scale against the standard 96 DPI.</summary>
		public static double GetMonitorDpiYScale()
		{
			return GetMonitorDpiYScale(IntPtr.Zero);
		}
	}
}
