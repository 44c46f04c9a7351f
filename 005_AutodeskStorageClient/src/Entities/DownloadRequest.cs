using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using Autodesk.Http.DevPortal;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Headers that impact object download behaviour.
/// </summary>
public class DownloadRequest
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DownloadRequest"/> class.
    /// </summary>
    public DownloadRequest()
    {
        // The property is get-only, so this is its only assignment. Readers never need a null
        // check, and a capacity of zero allocates no slots until something is added.
        Properties = new Dictionary<string, object>(0);
    }

    /// <summary>
    /// Gets or sets the bucket containing the object.
    /// </summary>
    public string BucketKey { get; set; }

    /// <summary>
    /// Gets or sets the object name relative to the bucket.
    /// </summary>
    public string ObjectKey { get; set; }

    /// <summary>
    /// Gets or sets the header used to pass claim scope into a method call
    /// </summary>
    public AcmSession AcmSession { get; set; }

    /// <summary>
    /// Gets or sets the etag identifying the version of the object being requested.
    /// </summary>
    public string IfNoneMatch { get; set; }

    /// <summary>
    /// Gets or sets the freshness date for returning the object only if newer than a given date.
    /// </summary>
    public DateTimeOffset? IfModifiedSince { get; set; }

    /// <summary>
    /// Gets or sets the range of the object to retrieve.
    /// </summary>
    public RangeHeaderValue Range { get; set; }

    /// <summary>
    /// Gets a set of additional properties as defined by the interface specification.
    /// </summary>
    public IDictionary<string, object> Properties { get; }
}
