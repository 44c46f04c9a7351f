/*
 * Shows a topmost window with a warning message that, when asked to close, stays open for four
 * seconds through a storyboard and only then really closes. Window_Closing cancels each close
 * attempt while m_bCloseForGood is false and starts the storyboard. Its Completed handler, or
 * CancelAnimation called from outside, runs FinishAnimation, which sets the flag, closes the
 * window and clears the flag again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
	public partial class WarningDialog : Window, System.Windows.Markup.IComponentConnector
	{
        /// <summary>
        /// Lets Window_Closing pass a close through; it is true only during the Close call in
        /// FinishAnimation.
        /// </summary>
        private bool m_bCloseForGood = false;

		public WarningDialog(string WarningMessage)
		{
			InitializeComponent();
            ExtraInitializeComponent(WarningMessage);
        }

		// ***************************************************************************
		private void ExtraInitializeComponent(string WarningMessage)
		{
			WarningText.Text = WarningMessage;
			this.Topmost = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (m_bCloseForGood)
            {
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;        // cancel the close try

                // run an animation before closing
                DoubleAnimation FadeAnimation = new DoubleAnimation();
                // From and To are both 1, so opacity never changes; the animation only acts as a
                // four-second delay before Completed fires.
                FadeAnimation.From = 1;
                FadeAnimation.To = 1;
                FadeAnimation.Duration = new Duration(TimeSpan.FromSeconds(4));

                var FadingStoryboard = new Storyboard();
                FadingStoryboard.Completed += FadingStoryboard_Completed;
                FadingStoryboard.Children.Add(FadeAnimation);

                Storyboard.SetTargetName(FadeAnimation, Name);
                Storyboard.SetTargetProperty(FadeAnimation, new PropertyPath(OpacityProperty));
                
                FadingStoryboard.Begin(this);
            }
        }

        public void CancelAnimation()
        {
            FinishAnimation();
        }

        private void FadingStoryboard_Completed(object sender, EventArgs e)
        {
            FinishAnimation();
        }

        private void FinishAnimation()
        {
            // close for good now and allow the main window to close
            m_bCloseForGood = true;
            this.Close();
            m_bCloseForGood = false;
        }
    }
}
