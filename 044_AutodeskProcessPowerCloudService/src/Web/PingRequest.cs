using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Autodesk.ProcessPower.CloudService.Web
{
    /// <summary>
    /// Ping request
    /// </summary>
    public class PingRequest : P360Request
    {
        /// <summary>
        /// Connectivity check
        /// </summary>
        /// <returns></returns>
        public int GetPingTimeInternal()
        {
            // Get API root
            string apiRoot = this.ApiRoot;

            // Create client
            using (HttpClient client = new HttpClient())
            {
                // Setup client
                client.BaseAddress = new Uri(apiRoot);
                // Two-second limit for each request. A timeout throws, and the catch turns it into
                // -1.
                client.Timeout = new TimeSpan(0, 0, 2);

                try
                {
                    // Ping
                    int pingTime = -1;
                    // Two requests are made and only the second one is timed. The first one
                    // absorbs connection setup cost. For example, timings of 400 ms then 60 ms
                    // return 60.
                    for (int i = 0; i < 2; i++)
                    {
                        int start = Environment.TickCount;
                        // This blocks on .Result, so calling it on a thread with a synchronization
                        // context can deadlock.
                        HttpResponseMessage responseMessage = client.GetAsync(apiRoot).Result;
                        int end = Environment.TickCount;
                        if (responseMessage.IsSuccessStatusCode == false)
                            return -1;

                        // TickCount has a resolution of roughly 10–16 ms, so small values are
                        // coarse.
                        pingTime = end - start;
                    }

                    // Done
                    return pingTime;
                }
                catch // Exception
                {
                    // Server is not listening
                    return -1;
                }
            }
        }

        /// <summary>
        /// Ping of the web site in ms, -1 in case of connectivity issue.
        /// </summary>
        /// <returns></returns>
        public static int GetPingTime()
        {
            // Uses ApiRoot from a fresh request. An invalid root makes the Uri constructor throw,
            // which happens before the try block.
            PingRequest request = new PingRequest();
            return request.GetPingTimeInternal();
        }
    }
}
