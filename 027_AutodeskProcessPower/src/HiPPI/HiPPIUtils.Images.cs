using System;
using System.Drawing;
using System.IO;

namespace Autodesk.ProcessPower.HiPPI
{
	public static partial class HiPPiUtils
	{
		/// <summary>
		/// A new icon handle made from the module's icon resource of that name (free it with
		/// DestoryIconHandle); zero when the module has no such resource.
		/// </summary>
		public static IntPtr GetImageHandle(string sResId)
		{
			using (Stream stream = typeof(HiPPiUtils).Assembly.GetManifestResourceStream(sResId))
			{
				if (stream == null)
					return IntPtr.Zero;
				using (Icon icon = new Icon(stream))
				using (Bitmap bitmap = icon.ToBitmap())
					return bitmap.GetHicon();
			}
		}
	}
}
