/*
 * Exposes the projects page's custom routed commands as static properties. Each command is created
 * on first read and returned as that same instance afterwards.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.ProcessPower.NewTabPage
{
	public static class AcPpNtpGsProjectsCommands
	{
// Properies

		public static RoutedUICommand create3DModelCmd
		{
			get
			{
				// The first read stores the new command, and later reads return that instance, so
				// bindings and command sources that read this property at different times refer to
				// the same object.
				if (m_create3DModelCmd == null)
				{
					m_create3DModelCmd = new RoutedUICommand();
				}

				return m_create3DModelCmd;
			}
		}

		public static RoutedUICommand createPnIDCmd
		{
			get
			{
				// Same create-once pattern as create3DModelCmd.
				if (m_createPnIDCmd == null)
				{
					m_createPnIDCmd = new RoutedUICommand();
				}

				return m_createPnIDCmd;
			}
		}

		public static RoutedUICommand getStartedCmd
		{
			get
			{
				// Same create-once pattern as create3DModelCmd.
				if (m_getStartedCmd == null)
				{
					m_getStartedCmd = new RoutedUICommand();
				}

				return m_getStartedCmd;
			}
		}

		public static RoutedUICommand openFilesCmd
		{
			get
			{
				// Same create-once pattern as create3DModelCmd.
				if (m_openFilesCmd == null)
				{
					m_openFilesCmd = new RoutedUICommand();
				}

				return m_openFilesCmd;
			}
		}

		public static RoutedUICommand openProjectCmd
		{
			get
			{
				// Same create-once pattern as create3DModelCmd.
				if (m_openProjectCmd == null)
				{
					m_openProjectCmd = new RoutedUICommand();
				}

				return m_openProjectCmd;
			}
		}

		public static RoutedUICommand showProjectManagerCmd
		{
			get
			{
				// Same create-once pattern as create3DModelCmd.
				if (m_showProjectManagerCmd == null)
				{
					m_showProjectManagerCmd = new RoutedUICommand();
				}

				return m_showProjectManagerCmd;
			}
		}

// Private members

		private static RoutedUICommand m_create3DModelCmd;
		private static RoutedUICommand m_createPnIDCmd;
		private static RoutedUICommand m_getStartedCmd;
		private static RoutedUICommand m_openFilesCmd;
		private static RoutedUICommand m_openProjectCmd;
		private static RoutedUICommand m_showProjectManagerCmd;
	}
}
