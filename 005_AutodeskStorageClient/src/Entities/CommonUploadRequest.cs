using System.Net.Http.Headers;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Object containing common parameters for uploading a file.
/// </summary>
public class CommonUploadRequest
{
    /// <summary>
    /// Gets or sets the components that might make up the headers passed as part of an upload.
    /// </summary>
    public CommonUploadComponents ObjectCreationData { get; set; }

    /// <summary>
    /// Gets or sets the content disposition of the object.
    /// </summary>
    public ContentDispositionHeaderValue ContentDisposition { get; set; }

    /// <summary>
    /// Gets the URN the object gets once stored.
    /// </summary>
    public string ObjectId => ObjectCreationData?.GetObjectId();
}
