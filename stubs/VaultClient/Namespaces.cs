// The document-vault client framework's namespaces (Autodesk.DataManagement.Client.Framework...) that the vault
// document server imports and uses nothing from: each holds one internal marker so the import resolves.
namespace Autodesk.DataManagement.Client.Framework.Forms.Components { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.ServiceProvider { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Settings { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Forms { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Services { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.EntityRelationship { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.FileTransfer { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.KnowledgeVaultTypes { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.Forms { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Folders { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Connection { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency.Connections { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Util { internal static class Marker { } }
namespace Autodesk.DataManagement.Client.Framework.Vault.Results { internal static class Marker { } }
