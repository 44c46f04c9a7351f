using System;
using System.IO;

namespace Autodesk.ProcessPower.P3dSpecAndCatalogEditorMgd
{
	/// <summary>
	/// The Autodesk Shared Components: native assemblies the spec and catalog code loads, shared
	/// by the products and installed under the common program files.
	/// </summary>
	public static class ASC
	{
		/// <summary>
		/// The shared components folder (Common Files\Autodesk Shared), for the process PATH;
		/// null when it is not installed.
		/// </summary>
		public static string GetPath()
		{
			string commonFiles = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
			if (string.IsNullOrEmpty(commonFiles))
				return null;

			string path = Path.Combine(commonFiles, "Autodesk Shared");
			return Directory.Exists(path) ? path : null;
		}
	}
}
