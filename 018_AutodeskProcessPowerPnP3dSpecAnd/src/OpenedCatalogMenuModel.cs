/*
 * Holds the data behind the menu entries and the command they run. MenuItemModel carries the
 * header, the flags and the ICommand that the converter and style selector read. MenuItemCommand
 * passes its parameter as text to a string callback.
 */
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using System;
using System.Windows.Input;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class MenuItemModel : IComparable<MenuItemModel>
    {
        public string Header { get; set; }
        public bool IsActive { get; set; }
        public bool IsFixed { get; set; }
        public ICommand Command { get; set; }

        /// <summary>
        /// Items sort by ordinal header comparison, except that the entry whose header equals the
        /// IDS_OPEN_CATALOG resource sorts first: comparing that entry with "Zeta" returns -1.
        /// </summary>
        public int CompareTo(MenuItemModel other)
        {
            if (this.Header == Resources.IDS_OPEN_CATALOG)
            {
                return -1;
            }
            if (other.Header == Resources.IDS_OPEN_CATALOG)
            {
                return 1;
            }
            return string.Compare(this.Header, other.Header, StringComparison.Ordinal);
        }
    }

    public class MenuItemCommand : ICommand
    {
        public MenuItemCommand(Action<string> action)
        {
            m_action = action;
        }

        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Returning true means the command is never shown as disabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public void Execute(object parameter)
        {
            // A null parameter reaches the action as null, and any other parameter arrives as its
            // ToString() text.
            m_action(parameter == null ? null : parameter.ToString());
        }
        private Action<string> m_action;
    }
}
