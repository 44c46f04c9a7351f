/*
 * Request listing notification job ids. Each new instance gets a fresh Guid string as its Id, and
 * the required id list starts null until set.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Autodesk.Plant.Common.Entities
{
    public class PlantNotificationListRequest
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        [JsonProperty(PropertyName = "notification-job-ids", Required = Required.Always)]
        public List<string> JobIds { get; set; }
    }
}
