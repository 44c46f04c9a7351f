/*
 * Holds the heading and instruction text for an error details screen. Each setter stores the value
 * and then raises a notification under the property's name, so bound views refresh even when the
 * same value is set again. The next-screen and help actions raise notifications named after the
 * action.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI
{
    internal class P360OpenProject_ErrorDetailsViewModel : P360OpenProjectViewModel
    {
        private string _DetailHeading;
        public string DetailHeading
        {
            get { return _DetailHeading; }
            set
            {
                _DetailHeading = value;
                RaisePropertyChanged("DetailHeading");
            }
        }
        private string _DetailInstruction;
        public string DetailInstruction
        {
            get { return _DetailInstruction; }
            set
            {
                _DetailInstruction = value;
                RaisePropertyChanged("DetailInstruction");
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

        public P360OpenProject_ErrorDetailsViewModel()
        {
        }
    }
}
