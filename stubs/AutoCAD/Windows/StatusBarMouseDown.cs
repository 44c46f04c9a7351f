// Stand-in for the host's status bar mouse events (Autodesk.AutoCAD.Windows): a tray item raises MouseDown when clicked,
// and a bubble window clicked on its body closes with the reason BodyClick.
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    public class StatusBarMouseDownEventArgs : EventArgs
    {
        public StatusBarMouseDownEventArgs(MouseButtons button, int x, int y, bool doubleClick)
        {
            Button = button;
            X = x;
            Y = y;
            DoubleClick = doubleClick;
        }

        public MouseButtons Button { get; }
        public int X { get; }
        public int Y { get; }
        public bool DoubleClick { get; }
    }

    public delegate void StatusBarMouseDownEventHandler(object sender, StatusBarMouseDownEventArgs e);

    public partial class TrayItem
    {
        public event StatusBarMouseDownEventHandler MouseDown;

        /// <summary>The user clicks the tray item.</summary>
        public void Click(MouseButtons button, bool doubleClick)
        {
            // X and Y are always 0 in this stub, whatever the button; in AutoCAD they give the
            // position of the click.
            MouseDown?.Invoke(this, new StatusBarMouseDownEventArgs(button, 0, 0, doubleClick));
        }
    }

    public enum TrayItemBubbleWindowCloseReason { FailedToCreate, ClosedByUser, TimedOut, BodyClick, HyperlinkClick, DocumentDeactivated }

    public partial class TrayItemBubbleWindowClosedEventArgs
    {
        private readonly TrayItemBubbleWindowCloseReason? m_reason;

        public TrayItemBubbleWindowClosedEventArgs(TrayItemBubbleWindowCloseReason reason)
        {
            m_reason = reason;
            CloseResult = reason == TrayItemBubbleWindowCloseReason.HyperlinkClick ? TrayItemBubbleWindowClosedResult.HyperlinkClicked : TrayItemBubbleWindowClosedResult.ClosedByUser;
        }

        /// <summary>Why the bubble closed (from CloseResult when it was closed with a result).</summary>
        public TrayItemBubbleWindowCloseReason CloseReason
        {
            get
            {
                if (m_reason.HasValue)
                    return m_reason.Value;
                switch (CloseResult)
                {
                    case TrayItemBubbleWindowClosedResult.HyperlinkClicked: return TrayItemBubbleWindowCloseReason.HyperlinkClick;
                    case TrayItemBubbleWindowClosedResult.Timeout: return TrayItemBubbleWindowCloseReason.TimedOut;
                    case TrayItemBubbleWindowClosedResult.DocumentDeactivated: return TrayItemBubbleWindowCloseReason.DocumentDeactivated;
                    case TrayItemBubbleWindowClosedResult.ClosedByUser: return TrayItemBubbleWindowCloseReason.ClosedByUser;
                    default: return TrayItemBubbleWindowCloseReason.FailedToCreate;
                }
            }
        }
    }

    public partial class TrayItemBubbleWindow
    {
        /// <summary>The user clicks the bubble's body.</summary>
        public void ClickBody()
        {
            Closed?.Invoke(this, new TrayItemBubbleWindowClosedEventArgs(TrayItemBubbleWindowCloseReason.BodyClick));
        }
    }
}
