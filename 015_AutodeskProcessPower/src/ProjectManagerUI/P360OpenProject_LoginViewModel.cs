using System;
using System.Windows.Input;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The sign-in screen of the cloud project dialog: the browser opens LoginURL; once the service's allow page has
    /// loaded, the view runs NextScreenCommand.
    /// </summary>
    internal class P360OpenProject_LoginViewModel : P360OpenProjectViewModel
    {
        public P360OpenProject_LoginViewModel(Uri loginUrl)
        {
            LoginURL = loginUrl;
            NextScreenCommand = new P360RelayCommand(MoveToNextScreen);
        }

        public Uri LoginURL { get; }

        public ICommand NextScreenCommand { get; }

        public override void MoveToNextScreen(object obj)
        {
            RaisePropertyChanged("MoveToNextScreen");
        }

        public override void HelpInvoked(object obj)
        {
            RaisePropertyChanged("HelpInvoked");
        }
    }
}
