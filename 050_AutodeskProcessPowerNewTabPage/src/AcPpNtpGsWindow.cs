/*
 * Code-behind for the wizard window. Once the window is loaded, it installs the command and key
 * bindings, ties each navigation button's visibility to page moves, and fires one notification so
 * the buttons start in the right state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.ProcessPower.NewTabPage
{
	public partial class AcPpNtpGsWindow : Window
	{
// Constructors

		public AcPpNtpGsWindow()
		{
			InitializeComponent();
		}

// Private methods

		private static void pageMoved(Object sender, AcPpNtpGsCommandTools.PageMovedEventArgs args, Button button)
		{
			RoutedCommand command = null;
			// Buttons whose Command is not a RoutedCommand, or whose name is empty or unknown, are
			// left unchanged.
			if (!AcPpNtpUiTools.getAs<RoutedCommand>(ref command, button.Command))
			{
				return;
			}

			String cmdName = command.Name;
			if (String.IsNullOrEmpty(cmdName))
            {
				return;
            }

			if (!args.commandMap.ContainsKey(cmdName))
			{
				return;
			}

			IAcPpNtpGsCommand gsCommmand = args.commandMap[cmdName];
			// Collapsed rather than hidden, so inapplicable buttons take no layout space;
			// args.source is the sender passed to notifyPageMoved.
			button.Visibility = (gsCommmand.enableOnCurrent(args.source)) ? Visibility.Visible
																			: Visibility.Collapsed;
		}

		private void windowLoaded(Object sender, EventArgs args)
		{
			Window window = sender as Window;

			AcPpNtpGsCommandTools.bindCommands(window.CommandBindings);
			AcPpNtpGsCommandTools.bindInput(window.InputBindings, sender);

			Button[] buttons = new System.Windows.Controls.Button[]
						{
							AcPpNtpGsWindowCloseButton,
							AcPpNtpGsWindowHelpButton,
							AcPpNtpGsWindowNextPageButton,
							AcPpNtpGsWindowPreviousPageButton,
							AcPpNtpGsWindowStopButton,
						};

			foreach (Button button in buttons)
			{
                // One handler per button, each capturing its own button, so every page move
                // updates all five.
                AcPpNtpGsCommandTools.registerPageMoved((object pmSender, AcPpNtpGsCommandTools.PageMovedEventArgs pmArgs) =>
				{
					pageMoved(pmSender, pmArgs, button);
                });
			}

			// Run once after registration so the initial button visibility matches the current
			// page before any move happens.
			AcPpNtpGsCommandTools.notifyPageMoved(this, window);
		}
	}
}
