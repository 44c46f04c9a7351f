/*
 * Sends a web request using the default Windows credentials, including for a proxy. A proxy
 * authentication failure (407) is turned into a return code. Every other request failure is
 * rethrown to the caller.
 */
using System;
using System.Net;
using PerfMonAgent.Utility;

namespace PerfMonAgent.Utility
{
    class WebMinion
    {
        public ReturnCode GetResponse(Uri uri, out WebResponse response)
        {
            // Adds TLS 1.2 to the protocols allowed for the whole process and keeps the ones
            // already allowed.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            response = null;
            WebRequest request = WebRequest.Create(uri);
            request.UseDefaultCredentials = true;
            if (request.Proxy != null) {
                request.Proxy.Credentials = CredentialCache.DefaultCredentials;
            }
            try
            {
                response = request.GetResponse();
            }
            catch (WebException e)
            {
                // Only a protocol error with status 407 becomes a return code; anything else,
                // including other HTTP errors, is thrown again.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)e.Response;
                    if (httpResponse?.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                    {
                        return ReturnCode.kProxyAuthenticationRequired;
                    }
                }

                throw e;
            }
            return ReturnCode.kOk;
        }
    }
}
