using System.Net;

namespace Autodesk.ProcessPower.CloudService.Web
{
    /// <summary>Helpers for the services' HTTP failures.</summary>
    public static class HttpService
    {
        /// <summary>True when the exception carries the server's HTTP answer, given in httpResponse.</summary>
        public static bool IsWebExceptionResponse(ref WebException exception, out HttpWebResponse httpResponse)
        {
            httpResponse = exception?.Response as HttpWebResponse;
            return httpResponse != null;
        }
    }
}
