/*
 * Mutable settings with defaults; callers may override any property after construction.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Net.NetworkInformation;

namespace AcDasLocalLauncherLib
{
    public class DasLocalConfiguration
    {
        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(10);
        public TimeSpan JobTimeout { get; set; } = TimeSpan.FromMinutes(10);
        /// <summary>
        /// Integer division: 2 processors give 0, which Math.Max lifts to 1; 16 processors give 4.
        /// </summary>
        public int MaxParallelism { get; set; } = Math.Max(1, Environment.ProcessorCount / 4);
        public int PreferredPort { get; set; } = 3000;
    }
}
