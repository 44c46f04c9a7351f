using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    // Sign-in to the document services the create project wizard asks for when a vault or cloud project is chosen.
    public partial class Commands
    {
        /// <summary>Signs in to the vault through its registered service; VaultLogIn stays as it was when no vault service is registered.</summary>
        public static void PlantVaultLogIn()
        {
            VaultLogIn = LogInTo("Vault") ?? VaultLogIn;
        }

        /// <summary>Signs in to the cloud service through its registered service; CloudLogIn stays as it was when none is registered.</summary>
        public static void PlantCloudLogin()
        {
            CloudLogIn = LogInTo(CloudServiceName) ?? CloudLogIn;
        }

        private static DocLogIn LogInTo(string serviceName)
        {
            PnPDocumentServerFactory factory = PnPDocumentServerFactoryRegistry.GetFactory(serviceName);
            DocumentServer server = factory == null ? null : factory.CreateInstance();
            return server == null ? null : server.LogIn();
        }
    }
}
