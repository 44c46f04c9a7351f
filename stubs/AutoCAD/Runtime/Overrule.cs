// Stand-in for the CAD host's overrule registry (Autodesk.AutoCAD.Runtime.Overrule): overrules are registered per
// runtime class, apply to objects of that class and its subclasses while the global Overruling switch is on, and
// with a custom filter only where IsApplicable says so. The host calls them through OverruleChain.
using System.Threading;

namespace Autodesk.AutoCAD.Runtime
{
    public abstract class Overrule : RXObject
    {
        private static readonly object s_lock = new object();
        private static readonly List<KeyValuePair<RXClass, Overrule>> s_registry = new List<KeyValuePair<RXClass, Overrule>>();

        private bool m_customFilter;
        private HashSet<object> m_idFilter;
        private string m_xDataFilter;
        private string m_extensionDictionaryFilter;

        /// <summary>Global switch: no overrule runs while it is false.</summary>
        public static bool Overruling { get; set; }

        public static void AddOverrule(RXClass targetClass, Overrule overrule, bool addAtLast)
        {
            if (targetClass == null || overrule == null)
                throw new Exception(ErrorStatus.NullObjectPointer);
            lock (s_lock)
            {
                var entry = new KeyValuePair<RXClass, Overrule>(targetClass, overrule);
                if (s_registry.Contains(entry))
                    throw new Exception(ErrorStatus.DuplicateKey);
                if (addAtLast)
                    s_registry.Add(entry);
                else
                    s_registry.Insert(0, entry);
            }
        }

        public static void RemoveOverrule(RXClass targetClass, Overrule overrule)
        {
            lock (s_lock)
            {
                if (!s_registry.Remove(new KeyValuePair<RXClass, Overrule>(targetClass, overrule)))
                    throw new Exception(ErrorStatus.KeyNotFound);
            }
        }

        /// <summary>
        /// True when <paramref name="subject"/> is an overrule registered for <paramref name="rxClass"/>, or when
        /// subject is an overruled object that has a registered overrule of kind <paramref name="rxClass"/>.
        /// </summary>
        public static bool HasOverrule(RXObject subject, RXClass rxClass)
        {
            if (subject == null || rxClass == null)
                return false;
            lock (s_lock)
            {
                if (subject is Overrule overrule)
                    return s_registry.Any(e => e.Value == overrule && e.Key == rxClass);
                return s_registry.Any(e => subject.GetRXClass().IsDerivedFrom(e.Key) && e.Value.GetRXClass().IsDerivedFrom(rxClass));
            }
        }

        /// <summary>After this call the overrule runs only for objects its IsApplicable accepts.</summary>
        public void SetCustomFilter() { m_customFilter = true; }

        public void SetIdFilter(IEnumerable<DatabaseServices.ObjectId> ids) { m_idFilter = new HashSet<object>(ids.Select(id => (object)id)); }

        public void SetXDataFilter(string registeredApplicationName) { m_xDataFilter = registeredApplicationName; }

        public void SetExtensionDictionaryEntryFilter(string entryName) { m_extensionDictionaryFilter = entryName; }

        public virtual bool IsApplicable(RXObject overruledSubject) => true;

        private bool Accepts(RXObject subject)
        {
            if (m_idFilter != null && !(subject is DatabaseServices.DBObject o && m_idFilter.Contains(o.ObjectId)))
                return false;
            if (m_xDataFilter != null && !(subject is DatabaseServices.DBObject x && x.GetXDataForApplication(m_xDataFilter) != null))
                return false;
            if (m_extensionDictionaryFilter != null && !(subject is DatabaseServices.DBObject d && d.HasExtensionDictionaryEntry(m_extensionDictionaryFilter)))
                return false;
            return !m_customFilter || IsApplicable(subject);
        }

        /// <summary>Overrules of kind T that apply to subject, most derived class first, in registration order.</summary>
        internal static List<T> Applicable<T>(RXObject subject) where T : Overrule
        {
            var result = new List<T>();
            if (!Overruling || subject == null)
                return result;
            List<KeyValuePair<RXClass, Overrule>> registry;
            lock (s_lock)
                registry = s_registry.ToList();
            for (Type type = subject.GetType(); type != null; type = type.BaseType)
            {
                RXClass rxClass = RXClass.For(type);
                foreach (var entry in registry)
                {
                    if (entry.Key == rxClass && entry.Value is T overrule && !result.Contains(overrule) && overrule.Accepts(subject))
                        result.Add(overrule);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Runs the overrules of one kind for one call on one object: the host starts the chain, each overrule's base call
    /// goes on to the next overrule, and the last one reaches the object's own behaviour.
    /// </summary>
    internal static class OverruleChain
    {
        private sealed class Frame
        {
            public object Subject;
            public Type Kind;
            public System.Collections.IList Overrules;
            public int Position;
        }

        private static readonly ThreadLocal<List<Frame>> s_frames = new ThreadLocal<List<Frame>>(() => new List<Frame>());

        public static TResult Start<TOverrule, TResult>(RXObject subject, Func<TOverrule, TResult> callOverrule, Func<TResult> callOwn)
            where TOverrule : Overrule
        {
            List<TOverrule> overrules = Overrule.Applicable<TOverrule>(subject);
            if (overrules.Count == 0)
                return callOwn();
            var frame = new Frame { Subject = subject, Kind = typeof(TOverrule), Overrules = overrules, Position = 0 };
            s_frames.Value.Add(frame);
            try
            {
                return callOverrule(overrules[0]);
            }
            finally
            {
                s_frames.Value.Remove(frame);
            }
        }

        public static TResult Next<TOverrule, TResult>(RXObject subject, Func<TOverrule, TResult> callOverrule, Func<TResult> callOwn)
            where TOverrule : Overrule
        {
            List<Frame> frames = s_frames.Value;
            Frame frame = frames.LastOrDefault(f => ReferenceEquals(f.Subject, subject) && f.Kind == typeof(TOverrule));
            if (frame == null || frame.Position + 1 >= frame.Overrules.Count)
                return callOwn();
            frame.Position++;
            return callOverrule((TOverrule)frame.Overrules[frame.Position]);
        }
    }
}
