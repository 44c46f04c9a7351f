using System;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.DataManagement.Client.Framework.Vault.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using System.IO;

namespace Autodesk.ProcessPower.VaultService
{
    /// <summary>
    /// Creates instances of the document server
    /// </summary>
    /// <remarks>Note that this class is housed in a separate assembly (building/project)
    /// than the VaultDocumentServer. This is done because this class describes the
    /// document server that should be used to create the VaultDocumentServer, and thus it
    /// cannot use the VaultDocumentServer class.</remarks>
    public class VaultDocumentServiceFactory : PnPDocumentServerFactory
    {
        /// <summary>
        /// The default constructor
        /// </summary>
        public VaultDocumentServiceFactory()
        {
        }

        /// <summary>
        /// Creates an unconnected instance of the Vault doc service
        /// </summary>
        /// <returns>Returns an unconnected, raw Vault document service instance</returns>
        public DocumentServer CreateInstance()
        {
            return new VaultDocumentServer();
        }

        /// <summary>
        /// Creates an unconnected instance of the Vault doc service
        /// </summary>
        /// <param name="projectId">The project id the service should be loaded</param>
        /// <returns>Returns an unconnected, raw Vault document service instance</returns>
        public DocumentServer CreateInstance(string projectId)
        {
            // projectId is ignored; this gives the same result as the parameterless overload.
            return new VaultDocumentServer();
        }

        /// <summary>
        /// Reads an xml file into an VaultDocumentServer
        /// </summary>
        /// <param name="fname">The xml file to be read</param>
        /// <returns>Returns an instance of VaultDocumentServer</returns>
        public DocumentServer Load(String fname)
        {
            // LocalPath is set to the folder that holds the xml file, so local paths are resolved
            // next to it.
            VaultDocumentServer server = VaultDocumentServer.FromXmlFile(fname);
            string path = Path.GetDirectoryName(fname);
            server.LocalPath = path;
            return server;
        }
    }
}
