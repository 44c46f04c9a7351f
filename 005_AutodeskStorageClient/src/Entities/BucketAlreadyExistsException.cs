using System;
using System.Net.Http;
using System.Runtime.Serialization;
using Autodesk.Extensions;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Exception raised when creating a bucket that already exists
/// </summary>
[Serializable]
public class BucketAlreadyExistsException : StorageException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BucketAlreadyExistsException"/> class.
    /// </summary>
    /// <param name="bucketName">The name of the bucket that already exists.</param>
    /// <param name="reason">Explanation for the retry.</param>
    /// <param name="input">The original request.</param>
    /// <param name="message">The message</param>
    public BucketAlreadyExistsException(string bucketName, string reason, HttpResponseMessage input, string message)
        : base(input, message, reason)
    {
        BucketName = bucketName;
    }

    /// <summary>
    /// Gets a value indicating the bucket name that already exist.
    /// </summary>
    public string BucketName { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="BucketAlreadyExistsException"/> class.
    /// </summary>
    /// <param name="info">Serialization information</param>
    /// <param name="context">Streaming context</param>
    protected BucketAlreadyExistsException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        Check.IsNotNull(info, nameof(info));

        // The key must match the one written in GetObjectData. Both use nameof, so renaming the
        // property changes the key and older serialised data would no longer load the bucket name.
        BucketName = info.GetString(nameof(BucketName));
    }

    /// <inheritdoc />
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        Check.IsNotNull(info, nameof(info));

        // This value is written before the base data, under the same key the serialization
        // constructor reads back.
        info.AddValue(nameof(BucketName), BucketName);
        base.GetObjectData(info, context);
    }
}
