/*
 * Sends one usage event to the ADP desktop SDK through a lazily created, process-wide singleton.
 * Callers must call Intialize first, which opts in, builds product facts from the executing
 * assembly and a registry root path, and stores the session id that the SDK returns. They then
 * fill an ADPWaypoint with attributes and call Reached, which routes to TrackEvent on the same
 * instance. UnInitialize ends the session and drops the singleton, so the next Instance access
 * gets a fresh, uninitialized manager.
 */
using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;
using Autodesk.ProcessPower.Common;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Autodesk.ProcessPower.Iso.Runtime
{
    public class ADPSDKManager
    {
        /// <summary>
        /// Created on first access to Instance and reset to null by UnInitialize.
        /// </summary>
        private static ADPSDKManager _instance = null;
        private static readonly object _padlock = new object();
        /// <summary>
        /// Set only when the SDK's Initialize returns 0; SessionId and TrackEvent both depend on
        /// it.
        /// </summary>
        private bool _initialized;
        private string _sessionId;

        public string SessionId
        {
            get
            {
                // Returns an empty string until initialization has succeeded.
                return _initialized ? _sessionId : "";
            }
        }

        private ADPSDKManager()
        {
        }

        public static ADPSDKManager Instance
        {
            get
            {
                // The lock keeps two threads from both seeing null and creating two managers.
                lock (_padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new ADPSDKManager();
                    }
                    return _instance;
                }
            }
        }
        //Initialize SDK
        public void Intialize()
        {
            Autodesk.ADPDesktopSDK.Facets.Product product = GetProductInfo();
            // Opting in comes before Initialize, so the session starts already opted in.
            Autodesk.ADPDesktopSDK.ADPDesktopSDKAPI.SetOptedIn(true);
            // A zero return code counts as success; any other code leaves the manager
            // uninitialized and _sessionId holds whatever the SDK wrote.
            _initialized = Autodesk.ADPDesktopSDK.ADPDesktopSDKAPI.Initialize(product, out _sessionId) == 0 ? true : false;
        }
        //UnInitialize SDK
        public void UnInitialize()
        {
            if (_initialized)
            {
                // Does nothing unless initialization succeeded, so a failed Intialize never passes
                // a session id here.
                Autodesk.ADPDesktopSDK.ADPDesktopSDKAPI.UnInitialize(_sessionId);
                _instance = null;
            }
        }
        //attribute data
        public class ADPWaypoint
        {
            public ADPWaypoint(string name)
            {
                WaypointName = name;
                Attributes = new Dictionary<string, object>();
            }

            public string WaypointName { get; private set; }

            public Dictionary<string, object> Attributes { get; private set; }

            public void AddComponentAttribute(string name, object value)
            {
                // Null values are dropped here, which lets TrackEvent call ToString on every
                // stored value without a null check.
                if (string.IsNullOrEmpty(name) || value == null)
                {
                    return;
                }
                // A repeated name overwrites the earlier value, so the last call for a key wins.
                if (Attributes.ContainsKey(name))
                {
                    Attributes[name] = value;
                }
                else
                {
                    Attributes.Add(name, value);
                }
            }

            //usage attribute data
            public bool Reached()
            {
                // Uses the singleton, so Intialize must already have succeeded or this returns
                // false.
                return Instance.TrackEvent(this);
            }
        }

        //usage attribute data
        public bool TrackEvent(ADPWaypoint waypoint)
        {
            if (!_initialized)
            {
                return false;
            }

            // Builds a tracking facet with all scope, then attaches a component facet named after
            // the waypoint and typed "event_detail".
            Autodesk.ADPDesktopSDK.Facets.Core core = new Autodesk.ADPDesktopSDK.Facets.Core();
            core.Type = Autodesk.ADPDesktopSDK.Facets.Core.TypeEnum.Tracking;
            core.Scope = Autodesk.ADPDesktopSDK.Facets.Core.ScopeEnum.All;
            Autodesk.ADPDesktopSDK.Facets.Component component = core.Facet<Autodesk.ADPDesktopSDK.Facets.Component>();
            component.ComponentName = waypoint.WaypointName;
            component.ComponentType = "event_detail";
            foreach (var keyValue in waypoint.Attributes)
            {
                // Every attribute is sent as a string, so the number 1 becomes "1".
                component.SetComponentAttribute(keyValue.Key, keyValue.Value.ToString());
            }
            return Autodesk.ADPDesktopSDK.ADPDesktopSDKAPI.TrackEvent(_sessionId, core, null) == 0 ? true : false;
        }
        //product information of current build
        private Autodesk.ADPDesktopSDK.Facets.Product GetProductInfo()
        {
            Autodesk.ADPDesktopSDK.Facets.Product product = new Autodesk.ADPDesktopSDK.Facets.Product();

            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = currentAssembly.GetName();
            AssemblyProductAttribute assemblyProductAttribute = currentAssembly.GetCustomAttribute<AssemblyProductAttribute>();
            string productName = assemblyProductAttribute == null ? "" : assemblyProductAttribute.Product;
            // Gives 0 when the product attribute is missing or has no year, so the release id
            // becomes "0".
            int year = ExtractYearFromProductName(productName);
            product.ProductLineName = "P3DISO";
            product.ProductReleaseId = year.ToString();
            // For a registry root containing "ACAD-X12", this yields
            // "{00000000-X12-0000-0000-000000000000}".
            product.ProductMasterId = "{00000000-" + getProductId() + "-0000-0000-000000000000}";
            product.ProductBuildId = assemblyName.Version.ToString();
            product.ProductIdProvider = "P3D";

            return product;
        }

        private string getProductId()
        {
            string regPath = RegUtils.GetGlobalProductRegRoot();
            //get productId
            Match match = Regex.Match(regPath, @"ACAD-([A-Z0-9]+)");
            if (match.Success)
            {
                return match.Groups[1].Value;
            }
            return "A117";
        }

        private int ExtractYearFromProductName(string productName)
        {
            if (string.IsNullOrEmpty(productName))
                return 0;

            // Needs a standalone four-digit number starting with 20: "Product 2024" gives 2024,
            // but "Build 20245" gives no match and returns 0.
            var match = Regex.Match(productName, @"\b(20\d{2})\b");
            if (match.Success && int.TryParse(match.Value, out int year))
            {
                return year;
            }
            return 0;
        }
    }
}
