/*
 * Pairs an Id with the drawing number read from iso-drawing-number into Nubmer.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities.Iso
{
    public class IsoDrawingResponse
    {
        public int Id { get; set; }

        [JsonProperty("iso-drawing-number")]
        public string Nubmer { get; set; } = string.Empty;
    }
}
