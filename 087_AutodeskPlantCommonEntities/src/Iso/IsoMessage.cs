/*
 * A job message that round-trips through compact JSON: ToString serializes the whole object and
 * FromString parses it back. Keys match the C# property names, since no JsonProperty attributes
 * are used. The constructor starts most strings empty, Status at None and Drawings as an empty
 * list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities.Iso
{
    public class IsoMessage
    {
        /// <summary>
        /// One entry in Drawings. FileLength is a long, so file sizes beyond the int range fit.
        /// </summary>
        public class DrawingInfo
        {
            public string? ObjectKey { get; set; }
            public string? FileName { get; set; }
            public string? FileTimestampGuid { get; set; }
            public long FileLength { get; set; }
        }

        public string RequestId { get; set; }
        public string JobId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string ProjectId { get; set; }
        public string LineNumber { get; set; }
        public string IsoStyle { get; set; }
        public string Bucket { get; set; }
        public string Namespace { get; set; }
        public bool Overwrite { get; set; }
        public IsoStatus Status { get; set; }
        public List<DrawingInfo> Drawings { get; set; }
        public string OutputFolderUrn { get; set; }
        public IsoCreationMode IsoCreationMode { get; set; }

        public IsoMessage()
        {
            RequestId = string.Empty;
            JobId = string.Empty;
            UserId = string.Empty;
            UserName = string.Empty;    
            ProjectId = string.Empty;
            LineNumber = string.Empty;
            IsoStyle = string.Empty;
            Overwrite = false;
            Status = IsoStatus.None;
            Drawings = new List<DrawingInfo>();
            OutputFolderUrn = string.Empty;
        }

        /// <summary>
        /// Status and IsoCreationMode have no string converter here, so they appear as numbers in
        /// this JSON.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        /// <summary>
        /// Returns null when msg is the JSON literal null. Malformed JSON makes Newtonsoft throw
        /// rather than return null.
        /// </summary>
        public static IsoMessage? FromString(string msg)
        {
            return JsonConvert.DeserializeObject<IsoMessage>(msg);
        }
    }
}
