namespace Autodesk.Plant.Common.Entities.Iso
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Health report of a service instance; every key is required, so a partial report fails
    /// deserialization.
    /// </summary>
    public class IsoHealthStatus
    {
        /// <summary>
        /// Build version of the server
        /// </summary>
        [JsonProperty("build-version", Required = Required.Always)]
        public string build { get; set; }

        /// <summary>
        /// Build date of the server
        /// </summary>
        [JsonProperty("build-date", Required = Required.Always)]
        public string date { get; set; }

        /// <summary>
        /// API Server up time
        /// </summary>
        [JsonProperty("server-up", Required = Required.Always)]
        public string UpTime { get; set; }

        /// <summary>
        /// Service name
        /// </summary>
        [JsonProperty("name", Required = Required.Always)]
        public string name { get; set; }

        /// <summary>
        /// Service status
        /// </summary>
        [JsonProperty("status", Required = Required.Always)]
        public string status { get; set; }

        /// <summary>
        /// Service Instance Id
        /// </summary>
        [JsonProperty("service-id", Required = Required.Always)]
        public string serviceId { get; set; }

        /// <summary>
        /// Current no of jobs available on service instance
        /// </summary>
        [JsonProperty("active-jobs", Required = Required.Always)]
        public int activeJob { get; set; }

        /// <summary>
        /// Memory Usage
        /// </summary>
        [JsonProperty("memory-usage", Required = Required.Always)]
        public string memoryUsage { get; set; }

        /// <summary>
        /// Environment
        /// </summary>
        [JsonProperty("environment", Required = Required.Always)]
        public string environment { get; set; }

        /// <summary>
        /// Active users
        /// </summary>
        [JsonProperty("activeUsers", Required = Required.Always)]
        public string ActiveUsers { get; set; }
    }
}
