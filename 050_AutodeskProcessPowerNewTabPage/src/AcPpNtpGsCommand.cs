/*
 * Base class for the wizard's page-aware commands. It wraps a RoutedUICommand and answers WPF
 * CanExecute queries by asking the subclass whether it applies to the current page of the
 * AcPpNtpGsPages found from the sender. It also offers shared page rules and a move helper that
 * runs a page step, rebinds the window's keys and announces the move.
 */
using System;
using System.Windows.Input;

namespace Autodesk.ProcessPower.NewTabPage
{
	internal class AcPpNtpGsCommand
	{
		public AcPpNtpGsCommand(RoutedUICommand ruc)
		{
			m_ruc = ruc;
		}

		public void canExecute(Object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = enableOnCurrent(sender);
		}

		public bool enableOnCurrent(Object sender)
		{
			AcPpNtpGsPages pages = null;

			// Short-circuits: when getPages returns false, enableOnPage is never called and the
			// command reports disabled.
			return AcPpNtpUiTools.getPages(ref pages, sender)
					&& enableOnPage(pages.currentPageNumber, pages.pageCount);
		}

		public virtual bool enableOnPage(uint pageNum, uint pageCount)
		{
			return false;
		}

		public string name { get { return m_ruc.Name; } }

		public RoutedUICommand routedUiCmd { get { return m_ruc; } }

		protected bool enableNotFirst(uint pageNum, uint pageCount)
		{
			return (pageNum != 0);
		}

		protected bool enableNotLast(uint pageNum, uint pageCount)
		{
			// With pageCount 2, page 0 gives 1 < 2, which is true, and page 1 gives 2 < 2, which
			// is false.
			return (pageNum + 1 < pageCount);
		}

		protected bool enableOnLast(uint pageNum, uint pageCount)
		{
			return (pageNum + 1 == pageCount);
		}

		protected void movePageExecuted(Object sender, ExecutedRoutedEventArgs args,
											Func<AcPpNtpGsPages, bool> action)
		{
			AcPpNtpGsPages pages = null;
			if (!AcPpNtpUiTools.getPages(ref pages, sender))
			{
				return;
			}

			// A false result means the page did not change, so key bindings and page-moved
			// listeners are left as they were.
			if (!action(pages))
			{
				return;
			}

			System.Windows.Window window = null;
			if (AcPpNtpUiTools.getAs<System.Windows.Window>(ref window, sender))
			{
				AcPpNtpGsCommandTools.bindInput(window.InputBindings, sender);
			}

			AcPpNtpGsCommandTools.notifyPageMoved(this, sender);
		}

		private RoutedUICommand m_ruc;
	}
}
