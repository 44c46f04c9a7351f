using Autodesk.Http.DevPortal;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Requests the copying of an uploaded object from one bucket to another.
/// </summary>
public class CopyObjectRequest
{
    /// <summary>
    /// Gets or sets the bucket the object resides within.
    /// </summary>
    public string BucketKey { get; set; }

    /// <summary>
    /// Gets or sets the current object key.
    /// </summary>
    public string SourceObjectKey { get; set; }

    /// <summary>
    /// Gets or sets the new object key.
    /// </summary>
    public string DestinationObjectKey { get; set; }

    /// <summary>
    /// Gets or sets the header used to pass claim scope into a method call
    /// </summary>
    public AcmSession AcmSession { get; set; }
}
