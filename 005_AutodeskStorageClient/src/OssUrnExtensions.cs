using System;
using System.Net;
using Autodesk.Extensions;

namespace Autodesk.Storage.Client
{
    /// <summary>
    /// Encapsulates logic for dealing with OSS URNs including parsing.
    /// </summary>
    public static class OssUrnExtensions
    {
        /// <summary>
        /// A URN counts as OSS only when its namespace matches exactly, with case-sensitive ordinal
        /// comparison.
        /// </summary>
        const string OssNamespaceId = "adsk.objects";
        const string OssObjectType = "os.object";
        const string OssBucketType = "os.bucket";

        /// <summary>
        /// Checks to see if the given <see cref="Urn"/> is an OSS urn
        /// </summary>
        /// <returns><c>true</c> if it's an OSS urn, <c>false</c> otherwise</returns>
        public static bool IsOssUrn(this Urn ossUrn) => ossUrn.NamespaceId.Equals(OssNamespaceId);

        /// <summary>
        /// Gets the OSS object urn ("urn:adsk.objects:os.object:bucket/key") of the object to be created.
        /// </summary>
        public static string GetObjectId(this Entities.CommonUploadComponents objectCreationData)
        {
            Check.IsNotNull(objectCreationData, nameof(objectCreationData));
            return $"urn:{OssNamespaceId}:{OssObjectType}:{objectCreationData.BucketKey}/{objectCreationData.ObjectKey}";
        }

        /// <summary>
        /// Gets the bucket name from an OSS bucket urn.
        /// </summary>
        /// <returns>A string containing the bucket name.</returns>
        /// <param name="ossUrn">A string containing an OSS bucket urn.</param>
        /// <exception cref="ArgumentNullException"><paramref name="ossUrn"/> is <c>null</c>.</exception>
        /// <exception cref="FormatException">The <paramref name="ossUrn"/> does not contain the bucket name.</exception>
        public static string GetOssBucket(this Urn ossUrn)
        {
            Check.IsNotNull(ossUrn, nameof(ossUrn));
            if (!ossUrn.IsOssUrn())
            {
                throw new FormatException("URN has the wrong namespace. Got " + ossUrn.NamespaceId + " but expected " + OssNamespaceId + ")");
            }

            // Split at the first colon only, so colons later in the bucket or key stay inside the
            // name.
            var protocolParts = ossUrn.ResourceName.Split(new[] { ':' }, 2);
            if (protocolParts.Length != 2)
            {
                throw new FormatException("URN has wrong number of parts: " + ossUrn.ResourceName);
            }

            if (!OssBucketType.Equals(protocolParts[0]))
            {
                throw new FormatException($"URN is not a bucket URN: {ossUrn}");
            }

            // Bucket names are URL-decoded, so percent-encoded characters come back as their plain
            // form.
            return WebUtility.UrlDecode(protocolParts[1]);
        }

        /// <summary>
        /// Gets the bucket and key from an OSS object urn.
        /// </summary>
        /// <returns>OssObject containing bucket and key.</returns>
        /// <param name="ossUrn">A string containing an OSS object urn.</param>
        /// <exception cref="ArgumentNullException"><paramref name="ossUrn"/> is <c>null</c>.</exception>
        /// <exception cref="FormatException">The <paramref name="ossUrn"/> does not contain the bucket name or the object key.</exception>
        public static OssObject GetOssObject(this Urn ossUrn)
        {
            Check.IsNotNull(ossUrn, nameof(ossUrn));
            if (!ossUrn.IsOssUrn())
            {
                throw new FormatException("URN has the wrong namespace. Got " + ossUrn.NamespaceId + " but expected " + OssNamespaceId + ")");
            }

            var protocolParts = ossUrn.ResourceName.Split(new[] { ':' }, 2);
            if (protocolParts.Length != 2)
            {
                throw new FormatException("URN has wrong number of parts: " + ossUrn.ResourceName);
            }

            if (!OssObjectType.Equals(protocolParts[0]))
            {
                throw new FormatException($"URN is not a bucket URN: {ossUrn}");
            }

            // Split at the first slash only: the bucket cannot contain a slash, but the key keeps
            // any further slashes. Example: "b/dir/file.txt" gives bucket "b" and key
            // "dir/file.txt".
            var parts = protocolParts[1].Split(new[] { '/' }, 2);
            // A URN with no slash after the bucket has no key and is rejected.
            if (parts.Length != 2)
            {
                throw new FormatException("Expected at least two parts to OSS object URN: " + protocolParts[1]);
            }

            return new OssObject
            {
                Bucket = WebUtility.UrlDecode(parts[0]),
                Key = WebUtility.UrlDecode(parts[1])
            };
        }
    }
}
