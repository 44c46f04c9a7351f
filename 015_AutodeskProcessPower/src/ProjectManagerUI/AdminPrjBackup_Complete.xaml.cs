using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// A UserControl to use in AdminPrjBackupDialog container
    /// </summary>
    public partial class AdminPrjBackup_Complete : UserControl
    {

        DispatcherTimer timer;

        void StartTimer()
        {
            // DispatcherTimer ticks on the UI thread, so the handler can close the window
            // directly.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(5.0);
            timer.Tick += timer_Elapsed;
            timer.Start();
        }
        /// <summary>
        /// Initializes a new instance and starts a 5 second timer.
        /// When timed-out, it closes parent container window.
        /// </summary>
        public AdminPrjBackup_Complete()
        {
            InitializeComponent();
            // The countdown starts at construction, not when the panel is shown, so any delay
            // before display uses up part of the five seconds.
            StartTimer();
        }
        /// <summary>
        /// Timer event handler, closes parent container window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Elapsed(object sender, EventArgs e)
        {
            // Stopped first so the window is closed once; a DispatcherTimer otherwise keeps
            // ticking.
            timer.Stop();
            Window win = Window.GetWindow(this);  // parent container window
            if (win.IsLoaded)
            {
                win.Close();
            }
        }
    }
}
