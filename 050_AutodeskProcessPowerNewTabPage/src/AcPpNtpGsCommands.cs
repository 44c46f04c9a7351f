/*
 * Defines the five wizard commands, each pairing a standard WPF command with a page rule and an
 * Executed handler. Close and Help apply only on the last page, NextPage and Stop on every page
 * but the last, and PreviousPage on every page but the first. On a two-page wizard, the first page
 * therefore offers Next and Stop, and the second offers Previous, Close and Help. Each handler
 * marks the event handled before acting.
 */
using System;
using System.Windows.Input;

namespace Autodesk.ProcessPower.NewTabPage
{
	internal class AcPpNtpGsCloseCommand : AcPpNtpGsCommand, IAcPpNtpGsCommand
	{
		public AcPpNtpGsCloseCommand() : base(ApplicationCommands.Close)
		{ }

		public override bool enableOnPage(uint pageNum, uint pageCount)
		{
			return enableOnLast(pageNum, pageCount);
		}

		public void executed(Object sender, ExecutedRoutedEventArgs args)
		{
			args.Handled = true;
			AcPpNtpGsCommandTools.closeWindowExecuted(sender, args);
		}
	}

	internal class AcPpNtpGsHelpCommand : AcPpNtpGsCommand, IAcPpNtpGsCommand
	{
		public AcPpNtpGsHelpCommand() : base(ApplicationCommands.Help)
		{ }

		public override bool enableOnPage(uint pageNum, uint pageCount)
		{
			return enableOnLast(pageNum, pageCount);
		}

		public void executed(Object sender, ExecutedRoutedEventArgs args)
		{
			args.Handled = true;
			HelpHookup.HelpHookup.InvokeHelpTopic("StartUsingPlant3DDialog");
		}
	}

	internal class AcPpNtpGsNextPageCommand : AcPpNtpGsCommand, IAcPpNtpGsCommand
	{
		public AcPpNtpGsNextPageCommand() : base(NavigationCommands.NextPage)
		{ }

		public override bool enableOnPage(uint pageNum, uint pageCount)
		{
			return enableNotLast(pageNum, pageCount);
		}

		public void executed(Object sender, ExecutedRoutedEventArgs args)
		{
			args.Handled = true;
			// The lambda's result is the step's success: nextPage returns false on the last page,
			// and movePageExecuted then stops without rebinding or notifying.
			movePageExecuted(sender, args,
				(AcPpNtpGsPages pages) => { return pages.nextPage(); });
		}
	}

	internal class AcPpNtpGsPreviousPageCommand : AcPpNtpGsCommand, IAcPpNtpGsCommand
	{
		public AcPpNtpGsPreviousPageCommand() : base(NavigationCommands.PreviousPage)
		{ }

		public override bool enableOnPage(uint pageNum, uint pageCount)
		{
			return enableNotFirst(pageNum, pageCount);
		}

		public void executed(Object sender, ExecutedRoutedEventArgs args)
		{
			args.Handled = true;
			movePageExecuted(sender, args,
				(AcPpNtpGsPages pages) => { return pages.previousPage(); });
		}
	}

	internal class AcPpNtpGsStopCommand : AcPpNtpGsCommand, IAcPpNtpGsCommand
	{
		public AcPpNtpGsStopCommand() : base(ApplicationCommands.Stop)
		{ }

		public override bool enableOnPage(uint pageNum, uint pageCount)
		{
			return enableNotLast(pageNum, pageCount);
		}

		/// <summary>
		/// Stop closes the window just as Close does, but it is offered on the pages where Close is
		/// not.
		/// </summary>
		public void executed(Object sender, ExecutedRoutedEventArgs args)
		{
			args.Handled = true;
			AcPpNtpGsCommandTools.closeWindowExecuted(sender, args);
		}
	}
}
