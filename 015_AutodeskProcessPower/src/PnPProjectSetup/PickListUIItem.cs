/*
 * Wraps a PnPPicklist with a display name and a shared flag for WPF binding. Setting IsShared
 * raises PropertyChanged for ImageVisibility, so a bound icon appears only for shared pick lists.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
   public class PickListUIItem : INotifyPropertyChanged
   {
      bool m_bIsShared = false;

      public string DisplayName { get; set; }
      public PnPPicklist PickListItem { get; set; }

      public bool IsShared
      {
         get
         {
            return m_bIsShared;
         }
         set
         {
            m_bIsShared = value;
            // Raises the event for the derived ImageVisibility, because that property's value is
            // computed from this flag.
            NotifyPropertyChanged("ImageVisibility");
         }
      }

      public Visibility ImageVisibility
      {
         get
         {
            // False maps to Collapsed, which takes no layout space, and true maps to Visible.
            if (IsShared == false)
               return Visibility.Collapsed;

            return Visibility.Visible;
         }
      }

      public event PropertyChangedEventHandler PropertyChanged;
      protected internal void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
      {
         // Nothing is raised when no handler is attached.
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }
   }
}
