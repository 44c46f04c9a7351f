/*
 * Code-behind for the projects page. It provides CanExecute handlers that either always allow a
 * command or require a current project, and Executed handlers that close the enclosing window and
 * then run the matching project action.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.ProcessPower.NewTabPage
{
	public partial class AcPpNtpGsProjects : UserControl
	{
// Constructors

		public AcPpNtpGsProjects()
		{
			InitializeComponent();
		}

// Public methods (event handlers)

		public void canExecuteAlways(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		public void canExecuteCurrentProject(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (AcPpNtpUiTools.currentProject != null);
		}

		public void create3DModelExecuted(object sender, ExecutedRoutedEventArgs args)
		{
			closeExecuted(sender, args,
				() =>
				{
					AcPpNtpUiTools.actionCreate3DModel();
				});
		}

		public void createPnIDExecuted(object sender, ExecutedRoutedEventArgs args)
		{
			closeExecuted(sender, args,
				() =>
				{
					AcPpNtpUiTools.actionCreatePnID();
				});
		}

		public void openProjectExecuted(object sender, ExecutedRoutedEventArgs args)
		{
			closeExecuted(sender, args,
				() =>
				{
					AcPpNtpUiTools.actionOpenProject();
				});
		}

		public void showProjectManagerExecuted(object sender, ExecutedRoutedEventArgs args)
		{
			closeExecuted(sender, args,
				() =>
				{
					AcPpNtpUiTools.actionShowProjectManager();
				});
		}

// Private methods (event handler helpers)

		private void closeExecuted(object sender, ExecutedRoutedEventArgs args, System.Action action)
		{
			// The window is closed before the action runs; if no ancestor window is found, nothing
			// is closed but the action still runs.
			AcPpNtpGsCommandTools.closeWindowExecuted(sender, args);
			action?.Invoke();
		}
	}
}
