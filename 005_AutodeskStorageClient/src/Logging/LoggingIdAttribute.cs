using Autodesk.Extensions;

namespace Autodesk.Storage.Client.Logging
{
    /// <summary>An attribute to assign a portion of the ID to an event identifier based on a stable serial number starting point.</summary>
    public class LoggingIdAttribute : EventIdAttribute
    {
        /// <summary>Constructs a new <see cref="LoggingIdAttribute"/> instance.</summary>
        /// <param name="name">The name of the event.</param>
        public LoggingIdAttribute(string name) : base(LoggingIdAttribute.StorageId, name)
        {
        }
        /// <summary>The base of a log ID describing the event ID/name as telemetry will have this as the first 5-6 digets of the ID and it will always fit within an Integer.</summary>
        /// <remarks>The value of 7 is larger than some other values to indicate that the logging is for related to a later version of the Storage Client, specifically the upload expansion.</remarks>
        public static readonly int StorageId = 723462452;
    }
}
