// Stands in for the desktop analytics SDK's API: a session per Initialize (opted in only), the events
// tracked in it kept in memory; nothing leaves the machine.
using System;
using System.Collections.Generic;
using Autodesk.ADPDesktopSDK.Facets;

namespace Autodesk.ADPDesktopSDK
{
    public static class ADPDesktopSDKAPI
    {
        public const int Success = 0;
        public const int NotOptedIn = 1;
        public const int UnknownSession = 2;

        private static readonly object s_lock = new object();
        private static readonly Dictionary<string, Product> s_sessions = new Dictionary<string, Product>();
        private static readonly List<KeyValuePair<string, Core>> s_events = new List<KeyValuePair<string, Core>>();
        private static bool s_optedIn;

        public static void SetOptedIn(bool optedIn)
        {
            s_optedIn = optedIn;
        }

        /// <summary>
        /// Opens a session for the product; refused (no session) when the user has not opted in.
        /// </summary>
        public static int Initialize(Product product, out string sessionId)
        {
            sessionId = null;
            if (!s_optedIn)
                return NotOptedIn;
            if (product == null)
                throw new ArgumentNullException(nameof(product));
            sessionId = Guid.NewGuid().ToString();
            lock (s_lock)
                s_sessions[sessionId] = product;
            return Success;
        }

        public static int UnInitialize(string sessionId)
        {
            lock (s_lock)
                return sessionId != null && s_sessions.Remove(sessionId) ? Success : UnknownSession;
        }

        /// <summary>
        /// Records the event in the open session.
        /// </summary>
        public static int TrackEvent(string sessionId, Core core, object options)
        {
            lock (s_lock)
            {
                if (sessionId == null || !s_sessions.ContainsKey(sessionId))
                    return UnknownSession;
                s_events.Add(new KeyValuePair<string, Core>(sessionId, core));
                return Success;
            }
        }

        /// <summary>
        /// The events tracked so far, with their sessions.
        /// </summary>
        public static IList<KeyValuePair<string, Core>> TrackedEvents
        {
            get
            {
                lock (s_lock)
                    return s_events.ToArray();
            }
        }
    }
}
