/*
 * A batch request to process several IsoFileRef entries under one generated RequestId. It also
 * carries notification settings, an advanced-file URN and an optional shared IsoConfig.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities.Iso
{
    public class IsoProcessPcfRequest
    {
        public string RequestId { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// PcfFileRefs has no initializer and is Required.Always, so it must be assigned before
        /// serializing or Newtonsoft throws.
        /// </summary>
        [JsonProperty("iso-pcf-file-urns", Required = Required.Always)]
        public IEnumerable<IsoFileRef> PcfFileRefs { get; set; }

        [JsonProperty("iso-notification-connection-id", Required = Required.Always)]
        public string NotificationConnectionId { get; set; } = string.Empty;

        [JsonProperty("iso-send-notifications", Required = Required.Always)]
        public bool SendNotifications { get; set; }

        [JsonProperty("iso-advanced-file-urn", Required = Required.Always)]
        public string AdvancedFileUrn { get; set; } = string.Empty;

        [JsonProperty("iso-config", Required = Required.Default)]
        public IsoConfig Config { get; set; }
    }
}
