// Stand-in for the host's palette set (Autodesk.AutoCAD.Windows.PaletteSet): a named window that holds plug-in
// controls as palettes. There is no host frame here: the set keeps its palettes, size, dock side and visibility,
// raises StateChanged when shown or hidden, and Load/Save with its settings section (kept in memory per set id).
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles { UsePaletteNameAsTitleForSingle = 0x2, ShowPropertiesMenu = 0x10, ShowAutoHideButton = 0x20, ShowCloseButton = 0x40, NameEditable = 0x80, ShowTabForSingle = 0x100 }

    public delegate void PaletteSetDestroyEventHandler(object sender, EventArgs e);

    [Flags]
    public enum DockSides { None = 0, Left = 0x1000, Right = 0x2000, Top = 0x4000, Bottom = 0x8000 }

    public enum StateEventIndex { Hide = 0, Show = 1, ThemeChange = 2 }

    public class PaletteSetStateEventArgs : EventArgs
    {
        public PaletteSetStateEventArgs(StateEventIndex newState) { NewState = newState; }
        public StateEventIndex NewState { get; }
    }

    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    public class PalettePersistEventArgs : EventArgs
    {
        public PalettePersistEventArgs(IConfigurationSection section) { ConfigurationSection = section; }
        public IConfigurationSection ConfigurationSection { get; }
    }

    public delegate void PalettePersistEventHandler(object sender, PalettePersistEventArgs e);

    public class PaletteSet
    {
        static readonly Dictionary<Guid, ConfigurationSection> s_sections = new Dictionary<Guid, ConfigurationSection>();
        readonly Guid m_id;
        readonly List<Control> m_palettes = new List<Control>();
        // The palette window the set's palettes sit in (never shown by the stand-in host).
        readonly Form m_window = new Form { ShowInTaskbar = false };
        bool m_visible;
        bool m_loaded;

        public PaletteSet(string name, Guid toolId) { Name = name; m_id = toolId; }

        public string Name { get; set; }
        public PaletteSetStyles Style { get; set; }
        public DockSides DockEnabled { get; set; }
        public DockSides Dock { get; set; }
        public Size Size { get; set; }
        public Size MinimumSize { get; set; }
        public bool KeepFocus { get; set; }
        public bool RolledUp { get; set; }
        public int Count => m_palettes.Count;

        public event PaletteSetStateEventHandler StateChanged;
        public event PalettePersistEventHandler Load;
        public event PalettePersistEventHandler Save;
        public event PaletteSetDestroyEventHandler PaletteSetDestroy;

        /// <summary>Adds a control as a palette; returns its index.</summary>
        public int Add(string name, Control control)
        {
            control.Name = string.IsNullOrEmpty(control.Name) ? name : control.Name;
            m_palettes.Add(control);
            m_window.Controls.Add(control);
            return m_palettes.Count - 1;
        }

        public bool Visible
        {
            get { return m_visible; }
            set
            {
                // Load fires once per set, the first time it is made visible, and before
                // StateChanged; it fires even if the set was already marked visible. StateChanged
                // fires only on a real change, and because m_visible is set after the event, its
                // handlers still read the old Visible value.
                if (value && !m_loaded)
                {
                    m_loaded = true;
                    Load?.Invoke(this, new PalettePersistEventArgs(Section()));
                }
                if (value == m_visible)
                    return;
                StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
                m_visible = value;
                foreach (Control c in m_palettes)
                    c.Visible = value;
            }
        }

        /// <summary>What the host does when it closes: saves the settings, then destroys the set.</summary>
        public void Close()
        {
            Save?.Invoke(this, new PalettePersistEventArgs(Section()));
            PaletteSetDestroy?.Invoke(this, EventArgs.Empty);
            Visible = false;
        }

        ConfigurationSection Section()
        {
            // Sections live in a static map keyed by the tool id and only for the life of the
            // process. A new set built with the same Guid reads back what an earlier one wrote;
            // nothing is stored in a user profile as the host would do.
            if (!s_sections.TryGetValue(m_id, out ConfigurationSection section))
                s_sections[m_id] = section = new ConfigurationSection();
            return section;
        }
    }

    /// <summary>The target a drag from a palette is dropped on.</summary>
    public class DropTarget
    {
        public virtual void OnDrop(DragEventArgs e) { }
        public virtual void OnDragEnter(DragEventArgs e) { }
        public virtual void OnDragLeave() { }
        public virtual void OnDragOver(DragEventArgs e) { }
    }

    public static class WindowExtension
    {
        /// <summary>The icon of a host window (the application's icon here).</summary>
        public static Icon GetIcon(this Window window) => window.GetIcon();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public interface IConfigurationSection : IDisposable
    {
        object ReadProperty(string name, object defaultValue);
        void WriteProperty(string name, object value);
        bool ContainsSubsection(string name);
        bool Contains(string name);
        IConfigurationSection OpenSubsection(string name);
        IConfigurationSection CreateSubsection(string name);
        void DeleteSubsection(string name);
    }

    /// <summary>A settings section kept in memory: properties and subsections by name.</summary>
    public class ConfigurationSection : IConfigurationSection
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        readonly Dictionary<string, ConfigurationSection> m_sections = new Dictionary<string, ConfigurationSection>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Property names are matched case-sensitively here, while subsection names ignore case.
        /// </summary>
        public object ReadProperty(string name, object defaultValue) => m_values.TryGetValue(name, out object v) ? v : defaultValue;
        public void WriteProperty(string name, object value) { m_values[name] = value; }
        public bool Contains(string name) => m_values.ContainsKey(name);
        public bool ContainsSubsection(string name) => m_sections.ContainsKey(name);
        public IConfigurationSection OpenSubsection(string name) =>
            m_sections.TryGetValue(name, out ConfigurationSection section) ? section : throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, name);
        public IConfigurationSection CreateSubsection(string name)
        {
            if (!m_sections.TryGetValue(name, out ConfigurationSection section))
                m_sections[name] = section = new ConfigurationSection();
            return section;
        }
        public void DeleteSubsection(string name) { m_sections.Remove(name); }
        /// <summary>
        /// Disposing does nothing, so whatever was written stays readable through the same section.
        /// </summary>
        public void Dispose() { }
    }
}
