using System;
using System.Globalization;

namespace Autodesk.ProcessPower.UserData
{
	/// <summary>
	/// The product's registry roots, relative to a hive, and its user interface language.
	/// The product root has the form SOFTWARE\Autodesk\AutoCAD\R18.0\ACAD-8017:409: the product
	/// key, then a colon and the hexadecimal locale id of the installed language.
	/// </summary>
	public static class UserDataUtils
	{
		/// <summary>
		/// The process environment variable that names the product root, as the product's hosts
		/// read it.
		/// </summary>
		public const string ProductRegRootVariable = "ProductRegRoot";

		/// <summary>
		/// The machine product root, e.g. SOFTWARE\Autodesk\AutoCAD\R18.0\ACAD-8017:409; null
		/// when the product root is not set.
		/// </summary>
		public static string GetMachineProductRegRoot()
		{
			return Environment.GetEnvironmentVariable(ProductRegRootVariable);
		}

		/// <summary>
		/// The language-independent product root, e.g. SOFTWARE\Autodesk\AutoCAD\R18.0\ACAD-8017:
		/// the machine product root without its locale suffix.
		/// </summary>
		public static string GetGlobalRegistryRootKey()
		{
			string root = GetMachineProductRegRoot();
			if (string.IsNullOrEmpty(root))
				return root;

			int colon = root.LastIndexOf(':');
			return colon < 0 ? root : root.Substring(0, colon);
		}

		/// <summary>
		/// The culture name of the product's user interface language, taken from the locale id
		/// that ends the machine product root (409 gives en-US). Throws an ArgumentException when
		/// the product root is not set, and a FormatException or CultureNotFoundException when it
		/// carries no valid locale id.
		/// </summary>
		public static string GetProductUILanguage()
		{
			string root = GetMachineProductRegRoot();
			if (string.IsNullOrEmpty(root))
				throw new ArgumentException(ProductRegRootVariable);

			string localeId = root.Substring(root.LastIndexOf(':') + 1);
			return CultureInfo.GetCultureInfo(int.Parse(localeId, NumberStyles.HexNumber)).Name;
		}
	}
}
