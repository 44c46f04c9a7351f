// Stands in for the host's system variable objects (Autodesk.AutoCAD.Runtime.SystemObjects.Variables, Variable):
// a named system variable; Reset gives it back its start value (a variable the host did not start with is dropped,
// so its next read goes to whoever provides it).
namespace Autodesk.AutoCAD.Runtime
{
    public static class SystemObjects
    {
        public static Variables Variables { get; } = new Variables();

        /// <summary>The services modules registered by name (a loaded module registers its own).</summary>
        public static Dictionary ServiceDictionary { get; } = new Dictionary();

        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    /// <summary>A named dictionary of objects; At gives null for a name not in it.</summary>
    public class Dictionary
    {
        private readonly System.Collections.Generic.Dictionary<string, object> m_entries = new System.Collections.Generic.Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);

        public object At(string name) => name != null && m_entries.TryGetValue(name, out object value) ? value : null;

        public void AddNode(string name, object value) => m_entries[name] = value;
    }

    /// <summary>Loads modules by file name; a loaded module's service (its name without extension) is registered.</summary>
    public class DynamicLinker
    {
        public bool LoadModule(string fileName, bool printErrors, bool asCommand)
        {
            string service = System.IO.Path.GetFileNameWithoutExtension(fileName);
            if (string.IsNullOrEmpty(service))
                return false;
            if (SystemObjects.ServiceDictionary.At(service) == null)
                SystemObjects.ServiceDictionary.AddNode(service, fileName);
            return true;
        }
    }

    public class Variables
    {
        public Variable this[string name]
        {
            get { return string.IsNullOrEmpty(name) ? null : new Variable(name); }
        }
    }

    public class Variable
    {
        internal Variable(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public object Value
        {
            get => ApplicationServices.Core.Application.GetSystemVariable(Name);
            set => ApplicationServices.Core.Application.SetSystemVariable(Name, value);
        }

        public void Reset()
        {
            ApplicationServices.Core.Application.ResetSystemVariable(Name);
        }
    }
}
