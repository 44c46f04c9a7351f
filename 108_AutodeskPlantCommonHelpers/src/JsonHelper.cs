using Newtonsoft.Json;

namespace Autodesk.Plant.Common.JsonHelpers
{
    /// <summary>
    /// Lenient JSON reading for service answers: a member that does not fit is skipped and left at its
    /// default, so one odd value never fails the whole answer.
    /// </summary>
    public static class JsonHelper
    {
        public static readonly JsonSerializerSettings LenientSettings = new JsonSerializerSettings
        {
            Error = (o, arg) => arg.ErrorContext.Handled = true
        };

        public static readonly JsonSerializer LenientSerializer = JsonSerializer.Create(LenientSettings);

        public static T GetObjectFromString<T>(string json) => JsonConvert.DeserializeObject<T>(json, LenientSettings);
    }
}
