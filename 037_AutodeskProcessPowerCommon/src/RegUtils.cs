using System;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Autodesk.ProcessPower.UserData;

namespace Autodesk.ProcessPower.Common
{
	/// <summary>
	/// Provides utility functions to access the AutoCAD Process Plant registry.
	/// </summary>
	public class RegUtils
	{
		public class RegUtilsException : System.Exception
		{
			public RegUtilsException() : base() { }
		}

		public class RegUtilsProductRegRootEmptyOrNullException : RegUtilsException
		{
			public RegUtilsProductRegRootEmptyOrNullException() : base() { }
		}

		public class RegUtilsProductRegRootTruncatedException : RegUtilsException
		{
			public RegUtilsProductRegRootTruncatedException() : base() { }
		}

		private static string _globalRegistryRootKey = null;
		private static string _machineProductRegistryRootKey = null; // AutoCAD registry key for the current product.

		#region Registry value names, string forms and wrappers

		/// <summary>
		/// The HKEY last part of the string used by .NET framework in accessing the registry.
		/// </summary>
		private static string HKEY_CURRENT_USER
		{
			get
			{
				return "HKEY_CURRENT_USER";
			}
		}

		private static string HKEY_LOCAL_MACHINE
		{
			get
			{
				return "HKEY_LOCAL_MACHINE";
			}
		}

		private static string PlantCommon
		{
			get
			{
				return "PlantCommon";
			}
		}

		private static string VerticalEnvPath
		{
			get
			{
				return "VerticalEnvPath";
			}
		}

		private static string UserAppDataFolderFormat
		{
			get
			{
				return "UserAppDataFolderFormat";
			}
		}

		private static string RoamableRootFolder
		{
			get
			{
				return "RoamableRootFolder";
			}
		}

		private static string LangAbbrev
		{
			get
			{
				return "LangAbbrev";
			}
		}

		private static string HelpBaseURL
		{
			get
			{
				return "HelpBaseURL";
			}
		}

		private static string HelpUrlFormat
		{
			get
			{
				return "HelpUrlFormat";
			}
		}

		#endregion // Registry value names

		#region Utilities for AutoCAD registry access
		/// <summary>
		/// Get the global product registry root key.
		/// </summary>
		/// <returns>The product registry root key.</returns>
		public static string GetGlobalProductRegRoot()
		{
			// The result is cached only when non-empty, so a null or empty result is fetched again
			// on the next call.
			if (string.IsNullOrEmpty(_globalRegistryRootKey))
			{
				_globalRegistryRootKey = UserDataUtils.GetGlobalRegistryRootKey();
			}
			return _globalRegistryRootKey;
		}

		/// <summary>
		/// Get the machine product registry root key.
		/// </summary>
		/// <returns>The product registry root key.</returns>
		public static string GetMachineProductRegRoot()
		{
			if (string.IsNullOrEmpty(_machineProductRegistryRootKey))
			{
				_machineProductRegistryRootKey = UserDataUtils.GetMachineProductRegRoot();
			}
			return _machineProductRegistryRootKey;
		}
		#endregion

		/// <summary>
		/// Retrieve the string associated with <paramref name="valueName"/> in 
		/// <paramref name="hiveName"/>/<paramref name="keyName"/> regisrty key.
		/// Returns null if the retrieved element is not a string.
		/// </summary>
		/// <param name="hiveName">hive root name.</param>
		/// <param name="keyName">hive key name.</param>
		/// <param name="valueName">value name under hive key.</param>
		/// <returns>The requested value.
		/// This function does not throw an exception if the retrieved value is not found, 
		/// instead returns null.</returns>
		public static string GetAcadRegKeyValueString(string hiveName, string keyName, string valueName)
		{
			// Form the right hand part of the string used by .NET framework in
			// accessing the registry.
			StringBuilder rightHandString = new StringBuilder(hiveName);
			rightHandString.Append("\\");
			// The product root is always inserted after the hive, so keyName is relative to the
			// product key; a null or empty keyName reads the value directly under the product
			// root.
			rightHandString.Append(RegUtils.GetMachineProductRegRoot());
			if ((keyName != null) && (keyName.Length > 0))
			{
				rightHandString.Append("\\");
				rightHandString.Append(keyName);
			}
			// Registry.GetValue returns null when the key is absent, and the "as string" cast also
			// yields null for a non-string value such as a DWORD, so callers must handle null.
			return Registry.GetValue(rightHandString.ToString(), valueName, null) as string;
		}

