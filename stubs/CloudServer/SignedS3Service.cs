// Stands in for the object storage service's direct transfers: signed part URLs for a multi-part upload
// (GET/POST .../signeds3upload), the parts PUT to them (each answered with its ETag), and signed download URLs
// (GET .../signeds3download). Completed uploads are stored in the storage stand-in (StorageService). Asking for signed
// URLs needs an access token (401 without one); the signed URLs themselves need none.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public sealed class SignedS3Service
    {
        private readonly object _lock = new object();
        private readonly CloudServer _server;
        private readonly Dictionary<string, Upload> _uploads = new Dictionary<string, Upload>();
        private readonly Dictionary<string, (string Bucket, string ObjectKey)> _downloads = new Dictionary<string, (string, string)>();

        public SignedS3Service(CloudServer server)
        {
            _server = server;
            const string Object = "/oss/v2/buckets/{bucketKey}/objects/{objectKey}";
            server.MapWithToken("GET", Object + "/signeds3upload", CreateUpload);
            server.MapWithToken("POST", Object + "/signeds3upload", CompleteUpload);
            server.MapWithToken("GET", Object + "/signeds3download", CreateDownload);
            // The plant misc and projects clients send these to "buckets/..." under the storage client's address.
            const string MiscObject = "/buckets/{bucketKey}/objects/{objectKey}";
            server.MapWithToken("GET", MiscObject + "/signeds3upload", CreateUpload);
            server.MapWithToken("POST", MiscObject + "/signeds3upload", CompleteUpload);
            server.MapWithToken("GET", MiscObject + "/signeds3download", CreateDownload);
            server.Map("PUT", "/oss/v2/signeds3/{uploadKey}/{part}", PutPart);
            server.Map("GET", "/oss/v2/signeds3/download/{token}", Download);
            server.Keep("signeds3", this, _lock);
        }

        // Part URLs for a new upload of bucket/objectKey, or fresh ones for the upload uploadKey names (null when there is none).
        public JObject UploadUrls(Uri baseAddress, string bucket, string objectKey, string uploadKey, int parts)
        {
            lock (_lock)
            {
                Upload upload;
                if (string.IsNullOrEmpty(uploadKey))
                {
                    upload = new Upload { Key = Guid.NewGuid().ToString("N"), Bucket = bucket, ObjectKey = objectKey };
                    _uploads.Add(upload.Key, upload);
                }
                else if (!_uploads.TryGetValue(uploadKey, out upload) || upload.Bucket != bucket || upload.ObjectKey != objectKey)
                {
                    return null;
                }

                // The expiry times are only reported. PutPart and CompleteUpload accept an upload
                // key of any age, and the part URLs point back at this server. With the real
                // service, the signed part URLs lead to a separate storage host and stop working
                // once they expire.
                var expires = DateTimeOffset.UtcNow.AddMinutes(60).ToString("o");
                return new JObject
                {
                    ["uploadKey"] = upload.Key,
                    ["uploadExpiration"] = expires,
                    ["urlExpiration"] = expires,
                    ["urls"] = new JArray(Enumerable.Range(1, parts).Select(part => new Uri(baseAddress, $"oss/v2/signeds3/{upload.Key}/{part}").ToString())),
                };
            }
        }

        public string DownloadUrl(Uri baseAddress, string bucket, string objectKey)
        {
            // Download tokens are never removed or timed, so a URL from here works for as long as
            // the server keeps its state. The real service's signed download URLs expire after a
            // limited time.
            var token = Guid.NewGuid().ToString("N");
            lock (_lock) _downloads[token] = (bucket, objectKey);
            return new Uri(baseAddress, "oss/v2/signeds3/download/" + token).ToString();
        }

        private CloudResponse CreateUpload(CloudRequest request)
        {
            // Only parts and uploadKey are read, so the URLs are always numbered from 1. The real
            // service also takes a firstPart query to start later part numbers, which this stub
            // ignores.
            if (!int.TryParse(request.Query["parts"], out var parts) || parts < 1 || parts > 25) return CloudResponse.Error(400, "parts must be 1 to 25");
            var urls = UploadUrls(request.BaseAddress, request.Route["bucketKey"], request.Route["objectKey"], request.Query["uploadKey"], parts);
            return urls == null ? CloudResponse.Error(404, "No such upload: " + request.Query["uploadKey"]) : CloudResponse.Json(200, urls);
        }

        private CloudResponse PutPart(CloudRequest request)
        {
            lock (_lock)
            {
                if (!_uploads.TryGetValue(request.Route["uploadKey"], out var upload)) return CloudResponse.Error(403, "Request has expired");
                var eTag = ETag(request.Body);
                upload.Parts[int.Parse(request.Route["part"])] = (request.Body, eTag);
                return new CloudResponse { Headers = { ["ETag"] = "\"" + eTag + "\"" } };
            }
        }

        // The parts are joined in order; every part must be there with the ETag its PUT answered, and the total size must match.
        private CloudResponse CompleteUpload(CloudRequest request)
        {
            var body = request.Json<JObject>();
            lock (_lock)
            {
                if (!_uploads.TryGetValue((string)body["uploadKey"] ?? string.Empty, out var upload)) return CloudResponse.Error(404, "No such upload");
                var eTags = ((JArray)body["eTags"] ?? new JArray()).Select(tag => (string)tag).ToList();
                for (var part = 1; part <= eTags.Count; part++)
                {
                    if (!upload.Parts.TryGetValue(part, out var sent) || sent.ETag != eTags[part - 1]) return CloudResponse.Error(400, $"Part {part} is missing or its ETag does not match");
                }

                var data = Enumerable.Range(1, eTags.Count).SelectMany(part => upload.Parts[part].Data).ToArray();
                if (data.Length != (long)body["size"]) return CloudResponse.Error(400, $"Size {body["size"]} does not match the {data.Length} bytes sent");
                _server.Storage.Put(request.Route["bucketKey"], request.Route["objectKey"], data);
                _uploads.Remove(upload.Key);
                return CloudResponse.Json(200, new { bucketKey = request.Route["bucketKey"], objectKey = request.Route["objectKey"], size = data.Length });
            }
        }

        private CloudResponse CreateDownload(CloudRequest request)
        {
            var data = _server.Storage[request.Route["bucketKey"], request.Route["objectKey"]];
            if (data == null) return CloudResponse.Error(404, "Object not found");
            return CloudResponse.Json(200, new { status = "complete", url = DownloadUrl(request.BaseAddress, request.Route["bucketKey"], request.Route["objectKey"]), size = data.Length });
        }

        private CloudResponse Download(CloudRequest request)
        {
            (string Bucket, string ObjectKey) target;
            lock (_lock)
            {
                if (!_downloads.TryGetValue(request.Route["token"], out target)) return CloudResponse.Error(403, "Request has expired");
            }

            var data = _server.Storage[target.Bucket, target.ObjectKey];
            return data == null ? CloudResponse.Error(404, "Object not found") : new CloudResponse { Body = data, Headers = { ["Content-Type"] = "application/octet-stream" } };
        }

        private static string ETag(byte[] data)
        {
            using (var md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(data ?? new byte[0])).Replace("-", string.Empty).ToLowerInvariant();
        }

        private sealed class Upload
        {
            public string Key, Bucket, ObjectKey;
            public readonly Dictionary<int, (byte[] Data, string ETag)> Parts = new Dictionary<int, (byte[], string)>();
        }
    }
}
