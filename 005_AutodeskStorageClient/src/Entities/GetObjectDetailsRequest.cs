using Autodesk.Http.DevPortal;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Object containing the parameters to query for object detail including access control information (optional)
/// </summary>
/// <remarks>
/// If any of the optional parameters are false or unspecified, the service will return those items as null
/// </remarks>
public class GetObjectDetailsRequest
{
    /// <summary>
    /// Gets or sets the name of the bucket containing the referenced object.
    /// </summary>
    public string BucketKey { get; set; }

    /// <summary>
    /// Gets or sets the name of the object relative to the root of the bucket.
    /// </summary>
    public string ObjectKey { get; set; }

    /// <summary>
    /// Gets or sets a value controlling whether object retention details should include Created Date and Time
    /// </summary>
    public bool IncludeCreatedDate { get; set; }

    /// <summary>
    /// Gets or sets a value controlling whether object retention details should include Last Access Date and Time
    /// </summary>
    public bool IncludeLastAccessedDate { get; set; }

    /// <summary>
    /// Gets or sets a value controlling whether object retention details should include Last Modified Date and Time
    /// </summary>
    public bool IncludeLastModifiedDate { get; set; }

    /// <summary>
    /// Gets or sets a value controlling whether object retention details should include Quarantine status
    /// </summary>
    public bool IncludeQuarantined { get; set; }

    /// <summary>
    /// Gets or sets the claim scope for this part.
    /// </summary>
    public AcmSession AcmSession { get; set; }
}
