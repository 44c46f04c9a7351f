/*
 * Turns a bitmap into a Windows Forms cursor by asking GDI+ for an icon handle and wrapping it.
 * Dispose frees that native icon handle through user32 DestroyIcon before disposing the cursor, so
 * the caller must dispose this object once the Cursor is no longer in use.
 */
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class BitmapCursor : IDisposable
    {
        private System.Windows.Forms.Cursor cursor;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool DestroyIcon(IntPtr handle);

        public BitmapCursor(System.Drawing.Bitmap bm)
        {
            // Make sure that we were passed a bitmap.
            if (bm == null)
            {
                throw new ArgumentNullException();
            }
            // Get the cursor's handle
            IntPtr h = bm.GetHicon();
            // Create the new cursor.
            cursor = new System.Windows.Forms.Cursor(h);
        }

        public void Dispose()
        {
            if (cursor != null)
            {
                // The handle is destroyed before the cursor is disposed, while cursor.Handle is
                // still readable.
                DestroyIcon(cursor.Handle);
                cursor.Dispose();
            }
        }

        public System.Windows.Forms.Cursor Cursor
        {
            get { return cursor; }
        }

    }
}
