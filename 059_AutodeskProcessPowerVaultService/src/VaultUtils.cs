/*
 * Defines the shared Vault types: a check-out state enum, an interface exposing an item's ACL, and
 * a typed enumeration of Vault access permission ids. It contains no logic. Each value is fixed by
 * its explicit assignment, so casting between the enums and their numbers depends only on the
 * numbers listed here.
 */
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.ProcessPower;
using VDF = Autodesk.DataManagement.Client.Framework;
using VET = Autodesk.Connectivity.WebServices;

namespace Autodesk.ProcessPower.VaultService
{
  /// <summary>
  /// CheckedOutToMe, NotCheckedOut and None are the same values as CheckedOut, CheckedIn and
  /// Undefined, so comparisons treat each pair as equal. ToString on such a value may give either
  /// name.
  /// </summary>
  enum CheckOutState
  {
    /// <summary>
    /// -1 keeps "unknown" apart from the 0 and 1 states.
    /// </summary>
    Undefined = -1,
    CheckedOut = 1,
    CheckedIn = 0,
    // The same states under the names other callers read them by.
    CheckedOutToMe = CheckedOut,
    NotCheckedOut = CheckedIn,
    None = Undefined,
  }

  /// <summary>
  /// An ACL property is all an implementer must provide.
  /// </summary>
  public interface LifeCycleItem
  {
    ACL ACL { get; }
  }
  // Access permissions typesafe enumerated types
  enum VaultPermissions
  {
    FolderCreate = 1,
    FolderDelete = 2,
    FolderRead = 3,
    FileCreate = 4,
    FileDeleteConditional = 5,
    FileRead = 6,
    FileCheckOut = 8,
    FileUndoCheckOutCurrentUser = 9,
    FileCheckIn = 10,
    FileRename = 11,
    FolderRename = 12,
    FileDeleteUnconditional = 13,
    FileUndoCheckOutAllUsers = 17,
    FileMove = 19,
    FileUpdate = 21,
    UserCreate = 39,
    UserRead = 41,
    UserUpdate = 42,
    UserAssignRole = 43,
    VaultCreate = 46,
    VaultDelete = 47,
    VaultAttach = 48,
    VaultDetach = 49,
    PurgeFiles = 51,
    PurgeSetOptions = 52,
    PurgeGetOptions = 53,
    PropertiesEdit = 59,
    PropertiesRebuildIndex = 60,
    VaultBackup = 62,
    VaultRestore = 63,
    LibraryInfoUpdate = 69,
    ContentPublish = 72,
    ContentCategoryAdd = 73,
    ContentCategoryDelete = 74,
    ContentCategoryUpdate = 75,
    VaultSetOptions = 76,
    VaultGetOptions = 77,
    LabelRead = 78,
    LabelCreate = 79,
    LabelDelete = 80,
    AdministratorUserUpdate = 81,
    AdministratorUserRead = 82,
    LibraryCreate = 96,
    LibraryDelete = 97,
    LibraryAttach = 98,
    LibraryDetach = 99,
    ACLRead = 102,
    ACLWrite = 103,
    FileStatusOverride = 104,
    AccessCloakedObjects = 106,
    Vaultmanagementonlocalsite = 107,
    VaultMigrate = 108,
    LibraryMigrate = 109,
    Managesiteconfigurations = 111,
    AutoFileNamingSchemeUpdate = 112,
    VaultDefragment = 115,
    LibraryDefragment = 116,
    JobQueueRead = 118,
    JobQueueAdd = 119,
    JobQueueReserve = 120,
    JobQueueDelete = 121,
    FileChangeFileNumber = 122,
    FileAdministerFileNumber = 123,
    ModifyVisualizationAttachment = 124,
    JobQueueEnable = 125,
    FileAddRemoveUserDefinedProperty = 201,
    FileChangeLifeCycleState = 202,
    FileChangeLifeCycleDefinition = 203,
    FileChangeRevision = 204,
    FileChangeRevisionScheme = 205,
    FileChangeCategory = 206,
    ManageBehaviorDefinitions = 207,
    ReadBehaviorDefinitions = 208,
    ManagePropertyDefinitions = 209,
    Manageworkgroups = 210,
    LinkRead = 213,
    LinkCreate = 214,
    LinkDelete = 215,
    FolderEditUserDefinedProperty = 216,
    FolderAddRemoveUserDefinedProperty = 217,
    FolderChangeCategory = 218,
    Importhistoricaldata = 221,
    LinkMove = 224,
    FolderChangeLifeCycleState = 227,
    FolderChangeLifeCycleDefinition = 228,
  }
}
