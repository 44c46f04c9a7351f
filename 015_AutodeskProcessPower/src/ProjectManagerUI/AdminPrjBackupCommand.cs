/*
 * Wraps a caller-supplied delegate as a WPF ICommand that is always enabled, and Execute hands its
 * parameter straight to that delegate.
 */
using System;
using System.Windows.Input;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class AdminPrjBackupCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        private Action<object> m_executeDelegate;

        public AdminPrjBackupCommand(Action<object> executeDelegate)
        {
            m_executeDelegate = executeDelegate;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Forward this to the delegate
            m_executeDelegate(parameter);
        }

        /// <summary>
        /// Fires CanExecuteChanged only if a handler is attached; because CanExecute always returns
        /// true, listeners that re-query see no change.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new EventArgs());
            }
        }
    }
}
