/*
 * Sends the check-in metadata in SyncInfo as JSON to the fixed CheckInProject endpoint. It reads a
 * CheckInResultV2 back and copies that result's item info, conflict info and id into a
 * CheckInProjectV2Response. SyncInfo must be set before GetResponseAsync runs.
 */
using Autodesk.ProcessPower.P360.Data;
using Autodesk.WebServicesMgd;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.CloudService.Web
{
    /// <summary>
    /// Version of CheckInProjectRequest that uses SyncMetadataV2.
    /// </summary>
    public class CheckInProjectV2Request : P360Request
    {
        //This apiname should not be changed.
        static string uploadapi = "CheckInProject";
        /// <summary>
        /// Backing field for SyncInfo; the constructor leaves it null.
        /// </summary>
        private SyncMetadataV2 m_syncdata;
        internal CheckInProjectV2Request()
        {
           
        }

        public SyncMetadataV2 SyncInfo 
        { get { return m_syncdata; } set { m_syncdata = value; } }

        public async override Task<P360Response> GetResponseAsync(string region, CancellationToken ct = default( CancellationToken ))
        {
            CheckInProjectV2Response response = null;

            // The path holds no id segment, so everything about the project travels in the
            // serialized SyncInfo body.
            string urlString = MakeRequestUri(uploadapi);
            using (var client = AdWebServices.CreateSignedClientRetry(region, WebServicesMgd.HttpMethod.Post, urlString)) 
            {
                var valuesstring = Newtonsoft.Json.JsonConvert.SerializeObject(SyncInfo);
                var content = new StringContent(valuesstring, Encoding.UTF8, "application/json");
                var resp =  await client.PostAsync(urlString, content, ct).ConfigureAwait(false);
                EnsureSuccess(resp);
                string strupresp = await resp.Content.ReadAsStringAsync();
                CheckInResultV2 checkInResult = GetObjectFromString<CheckInResultV2>(strupresp);
                // If the reply deserializes to null, or its Result is null, the property reads
                // here throw NullReferenceException.
                response = new CheckInProjectV2Response { ProjectItemsInfo = checkInResult.Result.ItemsInfo, ConflictsInfo = checkInResult.Result.ConflictsInfo, Id = checkInResult.Id };
            }

            
            return response;
            
        }
    }
}
