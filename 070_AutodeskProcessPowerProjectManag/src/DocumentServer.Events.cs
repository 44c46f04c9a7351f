namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>What a document service is doing with a document (its progress events).</summary>
  public enum DocumentActivityType
  {
    Adding,
    Downloading,
    Conflicting,
    Removing,
    Updating,
    Locking,
    DocumentUpload,
    Custom
  }

  public class NotifyDocumentActivityProgressEventArgs : EventArgs
  {
    public NotifyDocumentActivityProgressEventArgs(DocumentActivityType activityType, string documentName)
    {
      ActivityType = activityType;
      DocumentName = documentName;
    }

    public DocumentActivityType ActivityType { get; }

    /// <summary>The document's name, or the message of a Custom activity.</summary>
    public string DocumentName { get; }
  }

  public delegate void NotifyDocumentActivityProgressEventHandler(object sender, NotifyDocumentActivityProgressEventArgs args);

  /// <summary>
  /// A sign-in to the service (or its database at Url) failed for Reason; a handler that mends it sets Url and Fixed.
  /// </summary>
  public class UnableToSignInEventArgs : EventArgs
  {
    public UnableToSignInEventArgs(int reason, string url, Exception exception)
    {
      Reason = reason;
      Url = url;
      Exception = exception;
    }

    public int Reason { get; }

    public string Url { get; set; }

    public Exception Exception { get; }

    /// <summary>The project whose sign-in failed.</summary>
    public string Name { get; set; }

    public bool Fixed { get; set; }
  }

  public delegate void UnableToSignInEventHandler(object sender, UnableToSignInEventArgs args);

  /// <summary>Bytes sent to (Upload) or fetched from the service.</summary>
  public class FileTransferEventArgs : EventArgs
  {
    public FileTransferEventArgs(bool upload, long size)
    {
      Upload = upload;
      Size = size;
    }

    public bool Upload { get; }

    public long Size { get; }
  }

  public delegate void FileTransferEventHandler(object sender, FileTransferEventArgs args);

  /// <summary>What a user may do on a document service.</summary>
  public enum AccessPermission
  {
    AllowBrowse,
    CreateFirstProject,
    CreateProject,
    EditFile,
    EditFileAndFolder,
    EditProjectInfo,
    ManageProjectStructure,
    ReviseFile,
    // the names the create-project wizard (015) asks for: creating a project, and setting up the service for the first one
    Write = CreateProject,
    Admin = CreateFirstProject,
    // the name the project manager (015) asks by before making a folder
    eCreateData = EditFileAndFolder
  }

  /// <summary>What a user may do on an item in its life cycle state.</summary>
  public enum LifeCycleAccessPermission
  {
    Edit,
    PartEdit,
    CheckIn
  }

  /// <summary>Who holds a project or file checked out.</summary>
  public enum CheckOutByStatus
  {
    No,
    Me,
    AnotherMachine,
    AnotherUser
  }

  /// <summary>Features a document service may or may not support.</summary>
  public enum Capabilities
  {
    TemplateModelVaultFolderCatogories,
    PermissionsEnforcement,
    OverwriteWithRules,
    ImplementChange,
    Sign_In_Out
  }

  /// <summary>The direction or stage of a synchronization between a local part and the service's copy.</summary>
  public enum SyncType
  {
    Unknown,
    Up,
    Down,
    Both,
    SYNC_DOWN,
    SYNC_TO_MASTER,
    CheckIn,
    Download,
    DbToDb,
    SyncFromMasterData,
    UploadSecondaryItem,
    DownloadingMetadata,
    UploadingMetadata,
    /// <summary>A checkin that merges changes made offline (the merge dialogs (015) show it as a checkin).</summary>
    OfflineMergeCheckin,
    // the name the merge dialogs (015) read it by
    Checkin = CheckIn
  }
}
