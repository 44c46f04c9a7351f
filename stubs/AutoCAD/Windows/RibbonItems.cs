// Stand-in for the CAD host's ribbon item classes (Autodesk.Windows.RibbonButton, RibbonToggleButton, RibbonSplitButton,
// RibbonCombo, RibbonPanel, RibbonItemCollection and the InfoCenter toolbar; Autodesk.AutoCAD.Ribbon.RibbonCommandButton,
// RibbonServices): plain
// objects holding the state the plug-ins set and read, raising their change events; nothing is drawn.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonPropertyChangedEventArgs : EventArgs
    {
        public RibbonPropertyChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }
        public object NewValue { get; }
    }

    public class RibbonItemCollection : ObservableCollection<RibbonItem>
    {
        /// <summary>Replaces the items with those of <paramref name="other"/>.</summary>
        public void CopyFrom(RibbonItemCollection other)
        {
            Clear();
            if (other != null)
                foreach (RibbonItem item in other)
                    Add(item);
        }
    }

    public class RibbonButton : RibbonItem
    {
        public string Text { get; set; }

        /// <summary>What a click runs.</summary>
        public System.Windows.Input.ICommand CommandHandler { get; set; }

        /// <summary>The button's images (the host's ImageSource; any image object here).</summary>
        public object Image { get; set; }
        public object LargeImage { get; set; }
    }

    public class RibbonToggleButton : RibbonButton
    {
        private bool m_checked;

        public bool IsChecked
        {
            get { return m_checked; }
            set
            {
                if (m_checked == value)
                    return;
                m_checked = value;
                CheckStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler CheckStateChanged;
    }

    public class RibbonListButton : RibbonButton
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public RibbonItem Current { get; set; }

        public event EventHandler<EventArgs> DropDownOpened;
        public event EventHandler<EventArgs> DropDownClosed;
    }

    public class RibbonSplitButton : RibbonListButton
    {
    }

    public class RibbonCombo : RibbonListButton
    {
        private string m_editableText;

        public string EditableText
        {
            get { return m_editableText; }
            set
            {
                if (m_editableText == value)
                    return;
                string old = m_editableText;
                m_editableText = value;
                OnEditableTextChanged(new RibbonPropertyChangedEventArgs(old, value));
            }
        }

        public event EventHandler<RibbonPropertyChangedEventArgs> EditableTextChanged;

        protected virtual void OnEditableTextChanged(RibbonPropertyChangedEventArgs args) => EditableTextChanged?.Invoke(this, args);
    }

    public class RibbonPanel
    {
        public string Id { get; set; }
        public bool IsFloating { get; set; }
    }

    /// <summary>The InfoCenter toolbar; the stand-in host shows none until one is set.</summary>
    public class InfoToolbar
    {
        public RibbonItemCollection StayConnectedButtonItems { get; } = new RibbonItemCollection();
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    public enum RibbonDock { Floating = 0, Left = 1, Top = 2, Right = 3, Bottom = 4 }

    /// <summary>The palette the ribbon sits in; the stand-in host has none until one is set.</summary>
    public class RibbonPaletteSet
    {
        public Autodesk.Windows.RibbonControl RibbonControl { get; set; }
        public RibbonDock DockState { get; set; } = RibbonDock.Top;
    }

    public static class RibbonServices
    {
        public static RibbonPaletteSet RibbonPaletteSet { get; set; }
    }

    /// <summary>A ribbon button bound to a menu macro of the customization file.</summary>
    public class RibbonCommandButton : Autodesk.Windows.RibbonButton
    {
        public string MenuMacroId { get; set; }
    }
}
