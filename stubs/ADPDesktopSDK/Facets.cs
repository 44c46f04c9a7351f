// Stands in for the desktop analytics SDK's facets: the product a session is for, an event (core) and
// the facets it carries.
using System;
using System.Collections.Generic;

namespace Autodesk.ADPDesktopSDK.Facets
{
    public class Product
    {
        public string ProductLineName { get; set; }

        public string ProductReleaseId { get; set; }

        public string ProductMasterId { get; set; }

        public string ProductBuildId { get; set; }

        public string ProductIdProvider { get; set; }
    }

    public class Component
    {
        public string ComponentName { get; set; }

        public string ComponentType { get; set; }

        public Dictionary<string, string> ComponentAttributes { get; } = new Dictionary<string, string>();

        public void SetComponentAttribute(string name, string value)
        {
            ComponentAttributes[name] = value;
        }
    }

    /// <summary>
    /// An event: its type and scope, and the facets of it, one of each kind.
    /// </summary>
    public class Core
    {
        public enum TypeEnum
        {
            Tracking,
            Error
        }

        public enum ScopeEnum
        {
            All,
            Internal
        }

        private readonly Dictionary<Type, object> m_facets = new Dictionary<Type, object>();

        public TypeEnum Type { get; set; }

        public ScopeEnum Scope { get; set; }

        /// <summary>
        /// The event's facet of the kind, made on first use.
        /// </summary>
        public T Facet<T>() where T : new()
        {
            if (!m_facets.TryGetValue(typeof(T), out object facet))
                m_facets[typeof(T)] = facet = new T();
            return (T)facet;
        }
    }
}
