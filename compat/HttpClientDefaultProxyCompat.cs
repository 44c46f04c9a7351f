// The .NET Core 3 HttpClient.DefaultProxy property, for code built on net48: the system proxy (WebRequest's), whose
// GetProxy gives null for an address it does not proxy (as on .NET Core; .NET Framework gives the address itself).
namespace System.Net.Http
{
    internal static class HttpClientDefaultProxyCompat
    {
        extension(HttpClient)
        {
            public static IWebProxy DefaultProxy
            {
                get => new SystemProxy(WebRequest.DefaultWebProxy);
                set => WebRequest.DefaultWebProxy = value;
            }
        }

        private sealed class SystemProxy : IWebProxy
        {
            private readonly IWebProxy m_proxy;

            public SystemProxy(IWebProxy proxy) { m_proxy = proxy; }

            public ICredentials Credentials { get => m_proxy?.Credentials; set { if (m_proxy != null) m_proxy.Credentials = value; } }

            public Uri GetProxy(Uri destination) => m_proxy == null || m_proxy.IsBypassed(destination) ? null : m_proxy.GetProxy(destination);

            public bool IsBypassed(Uri host) => m_proxy == null || m_proxy.IsBypassed(host);
        }
    }
}
