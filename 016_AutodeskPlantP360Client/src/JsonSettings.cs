using Newtonsoft.Json;

namespace Autodesk.Plant.P360.Common.Serialization
{
    /// <summary>
    /// The settings the plant services' job results are read with (044 reads them through Default): members the
    /// answer lacks or adds are ignored.
    /// </summary>
    public class JsonSettings
    {
        public static JsonSettings Default { get; } = new JsonSettings();

        public JsonSerializerSettings JsonSerializerSettings { get; } = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore
        };
    }
}
