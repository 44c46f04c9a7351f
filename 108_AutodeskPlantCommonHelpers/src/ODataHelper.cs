using System.Collections.Generic;
using Autodesk.Plant.Common.JsonHelpers;
using Newtonsoft.Json.Linq;

namespace Autodesk.Plant.Common.OdataHelpers
{
    /// <summary>
    /// OData answers: a collection comes as {"value": [...], "@odata.nextLink": "..."}, the link present
    /// while more pages follow.
    /// </summary>
    public static class ODataHelper
    {
        /// <summary>
        /// Reads one page of a collection. A missing next link gives null, which ends paging; an
        /// explicit null list gives an empty list; a body without "value" throws.
        /// </summary>
        public static List<T> GetODataListFromString<T>(string json, out string nextLink)
        {
            var page = JObject.Parse(json);
            nextLink = (string)page["@odata.nextLink"];
            var value = page["value"] ?? throw new KeyNotFoundException("The OData answer has no \"value\" collection");
            return value.ToObject<List<T>>(JsonHelper.LenientSerializer) ?? new List<T>();
        }

        /// <summary>
        /// Appends OData query options ("?$filter=..." or "$filter=...") to a relative URL; null or
        /// empty options leave it as it is.
        /// </summary>
        public static string WithQueryOptions(string relativeUrl, string oDataQueryOptions)
        {
            if (string.IsNullOrEmpty(oDataQueryOptions))
                return relativeUrl;
            var options = oDataQueryOptions.TrimStart('?', '&');
            return relativeUrl + (relativeUrl.Contains("?") ? "&" : "?") + options;
        }
    }
}
