namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Object containing the parameters to uniquely identify a multipart upload session
/// </summary>
public class GetSessionStatusRequest
{
    /// <summary>
    /// Gets or sets the name of the bucket resource
    /// </summary>
    public string BucketKey { get; set; }

    /// <summary>
    /// Gets or sets the name of the object being uploaded as a multipart upload session
    /// </summary>
    public string ObjectKey { get; set; }

    /// <summary>
    /// Gets or sets the unique reference for this multipart upload session
    /// </summary>
    public string SessionId { get; set; }
}
