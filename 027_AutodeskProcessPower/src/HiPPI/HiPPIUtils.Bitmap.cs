using System.Drawing;
using System.IO;

namespace Autodesk.ProcessPower.HiPPI
{
	public static partial class HiPPiUtils
	{
		/// <summary>
		/// A new bitmap of the module's icon resource of that name (036's themed buttons and menus); null when the
		/// module has no such resource.
		/// </summary>
		public static Bitmap GetBitmap(string sResId)
		{
			using (Stream stream = typeof(HiPPiUtils).Assembly.GetManifestResourceStream(sResId))
			{
				if (stream == null)
					return null;
				using (Icon icon = new Icon(stream))
					return icon.ToBitmap();
			}
		}
	}
}
