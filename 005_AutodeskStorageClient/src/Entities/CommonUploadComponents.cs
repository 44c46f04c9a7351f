using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using Autodesk.Http.DevPortal;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Object containing common parameters for uploading an object to OSS.
/// </summary>
public class CommonUploadComponents
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CommonUploadComponents"/> class.
    /// </summary>
    public CommonUploadComponents()
    {
        // The property has no setter, so this is the only assignment and it is never null.
        // Capacity zero allocates no slots until an entry is added. UploadSessionChecker forwards
        // this dictionary to GetSessionStatusAsync.
        Properties = new Dictionary<string, object>(0);
    }

    /// <summary>
    /// Gets or sets the name of the bucket containing this object.
    /// </summary>
    public string BucketKey { get; set; }

    /// <summary>
    /// Gets or sets the name of this object relative to the root of the containing bucket.
    /// </summary>
    public string ObjectKey { get; set; }

    /// <summary>
    /// Gets or sets the mime type of this object.
    /// </summary>
    public MediaTypeHeaderValue ContentType { get; set; }

    /// <summary>
    /// Gets or sets the caching limitations of the object.
    /// </summary>
    public CacheControlHeaderValue CacheControl { get; set; }

    /// <summary>
    /// Gets or sets the claim scope for this part.
    /// </summary>
    public AcmSession AcmSession { get; set; }

    /// <summary>
    /// Gets a set of additional properties as defined by the interface specification.
    /// </summary>
    public IDictionary<string, object> Properties { get; }

    /// <summary>
    /// Gets or sets the optional timeout for the upload.
    /// </summary>
    public TimeSpan? Timeout { get; set; }
}
