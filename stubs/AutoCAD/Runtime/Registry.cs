// Stand-in for the host's registry access (Autodesk.AutoCAD.Runtime.Registry, RegistryKey): the machine's and the
// user's registry roots, read through the framework's registry (Mono keeps it in files).
namespace Autodesk.AutoCAD.Runtime
{
    public static class Registry
    {
        public static RegistryKey LocalMachine => new RegistryKey(Microsoft.Win32.Registry.LocalMachine);
        public static RegistryKey CurrentUser => new RegistryKey(Microsoft.Win32.Registry.CurrentUser);
    }

    public sealed class RegistryKey : IDisposable
    {
        readonly Microsoft.Win32.RegistryKey m_key;

        internal RegistryKey(Microsoft.Win32.RegistryKey key) { m_key = key; }

        /// <summary>The subkey, or null when it does not exist.</summary>
        public RegistryKey OpenSubKey(string name)
        {
            Microsoft.Win32.RegistryKey key = m_key.OpenSubKey(name);
            return key == null ? null : new RegistryKey(key);
        }

        public string[] GetSubKeyNames() => m_key.GetSubKeyNames();
        public int SubKeyCount => m_key.SubKeyCount;
        public object GetValue(string name) => m_key.GetValue(name);
        public object GetValue(string name, object defaultValue) => m_key.GetValue(name, defaultValue);
        public void Close() => m_key.Close();
        public RegistryKey CreateSubKey(string name) => new RegistryKey(m_key.CreateSubKey(name));
        public void SetValue(string name, object value) => m_key.SetValue(name, value);
        public void Dispose() => m_key.Dispose();
    }
}
