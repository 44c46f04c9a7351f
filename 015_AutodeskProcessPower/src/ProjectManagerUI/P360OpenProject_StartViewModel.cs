/*
 * Start screen view model whose next-screen and help actions only raise property-change
 * notifications named after the action.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI
{
    internal class P360OpenProject_StartViewModel : P360OpenProjectViewModel
    {
        public override void MoveToNextScreen(object obj)
        {
            RaisePropertyChanged("MoveToNextScreen");
        }

        public override void HelpInvoked(object obj)
        {
            RaisePropertyChanged("HelpInvoked");
        }

        public P360OpenProject_StartViewModel()
        {
        }
    }
}
