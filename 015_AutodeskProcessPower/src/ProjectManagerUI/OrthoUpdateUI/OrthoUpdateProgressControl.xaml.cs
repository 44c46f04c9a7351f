/*
 * Displays ortho update progress by binding to its own properties through DataContext. The parent
 * dialog's UpdateProgress pushes new drawing text, operation text and bar value, each followed by
 * a PropertyChanged notification. The cancel button forwards to the parent's OnCancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Autodesk.ProcessPower.ProjectManager;
using System.ComponentModel;
using System.Runtime.CompilerServices;



namespace Autodesk.ProcessPower.ProjectManagerUI.OrthoUpdateUI
{
    /// <summary>
    /// Interaction logic for OrthoUpdateProgressControl.xaml
    /// </summary>
    public partial class OrthoUpdateProgressControl : UserControl, INotifyPropertyChanged
    {
        private OrthoUpdateDialog ParentDialog { get; set; }
        /// <summary>
        /// Set only in the constructor with no change notification, so the bar's maximum is fixed
        /// for the control's lifetime.
        /// </summary>
        public int ProgressMax { get; set; }
        public int ProgressValue { get; set; }
        public string DwgMsg { get; set; } = string.Empty;
        public string OperMsg { get; set; } = string.Empty;

        public OrthoUpdateProgressControl(OrthoUpdateDialog parent, int maxRange)
        {
            this.ParentDialog = parent;
            this.ProgressMax = maxRange;
            this.InitializeComponent();
            this.DataContext = this;
        }

        // Called by the parent dialog to show new progress step
        public void UpdateProgress(string dwgMsg, string operMsg, int progressValue)
        {
            // A null message keeps the previous text, so a caller can move the bar alone by
            // passing null for both strings.
            if (dwgMsg != null)
            {
                DwgMsg = dwgMsg;
                OnPropertyChanged("DwgMsg");
            }
            if (operMsg != null)
            {
                OperMsg = operMsg;
                OnPropertyChanged("OperMsg");
            }
            ProgressValue = progressValue;
            OnPropertyChanged("ProgressValue");
            // This is a request to Windows to process the window messages right away.
            // This should make the progress display to update.
            this.Dispatcher.Invoke(DispatcherPriority.ContextIdle,
                                new Action(() => {}));
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills the name only when it is omitted. UpdateProgress passes names
        /// explicitly because it calls from outside the property setters.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private void OnCancel( object sender, RoutedEventArgs e )
        {
            this.ParentDialog.OnCancel();
        }
    }
}
