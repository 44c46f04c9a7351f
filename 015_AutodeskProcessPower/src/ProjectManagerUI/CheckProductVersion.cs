/*
 * Static helper that asks the cloud document server whether this product name and version are
 * allowed, keeps the answer for the rest of the process, and shows a message naming the product
 * when access is denied.
 */
using Common = Autodesk.ProcessPower.Common;
using DataLinks = Autodesk.ProcessPower.DataLinks;
using PPPM = Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
	public class CheckProductVersion
	{
		public readonly static string ProductName = DataLinks.ProductInformation.ProductName;

		public readonly static string ProductVersion = DataLinks.ProductInformation.ProductVersion;

		private static bool? isProductVersionOk = null;

		public static bool IsProductVersionOk
		{
			get
			{
				// Only the first read creates a document server from the factory registered under
				// the cloud service name; every later read returns the cached answer without
				// calling the server again.
				if (isProductVersionOk == null)
				{
                    PPPM.DocumentServer docServer = PPPM.PnPDocumentServerFactoryRegistry.GetFactory(Commands.CloudServiceName).CreateInstance();
                    isProductVersionOk = docServer.IsProductVersionOk(ProductName, ProductVersion); 
				}

				return isProductVersionOk.Value;
			}
		}

		public static void ShowProductVersionDeniedMessage()
		{
            System.Windows.MessageBox.Show(string.Format(LocalResources.IDS_VERSION_MESSAGE, ProductName));
		}

		private CheckProductVersion()
		{
			// this is a static utils type.
		}
	}
}
