using System.Collections.Generic;
using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;

namespace Autodesk.ProcessPower
{
    /// <summary>
    /// Logs a usage way point (its attribute names and values) as a tracking event of the analytics session, which
    /// is open only while the user takes part in the usage program.
    /// </summary>
    public class PnPCIPLogger
    {
        private static readonly object s_lock = new object();
        private static string s_sessionId;

        private readonly Dictionary<string, object> m_waypointData;

        public PnPCIPLogger(Dictionary<string, object> waypointData)
        {
            m_waypointData = waypointData;
        }

        /// <summary>True once an analytics session is open (it opens on first ask, when the user takes part).</summary>
        public static bool IsADPOperational()
        {
            lock (s_lock)
            {
                if (s_sessionId == null)
                    ADPDesktopSDKAPI.Initialize(new Product { ProductLineName = "Plant" }, out s_sessionId);
                return s_sessionId != null;
            }
        }

        public void LogCIPData()
        {
            Core core = new Core { Type = Core.TypeEnum.Tracking };
            Component component = core.Facet<Component>();
            foreach (KeyValuePair<string, object> pair in m_waypointData)
                component.SetComponentAttribute(pair.Key, pair.Value?.ToString());
            ADPDesktopSDKAPI.TrackEvent(s_sessionId, core, null);
        }
    }
}
