/*
 * Looks up the connection manager UI's localized texts by fixed key through one ResourceManager
 * over the assembly's embedded LocalResources set, created on first access. Each string property
 * reads its key under Culture at the moment it is read, so setting Culture changes every later
 * read.
 */
using System.Globalization;
using System.Resources;

namespace Autodesk.ProcessPower.P3dConnectionManagerUI
{
	/// <summary>The connection manager UI's strings (LocalResources.resx).</summary>
	internal static class LocalResources
	{
		static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager
		{
			get
			{
				// Built once on first use and then reused; the base name must match the embedded
				// resource's namespace-qualified name for any lookup to find it.
				if (resourceMan == null)
					resourceMan = new ResourceManager("Autodesk.ProcessPower.P3dConnectionManagerUI.LocalResources", typeof(LocalResources).Assembly);
				return resourceMan;
			}
		}

		/// <summary>
		/// Null, the default, makes lookups use the thread's current UI culture.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		internal static string IDS_ADD_ENDCODE_TITLE => ResourceManager.GetString("IDS_ADD_ENDCODE_TITLE", Culture);
		internal static string IDS_MODIFY_ENDCODE_TITLE => ResourceManager.GetString("IDS_MODIFY_ENDCODE_TITLE", Culture);
		internal static string IDS_ENDCODE_INVALID => ResourceManager.GetString("IDS_ENDCODE_INVALID", Culture);
		internal static string IDS_ENDCODE_INVALID_DLG => ResourceManager.GetString("IDS_ENDCODE_INVALID_DLG", Culture);
		internal static string IDS_ENDCODE_STARTS_WITH_UNDERSCORE => ResourceManager.GetString("IDS_ENDCODE_STARTS_WITH_UNDERSCORE", Culture);
		internal static string IDS_ADD_ENDCODE_ERROR_HEADER => ResourceManager.GetString("IDS_ADD_ENDCODE_ERROR_HEADER", Culture);
		internal static string IDS_ADD_ENDCODE_ERROR_TITLE => ResourceManager.GetString("IDS_ADD_ENDCODE_ERROR_TITLE", Culture);
		internal static string IDS_JOINT_PARSE_ERROR => ResourceManager.GetString("IDS_JOINT_PARSE_ERROR", Culture);
	}
}