		public static string GetHKLMAcadRegKeyValueString(string keyName, string valueName)
		{
			string val = GetAcadRegKeyValueString(HKEY_LOCAL_MACHINE, keyName, valueName);
			// An empty string is treated the same as a missing value; the exception message
			// carries only keyName, which is null for values read from the product root itself.
			if (val == null || val.Length == 0)
				throw new Exception(keyName);

			return val;
		}

		public static string GetLocalMachineVerticalEnvPath()
		{
			return GetAcadRegKeyValueString(HKEY_LOCAL_MACHINE, VerticalEnvPath, null);
		}

		public static string GetAcadVerticalPath(string filename)
		{
			if (String.IsNullOrEmpty(filename))
				return String.Empty;

			// Path.Combine throws if the vertical path is null, which happens when the
			// VerticalEnvPath value is missing.
			return Path.Combine(GetLocalMachineVerticalEnvPath(), filename);
		}

		public static string GetContentScriptsPath() 
		{
			return Path.Combine(GetLocalMachineVerticalEnvPath(), "ContentScripts");
		}

		public static string GetWBHUrl(string ContextId)
		{
				try
				{
					string urlFormat = GetRegValueString(PlantCommon, HelpUrlFormat);
					// Each lookup here can throw when its value is missing or empty, and so can
					// String.Format when the format does not match three arguments; the bare catch
					// turns any of these into an empty URL.
					string baseURL = RegUtils.GetHKLMAcadRegKeyValueString(null, HelpBaseURL);
					string langCode = AppLangAbbrev.ToUpperInvariant();
					// Placeholder {0} takes the base address, {1} the upper-cased language code
					// and {2} the context id.
					return String.Format(urlFormat, baseURL, langCode, ContextId);
				}
				catch
				{
				}
			return string.Empty;
		}

		public static string AppLangAbbrev
		{
			get
			{
				// This reads the registry on every access with no caching, and it throws when the
				// value is missing or empty.
				return GetHKLMAcadRegKeyValueString(null, LangAbbrev);
			}
		}

		public static string ProductUILanguage
		{
			get
			{
				try
				{
					return UserDataUtils.GetProductUILanguage();
				}
				catch (System.SystemException)
				{
					// ignore.
				}
				// Only SystemException-derived failures fall back to this default; other
				// exceptions still propagate.
				return "en-US";
			}
		}

		private static string GetRegValueString(string appName, string valueName)
		{
			return RegUtils.GetHKLMAcadRegKeyValueString(appName, valueName);
		}

		public static string UserAppDataFolder(string appName)
		{
			string ret = String.Empty;
			// Check if this is a Roamable machine.
			string rootFolder = GetAcadRegKeyValueString(HKEY_CURRENT_USER, null, RoamableRootFolder);
			// A non-empty RoamableRootFolder under the user's product key overrides the
			// format-based path completely.
			if (String.IsNullOrEmpty(rootFolder))
			{
				// Not roamable machine, use the standard path.
				string userAppDataFolderFormat = RegUtils.GetHKLMAcadRegKeyValueString(PlantCommon, UserAppDataFolderFormat); 
				string appDataPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				// {0} is the roaming application data folder, {1} the language code and {2}
				// appName.
				ret = String.Format(userAppDataFolderFormat, appDataPath, AppLangAbbrev, appName);
			}
			else
			{
				// This is a roamable machine, return the path from the registry value.
				ret = Path.Combine(rootFolder, appName);
			}
			return ret;
		}
	}
}
