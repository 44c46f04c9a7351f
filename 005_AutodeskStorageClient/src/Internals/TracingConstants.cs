using Autodesk.Extensions.OpenTracing;

namespace Autodesk.Storage.Client.Internals;

/// <summary>
/// Module containing constant values for OpenTracing
/// </summary>
public static class TracingConstants
{
    /// <summary>
    /// Gets the span name used for downloading object content from OSS
    /// </summary>
    public static readonly string SpanNameDownload = "Storage Download";

    /// <summary>
    /// Gets the span name used for uploading object content to OSS
    /// </summary>
    public static readonly string SpanNameUpload = "Storage Upload";

    /// <summary>
    /// Gets the span name used for computing the checksum of an upload part
    /// </summary>
    public static readonly string SpanNameStreamChecksum = "Storage Part Checksum";

    /// <summary>
    /// Gets the tag key used to refer to a file's extension in traces
    /// </summary>
    public static readonly OpenStringTag TagKeyFileExtension = new OpenStringTag("oss.file_extension");

    /// <summary>
    /// Gets the tag key used to refer to a file's size in traces
    /// </summary>
    public static readonly OpenDoubleTag TagKeyFileSize = new OpenDoubleTag("oss.file_size");

    /// <summary>
    /// Gets the tag key used to refer to a storage bucket in traces
    /// </summary>
    public static readonly OpenStringTag TagKeyBucket = new OpenStringTag("oss.bucket");

    /// <summary>
    /// Gets the tag key used to refer to a storage object key in traces
    /// </summary>
    public static readonly OpenStringTag TagKeyObject = new OpenStringTag("oss.object");

    /// <summary>
    /// Gets the tag key used to refer to multi part upload session id
    /// </summary>
    public static readonly OpenStringTag TagKeySessionId = new OpenStringTag("oss.session_id");
}
