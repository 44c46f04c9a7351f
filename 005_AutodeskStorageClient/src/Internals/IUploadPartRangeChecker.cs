/*
 * Tells whether a part's content range is already covered by the ranges a session has reported.
 */
using System.Net.Http.Headers;

namespace Autodesk.Storage.Client.Internals
{
    public interface IUploadPartRangeChecker
    {
        bool IsAlreadyUploaded(ContentRangeHeaderValue potentialPart, RangeHeaderValue existingParts);
    }
}
