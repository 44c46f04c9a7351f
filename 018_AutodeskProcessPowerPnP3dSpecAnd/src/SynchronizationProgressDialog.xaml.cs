/*
 * Progress window for synchronization runs. Worker code calls ProgressStepTo and ProgressSetText
 * from any thread, and both marshal the update onto the window's dispatcher. The bar runs from 0
 * to 100 and starts at 10 before the first step arrives.
 */
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for SynchronizationProgressDialog.xaml
    /// </summary>
    public partial class SynchronizationProgressDialog : Window
    {
        public delegate void StepToInvoker(double val);
        public bool bIsCancelled = false;

        public void ProgressStepTo(double val)
        {
            // Invoke blocks the caller until SetProgress has run on the UI thread.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new StepToInvoker(SetProgress), val);
        }
        public delegate void SetTextInvoker(string SpecName, string CatalogName);
        public void ProgressSetText(string SpecName, string CatalogName)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetTextInvoker(SetText), SpecName, CatalogName);           
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SynchronizationProgressDialog()
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            this.Icon = HelperUtils.loadIcon(PnPAcExeBrandRes.Resourses.SEAppIco);

            MainProgessBar.Minimum = 0.0f;
            MainProgessBar.Maximum = 100.0f;
            MainProgessBar.Value = 10.0f;
        }
        private void SetProgress(double Progress)
        {
            // Takes a fraction and scales it to the bar: for example, 0.25 shows as 25 on the
            // 0–100 range.
            MainProgessBar.Value = 100.0f * Progress;
        }
        private void SetText(string SpecName, string CatalogName)
        {

            // The resource string receives the spec name and the catalog name as its two format
            // arguments.
            string t = string.Format(Properties.Resources.IDS_SYNC_SYNCING,SpecName,CatalogName);
            SyncText.Text = t;
        }

    }
}
