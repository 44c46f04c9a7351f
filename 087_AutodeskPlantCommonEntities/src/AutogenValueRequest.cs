using System;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    /// <summary>
    /// The model for the schema of AutogenValueRequest
    /// </summary>
    public class AutogenValueRequest
    {
        /// <summary>
        /// PropertyName
        /// </summary>
        public String PropertyName { get; set; }

        /// <summary>
        /// DrawingGuid
        /// </summary>
        public string DrawingGuid { get; set; }

        /// <summary>
        /// CurrentValue
        /// </summary>
        public int CurrentValue { get; set; }
    }
}
