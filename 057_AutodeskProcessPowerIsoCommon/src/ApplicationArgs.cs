/*
 * Parses command-line arguments into public fields. Arguments that start with '/' are read as
 * option:value pairs, and the other non-empty arguments are taken as input and output paths. The
 * constructor reads the options first, then picks the paths, then expands environment variables in
 * the config, input and output paths. Unknown options are ignored, and a repeated option keeps its
 * last non-empty value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.Iso.Common
{
    /// <summary>
    /// Represents a parsed array of command line arguments.
    /// </summary>
    public class ApplicationArgs
    {
        /// <summary>
        /// Only a leading '/' marks an option; the same test keeps those arguments out of the
        /// positional paths.
        /// </summary>
        private const char COMMAND_DELIM = '/';

        private static readonly char[] COMMAND_DELIM_ARR = new char[] { COMMAND_DELIM };

        /// <summary>
        /// The option name is split from its value at the first colon only, so a value such as a
        /// drive path keeps its own colons.
        /// </summary>
        private static readonly char[] OPTION_DELIM_ARR = new char[] { ':' };

        /// <summary>
        /// Default timeout in milliseconds
        /// </summary>
        public static Int32 DefaultTimeout = 1800000;

        /// <summary>
        /// The constructor sets this to None, and no option below changes it.
        /// </summary>
        public ApplicationCommand Command;

        public string CurrentLanguageCode = "en-US";

        public string PID;

        public string ConfigFilePath;

        public string InputPath;

        public string OutputPath;

        public string RegRoot;

        /// <summary>
        /// Stays 0 unless a timeout option appears; once set, it is in milliseconds.
        /// </summary>
        public Int32 Timeout;

        public string Port;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationArgs"/> class from the supplied string array of command line arguments.
        /// </summary>
        /// <param name="args">The string array of command line arguments to parse.</param>
        public ApplicationArgs(string[] args)
        {
            // initialize to none
            //
            this.Command = ApplicationCommand.None;

            for (int i = 0; i < args.Length; ++i)
            {
                // perform string splitting to separate option and value pairings
                //
                KeyValuePair<string, string>? options = GetOptionStrings(args[i]);
                // Arguments that are empty or do not begin with '/' yield no pair and are skipped.
                if (options.HasValue && options.HasValue)
                {
                    string option = options.Value.Key;
                    string value = options.Value.Value;

                    // Option names arrive lower-cased, so '/Config:x' matches "config"; values
                    // keep their case.
                    switch (option)
                    {
                        case "config":
                            {
                                // An option given without a value, such as '/config', leaves the
                                // field unchanged.
                                if (!string.IsNullOrEmpty(value))
                                {
                                    ConfigFilePath = value;
                                }
                                break;
                            }

                        case "language":
                            {
                                if (!string.IsNullOrEmpty(value))
                                {
                                    CurrentLanguageCode = value;
                                }
                                break;
                            }

                        case "regroot":
                            {
                                if (!string.IsNullOrEmpty(value))
                                {
                                    RegRoot = value;
                                }
                                break;
                            }

                        case "port":
                            {
                                if (!string.IsNullOrEmpty(value))
                                {
                                    Port = value;
                                }
                                break;
                            }

                        case "timeout":
                            {
                                // 30 minutes is default
                                //
                                Timeout = DefaultTimeout;

                                // A value that is not an integer keeps the default. For example,
                                // '/timeout:5' gives 5 * 60 * 1000 = 300000 ms, while
                                // '/timeout:abc' gives 1800000.
                                Int32 token = 0;

                                if (Int32.TryParse(value, out token))
                                {
                                    // convert minutes to milliseconds
                                    //
                                    Timeout = token * 60 * 1000;
                                }
                            }
                            break;
                    }
                }
            }

            // Positional arguments are those not starting with '/', taken in their given order.
            IEnumerable<string> paths = args.Where((string a) => !string.IsNullOrEmpty(a) && a[0] != COMMAND_DELIM);

            int numArgs = paths.Count();

            // One path sets only InputPath, two set InputPath then OutputPath, and none or three
            // or more set neither.
            if (numArgs == 1)
            {
                InputPath = paths.First();
            }
            else if (numArgs == 2)
            {
                InputPath = paths.First();

                OutputPath = paths.Last();
            }

            // Only these three path fields get %NAME% expansion; the other values stay as given.
            if (!string.IsNullOrEmpty(ConfigFilePath))
            {
                ConfigFilePath = Environment.ExpandEnvironmentVariables(ConfigFilePath);
            }

            if (!string.IsNullOrEmpty(InputPath))
            {
                InputPath = Environment.ExpandEnvironmentVariables(InputPath);
            }

            if (!string.IsNullOrEmpty(OutputPath))
            {
                OutputPath = Environment.ExpandEnvironmentVariables(OutputPath);
            }
        }

        /// <summary>
        /// Returns null for an empty argument, one without a leading '/', or one with nothing after
        /// the slashes. Otherwise it returns the lower-cased name with the value, or an empty value
        /// when no colon follows.
        /// </summary>
        protected KeyValuePair<string, string>? GetOptionStrings(string argument)
        {
            if (string.IsNullOrEmpty(argument))
            {
                return null;
            }

            // must have a valid command delimiter
            //
            if (argument[0] != COMMAND_DELIM)
            {
                return null;
            }

            // strip command delimiters from the argument
            //
            argument = argument.TrimStart(COMMAND_DELIM_ARR);

            // break "command:option" pair
            //
            string[] arr = argument.Split(OPTION_DELIM_ARR, 2, StringSplitOptions.RemoveEmptyEntries);

            // All leading slashes are removed, so '//port:80' gives "port" and "80"; a bare '/'
            // leaves an empty string that splits into no parts.
            if (arr.Length == 0)
            {
                return null;
            }

            arr[0] = arr[0].ToLowerInvariant();

            // '/language:de-DE' gives ("language", "de-DE"), and '/config' gives ("config", "").
            return arr.Length > 1 ? new KeyValuePair<string, string>(arr[0], arr[1]) : new KeyValuePair<string, string>(arr[0], string.Empty);
        }
    }
}
