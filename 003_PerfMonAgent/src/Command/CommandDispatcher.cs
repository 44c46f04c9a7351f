/*
 * Builds the ICommand for the parsed action and runs it. Start, Stop and Monitor each get a fresh
 * instance; any other action prints the usage text instead. Options are rekeyed from CommandOption
 * to the enum's int value before the command sees them, so a command reads an option by that
 * number.
 */
using System;
using System.Collections.Generic;
using PerfMonAgent.Utility;

namespace PerfMonAgent.Command
{
    /// <summary>
    /// Runs the parsed command with its options keyed by their CommandOption number, or prints
    /// the usage text.
    /// </summary>
    static class CommandDispatcher
    {
        public static int DispatchCommand(CommandAction action, Dictionary<CommandOption, object> options)
        {
            ICommand command;
            // kUsage, and any action outside the three commands, falls to default. Usage is help,
            // not an error, so the exit code is 0.
            switch (action)
            {
                case CommandAction.kStart:
                    command = new Start();
                    break;
                case CommandAction.kStop:
                    command = new Stop();
                    break;
                case CommandAction.kMonitor:
                    command = new Monitor();
                    break;
                default:
                    PrintUsage();
                    return (int)ReturnCode.kOk;
            }

            // Rekeying keeps each value as the parser stored it. For example, /Pid=42 arrives as
            // args[1] = 42 as an int, and /Trace arrives as args[3] = true.
            var args = new Dictionary<int, object>();
            foreach (var option in options)
            {
                args[(int)option.Key] = option.Value;
            }
            Logging.TraceMessage("Dispatching " + action.ToString());
            return command.Invoke(args);
        }

        /// <summary>
        /// Prints the description, the modes and the options, with each mode and option line
        /// indented two spaces. All of the text comes from LocalResources.
        /// </summary>
        private static void PrintUsage()
        {
            Console.WriteLine(LocalResources.ToolDescription);
            Console.WriteLine();
            Console.WriteLine(LocalResources.Usage);
            Console.WriteLine(LocalResources.Modes);
            Console.WriteLine("  " + LocalResources.UsageStart);
            Console.WriteLine("  " + LocalResources.UsageStop);
            Console.WriteLine("  " + LocalResources.UsageMonitor);
            Console.WriteLine("  " + LocalResources.UsageQuestionMark);
            Console.WriteLine(LocalResources.Options);
            Console.WriteLine("  " + LocalResources.UsageUserid);
            Console.WriteLine("  " + LocalResources.UsageVernum);
            Console.WriteLine("  " + LocalResources.UsagePid);
            Console.WriteLine("  " + LocalResources.UsageConfig);
            Console.WriteLine("  " + LocalResources.UsageFile);
            Console.WriteLine("  " + LocalResources.UsageDonotsend);
            Console.WriteLine("  " + LocalResources.UsageTrace);
        }
    }
}
