/*
 * Shows a non-modal progress window whose slider steps from 1 to 6 as the caller reports each
 * stage through SetStatus. The constructor sets an application-wide wait cursor and the window
 * icon. First shows the window, the middle stages move the slider and force a repaint, and
 * Finished closes the window and restores the cursor, so callers report First before any other
 * stage and end with Finished.
 */
using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.Windows;
using Application = System.Windows.Application;
using Window = System.Windows.Window;

namespace Autodesk.ProcessPower.PnP3dOrthoUtilMgd
{
    /// <summary>
    /// Stages in reporting order; SetStatus maps them to slider values 1 through 6.
    /// </summary>
    public enum CurrentProcess
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth,
        Finished
    }

    /// <summary>
    ///     Interaction logic for OrthoProgressIndicator
    /// </summary>
    public partial class OrthoProgressIndicatorDlg : Window
    {
        private delegate void NoArgDelegate();


        public OrthoProgressIndicatorDlg()
        {
            InitializeComponent();
            // The wait cursor stays in force until Finished, or a failure inside SetStatus, clears
            // it.
            Mouse.OverrideCursor = Cursors.Wait;

            System.Drawing.Icon i = Visuals.ApplicationIcon;

            // Converts the GDI icon to a WPF bitmap source, because Window.Icon takes an
            // ImageSource.
            Icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                i.ToBitmap().GetHbitmap(),
                IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        public void Refresh()
        {
            // Synchronously invoking an empty delegate at Render priority lets pending layout and
            // render work run first, so the new slider value is drawn while the caller keeps the
            // thread busy.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new NoArgDelegate(delegate { }));
        }

        public void SetStatus(CurrentProcess status)
        {
            // A failure here clears only the cursor and leaves the window as it is.
            try
            {
                switch (status)
                {
                    case CurrentProcess.First:

                        _slider.Value = 1;

                        Show();

                        break;

                    case CurrentProcess.Second:

                        _slider.Value = 2;
                        Refresh();

                        break;

                    case CurrentProcess.Third:

                        _slider.Value = 3;
                        Refresh();
                        break;


                    case CurrentProcess.Fourth:
                        _slider.Value = 4;
                        Refresh();


                        break;

                    case CurrentProcess.Fifth:
                        _slider.Value = 5;
                        Refresh();
                        break;

                    case CurrentProcess.Finished:
                        _slider.Value = 6;
                        Refresh();
                        Close();
                        Mouse.OverrideCursor = null;

                        break;
                }
            }
            catch
            {
                // Not full proof exception handling - do not currently need to
                // get into details of the state switching.

                Mouse.OverrideCursor = null;
            }
        }
    }
}
