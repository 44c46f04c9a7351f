using System;

namespace Autodesk.Plant.Isometric.Client.Exceptions
{
    /// <summary>
    /// A local file could not be uploaded to the storage slot (URN) allocated for it.
    /// </summary>
    [Serializable]
    public class UploadFileException : Exception
    {
        public UploadFileException(string localFile, string urn, string message, Exception innerException)
            : base($"Uploading {localFile} to {urn} failed: {message}", innerException)
        {
            LocalFile = localFile;
            Urn = urn;
        }

        public string LocalFile { get; }

        public string Urn { get; }
    }
}
