/*
 * Screen view model whose next-screen and help actions do nothing except raise a property-change
 * notification named after the action, leaving listeners to react.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI
{
    internal class P360OpenProject_EntitlementViewModel : P360OpenProjectViewModel
    {
        public override void MoveToNextScreen(object obj)
        {
            RaisePropertyChanged("MoveToNextScreen");
        }

        public override void HelpInvoked(object obj)
        {
            RaisePropertyChanged("HelpInvoked");
        }

        public P360OpenProject_EntitlementViewModel()
        {
        }
    }
}
