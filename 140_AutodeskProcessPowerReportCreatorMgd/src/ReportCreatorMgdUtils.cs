using System;
using System.Globalization;
using Autodesk.ProcessPower.UserData;

namespace Autodesk.ProcessPower.ReportCreatorMgd
{
	/// <summary>
	/// Sets up the product the report creator runs as.
	/// </summary>
	public static class ReportCreatorMgdUtils
	{
		/// <summary>
		/// Makes the process run as the given product in the given language, in the product root
		/// the product's assemblies read (UserDataUtils, e.g. SOFTWARE\Autodesk\AutoCAD\R18.0\ACAD-8017:409):
		/// a product (e.g. ACAD-8017) replaces the root's product key, a language (a culture name,
		/// e.g. en-US) its locale id. A null product or language keeps the root's own.
		/// </summary>
		/// <returns>False when no product root is set or the language is no known culture.</returns>
		public static bool InitProductParams(string product, string language)
		{
			string root = UserDataUtils.GetMachineProductRegRoot();
			if (string.IsNullOrEmpty(root))
				return false;

			int colon = root.LastIndexOf(':');
			string productKey = colon < 0 ? root : root.Substring(0, colon);
			string localeId = colon < 0 ? null : root.Substring(colon + 1);

			if (!string.IsNullOrEmpty(product))
				productKey = productKey.Substring(0, productKey.LastIndexOf('\\') + 1) + product;

			if (!string.IsNullOrEmpty(language))
			{
				try
				{
					localeId = CultureInfo.GetCultureInfo(language).LCID.ToString("X");
				}
				catch (CultureNotFoundException)
				{
					return false;
				}
			}

			Environment.SetEnvironmentVariable(UserDataUtils.ProductRegRootVariable,
				localeId == null ? productKey : productKey + ":" + localeId);
			return true;
		}
	}
}
