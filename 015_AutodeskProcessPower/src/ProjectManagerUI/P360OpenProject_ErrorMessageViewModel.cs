/*
 * Carries the heading, the detail text and a flag for the details area of an error screen to bound
 * views. Each setter stores its value and then raises a notification under the property's name,
 * whether or not the value changed. The next-screen and help actions raise notifications named
 * after themselves.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI
{
    internal class P360OpenProject_ErrorMessageViewModel : P360OpenProjectViewModel
    {
        private string _ErrorHeading;
        public string ErrorHeading
        {
            get { return _ErrorHeading; }
            set
            {
                _ErrorHeading = value;
                RaisePropertyChanged("ErrorHeading");
            }
        }
        private string _ErrorDetail;
        public string ErrorDetail
        {
            get { return _ErrorDetail; }
            set
            {
                _ErrorDetail = value;
                RaisePropertyChanged("ErrorDetail");
            }
        }
        /// <summary>
        /// Defaults to false until a caller sets it.
        /// </summary>
        private bool _ErrorDetailsVisibility;
        public bool ErrorDetailsVisibility
        {
            get { return _ErrorDetailsVisibility; }
            set
            {
                _ErrorDetailsVisibility = value;
                RaisePropertyChanged("ErrorDetailsVisibility");
            }
        }

        public override void MoveToNextScreen(object obj)
        {
            RaisePropertyChanged("MoveToNextScreen");
        }

        public override void HelpInvoked(object obj)
        {
            RaisePropertyChanged("HelpInvoked");
        }

        public P360OpenProject_ErrorMessageViewModel()
        {
        }
    }
}
