namespace Autodesk.ProcessPower.Windows;

using System;
using System.Windows;

/// <summary>
/// A Window with an event fired when the window has been arranged.
/// </summary>
public class Window : System.Windows.Window
{
    /// <summary>
    /// An event that happens when window is arranged by WPF
    /// </summary>
    public event ArrangedEventHandler? Arranged;

    /// <summary>
    /// An event that happens when window is moved by user
    /// </summary>
    public event EventHandler? MovedByUser;
    /// <summary>
    /// Signals that layout has happened.
    /// </summary>
    /// <param name="newBounds"></param>
    protected void OnArranged(Size newBounds)
    {
        ArrangedEventHandler? e;
        // The handler is copied under lock, so a subscriber removed during the call still fires
        // once; the invoke runs outside the lock.
        lock (this)
        {
            e = Arranged;
        }

        // Receives the size the base arrange returned, not the size that was offered.
        e?.Invoke(this, new(newBounds));
    }

    /// <inheritdoc />
    protected override Size ArrangeOverride(Size arrangeBounds)
    {
        var result = base.ArrangeOverride(arrangeBounds);
        // Fires on every arrange pass, after base layout, so handlers see the finished layout.
        OnArranged(result);
        return result;
    }

    /// <summary>
    /// Signals that window has been moved by user
    /// </summary>
    protected void OnMovedByUser()
    {
        // Same copy-then-invoke pattern as OnArranged; invoking outside the lock keeps handlers
        // from running while holding it.
        EventHandler? e;
        lock (this)
        {
            e = MovedByUser;
        }

        e?.Invoke(this, new());
    }
}
/// <summary>
/// ArrangedEventArgs
/// </summary>
public class ArrangedEventArgs : EventArgs
{
    /// <summary>
    /// new size of the window
    /// </summary>
    protected Size m_size;
    /// <summary>
    /// Gets size of event.
    /// </summary>
    public Size Size
    {
        get => m_size;
    }

    /// <summary>
    /// Initializes a new instance of <see cref="ArrangedEventArgs"/> class.
    /// </summary>
    public ArrangedEventArgs(Size sz)
    {
        m_size = sz;
    }
}
/// <summary>
/// Callback function to call when layout happens.
/// </summary>
/// <param name="sender">sender</param>
/// <param name="ev">Criteria.</param>
public delegate void ArrangedEventHandler(object? sender,
    ArrangedEventArgs ev);
