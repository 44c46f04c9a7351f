/*
 * Exposes the ortho project part's localized strings, each property looking its key up through one
 * shared ResourceManager with the current Culture setting. Culture is read on every lookup, so
 * setting it changes later strings, and left null it falls back to the thread's current UI
 * culture.
 */
using System.Globalization;
using System.Resources;

namespace Autodesk.ProcessPower.P3dProjectParts
{
	/// <summary>The ortho project part's strings (LocalResources.resx).</summary>
	internal static class LocalResources
	{
		static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager
		{
			get
			{
				// Created on first use and reused for every later lookup; the base name must match
				// the embedded resource's full name.
				if (resourceMan == null)
					resourceMan = new ResourceManager("Autodesk.ProcessPower.P3dProjectParts.LocalResources", typeof(LocalResources).Assembly);
				return resourceMan;
			}
		}

		internal static CultureInfo Culture { get; set; }

		/// <summary>
		/// A key absent from the resources yields null rather than an exception.
		/// </summary>
		internal static string IDS_AUDIT_DUPLICATED_RELATIONSHIPS => ResourceManager.GetString("IDS_AUDIT_DUPLICATED_RELATIONSHIPS", Culture);
		internal static string IDS_AUDIT_INVALID_VIEW => ResourceManager.GetString("IDS_AUDIT_INVALID_VIEW", Culture);
		internal static string IDS_ORTHO_DEFAULT_STYLE => ResourceManager.GetString("IDS_ORTHO_DEFAULT_STYLE", Culture);
		internal static string IDS_PROJECT_MERGE_CATEGORY_ORTHOSTYLE => ResourceManager.GetString("IDS_PROJECT_MERGE_CATEGORY_ORTHOSTYLE", Culture);
		internal static string IDS_PROJECT_MERGE_CATEGORY_ORTHOCUBELIB => ResourceManager.GetString("IDS_PROJECT_MERGE_CATEGORY_ORTHOCUBELIB", Culture);
		internal static string IDS_PROJECT_MERGE_CATEGORY_SUPPORTFILES => ResourceManager.GetString("IDS_PROJECT_MERGE_CATEGORY_SUPPORTFILES", Culture);
	}
}
