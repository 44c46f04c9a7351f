// Stand-in for the CAD host's right-click menu extensions (Autodesk.AutoCAD.Windows.ContextMenuExtension, MenuItem,
// Application.Add/RemoveObjectContextMenuExtension, AddDefaultContextMenuExtension) and its window message hook
// (Application.PreTranslateMessage): the menus are kept per class; the stand-in has no mouse, so no menu pops up.
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.Windows
{
    public class MenuItem
    {
        public MenuItem(string text) { Text = text; }
        public MenuItem(string text, System.Drawing.Icon icon) { Text = text; Icon = icon; }
        public string Text { get; set; }
        public System.Drawing.Icon Icon { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Checked { get; set; }
        public bool Visible { get; set; } = true;
        public List<MenuItem> MenuItems { get; } = new List<MenuItem>();
        public event EventHandler Click;
        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ContextMenuExtension
    {
        public string Title { get; set; }
        public List<MenuItem> MenuItems { get; } = new List<MenuItem>();
        public event EventHandler Popup;
        internal void OnPopup() => Popup?.Invoke(this, EventArgs.Empty);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class PreTranslateMessageEventArgs : EventArgs
    {
        public PreTranslateMessageEventArgs(System.Windows.Interop.MSG message) { Message = message; }
        public System.Windows.Interop.MSG Message { get; }
        public bool Handled { get; set; }
    }

    public static partial class Application
    {
        internal static readonly Dictionary<RXClass, List<ContextMenuExtension>> ObjectContextMenus = new Dictionary<RXClass, List<ContextMenuExtension>>();
        internal static readonly List<ContextMenuExtension> DefaultContextMenus = new List<ContextMenuExtension>();

        public static void AddObjectContextMenuExtension(RXClass runtimeClass, ContextMenuExtension menu)
        {
            if (!ObjectContextMenus.TryGetValue(runtimeClass, out var menus)) ObjectContextMenus[runtimeClass] = menus = new List<ContextMenuExtension>();
            menus.Add(menu);
        }

        public static void RemoveObjectContextMenuExtension(RXClass runtimeClass, ContextMenuExtension menu)
        {
            if (ObjectContextMenus.TryGetValue(runtimeClass, out var menus)) menus.Remove(menu);
        }

        public static void AddDefaultContextMenuExtension(ContextMenuExtension menu) => DefaultContextMenus.Add(menu);
        public static void RemoveDefaultContextMenuExtension(ContextMenuExtension menu) => DefaultContextMenus.Remove(menu);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        public static event EventHandler<PreTranslateMessageEventArgs> PreTranslateMessage;
    }
}
