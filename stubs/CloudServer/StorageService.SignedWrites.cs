// Stands in for the object storage service's signed resources with write access: signed with access=readwrite
// (the object need not exist yet) and written with a PUT to the signed URL.
// The plant misc client signs through "buckets/..." under the storage client's address (the storage client itself
// uses "oss/v2/buckets/..."), so that path is served too.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public sealed partial class StorageService
    {
        private readonly HashSet<string> _writableSigned = new HashSet<string>();

        // Makes a (transient) bucket when there is none with the key: for the services that hand out storage in it.
        public void EnsureBucket(string bucketKey, string owner)
        {
            lock (_lock)
            {
                if (!_buckets.ContainsKey(bucketKey)) _buckets.Add(bucketKey, new Bucket { Key = bucketKey, Policy = "transient", Region = "US", Owner = owner, Created = DateTimeOffset.UtcNow });
            }
        }

        private void MapSignedWrites(CloudServer server, Action<string, string, Func<CloudRequest, CloudResponse>> map)
        {
            map("POST", "/buckets/{bucketKey}/objects/{objectKey}/signed", CreateSignedWithAccess);
            server.Map("PUT", "/oss/v2/signedresources/{id}", UploadSigned);
        }

        // access=readwrite (or write) signs an object that may not exist yet, to be written through the URL.
        private CloudResponse CreateSignedWithAccess(CloudRequest request)
        {
            var access = request.Query["access"] ?? "read";
            if (!access.Contains("write")) return CreateSigned(request);
            lock (_lock)
            {
                if (!_buckets.TryGetValue(request.Route["bucketKey"], out var bucket)) return NoBucket(request);
                var created = !bucket.Objects.ContainsKey(request.Route["objectKey"]);
                if (created) Store(bucket, request.Route["objectKey"], new byte[0], request);
                var response = CreateSigned(request);
                if (created) bucket.Objects.Remove(request.Route["objectKey"]);
                var signedUrl = (string)JObject.Parse(System.Text.Encoding.UTF8.GetString(response.Body))["signedUrl"];
                if (signedUrl != null) _writableSigned.Add(signedUrl.Substring(signedUrl.LastIndexOf('/') + 1));
                return response;
            }
        }

        private CloudResponse UploadSigned(CloudRequest request)
        {
            lock (_lock)
            {
                var id = request.Route["id"];
                if (!_writableSigned.Contains(id) || !_signed.TryGetValue(id, out var signed) || signed.Expires < DateTimeOffset.UtcNow) return CloudResponse.Error(403, "Signed resource expired, unknown or read only");
                if (!_buckets.TryGetValue(signed.BucketKey, out var bucket)) return CloudResponse.Error(404, "Bucket no longer exists");
                if (signed.SingleUse) _signed.Remove(id);
                return CloudResponse.Json(200, Details(request, bucket, Store(bucket, signed.ObjectKey, request.Body, request), false));
            }
        }
    }
}
