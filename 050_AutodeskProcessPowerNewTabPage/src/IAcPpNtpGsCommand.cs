/*
 * Contract for a get-started window command: its name, its routed UI command, handlers for
 * can-execute and executed routing, and checks that decide enablement from the sender and from the
 * page number within the page count.
 */
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
namespace Autodesk.ProcessPower.NewTabPage {
   interface IAcPpNtpGsCommand {
      void canExecute(object sender, CanExecuteRoutedEventArgs e);
      bool enableOnCurrent(object sender);
      bool enableOnPage(uint pageNum, uint pageCount);
      void executed(object sender, ExecutedRoutedEventArgs args);
      string name { get; }
      RoutedUICommand routedUiCmd { get; }
   }
}
