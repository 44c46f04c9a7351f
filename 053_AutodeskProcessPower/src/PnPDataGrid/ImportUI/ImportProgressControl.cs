/*
 * Progress page of the import dialog, bound to itself: ImportDialog calls UpdateProgress to change
 * the drawing message, the operation message and the bar position, and the page's cancel button
 * only asks the dialog to stop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace PnPDataGrid.ImportUI
{
    public partial class ImportProgressControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        private ImportDialog ParentDialog { get; set; }
        public string DwgMsg { get; set; } = string.Empty;
        public string OperMsg { get; set; } = string.Empty;
        public int ProgressMax { get; set; }
        public int ProgressValue { get; set; }

        public ImportProgressControl(ImportDialog parent, int maxRange)
        {
            ParentDialog = parent;
            ProgressMax = maxRange;
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// A null message leaves the current text in place, so the dialog can change just the
        /// operation line. The empty Background-priority Invoke lets queued rendering and input run
        /// before returning, which keeps the page repainting and the cancel button responsive while
        /// the import runs on the UI thread.
        /// </summary>
        public void UpdateProgress(string dwgMsg, string operMsg, int progressValue)
        {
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
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            ParentDialog.OnCancel();
        }

    }
}
