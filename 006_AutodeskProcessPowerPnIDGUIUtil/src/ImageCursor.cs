/*
 * Wraps a WinForms Cursor built from a bitmap's icon handle. Dispose destroys that native handle
 * through the user32 DestroyIcon function and then disposes the cursor, so owners must call
 * Dispose to release the handle.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class ImageCursor : IDisposable
    {
        private Cursor cursor;
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        extern static bool DestroyIcon(IntPtr handle);
        // Constructor
        public ImageCursor(Bitmap bm)
        {
            if (bm == null)
            {
                throw new ArgumentNullException();
            }

            // GetHicon creates a new native icon handle, which GDI+ does not free by itself;
            // Dispose releases it.
            IntPtr ptr = bm.GetHicon();
            cursor = new Cursor(ptr);
        }

        /// <summary>
        /// Dispose method, it is very important to destroy the handle of the custom cursor
        /// </summary>
        public void Dispose()
        {
            if (this.cursor != null)
            {
                DestroyIcon(this.cursor.Handle);
                this.cursor.Dispose();
            }
        }

        public Cursor Cursor
        {
            get
            {
                return cursor;
            }
        }
    }
}
