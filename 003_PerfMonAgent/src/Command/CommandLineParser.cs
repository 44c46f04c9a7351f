/*
 * Walks the command line once, left to right, sorting each argument into the single command or an
 * option, and stops with false at the first bad one after printing it. kTrace, kDoNotSend and
 * kAnalyzeOnly are switches set to true, kPid must be an integer, and every other option keeps its
 * text. A repeated option overwrites the earlier value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PerfMonAgent.Command
{
    /// <summary>
    /// Reads the agent's command line: one command (/Start, /Stop, /Monitor, /Usage or /?) and
    /// its options, each /Name=value or /Name value, names in any case. No command means usage.
    /// </summary>
    class CommandLineParser
    {
        public CommandAction Action { get; private set; } = CommandAction.kUsage;
        public Dictionary<CommandOption, object> Options { get; } = new Dictionary<CommandOption, object>();

        /// <summary>
        /// args is the whole command line, the program's own path first. Returns false on an
        /// unknown name, a second command, or a missing or malformed value.
        /// </summary>
        public bool Parse(string[] args)
        {
            bool actionGiven = false;
            for (int i = 1; i < args.Length; i++)
            {
                string arg = args[i];
                // A bare '/' or '-', or any argument without one of those prefixes, is rejected;
                // '-' works the same as '/'.
                if (arg.Length < 2 || (arg[0] != '/' && arg[0] != '-'))
                    return Unrecognized(arg);
                string name = arg.Substring(1);
                string value = null;
                // Only the first '=' splits, so /Config=a=b gives the name Config and the value
                // a=b.
                int equals = name.IndexOf('=');
                if (equals >= 0)
                {
                    value = name.Substring(equals + 1);
                    name = name.Substring(0, equals);
                }

                CommandAction action = CommandAction.kUsage;
                CommandOption option;
                // The letters-only test keeps Enum.TryParse to a single member name, so it cannot
                // read a comma-separated list, which it would combine.
                bool plainName = name.All(char.IsLetter);
                // '?' is tested first because it has no letters, and it leaves action at kUsage.
                // Names match in any case, and IsDefined rejects values TryParse produced that are
                // outside the enum.
                if (name == "?" || (plainName && Enum.TryParse("k" + name, true, out action) && Enum.IsDefined(typeof(CommandAction), action)))
                {
                    // A second command, or a command written with =value, fails.
                    if (actionGiven || value != null)
                        return Unrecognized(arg);
                    Action = action;
                    actionGiven = true;
                }
                else if (plainName && Enum.TryParse("k" + name, true, out option) && Enum.IsDefined(typeof(CommandOption), option))
                {
                    // Switches ignore any =value and never consume the next argument.
                    if (option == CommandOption.kTrace || option == CommandOption.kDoNotSend || option == CommandOption.kAnalyzeOnly)
                    {
                        Options[option] = true;
                        continue;
                    }
                    // Without '=', the next argument is taken as the value even if it starts with
                    // '/'. For example, /UserId /Trace sets UserId to the text "/Trace".
                    if (value == null)
                    {
                        // An option with no '=' that is the last argument has no value, so it
                        // fails.
                        if (i + 1 == args.Length)
                            return Unrecognized(arg);
                        value = args[++i];
                    }
                    if (option == CommandOption.kPid)
                    {
                        int processId;
                        // /Pid=abc fails here. The stored value is an int, so commands read this
                        // option as a number, not text.
                        if (!int.TryParse(value, out processId))
                            return Unrecognized(arg);
                        Options[option] = processId;
                    }
                    else
                    {
                        Options[option] = value;
                    }
                }
                else
                {
                    return Unrecognized(arg);
                }
            }
            // If no command was given, Action stays kUsage and the call still succeeds.
            return true;
        }

        /// <summary>
        /// Prints the resource message followed by the argument as typed, and returns false so
        /// callers can return its result directly.
        /// </summary>
        private bool Unrecognized(string arg)
        {
            Console.WriteLine(LocalResources.UnrecognizedCommand + arg);
            return false;
        }
    }
}
