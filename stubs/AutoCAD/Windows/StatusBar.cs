// Stand-in for the host's status bar (Autodesk.AutoCAD.Windows.StatusBar, TrayItem, TrayItemBubbleWindow): tray items
// kept in a list, a bubble window shown is written to the host console (no window).
using System.Drawing;

namespace Autodesk.AutoCAD.Windows
{
    public enum IconType { None, Information, Warning, Critical }

    public partial class TrayItemBubbleWindowClosedEventArgs : EventArgs
    {
        public TrayItemBubbleWindowClosedEventArgs(TrayItemBubbleWindowClosedResult closeResult) { CloseResult = closeResult; }
        public TrayItemBubbleWindowClosedResult CloseResult { get; }
    }

    public enum TrayItemBubbleWindowClosedResult { InvalidResult, HyperlinkClicked, Timeout, ClosedByUser, DocumentDeactivated }

    public delegate void TrayItemBubbleWindowClosedEventHandler(object sender, TrayItemBubbleWindowClosedEventArgs e);

    public partial class TrayItemBubbleWindow
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string HyperText { get; set; }
        public string HyperLink { get; set; }
        public IconType IconType { get; set; }
        public event TrayItemBubbleWindowClosedEventHandler Closed;

        public void Close(TrayItemBubbleWindowClosedResult result) => Closed?.Invoke(this, new TrayItemBubbleWindowClosedEventArgs(result));
    }

    public partial class TrayItem
    {
        private readonly List<TrayItemBubbleWindow> m_bubbles = new List<TrayItemBubbleWindow>();
        public string ToolTipText { get; set; }
        public Icon Icon { get; set; }
        public bool Visible { get; set; }

        public void ShowBubbleWindow(TrayItemBubbleWindow bubble)
        {
            m_bubbles.Add(bubble);
            ApplicationServices.HostConsole.Out.WriteLine("[bubble] " + bubble.Title + ": " + bubble.Text);
        }

        public void CloseBubbleWindows()
        {
            foreach (TrayItemBubbleWindow bubble in m_bubbles.ToArray())
                bubble.Close(TrayItemBubbleWindowClosedResult.ClosedByUser);
            m_bubbles.Clear();
        }
    }

    public class StatusBar
    {
        public List<TrayItem> TrayItems { get; } = new List<TrayItem>();
        /// <summary>
        /// The body is empty in this stub, unlike AutoCAD, where Update redraws the status bar so
        /// that changed tray items and their icons show.
        /// </summary>
        public void Update() { }
    }
}
