/*
 * Holds the fixed set of wizard commands and wires them into a window. bindCommands adds one
 * CommandBinding per command. bindInput rebuilds the window's key bindings from the
 * "WindowKeyBindingArray" resource, keeping only keys whose command applies to the current page
 * and binding leftover keys from s_disabledKeys to NotACommand. Page moves are announced through a
 * static event that listeners join with registerPageMoved; the event carries the command map so
 * listeners can look commands up by name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Autodesk.ProcessPower.NewTabPage
{
	internal static class AcPpNtpGsCommandTools
	{
		public sealed class PageMovedEventArgs : EventArgs
		{
			public IDictionary<string, IAcPpNtpGsCommand> commandMap { get; set; }
			public Object source { get; set; }
		}

// Constructors

		static AcPpNtpGsCommandTools()
		{
			s_commands = new IAcPpNtpGsCommand[]
				{
					new AcPpNtpGsCloseCommand(),
					new AcPpNtpGsHelpCommand(),
					new AcPpNtpGsNextPageCommand(),
					new AcPpNtpGsPreviousPageCommand(),
					new AcPpNtpGsStopCommand()
				};

			s_commandMap = new Dictionary<string, IAcPpNtpGsCommand>();
			// Keyed by RoutedUICommand.Name; a later command with the same name would replace an
			// earlier one. bindInput and the window's buttons look commands up here.
			Array.ForEach(s_commands, (IAcPpNtpGsCommand cmd) => { s_commandMap[cmd.name] = cmd; });

			s_disabledMap = new Dictionary<Key, KeyBinding>();
			Array.ForEach(s_disabledKeys, (Key key) =>
            {
                // Each listed key gets a binding to ApplicationCommands.NotACommand, which
                // bindInput uses in place of that key's real binding when the real one is dropped.
                s_disabledMap[key] = new KeyBinding(ApplicationCommands.NotACommand, new KeyGesture(key));
            });
		}

// Public methods

		public static void bindCommands(CommandBindingCollection bindings)
		{
            Array.ForEach(s_commands, (IAcPpNtpGsCommand cmd) =>
            {
                bindings.Add(new CommandBinding(cmd.routedUiCmd, cmd.executed, cmd.canExecute));
            });
        }

		public static void bindInput(InputBindingCollection bindings, Object sender)
		{
			FrameworkElement element = null;
			if (!AcPpNtpUiTools.getAs<FrameworkElement>(ref element, sender))
			{
				return;
			}

			Object resource = element.FindResource("WindowKeyBindingArray");
			if (resource == null)
			{
				return;
			}

			KeyBinding[] keyBindings = resource as KeyBinding[];
			if (keyBindings == null)
			{
				return;
			}

			AcPpNtpGsPages pages = null;
			if (!AcPpNtpUiTools.getPages(ref pages, sender))
			{
				return;
			}

			// Cleared only after every lookup has succeeded, so an early return keeps the previous
			// bindings.
			bindings.Clear();

			// Cloned so marking a key as used, by setting it to Key.None, leaves the static array
			// untouched for the next call.
			Key[] keysLeft = (Key[])s_disabledKeys.Clone();
            uint pageCount = pages.pageCount;
            uint pageNum = pages.currentPageNumber;

			foreach (KeyBinding keyBinding in keyBindings)
			{
                RoutedCommand command = keyBinding.Command as RoutedCommand;
                // A binding survives only if its command is a known one and is enabled on the
                // current page. For example, on page 1 of 2, Close, Help and PreviousPage stay,
                // while NextPage and Stop are dropped.
                if ((command != null) && s_commandMap.ContainsKey(command.Name) && s_commandMap[command.Name].enableOnPage(pageNum, pageCount))
                {
					bindings.Add(keyBinding);

					int index = Array.IndexOf(keysLeft, keyBinding.Key);
					if (index >= 0)
                    {
						keysLeft[index] = Key.None;
                    }
				}
			}

			// Any listed key not taken by a surviving binding, such as F1 when Help is not enabled
			// on this page, gets the NotACommand binding.
			Array.ForEach(keysLeft, (Key key) =>
			{
				if (key == Key.None)
				{
					return;
				}

				if (s_disabledMap.ContainsKey(key))
				{
					bindings.Add(s_disabledMap[key]);
				}
			});
		}

		public static void closeWindowExecuted(Object sender, ExecutedRoutedEventArgs args)
		{
			System.Windows.Window window = AcPpNtpUiTools.getAncestorWindow(sender);
			if (window != null)
			{
				window.Close();
			}
		}

		public static void notifyPageMoved(Object pmSender, Object pmSource)
		{
			// Read once into a local so the null check and the call use the same handler list.
			EventHandler<PageMovedEventArgs> handler = s_pageMoved;
			if (handler != null)
			{
				handler(pmSender, new PageMovedEventArgs() { commandMap = s_commandMap, source = pmSource });
			}
		}

		public static void registerPageMoved(EventHandler<PageMovedEventArgs> handler)
		{
			// Handlers accumulate, and every registered handler runs on each notifyPageMoved.
			s_pageMoved += handler;
		}

// Private members

		private static Dictionary<string, IAcPpNtpGsCommand> s_commandMap;
		private static IAcPpNtpGsCommand[] s_commands;
		private static Key[] s_disabledKeys = new Key[] { Key.F1 };
		private static Dictionary<Key, KeyBinding> s_disabledMap;
		private static event EventHandler<PageMovedEventArgs> s_pageMoved;
	}
}
