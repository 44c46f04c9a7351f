/*
 * One auth id to revoke; serializing fails if AuthId is null.
 */
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities
{
    public class RevokeAuthId
    {
        [JsonProperty("authId", Required = Required.Always)]
        public string AuthId { get; set; }
    }
}
