using System;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Represents a failure to download a file with matching checksums.
/// </summary>
public class CorruptDownloadException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CorruptDownloadException"/> class.
    /// </summary>
    /// <param name="message">The key error information.</param>
    public CorruptDownloadException(string message)
        : base(message)
    {
    }
}
