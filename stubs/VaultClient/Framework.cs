// Stands in for the document-vault client framework (Autodesk.DataManagement.Client.Framework(.Vault, .Forms)): the
// library start, a connection to a signed-in session, file iterations, the sign-in and file picker dialogs. The
// sign-in dialog has no window here: it signs in with the sign-in it keeps (the setting PLANT_VAULT_SIGNIN,
// "Server=..;Vault=..;UserId=..;Password=.."); unset, or refused by the server, no connection is made, as when the user
// cancels. The file picker comes back with nothing chosen, as when cancelled.
using System;
using System.Collections.Generic;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.DataManagement.Client.Framework
{
    public static class Library
    {
        public static bool Initialized { get; private set; }

        public static string ApplicationName { get; set; }

        public static void Initialize(bool loadExtensions)
        {
            Initialized = true;
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Forms
{
    public static class Library
    {
        public static ApplicationPreferences ApplicationPreferences { get; } = new ApplicationPreferences();
    }

    // The user's dialog settings, saved as they are (none are kept here).
    public class ApplicationPreferences
    {
        public int SaveCount { get; private set; }

        public void Save()
        {
            SaveCount++;
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault
{
    public static class Library
    {
        public static ConnectionManager ConnectionManager { get; } = new ConnectionManager();
    }

    // The open connections.
    public class ConnectionManager
    {
        internal readonly List<Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection> Open = new List<Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection>();

        public void CloseAllConnections()
        {
            lock (Open)
            {
                foreach (var connection in Open) connection.IsConnected = false;
                Open.Clear();
            }
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections
{
    public enum AuthenticationFlags { Standard, WindowsAuthentication }

    public class Connection
    {
        public Connection(WebServiceManager webServiceManager, string vault, long userId, string server, AuthenticationFlags authenticationFlags)
        {
            WebServiceManager = webServiceManager;
            Vault = vault;
            UserID = userId;
            Server = server;
            UserName = webServiceManager.SecurityService.Session.User.Name;
            IsWindowsAuthenticatedConnection = authenticationFlags == AuthenticationFlags.WindowsAuthentication;
            IsConnected = true;
            var open = Autodesk.DataManagement.Client.Framework.Vault.Library.ConnectionManager.Open;
            lock (open) open.Add(this);
        }

        public WebServiceManager WebServiceManager { get; }

        public string Server { get; }

        public string Vault { get; }

        public string UserName { get; }

        public long UserID { get; }

        public bool IsWindowsAuthenticatedConnection { get; }

        public bool IsConnected { get; internal set; }
    }

    // Named by the vault document server's imports (aliased, not used).
    public class Factory
    {
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities
{
    public static class EntityClassIds
    {
        public const string Files = "FILE";
        public const string Folder = "FLDR";
    }

    // One version of a file, as the framework sees it: locked when it is checked out or in a locked state.
    public class FileIteration
    {
        public FileIteration(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection, Autodesk.Connectivity.WebServices.File file)
        {
            EntityIterationId = file.Id;
            EntityMasterId = file.MasterId;
            IsLocked = file.Locked || file.CheckedOut;
        }

        public long EntityIterationId { get; }

        public long EntityMasterId { get; }

        public bool IsLocked { get; }
    }

    // Named by the vault document server's imports (aliased, not used).
    public class Finder
    {
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency
{
    // Named by the vault document server's imports (aliased, not used).
    public class FilePathAbsolute
    {
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms
{
    public static class Library
    {
        // The sign-in dialog: the kept sign-in, else none.
        public static Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection Login(Settings.LoginSettings settings)
        {
            var kept = Environment.GetEnvironmentVariable("PLANT_VAULT_SIGNIN");
            if (string.IsNullOrEmpty(kept)) return null;
            var fields = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = kept };
            string Field(string name) => fields.TryGetValue(name, out var value) ? Convert.ToString(value) : string.Empty;
            try
            {
                var credentials = new UserPasswordCredentials(new ServerIdentities { FileServer = Field("Server") }, Field("Vault"), Field("UserId"), Field("Password"), LicensingAgent.Server);
                var manager = new WebServiceManager(credentials);
                return new Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection(manager, credentials.VaultName, manager.SecurityService.Session.User.Id, Field("Server"), Vault.Currency.Connections.AuthenticationFlags.Standard);
            }
            catch (Autodesk.Connectivity.WebServices.VaultServiceErrorException ex)
            {
                Console.Error.WriteLine("Vault sign-in refused: " + ex.Message);
                return null;
            }
        }

        public static Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection Logout(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection, Vault.Settings.LogoutSettings logoutSettings, Settings.LoginSettings loginSettings)
        {
            if (connection != null) connection.IsConnected = false;
            return null;
        }

        // The file picker: no window here, so nothing is chosen.
        public static Results.SelectEntityResults SelectEntity(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection, Settings.SelectEntitySettings settings) => null;
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings
{
    public class LoginSettings
    {
        public enum AutoLoginModeValues { Disabled, RestoreAndExecute }

        public AutoLoginModeValues AutoLoginMode { get; set; }
    }

    public class SelectEntitySettings
    {
        public string DialogCaption { get; set; }

        public List<string> ActionableEntityClassIds { get; } = new List<string>();

        public bool MultipleSelect { get; set; }

        public IList<EntityFilter> Filters { get; private set; } = new List<EntityFilter>();

        public EntityFilter DefaultFilter { get; private set; }

        public void ConfigureFilters(object initialFilter, IList<EntityFilter> filters, EntityFilter defaultFilter)
        {
            Filters = filters ?? new List<EntityFilter>();
            DefaultFilter = defaultFilter;
        }

        public abstract class EntityFilter
        {
            protected EntityFilter(string displayName)
            {
                DisplayName = displayName;
            }

            public string DisplayName { get; }
        }

        public class EntityRegularExpressionFilter : EntityFilter
        {
            public EntityRegularExpressionFilter(string displayName, string regularExpression, string entityClassId) : base(displayName)
            {
                RegularExpression = regularExpression;
                EntityClassId = entityClassId;
            }

            public string RegularExpression { get; }

            public string EntityClassId { get; }
        }
    }

    // Named by the vault document server's imports (aliased, not used).
    public class OpenSaveOption
    {
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Results
{
    public class SelectEntityResults
    {
        public IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration> SelectedEntities { get; set; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Settings
{
    public class LogoutSettings
    {
    }
}
