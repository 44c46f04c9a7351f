/*
 * Turns command-line arguments into public fields. Arguments starting with '/' are options, which
 * GetOptionStrings reads as a lowercased key and an optional value after the first colon. The
 * constructor switches on that key, treats the remaining non-empty arguments as one or two
 * positional paths, and then expands environment variables in the config, input and output paths.
 * IsoService.StartIsoEngineProcess relies on this format when it relaunches the executable with
 * /e, /language and /regroot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.Iso.Runtime
{
    /// <summary>
    /// Flags, so /s and /e on one command line combine into IsoServiceIsoEngine.
    /// </summary>
    [Flags]
    public enum ApplicationCommand
    {
        None = 0,
        IsoService = 1 << 0,
        IsoEngine = 1 << 1,
        IsoServiceIsoEngine = IsoService | IsoEngine
    }

    public class ApplicationArgs
    {
        private const char COMMAND_DELIM = '/';
        private static readonly char[] COMMAND_DELIM_ARR = new char[] { COMMAND_DELIM };

        private static readonly char[] OPTION_DELIM_ARR = new char[] { ':' };

        public ApplicationCommand Command;

        /// <summary>
        /// Set by /s or /e when it carries a value; the last such argument wins.
        /// </summary>
        public string PID;

        public string ConfigFilePath;

        public string InputPath;

        public string OutputPath;

        public string RegRoot;

        /// <summary>
        /// Stays en-US unless a /language option has a non-empty value.
        /// </summary>
        public string CurrentLanguageCode = "en-US";

        public ApplicationArgs(string[] args)
        {
            Command = ApplicationCommand.None;

            foreach (string arg in args)
            {
                KeyValuePair<string, string>? option = GetOptionStrings(arg);
                if (!option.HasValue)
                    continue;

                // Unknown keys are ignored. An option with an empty value still sets its command
                // flag but leaves its field unchanged.
                switch (option.Value.Key)
                {
                    case "s":
                        Command |= ApplicationCommand.IsoService;
                        if (!string.IsNullOrEmpty(option.Value.Value))
                        {
                            PID = option.Value.Value;
                        }
                        break;

                    case "e":
                        Command |= ApplicationCommand.IsoEngine;
                        if (!string.IsNullOrEmpty(option.Value.Value))
                        {
                            PID = option.Value.Value;
                        }
                        break;

                    case "config":
                        if (!string.IsNullOrEmpty(option.Value.Value))
                        {
                            ConfigFilePath = option.Value.Value;
                        }
                        break;

                    case "language":
                        if (!string.IsNullOrEmpty(option.Value.Value))
                        {
                            CurrentLanguageCode = option.Value.Value;
                        }
                        break;

                    case "regroot":
                        if (!string.IsNullOrEmpty(option.Value.Value))
                        {
                            RegRoot = option.Value.Value;
                        }
                        break;
                }
            }

            // One positional argument sets InputPath, and two set InputPath and OutputPath; none,
            // or three and more, leave both null. Example: '/e:7 a.dwg out' gives InputPath a.dwg
            // and OutputPath out.
            IEnumerable<string> nonOptionArgs = args.Where(a => !string.IsNullOrEmpty(a) && (a[0] != COMMAND_DELIM));
            var argsCount = nonOptionArgs.Count();
            if (argsCount == 1)
            {
                InputPath = nonOptionArgs.First();
            }
            else if (argsCount == 2)
            {
                InputPath = nonOptionArgs.First();
                OutputPath = nonOptionArgs.Last();
            }

            if (!string.IsNullOrEmpty(ConfigFilePath))
                ConfigFilePath = Environment.ExpandEnvironmentVariables(ConfigFilePath);

            if (!string.IsNullOrEmpty(InputPath))
                InputPath = Environment.ExpandEnvironmentVariables(InputPath);

            if (!string.IsNullOrEmpty(OutputPath))
                OutputPath = Environment.ExpandEnvironmentVariables(OutputPath);
        }

        /// <summary>
        /// Returns null for empty and non-option arguments. All leading slashes are removed, then
        /// the rest is split only at the first colon: '/Config:C:\a.xml' gives key 'config' and
        /// value 'C:\a.xml', and '/e:' gives an empty value.
        /// </summary>
        protected KeyValuePair<string, string>? GetOptionStrings(string argument)
        {
            if (string.IsNullOrEmpty(argument))
                return null;

            if (argument[0] != COMMAND_DELIM)
                return null;

            argument = argument.TrimStart(COMMAND_DELIM_ARR);
            string[] options = argument.Split(OPTION_DELIM_ARR, 2, StringSplitOptions.RemoveEmptyEntries);
            // A bare '/' leaves nothing to split, so it is ignored.
            if (options.Length == 0)
                return null;

            options[0] = options[0].ToLowerInvariant();

            return new KeyValuePair<string, string>(options[0],
                                                       options.Length > 1 ? options[1] : string.Empty);
        }
    }
}
