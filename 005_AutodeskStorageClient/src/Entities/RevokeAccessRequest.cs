/*
 * Body for revoking access. BucketKey is kept out of the JSON, and a null Revoke makes
 * serialization throw.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities
{
    public class RevokeAccessRequest
    {
        [JsonIgnore] public string BucketKey { get; set; }

        [JsonProperty("revoke", Required = Required.Always)]
        public IEnumerable<RevokeAuthId> Revoke { get; set; }
    }
}
