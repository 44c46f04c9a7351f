// Stands in for the smaller services the plant misc client calls: the account listing (/bim360/admin/v1/accounts,
// paged) and GDPR callbacks (/gdpr/v1/callback/{id}), kept with the server's state. Both need an access token (401 without one).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CloudServer
{
    public sealed class MiscService
    {
        private const int DefaultLimit = 10;
        private readonly List<(string UserId, string Region, string AccountId)> _accounts = new List<(string, string, string)>();
        private readonly List<KeyValuePair<string, string>> _callbacks = new List<KeyValuePair<string, string>>();

        public MiscService(CloudServer server)
        {
            server.MapWithToken("GET", "/bim360/admin/v1/accounts", ListAccounts);
            server.MapWithToken("POST", "/gdpr/v1/callback/{id}", Callback);
            server.Keep("misc", this, _accounts, _callbacks);
        }

        // The callbacks received: the id in the path and the JSON sent.
        public IReadOnlyList<KeyValuePair<string, string>> Callbacks
        {
            get { lock (_callbacks) return _callbacks.ToList(); }
        }

        // An account the user holds in a region (the service's own data; nothing sends it).
        public void AddAccount(string userId, string region, string accountId)
        {
            lock (_accounts) _accounts.Add((userId, region, accountId));
        }

        // The accounts of the user (header User-Id) in the region (header Region), "limit" per page from "offset".
        private CloudResponse ListAccounts(CloudRequest request)
        {
            var userId = request.Headers["User-Id"];
            if (string.IsNullOrEmpty(userId)) return CloudResponse.Error(400, "User-Id is required");
            var region = request.Headers["Region"] ?? "US";
            var offset = int.TryParse(request.Query["offset"], out var from) ? Math.Max(0, from) : 0;
            var limit = int.TryParse(request.Query["limit"], out var asked) ? Math.Max(1, Math.Min(asked, 100)) : DefaultLimit;
            List<string> all;
            lock (_accounts) all = _accounts.Where(x => x.UserId == userId && string.Equals(x.Region, region, StringComparison.OrdinalIgnoreCase)).Select(x => x.AccountId).ToList();
            string Page(int start) => new Uri(request.BaseAddress, $"bim360/admin/v1/accounts?offset={start}&limit={limit}").ToString();
            return CloudResponse.Json(200, new
            {
                pagination = new
                {
                    limit,
                    offset,
                    totalResults = all.Count,
                    nextUrl = offset + limit < all.Count ? Page(offset + limit) : string.Empty,
                    previousUrl = offset > 0 ? Page(Math.Max(0, offset - limit)) : string.Empty,
                },
                results = all.Skip(offset).Take(limit).Select(id => new { id }).ToList(),
            });
        }

        private CloudResponse Callback(CloudRequest request)
        {
            lock (_callbacks) _callbacks.Add(new KeyValuePair<string, string>(request.Route["id"], Encoding.UTF8.GetString(request.Body)));
            return new CloudResponse { Status = 204 };
        }
    }
}
