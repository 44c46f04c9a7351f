/*
 * A progress window that is driven from outside. Each public method uses Dispatcher.Invoke at
 * Render priority to call a private updater, which changes a control and forces a layout pass so
 * the change shows at once. Every constructor sets the app-wide wait cursor, and some also
 * subscribe Events_Handler to up to three SnCManagers so that their progress events advance the
 * bar. ProgressStepComplete clears the cursor, fills the bar to 100 and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Interaction logic for ProgressDialog.xaml
    /// </summary>
    public partial class ProgressDialog : Window
	{
		public delegate void StepUpInvoker();
		public delegate void StepToInvoker(double val);
		public delegate void SetTextInvoker(string Text);

		/// <summary>
		/// Added to the bar on each ProgressStep: with a step of 2.5, four steps raise the value
		/// from 0 to 10.
		/// </summary>
		private double m_iProgressStep = 1.0;
		public double ProgressIncrement
		{
			set { m_iProgressStep = value; }
			get { return m_iProgressStep; }
		}

		#region Constructors
		public ProgressDialog()
		{
			InitializeComponent();
            ExtraInitializeComponent();
		}

		public ProgressDialog(ref SnCManager sncManager)
		{
			InitializeComponent();
			ExtraInitializeComponent(ref sncManager);
		}

		public ProgressDialog(double iProgressStep)
		{
			InitializeComponent();
			ExtraInitializeComponent(iProgressStep);
		}

        public ProgressDialog(ref SnCManager sncManager, double iProgressStep)
		{
			InitializeComponent();
			ExtraInitializeComponent(ref sncManager, iProgressStep);
		}

        public ProgressDialog(ref SnCManager sncManager1, ref SnCManager sncManager2, ref SnCManager sncManager3, double iProgressStep)
        {
            InitializeComponent();
            ExtraInitializeComponent(ref sncManager1, ref sncManager2, ref sncManager3, iProgressStep);
        }
		#endregion

		/// <summary>
		/// The wait cursor stays in effect for the whole application; only ProgressComplete resets
		/// it.
		/// </summary>
		private void ExtraInitializeComponent()
		{
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
		}

		private void ExtraInitializeComponent(double iProgressStep)
		{
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
			m_iProgressStep = iProgressStep;
		}

		private void ExtraInitializeComponent(ref SnCManager sncManager)
		{
			System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

			if (sncManager != null)
				sncManager.AddHandler(new SpecAndCatalog_EventHandler(Events_Handler));
		}

        /// <summary>
        /// Null managers are skipped, so callers can pass null when there are no events to follow.
        /// </summary>
        private void ExtraInitializeComponent(ref SnCManager sncManager, double iProgressStep)
		{
			System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

			m_iProgressStep = iProgressStep;

			if (sncManager != null)
				sncManager.AddHandler(new SpecAndCatalog_EventHandler(Events_Handler));
		}

        private void ExtraInitializeComponent(ref SnCManager sncManager1, ref SnCManager sncManager2, ref SnCManager sncManager3, double iProgressStep)
        {
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

            m_iProgressStep = iProgressStep;

            if (sncManager1 != null)
                sncManager1.AddHandler(new SpecAndCatalog_EventHandler(Events_Handler));

            if (sncManager2 != null)
                sncManager2.AddHandler(new SpecAndCatalog_EventHandler(Events_Handler));

            if (sncManager3 != null)
                sncManager3.AddHandler(new SpecAndCatalog_EventHandler(Events_Handler));
        }

		private void Progress()
		{
			this.MainProgessBar.Value += m_iProgressStep;
			this.UpdateLayout();
		}

		/// <summary>
		/// Never moves the bar backwards; a target at or below the current value is ignored.
		/// </summary>
		private void ProgressTo(double Progress)
		{
			if (this.MainProgessBar.Value < Progress)
			{
				this.MainProgessBar.Value = Progress;
				this.UpdateLayout();
			}
		}
		
		private void ProgressComplete()
		{
			// Clears the wait cursor set by the constructors before the window closes.
			System.Windows.Input.Mouse.OverrideCursor = null;
			this.MainProgessBar.Value = 100.0;
			this.UpdateLayout();
			this.Close();
		}

		private void MainOperationText(string Text)
		{
			this.MainText.Text = Text;
			this.UpdateLayout();
		}

		private void SubTitleText(string text)
		{
			this.SubText.Text = text;
			this.UpdateLayout();
		}

		private void SubOperationText(string Text)
		{
			this.CurrentOperationText.Text = Text;
			this.UpdateLayout();
		}

		public void ProgressStepTo(double val)
		{
			// Invoke is synchronous, so a worker thread waits here until the UI thread has applied
			// the update.
			this.Dispatcher.Invoke(DispatcherPriority.Render, new StepToInvoker(this.ProgressTo), val);
		}

		public void ProgressStep()
		{
			this.Dispatcher.Invoke(DispatcherPriority.Render, new StepUpInvoker(this.Progress));
		}

		public void ProgressStepComplete()
		{
			this.Dispatcher.Invoke(DispatcherPriority.Render, new StepUpInvoker(this.ProgressComplete));
		}

		public void SetMainOperationText(string Text)
		{
            this.Dispatcher.Invoke(DispatcherPriority.Render, new SetTextInvoker(this.MainOperationText), Text);
		}

        public void SetSubTitleText(string Text)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Render, new SetTextInvoker(this.SubTitleText), Text);
		}

        public void SetSubOperationText(string Text)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Render, new SetTextInvoker(this.SubOperationText), Text);
		}

        /// <summary>
        /// Only progress events are handled. Each one shows its text when that text is non-empty
        /// and always advances the bar by one step.
        /// </summary>
        private void Events_Handler(object sender, SpecAndCatalog_EventArgs e)
		{
			RootEventArgsData eventObj = e.Data;

			if (e.EventType == SnCEventType.eEventProgress)
			{
                StringData s = eventObj as StringData;
                if ((s != null) && (!String.IsNullOrEmpty(s.String)))
					SetSubOperationText(s.String);

				ProgressStep();
			}
		}
    }
}
