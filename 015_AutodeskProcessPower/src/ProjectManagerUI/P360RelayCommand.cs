using System;
using System.Windows.Input;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>A command of the cloud project screens that runs the action given; it can always execute.</summary>
    public class P360RelayCommand : ICommand
    {
        private readonly Action<object> m_execute;

        public P360RelayCommand(Action<object> execute)
        {
            m_execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => m_execute(parameter);
    }
}
