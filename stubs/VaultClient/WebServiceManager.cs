// Stands in for the document-vault server's client entry (Autodesk.Connectivity.WebServicesTools): the services of
// one signed-in session. Signing in with credentials is refused (303, invalid login) as the sign-in stand-in always
// refuses; a session over a VaultStore is the state after a sign-in, where tests begin.
using System;
using Autodesk.Connectivity.WebServices;

namespace Autodesk.Connectivity.WebServicesTools
{
    public enum LicensingAgent { Server, Client, None }

    public class ServerIdentities
    {
        public string FileServer { get; set; }

        public string DataServer { get; set; }
    }

    public class UserPasswordCredentials
    {
        public UserPasswordCredentials(ServerIdentities serverIdentities, string vaultName, string userName, string password, LicensingAgent licensingAgent)
        {
            ServerIdentities = serverIdentities;
            VaultName = vaultName;
            UserName = userName;
        }

        public ServerIdentities ServerIdentities { get; }

        public string VaultName { get; }

        public string UserName { get; }
    }

    public class WebServiceManager : IDisposable
    {
        public WebServiceManager(UserPasswordCredentials credentials)
        {
            throw new VaultServiceErrorException(303);
        }

        public WebServiceManager(VaultStore store)
        {
            Store = store;
            DocumentService = new DocumentService(store);
            FilestoreService = new FilestoreService(store);
            PropertyService = new PropertyService(store);
            SecurityService = new SecurityService(store);
            ReplicationService = new ReplicationService(store);
            DocumentServiceExtensions = new DocumentServiceExtensions(store, DocumentService);
            CategoryService = new CategoryService(store);
            RevisionService = new RevisionService(store);
            LifeCycleService = new LifeCycleService();
            AdminService = new AdminService(store);
        }

        // Whether an expired session signs in again by itself.
        public bool ReSignIn { get; set; }

        public DocumentService DocumentService { get; }

        public FilestoreService FilestoreService { get; }

        public PropertyService PropertyService { get; }

        public SecurityService SecurityService { get; }

        public ReplicationService ReplicationService { get; }

        public DocumentServiceExtensions DocumentServiceExtensions { get; }

        public CategoryService CategoryService { get; }

        public RevisionService RevisionService { get; }

        public LifeCycleService LifeCycleService { get; }

        public AdminService AdminService { get; }

        internal VaultStore Store { get; }

        // A second session of the same user on the same vault.
        public WebServiceManager Clone() => new WebServiceManager(Store);

        public void Dispose()
        {
        }
    }
}
