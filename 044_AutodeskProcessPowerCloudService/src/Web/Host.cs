/*
 * Host assembles a URL from optional parts, and ApiRoot pairs a Host with an API version number.
 */
using System;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class Host
    {
        public string scheme;
        public string host;
        public string path;
        public int port;

        public string Url
        {
            get
            {
                string url = string.Empty;
                if (!string.IsNullOrEmpty(scheme)) url += string.Format("{0}://", scheme);
                if (!string.IsNullOrEmpty(host)) url += string.Format("{0}", host);
                if (port != 0) url += string.Format(":{0}", port);
                if (!string.IsNullOrEmpty(path)) url += string.Format("/{0}", path);
                url = url.TrimEnd('/');
                return url;
            }
        }
    }

    public class ApiRoot
    {
        public Host host;
        public int Version;
    }
}
