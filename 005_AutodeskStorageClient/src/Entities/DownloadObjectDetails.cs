using Autodesk.Http;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Object containing details about an object stream for download and the headers associated
/// </summary>
public class DownloadObjectDetails
{
    /// <summary>
    /// Gets or sets the Locations header containing the path to download the actual object from <see cref="Client.GetDownloadStreamAsync"/>
    /// </summary>
    public ObjectDetails Object { get; set; }

    /// <summary>
    /// Gets or sets the headers relayed from OSS during the download sequence <see cref="Client.GetDownloadStreamAsync"/>
    /// </summary>
    public DownloadHeaderObjectDetails Headers { get; set; }

    /// <summary>
    /// Gets or sets the SHA1 hash of the requested or downloaded object.
    /// </summary>
    public string DownloadedSha1 { get; set; }
}
