/*
 * Wraps one required StorageAllocation, which starts null and must be set before serializing. Id
 * defaults to a new GUID.
 */
using System;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities.Iso
{
    public class IsoStorageResponse
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        [JsonProperty("iso-storage-allocation", Required = Required.Always)]
        public IsoStorageAllocation StorageAllocation { get; set; }
    }
}
