using DataLinkManager = Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.ProjectManager
{
  public enum PnPAuditObjectType
  {
    eCustom,
    eProjectDrawing,
    eDrawing,
    eTagRegistry,
    eTag,
    eAcquisition,
    Customized,
    Unknown,
    WholeProject,
    // The names the cloud document server (044) reports its audit under.
    File = eProjectDrawing,
    TagRegistry = eTagRegistry,
    // The names the project manager UI (015) reads them under.
    Drawing = eDrawing,
    Registry = eTagRegistry,
    Tag = eTag,
    PartsList = eAcquisition,
    DrawingStatus = eProjectDrawing,
    Project = eCustom
  }

  public enum PnPAuditState
  {
    None,
    Processing,
    Processed,
    FixedErrors,
    NotFixed,
    Failed,
    Fix,
    Erase,
    Error,
    // The names the project manager UI (015) reads them under.
    Started = None,
    Progress = Processing,
    Finished = Processed,
    Partially_Failed = Error
  }

  public enum DrawingAuditStatus
  {
    eDrawingNotFound,
    eDrawingNotConsistent,
    eDrawingNotFoundInProjectXml,
    eDrawingInvalidParent,
    eDrawingCheckedOutByOther,
    eDrawingCheckingOut,
    eDrawingCheckOutFailed,
    eDrawingCheckingIn,
    eDrawingCheckInFailed,
    eDrawingCheckedInNeedsRefresh,
    eDrawingCheckedOutNeedsRefresh,
    // The names the project manager UI (015) reads them under.
    NotFound = eDrawingNotFound,
    ProjectSettingOutOfSyncWithVault = eDrawingNotConsistent,
    ProjectSettingOutOfSyncWithVault_Checkin = eDrawingCheckedInNeedsRefresh,
    ProjectSettingOutOfSyncWithVault_Checkout = eDrawingCheckedOutNeedsRefresh,
    ProjectSettingOutOfSyncWithVault_Other = eDrawingCheckedOutByOther,
    ProjectSettingOutOfSyncWithVault_Checkout_Working = eDrawingCheckingOut,
    ProjectSettingOutOfSyncWithVault_Checkout_Failed = eDrawingCheckOutFailed,
    ProjectSettingOutOfSyncWithVault_Checkin_Working = eDrawingCheckingIn,
    ProjectSettingOutOfSyncWithVault_Checkin_Failed = eDrawingCheckInFailed
  }

  /// <summary>One step of a project audit, as reported to the audit's listeners; a listener sets Cancel to stop the audit.</summary>
  public class PnPProjectAuditionEventArgs : EventArgs
  {
    public PnPAuditObjectType ObjectType { get; set; }

    public string Name { get; set; }

    public object CustomObjectValue { get; set; }

    public PnPAuditState State { get; set; }

    public DrawingAuditStatus DrawingStatus { get; set; }

    public DataLinkManager.AuditionEventArgs DataLinkManagerArgs { get; set; }

    public int RowsCount { get; set; }

    public bool Cancel { get; set; }
  }

  public delegate void PnPProjectAuditionEventHandler(object sender, PnPProjectAuditionEventArgs e);

  /// <summary>An error a project met while working, with the exception behind it.</summary>
  public class ProjectErrorOccurredEventArgs : EventArgs
  {
    public ProjectErrorOccurredEventArgs(Project project, string message, Exception exception)
    {
      Project = project;
      Message = message;
      Exception = exception;
    }

    public Project Project { get; private set; }

    public string Message { get; private set; }

    public Exception Exception { get; private set; }

    /// <summary>The data links error behind the project's error, when it came from the data links manager.</summary>
    public Autodesk.ProcessPower.DataLinks.ErrorOccurredEventArgs DLMErrorArguments { get; set; }
  }

  public delegate void ProjectErrorOccurredEventHandler(object sender, ProjectErrorOccurredEventArgs e);

  /// <summary>A file transfer with the document service that a progress display follows.</summary>
  public class DownloadProgressEventArgs : EventArgs
  {
    /// <summary>The window of the progress display a listener shows for the transfer (its Hide listener closes it).</summary>
    public IntPtr Handle { get; set; }
  }

  public class UndoCheckoutProgressEventArgs : DownloadProgressEventArgs
  {
  }

  public class CheckoutProgressEventArgs : DownloadProgressEventArgs
  {
  }

  public class CheckinProgressEventArgs : DownloadProgressEventArgs
  {
  }

  public delegate void DownloadProgressEventHandler(object sender, DownloadProgressEventArgs e);
}
