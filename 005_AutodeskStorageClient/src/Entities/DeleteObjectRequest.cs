using Autodesk.Http.DevPortal;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Requests the deletion of an uploaded object.
/// </summary>
public class DeleteObjectRequest
{
    /// <summary>
    /// Gets or sets the bucket the object resides within.
    /// </summary>
    public string BucketKey { get; set; }

    /// <summary>
    /// Gets or sets the name of the object relative to the bucket.
    /// </summary>
    public string ObjectKey { get; set; }

    /// <summary>
    /// Gets or sets the header used to pass the claim scope into a method call
    /// </summary>
    public AcmSession AcmSession { get; set; }
}
