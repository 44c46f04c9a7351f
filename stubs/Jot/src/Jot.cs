// Stands in for the Jot state-tracking library (Tracker, tracking configuration, JSON file store): the members the
// spec and catalog editor calls. A tracked object's chosen properties are read from <folder>/<id>.json when it is
// tracked and written back when Persist is called or its persist event fires.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Jot.Configuration;
using Jot.Storage;
using Newtonsoft.Json.Linq;

namespace Jot
{
    public class Tracker
    {
        private readonly IStore m_store;
        private readonly Dictionary<Type, TrackingConfiguration> m_configs = new Dictionary<Type, TrackingConfiguration>();

        public Tracker(IStore store) { m_store = store; }

        public TrackingConfiguration<T> Configure<T>()
        {
            if (!m_configs.TryGetValue(typeof(T), out var config))
                m_configs[typeof(T)] = config = new TrackingConfiguration<T>(this);
            return (TrackingConfiguration<T>)config;
        }

        private TrackingConfiguration ConfigFor(object target)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                if (m_configs.TryGetValue(t, out var config))
                    return config;
            var own = new TrackingConfiguration(this, target.GetType());
            (target as ITrackingAware)?.ConfigureTracking(own);
            return m_configs[target.GetType()] = own;
        }

        /// <summary>Applies the stored values to the target and hooks its persist event.</summary>
        public void Track(object target)
        {
            var config = ConfigFor(target);
            var stored = m_store.Get(config.IdOf(target));
            foreach (var prop in config.TrackedProperties(target))
                if (stored != null && stored.TryGetValue(prop.Name, out var value) && prop.CanWrite)
                    prop.SetValue(target, value.ToObject(prop.PropertyType));
            if (config.PersistEvent != null)
            {
                var ev = target.GetType().GetEvent(config.PersistEvent);
                if (ev != null)
                {
                    Action persist = () => Persist(target);
                    var handler = Expression.Lambda(ev.EventHandlerType, Expression.Call(Expression.Constant(persist), "Invoke", null),
                        ev.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType))).Compile();
                    ev.AddEventHandler(target, handler);
                }
            }
        }

        /// <summary>Writes the target's tracked properties to the store.</summary>
        public void Persist(object target)
        {
            var config = ConfigFor(target);
            var values = new JObject();
            foreach (var prop in config.TrackedProperties(target))
            {
                object v = prop.GetValue(target);
                values[prop.Name] = v == null ? JValue.CreateNull() : JToken.FromObject(v is IConvertible || v is Enum ? v : v.ToString());
            }
            m_store.Set(config.IdOf(target), values);
        }
    }
}

namespace Jot.Configuration
{
    public interface ITrackingAware
    {
        void ConfigureTracking(TrackingConfiguration configuration);
    }

    public class TrackingConfiguration
    {
        internal Func<object, string> m_id;
        internal List<string> m_properties = new List<string>();
        internal string PersistEvent;
        internal string StopEvent;

        public Tracker Tracker { get; }
        public Type TargetType { get; }

        internal TrackingConfiguration(Tracker tracker, Type targetType) { Tracker = tracker; TargetType = targetType; }

        public TrackingConfiguration<T> AsGeneric<T>()
        {
            var generic = new TrackingConfiguration<T>(Tracker);
            generic.m_id = m_id; generic.m_properties = m_properties;
            m_generic = generic;
            return generic;
        }
        private TrackingConfiguration m_generic;

        internal string IdOf(object target)
        {
            var id = (m_generic?.m_id ?? m_id)?.Invoke(target);
            return string.IsNullOrEmpty(id) ? target.GetType().Name : id;
        }

        internal IEnumerable<PropertyInfo> TrackedProperties(object target)
        {
            var names = m_generic?.m_properties.Count > 0 ? m_generic.m_properties : m_properties;
            return names.Select(n => target.GetType().GetProperty(n)).Where(p => p != null);
        }
    }

    public class TrackingConfiguration<T> : TrackingConfiguration
    {
        internal TrackingConfiguration(Tracker tracker) : base(tracker, typeof(T)) { }

        /// <summary>The id: the given name, with the namespace object and (if asked) the type name in front.</summary>
        public TrackingConfiguration<T> Id(Func<T, string> id, object @namespace = null, bool includeType = true)
        {
            m_id = o => (includeType ? typeof(T).Name + "_" : "") + (@namespace != null ? @namespace + "_" : "") + id((T)o);
            return this;
        }

        /// <summary>The properties named by a new { t.A, t.B } expression.</summary>
        public TrackingConfiguration<T> Properties<TProps>(Expression<Func<T, TProps>> projection)
        {
            if (projection.Body is NewExpression ne)
                m_properties.AddRange(ne.Arguments.OfType<MemberExpression>().Select(m => m.Member.Name));
            return this;
        }

        public TrackingConfiguration<T> PersistOn(string eventName) { PersistEvent = eventName; return this; }

        /// <summary>
        /// The event name is only stored here and never read: Track hooks only the persist event,
        /// so the object stays tracked. Jot stops tracking the object when this event fires.
        /// </summary>
        public TrackingConfiguration<T> StopTrackingOn(string eventName) { StopEvent = eventName; return this; }
    }
}

namespace Jot.Storage
{
    public interface IStore
    {
        Dictionary<string, JToken> Get(string id);
        void Set(string id, JObject values);
    }

    /// <summary>One JSON file per id in the folder.</summary>
    public class JsonFileStore : IStore
    {
        public string FolderPath { get; }

        public JsonFileStore(string folderPath) { FolderPath = folderPath; }

        private string FileOf(string id) => Path.Combine(FolderPath, string.Concat(id.Split(Path.GetInvalidFileNameChars())) + ".json");

        public Dictionary<string, JToken> Get(string id)
        {
            string file = FileOf(id);
            if (!File.Exists(file))
                return null;
            return JObject.Parse(File.ReadAllText(file)).Properties().ToDictionary(p => p.Name, p => p.Value);
        }

        public void Set(string id, JObject values)
        {
            Directory.CreateDirectory(FolderPath);
            File.WriteAllText(FileOf(id), values.ToString());
        }
    }
}

namespace Jot.Default { internal static class NamespaceMarker { } }
