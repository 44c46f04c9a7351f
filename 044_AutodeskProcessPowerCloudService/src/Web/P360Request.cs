/*
 * Abstract base for calls to the P360 service. It resolves the API and data roots from
 * ProjectsService once and caches them in static fields shared by every instance and subclass. It
 * builds request URIs by joining a root, an API path and a query string, and turns JSON bodies
 * into typed objects or OData pages. Subclasses override GetResponseAsync to send a request; the
 * base version throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Linq;
using System.Web;
using System.Threading.Tasks;
using System.Threading;
using Autodesk.Plant.Projects.Client;

using Polly;


namespace Autodesk.ProcessPower.CloudService.Web
{
    public abstract class P360Request : IDisposable
    {
        protected P360Request()
        {
        }

        #region Public Methods

        public virtual void Dispose()
        {
        }

        public virtual Task<P360Response> GetResponseAsync(string region, CancellationToken ct = default(CancellationToken)) { throw new NotSupportedException(); }

        #endregion // Public Methods




        #region Public Properties

        public virtual string ApiRoot
        {
            get
            {
                // Once set, the cached root is never read again, so a later change in
                // ProjectsService has no effect. A failed lookup falls back to the debug root, so
                // this getter does not return null.
                if (s_apiroot == null)
                {
                    s_apiroot = GetP360ApiRoot();
                    if (s_apiroot == null)
                    {
                        s_apiroot = debug_root;
                    }
                }
                return s_apiroot;
            }
        }

        public virtual string DataRoot
        {
            get
            {
                // Unlike ApiRoot there is no fallback, so a null result is not cached and the
                // service is asked again on the next access.
                if(s_dataroot == null)
                {
                    s_dataroot = GetP360DataApiRoot();
                }
                return s_dataroot;
            }
        }

        public virtual string GetP360ApiRoot()
        {
            // Any exception from the service is swallowed and reported as null, which ApiRoot then
            // replaces with the debug root.
            try
            {
                return ProjectsService.Instance.P360APIRoot;
            }
            catch { }
            return null;
        }

        public virtual string GetP360DataApiRoot()
        {
            try
            {
                return ProjectsService.Instance.P360DataAPIRoot;
            }
            catch { }
            return null;
        }

        public virtual int GetAPIVersion()
        {
            try
            {
                return ProjectsService.Instance.P360APIVersion;
            }
            catch { }
            // Version 1 is the default whenever the service lookup throws.
            return 1;
        }
        #endregion // Public Properties


        #region Implementation

        internal void EnsureSuccess(HttpResponseMessage message)
        {
            if (!message.IsSuccessStatusCode)
                throw new P360WebResponseException(message);
        }

        /// <summary>
        /// Entries with a null key are skipped and values are written with ToString in dictionary
        /// enumeration order, so {"top": 5, "skip": 10} gives "top=5&amp;skip=10". Null input gives
        /// an empty string, which the URI builders treat as no query.
        /// </summary>
        public virtual string BuildQuery(Dictionary<string, object> pars)
        {
            if (pars == null)
                return string.Empty;

            StringBuilder builder = new StringBuilder(256);
            foreach (KeyValuePair<string, object> kv in pars)
            {
                if (kv.Key == null)
                    continue;
                if (builder.Length > 0)
                    builder.Append("&");
                builder.Append(
                    string.Format("{0}={1}", kv.Key, kv.Value.ToString()));
            }
            return builder.ToString();
        }

        public virtual string MakeRequestUri(
            string api,
            Dictionary<string, object> pars = null)
        {
            string root = ApiRoot;
            // The slash check keeps exactly one separator: root "R" or "R/" with api "projects"
            // and pars {"top": 5} both give "R/projects?top=5".
            if (!root.EndsWith("/", StringComparison.Ordinal))
                root += "/";
            root += api;

            string query = BuildQuery(pars);
            if (!string.IsNullOrEmpty(query))
                root = string.Format("{0}?{1}", root, query);

            return root;
        }

        public virtual string MakeDataRequestUri(
            string api,
            Dictionary<string, object> pars = null)
        {
            // Same joining rules as MakeRequestUri, but against the data-API root.
            string root = DataRoot;
            if (!root.EndsWith("/", StringComparison.Ordinal))
                root += "/";
            root += api;

            string query = BuildQuery(pars);
            if (!string.IsNullOrEmpty(query))
                root = string.Format("{0}?{1}", root, query);

            return root;
        }



        public static T GetObjectFromResponse<T>(WebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    // Trailing whitespace is trimmed before parsing; the using blocks dispose the
                    // reader and the stream once the body has been read.
                    string result = reader.ReadToEnd().TrimEnd();
                    return GetObjectFromString<T>(result);
                }
            }
        }

        public static T GetObjectFromString<T>(string str)
        {
            // The shared settings mark every deserialization error as handled, so malformed
            // members are skipped instead of throwing.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(str, json_setting);
        }

        public static List<T> GetODataListFromString<T>(string str, out string nextPage)
        {
            Newtonsoft.Json.Linq.JObject obj = Newtonsoft.Json.JsonConvert.DeserializeObject(str)
                    as Newtonsoft.Json.Linq.JObject;

            // The URL of the next OData page, or null when the property is absent.
            nextPage = (string)obj["@odata.nextLink"];

            // Uses the serializer built from json_setting, so item errors are swallowed here too;
            // a null list becomes an empty one so callers can enumerate without a null check.
            List<T> data = obj["value"].ToObject<List<T>>(jsonSerializer);
            if (data == null)
                data = new List<T>();
            return data;
        }
#endregion // Implementation

#region Private Data Members
        static string debug_root = @"http://localhost:58773/";
        static string s_apiroot = null;
        static string s_dataroot = null;
        /// <summary>
        /// This error handler is shared by GetObjectFromString and the OData serializer;
        /// jsonSerializer must be declared after it because static field initializers run in
        /// textual order.
        /// </summary>
        static Newtonsoft.Json.JsonSerializerSettings json_setting = new Newtonsoft.Json.JsonSerializerSettings
        {
            Error = (object o, Newtonsoft.Json.Serialization.ErrorEventArgs arg) =>
            {
                arg.ErrorContext.Handled = true;
            }
        };
        static Newtonsoft.Json.JsonSerializer jsonSerializer = Newtonsoft.Json.JsonSerializer.Create(json_setting);
        #endregion // Private Data Members
    }
}
