/*
 * Scrubs personal data from request headers in place, with one overload for a JObject and one for
 * a string dictionary that apply the same rules. Headers in the fixed list are removed outright.
 * The x-user-id value has its middle characters starred by MaskMiddlePart. A Content-Disposition
 * value containing a path under Users gets a masked segment inserted after Users/.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Autodesk.Plant.Common.Utils; 
/// <summary>
/// MaskInfo utility
/// </summary>
public static class MaskInfo
{
    /// <summary>
    /// Headers dropped entirely. JObject.Remove matches names exactly, so a differently cased
    /// header stays. In the dictionary overload, case handling follows the dictionary's own
    /// comparer.
    /// </summary>
    private static readonly List<string> headerPersonalInfoKeys = new()
    {
        "x-ads-developer-email",
        "x-ads-gateway-secret",
        "Authorization",
        "x-ads-token-data-b64",
        "x-ads-token-data",
        "Cookie",
        "X-Forwarded-For",
        "X-Forwarded-Port",
        "X-Forwarded-Proto",
        "ChannelName",
    };

    private static readonly string contentDispositionkey = "Content-Disposition";
    private static readonly string users = "Users";
    private static readonly string userId = "x-user-id";
    private static readonly string obscured = "******";

    /// <summary>
    /// Mask any personal info from request headers.
    /// </summary>
    /// <param name="requestHeaders">The request headers</param>
    public static void MaskPersonalInfo(JObject requestHeaders)
    {
        #region mask headers info
        headerPersonalInfoKeys.ForEach(x =>
        {
            requestHeaders.Remove(x);
        });
        #endregion

        #region update the specific field with partial mask info
        foreach (var prop in requestHeaders.Properties())
        {
            // The user id header is matched ignoring case, while Content-Disposition below must
            // match case exactly.
            if (userId.Equals(prop.Name, StringComparison.OrdinalIgnoreCase))
            {
                var userIdentity = prop.Values().FirstOrDefault().ToString();
                prop.Values().FirstOrDefault().Replace(
                        MaskMiddlePart(userIdentity, 4)
                    );
            }
            else if (contentDispositionkey.Equals(prop.Name))
            {
                string fileStoragePath = prop.Values().FirstOrDefault().ToString();
                // IndexOf with a string argument compares culturally and case-sensitively.
                // userIndex must be above zero, so a value starting with Users is left alone, and
                // a '/' must follow Users somewhere, which also keeps the IndexOf below from
                // returning -1.
                int userIndex = fileStoragePath.IndexOf(users);
                if (userIndex > 0 && fileStoragePath.IndexOf("/", userIndex) >= 0)
                {
                    var pathRoot = fileStoragePath.Substring(0, userIndex);
                    var restPath = fileStoragePath.Substring(userIndex);
                    var restInSlash = restPath.Substring(restPath.IndexOf("/"));
                    var newPath = $"{pathRoot}{users}/{obscured}{restInSlash}";
                    prop.Values().FirstOrDefault().Replace(newPath);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Mask any personal info from request headers.
    /// </summary>
    /// <param name="requestHeaders">The request headers</param>
    public static void MaskPersonalInfo(IDictionary<string, string> requestHeaders)
    {
        #region mask headers info
        headerPersonalInfoKeys.ForEach(x =>
        {
            requestHeaders.Remove(x);
        });
        #endregion

        // Matching entries are copied into a list first, because assigning requestHeaders[key]
        // while enumerating the dictionary would throw InvalidOperationException.
        var specialFields = requestHeaders.Where(x =>
             userId.Equals(x.Key, StringComparison.OrdinalIgnoreCase) ||
             contentDispositionkey.Equals(x.Key)
        ).ToList();

        #region update the specific field with partial mask info
        specialFields.ForEach(x =>
        {
            if (userId.Equals(x.Key, StringComparison.OrdinalIgnoreCase))
            {
                requestHeaders[x.Key] = MaskMiddlePart(x.Value, 4);
            }
            else if (contentDispositionkey.Equals(x.Key))
            {
                int userIndex = x.Value.IndexOf(users);
                if (userIndex > 0 && x.Value.IndexOf("/", userIndex) >= 0)
                {
                    var pathRoot = x.Value.Substring(0, userIndex);
                    var restPath = x.Value.Substring(userIndex);
                    var restInSlash = restPath.Substring(restPath.IndexOf("/"));
                    var newPath = $"{pathRoot}{users}/{obscured}{restInSlash}";
                    requestHeaders[x.Key] = newPath;
                }
            }
        });
        #endregion
    }

    /// <summary>
    /// Mask the middle part of input string
    /// </summary>
    public static string MaskMiddlePart(string input, int maskCount = 4)
    {
        if (string.IsNullOrEmpty(input))
            return input;

        // Centres the mask. For "abcdefgh" with maskCount 4, pos is 8/2 - 4/2 = 2, so "cdef"
        // becomes "ab****gh". With the default count, inputs of 5 characters or fewer give pos 0
        // or less and are replaced entirely by the six-star string.
        var pos = input.Length / 2 - maskCount / 2;
        if (pos <= 0)
            return obscured;

        var maskStr = new string('*', maskCount);
        // Replace swaps every occurrence of the middle substring, not only the one at pos.
        return input.Replace(input.Substring(pos, maskCount), maskStr);
    }
}
