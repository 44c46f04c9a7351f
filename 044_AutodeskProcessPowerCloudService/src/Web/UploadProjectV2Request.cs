/*
 * Starts a project upload job by POSTing CreateData as JSON to the ProjectData endpoint. The
 * caller sets CreateData after creating the request through the internal constructor.
 * GetResponseAsync then checks the HTTP status, parses the reply as a ProjectServiceJob and wraps
 * it in an UploadProjectV2Response.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.IO.Compression;
using Exception = System.Exception;
using Autodesk.ProcessPower.P360.Data;
using Newtonsoft.Json;
using Autodesk.WebServicesMgd;
using Newtonsoft.Json.Linq;


namespace Autodesk.ProcessPower.CloudService.Web
{
    public class UploadProjectV2Request : P360Request
    {
        private static string uploadapi = "ProjectData";

        internal UploadProjectV2Request()
        {
        }

        private CreateProjectMetadataV2 m_createdata;
        public CreateProjectMetadataV2 CreateData
        {
            get { return m_createdata; }
            set { m_createdata = value; }
        }
        
        public override async Task<P360Response> GetResponseAsync(string region, CancellationToken ct = default)
        {
            UploadProjectV2Response response = null;
            string uri = MakeRequestUri(uploadapi, null);
            // Uses CreateSignedClient rather than the Retry variant that the GET requests here
            // use, signed for POST on the same URI that is posted to below.
            using (var client = AdWebServices.CreateSignedClient(region, Autodesk.WebServicesMgd.HttpMethod.Post, uri))
            {
                // CreateData is used to create the JSON Request Body.
                var reqBody = JsonConvert.SerializeObject(m_createdata);
                // If CreateData was never set, SerializeObject yields the literal "null", and that
                // becomes the body. The content goes out as UTF-8 with an application/json type.
                var data = new StringContent(reqBody, Encoding.UTF8, "application/json");
                var r = await client.PostAsync(uri, data, ct).ConfigureAwait(false);
                EnsureSuccess(r);
                var json = await r.Content.ReadAsStringAsync();
                var job = GetObjectFromString<ProjectServiceJob>(json);
                response = new UploadProjectV2Response() { Job = job };
            }
            return response;
        }

    }

    public class UploadProjectV2Response : P360Response
    {
        internal UploadProjectV2Response()
        { }

        /// <summary>
        /// This holds the job the service returned for the upload.
        /// </summary>
        public ProjectServiceJob Job { get; internal set; }
    }
}
