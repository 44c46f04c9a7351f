/*
 * Holds Value, Increment and a 64-bit Timestamp, mapped to JSON by property name.
 */
using System;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class AutogenValueResponse
    {
        public Int32 Value { get; set; }

        public Int32 Increment { get; set; }

        public Int64 Timestamp { get; set; }
    }
}
