using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    /// <summary>
    /// Cursor helper class meant to be used in a using block.
    /// </summary>
    internal class CursorSetter :IDisposable
    {
        private Cursor m_OldCursor = null;

        /// <summary>
        /// Base constructor.
        /// </summary>
        public CursorSetter()
        {
            // This overload only records the current cursor, so disposing it restores whatever was
            // active at construction.
            m_OldCursor = Cursor.Current;
        }

        /// <summary>
        /// Overloaded constructor - saves the old cursor and sets the new one
        /// </summary>
        /// <param name="newCursor">The new cursor</param>
        public CursorSetter(Cursor newCursor)
        {
            // The old cursor is saved before switching so that Dispose can put it back even if the
            // using block throws.
            m_OldCursor = Cursor.Current;
            Cursor.Current = newCursor;
        }

        /// <summary>
        /// Resets the old cursor
        /// </summary>
        public void Dispose()
        {
            Cursor.Current = m_OldCursor;
        }
    }
}
