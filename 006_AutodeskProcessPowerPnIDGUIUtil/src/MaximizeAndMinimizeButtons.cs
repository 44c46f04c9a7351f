using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public static class MaximizeAndMinimizeButtons
    {
        #region Methods

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        static extern int GetWindowLong(IntPtr hwnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        static extern int SetWindowLong(IntPtr hMenu, int nIndex, int dwNewLong);

        #endregion

        #region Public Properties

        public static bool GetEnabled(Control control)
        {
            return (bool)control.GetValue(EnabledProperty);
        }

        public static void SetEnabled(Control control, bool value)
        {
            control.SetValue(EnabledProperty, value);
        }

        #endregion

        #region Callback Methods

        static void onChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The default is true, so the buttons are left untouched unless the value is set to
            // false. A non-Window control keeps the value, but nothing else happens.
            var isEnabled = (bool)e.NewValue;
            //If the lookless control is NOT a Window then return immediately
            if (!(sender is Window window)) return;
            var handle = new WindowInteropHelper(window).Handle;
            //This is a window but the SourceInitialized property
            //hasn't been set yet. Hook up an event which will handle
            //the WindowInteropHelper.Handle property once the
            //window is initilaized.
            if (handle == IntPtr.Zero)
            {
                // Before the native window exists there is no style to change, so the update waits
                // for SourceInitialized. Each change made before then adds one more subscription.
                window.SourceInitialized += onInitialized;
                return;
            }
            //set the window styels accordingly
            updateButtons(handle, isEnabled);
        }

        static void onInitialized(object sender, EventArgs e)
        {
            if (!(sender is Window window)) return;
            var handle = new WindowInteropHelper(window).Handle;
            // The value is read again here rather than captured, so the last value set before
            // initialization is the one applied.
            bool isEnabled = GetEnabled(window);
            //set the window styels accordingly
            updateButtons(handle, isEnabled);
            //remove this event we have already processed
            window.SourceInitialized -= onInitialized;
        }

        static void updateButtons(IntPtr handle, bool enabled)
        {
            // Index -16 selects the window style word; it is read and written back whole so every
            // other style bit stays as it is.
            var hwnd = GetWindowLong(handle, -16);
            if (enabled)
            {
                // 0x00010000 is the maximize-box style bit and 0x00020000 the minimize-box bit;
                // both are always set or cleared together.
                hwnd |= 0x00010000;
                hwnd |= 0x00020000;
            }
            else
            {
                hwnd &= ~0x00010000;
                hwnd &= ~0x00020000;
            }
            SetWindowLong(handle, -16, hwnd);
        }

        #endregion

        // Using a DependencyProperty as the backing store for Enabled.
        #region Dependency Properties

        public static readonly DependencyProperty EnabledProperty =
			DependencyProperty.RegisterAttached( 
                "Enabled",
			    typeof(bool),
				typeof(MaximizeAndMinimizeButtons),
				new UIPropertyMetadata(true, onChanged));

        #endregion
    }
}
