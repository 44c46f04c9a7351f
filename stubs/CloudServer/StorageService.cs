// Stands in for the object storage service (routes under /oss/v2): buckets, objects, resumable uploads in parts,
// downloads, copies, signed resources and bucket permissions, all kept with the server's state. A request needs an access token (401
// without one), but for a signed resource's URL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public sealed partial class StorageService
    {
        private static readonly Regex BucketKeyPattern = new Regex("^[-_.a-z0-9]{3,128}$");
        private static readonly Regex ContentRangePattern = new Regex(@"^bytes (\d+)-(\d+)/(\d+)$");
        private readonly object _lock = new object();
        private readonly Dictionary<string, Bucket> _buckets = new Dictionary<string, Bucket>();
        private readonly Dictionary<string, UploadSession> _sessions = new Dictionary<string, UploadSession>();
        private readonly Dictionary<string, SignedResource> _signed = new Dictionary<string, SignedResource>();

        public StorageService(CloudServer server)
        {
            const string Buckets = "/oss/v2/buckets";
            const string Object = Buckets + "/{bucketKey}/objects/{objectKey}";
            // Every request needs an access token, but for a signed resource's URL, which is its own permission.
            void Map(string method, string template, Func<CloudRequest, CloudResponse> handler) =>
                server.MapWithToken(method, template, handler);
            Map("POST", Buckets, CreateBucket);
            Map("GET", Buckets, ListBuckets);
            Map("DELETE", Buckets + "/{bucketKey}", DeleteBucket);
            Map("GET", Buckets + "/{bucketKey}/details", BucketDetails);
            Map("POST", Buckets + "/{bucketKey}/grant", GrantAccess);
            Map("POST", Buckets + "/{bucketKey}/revoke", RevokeAccess);
            Map("GET", Buckets + "/{bucketKey}/objects", ListObjects);
            Map("PUT", Object, Upload);
            Map("PUT", Object + "/resumable", UploadPart);
            Map("GET", Object + "/status/{sessionId}", SessionStatus);
            Map("GET", Object + "/details", ObjectDetails);
            Map("GET", Object, Download);
            Map("DELETE", Object, DeleteObject);
            Map("PUT", Object + "/copyto/{newObjectKey}", Copy);
            Map("POST", Object + "/signed", CreateSigned);
            server.Map("GET", "/oss/v2/signedresources/{id}", DownloadSigned);
            MapSignedWrites(server, Map);
            server.Keep("storage", this, _lock);
        }

        // The bytes stored under a key, for callers that check or change what the service holds.
        public byte[] this[string bucketKey, string objectKey]
        {
            get { lock (_lock) return FindObject(bucketKey, objectKey)?.Data; }
            set { lock (_lock) FindObject(bucketKey, objectKey).Data = value; }
        }

        // Stores bytes under a key (the bucket made, transient, when missing): for the services that write to storage themselves.
        public void Put(string bucketKey, string objectKey, byte[] data)
        {
            lock (_lock)
            {
                if (!_buckets.TryGetValue(bucketKey, out var bucket))
                    _buckets.Add(bucketKey, bucket = new Bucket { Key = bucketKey, Policy = "transient", Region = "US", Owner = "cloud-stand-in", Created = DateTimeOffset.UtcNow });
                var now = DateTimeOffset.UtcNow;
                if (!bucket.Objects.TryGetValue(objectKey, out var stored)) bucket.Objects[objectKey] = stored = new StoredObject { Key = objectKey, Created = now };
                stored.Data = data;
                stored.Sha1 = Sha1(data);
                stored.Modified = stored.Accessed = now;
                stored.ContentType = "application/octet-stream";
            }
        }

        private CloudResponse CreateBucket(CloudRequest request)
        {
            var body = request.Json<JObject>();
            var key = (string)body?["bucketKey"];
            var policy = (string)body?["policyKey"];
            if (key == null || !BucketKeyPattern.IsMatch(key)) return CloudResponse.Error(400, "Invalid bucket key: " + key);
            // The policy is stored and reported but never acted on: every bucket and its objects
            // stay until deleted. With the real service, transient buckets lose their objects
            // after a day and temporary ones after 30 days.
            if (!new[] { "transient", "temporary", "persistent" }.Contains(policy)) return CloudResponse.Error(400, "Invalid policy key: " + policy);
            lock (_lock)
            {
                if (_buckets.ContainsKey(key)) return CloudResponse.Error(409, "Bucket already exists");
                var bucket = new Bucket
                {
                    Key = key,
                    Policy = policy,
                    Region = request.Headers["x-ads-region"] ?? "US",
                    Owner = request.User,
                    Created = DateTimeOffset.UtcNow,
                };
                foreach (var permission in (body["allow"] as JArray) ?? new JArray())
                {
                    // Permissions are only stored and listed back. No route here checks the
                    // bucket's owner or its permissions, so any access token reaches any bucket.
                    // The real service refuses callers that neither own the bucket nor were
                    // granted access to it.
                    bucket.Permissions[(string)permission["authId"]] = (string)permission["access"];
                }

                _buckets.Add(key, bucket);
                return CloudResponse.Json(200, Details(bucket));
            }
        }

        private CloudResponse ListBuckets(CloudRequest request)
        {
            lock (_lock)
            {
                var region = request.Query["region"] ?? "US";
                var all = _buckets.Values.Where(x => x.Region == region).OrderBy(x => x.Key, StringComparer.Ordinal).ToList();
                return Page(request, all, x => x.Key, x => new { bucketKey = x.Key, policyKey = x.Policy, createdDate = x.Created.ToUnixTimeMilliseconds() }, "/oss/v2/buckets");
            }
        }

        private CloudResponse DeleteBucket(CloudRequest request)
        {
            lock (_lock)
            {
                return _buckets.Remove(request.Route["bucketKey"]) ? new CloudResponse() : NoBucket(request);
            }
        }

        private CloudResponse BucketDetails(CloudRequest request)
        {
            lock (_lock)
            {
                return _buckets.TryGetValue(request.Route["bucketKey"], out var bucket) ? CloudResponse.Json(200, Details(bucket)) : NoBucket(request);
            }
        }

        private CloudResponse GrantAccess(CloudRequest request)
        {
            var body = request.Json<JObject>();
            lock (_lock)
            {
                if (!_buckets.TryGetValue(request.Route["bucketKey"], out var bucket)) return NoBucket(request);
                foreach (var permission in (body?["allow"] as JArray) ?? new JArray())
                {
                    bucket.Permissions[(string)permission["authId"]] = (string)permission["access"];
                }

                return CloudResponse.Json(200, new { permissions = Permissions(bucket) });
            }
        }

        private CloudResponse RevokeAccess(CloudRequest request)
        {
            var body = request.Json<JObject>();
            lock (_lock)
            {
                if (!_buckets.TryGetValue(request.Route["bucketKey"], out var bucket)) return NoBucket(request);
                foreach (var revoke in (body?["revoke"] as JArray) ?? new JArray())
                {
                    bucket.Permissions.Remove((string)revoke["authId"]);
                }

                return new CloudResponse();
            }
        }

        private CloudResponse ListObjects(CloudRequest request)
        {
            lock (_lock)
            {
                if (!_buckets.TryGetValue(request.Route["bucketKey"], out var bucket)) return NoBucket(request);
                var beginsWith = request.Query["beginsWith"] ?? string.Empty;
                var all = bucket.Objects.Values.Where(x => x.Key.StartsWith(beginsWith, StringComparison.Ordinal)).OrderBy(x => x.Key, StringComparer.Ordinal).ToList();
                return Page(request, all, x => x.Key, x => Details(request, bucket, x, false), $"/oss/v2/buckets/{Uri.EscapeDataString(bucket.Key)}/objects");
            }
        }

        // A whole object in one request; a sent SHA-1 must match the bytes.
        private CloudResponse Upload(CloudRequest request)
        {
            lock (_lock)
            {
                if (!_buckets.TryGetValue(request.Route["bucketKey"], out var bucket)) return NoBucket(request);
                var sha1 = Sha1(request.Body);
                if (!ChecksumMatches(request, sha1)) return CloudResponse.Error(400, "Checksums do not match");
                return CloudResponse.Json(200, Details(request, bucket, Store(bucket, request.Route["objectKey"], request.Body, request), false));
            }
        }

        // One part of a resumable upload (Content-Range "bytes from-to/total", Session-Id). A part overlapping
        // another one with other bytes is refused (416); when every byte is in, the object is stored (200).
        private CloudResponse UploadPart(CloudRequest request)
        {
            var range = ContentRangePattern.Match(request.Headers["Content-Range"] ?? string.Empty);
            var sessionId = request.Headers["Session-Id"];
            if (!range.Success || string.IsNullOrEmpty(sessionId)) return CloudResponse.Error(400, "Content-Range and Session-Id are required");
            long from = long.Parse(range.Groups[1].Value), to = long.Parse(range.Groups[2].Value), total = long.Parse(range.Groups[3].Value);
            if (to < from || to >= total || request.Body.Length != to - from + 1) return CloudResponse.Error(400, "Content-Range does not match the body");
            if (!ChecksumMatches(request, Sha1(request.Body))) return CloudResponse.Error(400, "Checksums do not match");
            lock (_lock)
            {
                if (!_buckets.TryGetValue(request.Route["bucketKey"], out var bucket)) return NoBucket(request);
                var sessionKey = SessionKey(request, sessionId);
                if (!_sessions.TryGetValue(sessionKey, out var session)) _sessions[sessionKey] = session = new UploadSession { Total = total };
                if (session.Total != total) return CloudResponse.Error(400, "Total size differs from the session's");
                foreach (var part in session.Parts)
                {
                    var overlaps = part.Key <= to && part.Key + part.Value.Length - 1 >= from;
                    var same = part.Key == from && part.Value.SequenceEqual(request.Body);
                    if (overlaps && !same) return CloudResponse.Error(416, $"Range {from}-{to} overlaps a part already received");
                }

                session.Parts[from] = request.Body;
                if (Received(session) < total)
                {
                    var partial = new CloudResponse { Status = 202 };
                    partial.Headers["Range"] = RangeHeader(session);
                    return partial;
                }

                _sessions.Remove(sessionKey);
                var data = session.Parts.Values.SelectMany(x => x).ToArray();
                return CloudResponse.Json(200, Details(request, bucket, Store(bucket, request.Route["objectKey"], data, request), false));
            }
        }

        private CloudResponse SessionStatus(CloudRequest request)
        {
            lock (_lock)
            {
                if (!_sessions.TryGetValue(SessionKey(request, request.Route["sessionId"]), out var session)) return CloudResponse.Error(404, "No such upload session");
                var status = new CloudResponse { Status = 202 };
                status.Headers["Range"] = RangeHeader(session);
                return status;
            }
        }

        private CloudResponse ObjectDetails(CloudRequest request)
        {
            lock (_lock)
            {
                if (!_buckets.TryGetValue(request.Route["bucketKey"], out var bucket)) return NoBucket(request);
                var stored = FindObject(bucket.Key, request.Route["objectKey"]);
                return stored == null ? NoObject(request) : CloudResponse.Json(200, Details(request, bucket, stored, true));
            }
        }

        // The object's bytes; Range gives 206 with a part, If-None-Match (the SHA-1) or If-Modified-Since that still hold give 304.
        private CloudResponse Download(CloudRequest request)
        {
            lock (_lock)
            {
                if (!_buckets.ContainsKey(request.Route["bucketKey"])) return NoBucket(request);
                var stored = FindObject(request.Route["bucketKey"], request.Route["objectKey"]);
                if (stored == null) return NoObject(request);
                var etag = "\"" + stored.Sha1 + "\"";
                var ifNoneMatch = request.Headers["If-None-Match"];
                var ifModifiedSince = request.Headers["If-Modified-Since"];
                if ((ifNoneMatch != null && ifNoneMatch.Trim('"') == stored.Sha1) ||
                    (ifModifiedSince != null && DateTimeOffset.TryParse(ifModifiedSince, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var since) && stored.Modified <= since.AddSeconds(1)))
                {
                    return new CloudResponse { Status = 304, Headers = { ["ETag"] = etag } };
                }

                stored.Accessed = DateTimeOffset.UtcNow;
                var response = Bytes(stored, stored.Data);
                response.Headers["ETag"] = etag;
                var range = Regex.Match(request.Headers["Range"] ?? string.Empty, @"^bytes=(\d*)-(\d*)$");
                if (range.Success && (range.Groups[1].Length > 0 || range.Groups[2].Length > 0))
                {
                    var length = stored.Data.LongLength;
                    long from = range.Groups[1].Length > 0 ? long.Parse(range.Groups[1].Value) : Math.Max(0, length - long.Parse(range.Groups[2].Value));
                    long to = range.Groups[1].Length > 0 && range.Groups[2].Length > 0 ? Math.Min(long.Parse(range.Groups[2].Value), length - 1) : length - 1;
                    if (from >= length || to < from) return CloudResponse.Error(416, "Range not satisfiable");
                    response.Status = 206;
                    response.Body = stored.Data.Skip((int)from).Take((int)(to - from + 1)).ToArray();
                    response.Headers["Content-Range"] = $"bytes {from}-{to}/{length}";
                }

                return response;
            }
        }

        private CloudResponse DeleteObject(CloudRequest request)
        {
            lock (_lock)
            {
                if (!_buckets.TryGetValue(request.Route["bucketKey"], out var bucket)) return NoBucket(request);
                return bucket.Objects.Remove(request.Route["objectKey"]) ? new CloudResponse() : NoObject(request);
            }
        }

        private CloudResponse Copy(CloudRequest request)
        {
            lock (_lock)
            {
                if (!_buckets.TryGetValue(request.Route["bucketKey"], out var bucket)) return NoBucket(request);
                var source = FindObject(bucket.Key, request.Route["objectKey"]);
                if (source == null) return NoObject(request);
                var copy = Store(bucket, request.Route["newObjectKey"], source.Data.ToArray(), request);
                copy.ContentType = source.ContentType;
                copy.ContentDisposition = source.ContentDisposition;
                return CloudResponse.Json(200, Details(request, bucket, copy, false));
            }
        }

        // A URL anyone may read the object from until it expires (once only when single use).
        private CloudResponse CreateSigned(CloudRequest request)
        {
            var body = request.Json<JObject>() ?? new JObject();
            lock (_lock)
            {
                if (!_buckets.ContainsKey(request.Route["bucketKey"])) return NoBucket(request);
                if (FindObject(request.Route["bucketKey"], request.Route["objectKey"]) == null) return NoObject(request);
                var minutes = (int?)body["minutesExpiration"] ?? 0;
                var signed = new SignedResource
                {
                    BucketKey = request.Route["bucketKey"],
                    ObjectKey = request.Route["objectKey"],
                    SingleUse = (bool?)body["singleUse"] ?? false,
                    Expires = DateTimeOffset.UtcNow.AddMinutes(minutes > 0 ? minutes : 60),
                    ContentType = (string)body["contentType"],
                    ContentDisposition = (string)body["contentDisposition"],
                };
                var id = Guid.NewGuid().ToString("N");
                _signed[id] = signed;
                // allowedIpAddresses is only echoed in the answer: DownloadSigned serves the URL
                // to any caller. With the real service, the signed URL only works from the listed
                // addresses.
                return CloudResponse.Json(200, new
                {
                    signedUrl = new Uri(request.BaseAddress, "oss/v2/signedresources/" + id).ToString(),
                    expiration = signed.Expires.ToUnixTimeMilliseconds(),
                    singleUse = signed.SingleUse,
                    allowedIpAddresses = body["allowedIpAddresses"],
                });
            }
        }

        private CloudResponse DownloadSigned(CloudRequest request)
        {
            lock (_lock)
            {
                var id = request.Route["id"];
                if (!_signed.TryGetValue(id, out var signed) || signed.Expires < DateTimeOffset.UtcNow) return CloudResponse.Error(403, "Signed resource expired or unknown");
                var stored = FindObject(signed.BucketKey, signed.ObjectKey);
                if (stored == null) return CloudResponse.Error(404, "Object no longer exists");
                if (signed.SingleUse && request.Method == "GET") _signed.Remove(id);
                var response = Bytes(stored, stored.Data);
                if (signed.ContentType != null) response.Headers["Content-Type"] = signed.ContentType;
                if (signed.ContentDisposition != null) response.Headers["Content-Disposition"] = signed.ContentDisposition;
                return response;
            }
        }

        private static CloudResponse Page<T>(CloudRequest request, List<T> all, Func<T, string> key, Func<T, object> item, string path)
        {
            var limit = int.TryParse(request.Query["limit"], out var asked) ? Math.Max(1, Math.Min(asked, 100)) : 10;
            var startAt = request.Query["startAt"];
            var start = startAt == null ? 0 : all.FindIndex(x => string.CompareOrdinal(key(x), startAt) >= 0);
            if (start < 0) start = all.Count;
            var page = all.Skip(start).Take(limit).ToList();
            string next = null;
            if (start + limit < all.Count)
            {
                var query = request.Query.AllKeys.Where(x => x != "startAt").Select(x => x + "=" + Uri.EscapeDataString(request.Query[x]))
                    .Concat(new[] { "startAt=" + Uri.EscapeDataString(key(all[start + limit])) });
                next = new Uri(request.BaseAddress, path.TrimStart('/') + "?" + string.Join("&", query)).ToString();
            }

            return CloudResponse.Json(200, new { items = page.Select(item).ToList(), next });
        }

        private StoredObject Store(Bucket bucket, string objectKey, byte[] data, CloudRequest request)
        {
            var now = DateTimeOffset.UtcNow;
            if (!bucket.Objects.TryGetValue(objectKey, out var stored)) bucket.Objects[objectKey] = stored = new StoredObject { Key = objectKey, Created = now };
            stored.Data = data;
            stored.Sha1 = Sha1(data);
            stored.Modified = stored.Accessed = now;
            stored.ContentType = request.Headers["Content-Type"] ?? "application/octet-stream";
            stored.ContentDisposition = request.Headers["Content-Disposition"];
            return stored;
        }

        private StoredObject FindObject(string bucketKey, string objectKey) =>
            _buckets.TryGetValue(bucketKey, out var bucket) && bucket.Objects.TryGetValue(objectKey, out var stored) ? stored : null;

        private static object Details(Bucket bucket) => new
        {
            bucketKey = bucket.Key,
            bucketOwner = bucket.Owner,
            createdDate = bucket.Created.ToUnixTimeMilliseconds(),
            permissions = Permissions(bucket),
            policyKey = bucket.Policy,
        };

        private static object Permissions(Bucket bucket) => bucket.Permissions.Select(x => new { authId = x.Key, access = x.Value }).ToList();

        // The dates are given only by the details route, each when asked for in "with".
        private static object Details(CloudRequest request, Bucket bucket, StoredObject stored, bool withDates)
        {
            var with = (request.Query["with"] ?? string.Empty).Split(',');
            return new
            {
                bucketKey = bucket.Key,
                objectId = $"urn:adsk.objects:os.object:{bucket.Key}/{stored.Key}",
                objectKey = stored.Key,
                sha1 = stored.Sha1,
                size = stored.Data.LongLength,
                contentType = stored.ContentType,
                location = new Uri(request.BaseAddress, $"oss/v2/buckets/{Uri.EscapeDataString(bucket.Key)}/objects/{Uri.EscapeDataString(stored.Key)}").ToString(),
                createdDate = withDates && with.Contains("createdDate") ? stored.Created.ToUnixTimeMilliseconds() : (long?)null,
                lastAccessedDate = withDates && with.Contains("lastAccessedDate") ? stored.Accessed.ToUnixTimeMilliseconds() : (long?)null,
                lastModifiedDate = withDates && with.Contains("lastModifiedDate") ? stored.Modified.ToUnixTimeMilliseconds() : (long?)null,
            };
        }

        private static CloudResponse Bytes(StoredObject stored, byte[] data)
        {
            var response = new CloudResponse { Body = data };
            response.Headers["Content-Type"] = stored.ContentType;
            if (stored.ContentDisposition != null) response.Headers["Content-Disposition"] = stored.ContentDisposition;
            response.Headers["Last-Modified"] = stored.Modified.ToString("r");
            return response;
        }

        private static bool ChecksumMatches(CloudRequest request, string sha1)
        {
            var sent = request.Headers["x-ads-content-sha1"];
            return string.IsNullOrEmpty(sent) || string.Equals(sent, sha1, StringComparison.OrdinalIgnoreCase);
        }

        private static long Received(UploadSession session) =>
            session.Parts.Aggregate((End: -1L, Count: 0L), (acc, part) =>
            {
                var end = part.Key + part.Value.LongLength - 1;
                var start = Math.Max(part.Key, acc.End + 1);
                return end >= start ? (end, acc.Count + end - start + 1) : acc;
            }).Count;

        private static string RangeHeader(UploadSession session) =>
            "bytes=" + string.Join(",", session.Parts.Select(x => $"{x.Key}-{x.Key + x.Value.LongLength - 1}"));

        private static string SessionKey(CloudRequest request, string sessionId) =>
            request.Route["bucketKey"] + "/" + request.Route["objectKey"] + "#" + sessionId;


        internal static string Sha1(byte[] data)
        {
            using (var sha1 = SHA1.Create())
            {
                return string.Concat(sha1.ComputeHash(data).Select(x => x.ToString("x2")));
            }
        }

        private static CloudResponse NoBucket(CloudRequest request) => CloudResponse.Error(404, "Bucket not found: " + request.Route["bucketKey"]);

        private static CloudResponse NoObject(CloudRequest request) => CloudResponse.Error(404, "Object not found: " + request.Route["objectKey"]);

        private sealed class Bucket
        {
            public string Key;
            public string Policy;
            public string Region;
            public string Owner;
            public DateTimeOffset Created;
            public readonly Dictionary<string, string> Permissions = new Dictionary<string, string>();
            public readonly Dictionary<string, StoredObject> Objects = new Dictionary<string, StoredObject>();
        }

        private sealed class StoredObject
        {
            public string Key;
            public byte[] Data;
            public string Sha1;
            public string ContentType;
            public string ContentDisposition;
            public DateTimeOffset Created, Modified, Accessed;
        }

        private sealed class UploadSession
        {
            public long Total;
            public readonly SortedList<long, byte[]> Parts = new SortedList<long, byte[]>();
        }

        private sealed class SignedResource
        {
            public string BucketKey, ObjectKey, ContentType, ContentDisposition;
            public bool SingleUse;
            public DateTimeOffset Expires;
        }
    }
}
