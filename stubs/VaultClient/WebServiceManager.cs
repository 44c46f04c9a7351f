// Stands in for the document-vault server's client entry (Autodesk.Connectivity.WebServicesTools): the services of
// one signed-in session. Signing in checks the user and password against the user of the vault the credentials name
// (VaultStore.SignIn: the server is this machine); anything else is refused (303, invalid login).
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
            Password = password;
        }

        public ServerIdentities ServerIdentities { get; }

        public string VaultName { get; }

        public string UserName { get; }

        internal string Password { get; }
    }

    public class WebServiceManager : IDisposable
    {
        public WebServiceManager(UserPasswordCredentials credentials)
            : this(VaultStore.SignIn(credentials.VaultName, credentials.UserName, credentials.Password))
        {
        }

        private WebServiceManager(VaultStore store)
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
