/*
 * Detects whether the Vault client assemblies are installed, and whether a project file names
 * Vault as its document server. The assembly check runs once, during static initialization, and
 * its result stays in a public static field. It looks first in the Vault AutoCAD plug-in bundle
 * under Program Files, then in the PLNT3D folder of the AutoCAD install location. The project
 * check reads the project XML directly.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

using Common = Autodesk.ProcessPower.Common;
using DataLinks = Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class CheckVault
	{
        /// <summary>
        /// Evaluated once by the static initializer, so assemblies added or removed on disk later
        /// are not noticed.
        /// </summary>
        public static bool bVaultDllsExists = IsVaultDllsExists();

		private static bool IsVaultDllsExists()
		{
            string autoCADPath = Common.RegUtils.GetHKLMAcadRegKeyValueString(null, "AcadLocation");
            // The bundle folder name carries the product year, so each product year looks in its
            // own bundle folder.
            string contentPath = string.Format(@"Autodesk\ApplicationPlugins\VaultAutoCAD{0}.bundle\Contents", DataLinks.ProductInformation.ProductYear);
            string localPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles), contentPath);
            string modulePath = Path.Combine(autoCADPath, "PLNT3D");

            bool bIfAct = true;
			bool bIfPlnt = true;

            List<string> vaultDlls = new List<string>
			{
			   "Autodesk.Connectivity.Explorer.ExtensibilityTools.dll",
			   "Autodesk.Connectivity.Extensibility.Framework.dll",
			   "Autodesk.Connectivity.WebServices.dll",
			   "Autodesk.Connectivity.WebServices.WCF.dll",
			   "Autodesk.DataManagement.Client.Framework.dll",
			   "Autodesk.DataManagement.Client.Framework.Forms.dll",
			   "Autodesk.DataManagement.Client.Framework.Vault.dll",
			   "Autodesk.DataManagement.Client.Framework.Vault.Forms.dll"
			};
			
			// All eight assemblies must sit in the same folder; one miss abandons the bundle
			// folder and repeats the whole check in PLNT3D, and files are never mixed across the
			// two folders.
			foreach (string dll in vaultDlls)
			{
				if (!File.Exists(Path.Combine(localPath, dll)))
				{
					bIfAct = false;
					break;
				}
			}
			
			if (bIfAct)
			{
				return true;
			}
			else
			{
				foreach (string dll in vaultDlls)
				{
					if (!File.Exists(Path.Combine(modulePath, dll)))
					{
						bIfPlnt = false;
						break;
					}
				}
				
				if (bIfPlnt)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

        /// <summary>
        /// Returns true only when the root element has a direct DocumentServer child whose Name
        /// attribute equals Vault, compared case-sensitively; XmlDocument.Load throws on a missing
        /// file or malformed XML, and that exception reaches the caller.
        /// </summary>
        public static bool IsVaultProject(string sFile)
        {
            XmlDocument projectDoc = new XmlDocument();
            projectDoc.Load(sFile);
            XmlNode docServerNode = projectDoc.DocumentElement.SelectSingleNode("DocumentServer");
            if (docServerNode != null)
            {
                XmlAttribute attrib = docServerNode.Attributes["Name"];
                if (attrib != null)
                {
                    string vault = "Vault";
                    if (attrib.Value == vault)
                    {
                        return true;
                    }
                }
            }

            return false;   
        }
    }
}
