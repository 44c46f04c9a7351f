using System;
using System.IO;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// Represents the variables that can be used in path names and file names for entries and reports
    /// that are stored in the project database.
    /// </summary>
    internal class PathVariables
    {
        #region Public methods
       
        /// <summary>
        /// Sets the value of the specified variable to be used when resolving a path.
        /// </summary>
        public void SetVariable(Variables variable, string value)
        {
            // A second call for the same variable replaces the earlier value, so each variable
            // holds exactly one value.
            if (m_variables.ContainsKey(variable))
                m_variables[variable] = value;
            else
                m_variables.Add(variable, value);
        }

        /// <summary>
        /// Resolves the given path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="extension">The extension of the target file.</param>
        /// <returns>An array that contains an absolute path for the folder as well as the file name.</returns>
        public string[] ResolvePath(string path, string extension)
        {
            // Both separator styles are accepted in patterns. They become backslashes here so the
            // split below sees one separator; ResolveFolderPath later turns them into forward
            // slashes.
            path = path.Replace('/', '\\');
            string fileName = null;
            string folderPath = null;
            string[] fullPath;

            // Get the full folder and file name in one string.
            if (path.Contains(@"\"))
            {
                // Split the path at the separators. We have a folder path (in the first string) and
                // a file name (in the second string).
                string[] arraySplit = path.Split('\\');

                if ((arraySplit != null) && (arraySplit.Length > 1))
                {
                    // The last segment is the file name pattern and everything before it is the
                    // folder pattern. For "[PP]\Reports\[PN]_[C]" the file name is "[PN]_[C]" and
                    // the folder is "[PP]\Reports\". A trailing separator leaves the file name
                    // empty, which is rejected.
                    fileName = arraySplit[arraySplit.Length - 1];
                    if (!string.IsNullOrEmpty(fileName))
                        folderPath = path.Substring(0, path.Length - fileName.Length);
                    else
                        throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax6);
                }
            }
            // Get the absolute root folder (drawing folder, project folder) and the file name as separate strings.
            else if (path.StartsWith("[PP]", StringComparison.Ordinal) || path.StartsWith("[DP]", StringComparison.Ordinal))
            {
                // With no separator, the pattern must start with the four-character tag "[PP]" or
                // "[DP]". The tag alone becomes the folder, so "[PP]Report[C]" gives folder "[PP]"
                // and file name "Report[C]".
                folderPath = path.Substring(0, 4);
                fileName = path.Substring(4);

                if (string.IsNullOrEmpty(fileName))
                    throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax6);
            }

            // A pattern that has no separator and no leading path tag leaves both parts null and
            // ends here.
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(folderPath))
                throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax1);

            fullPath = ResolvePath(folderPath, fileName, extension);

            if (string.IsNullOrEmpty(fullPath[0]) || string.IsNullOrEmpty(fullPath[1]))
                throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax1);

            return fullPath;
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Resolves the given path.
        /// </summary>
        /// <param name="folderPath">The folder path containing the folder and, optionally, the file name.</param>
        /// <param name="fileName">The file name without path.</param>
        /// <param name="extension">The extension of the target file.</param>
        /// <returns>An array that contains an absolute path for the folder as well as the file name.</returns>
        private string[] ResolvePath(string folderPath, string fileName, string extension)
        {
            string[] fullPathToFile = new string[2];

            if (string.IsNullOrEmpty(folderPath))
                throw new ArgumentException(Resources.ReportCreator.Msg_InvalidArgument, nameof(folderPath));
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentException(Resources.ReportCreator.Msg_InvalidArgument, nameof(fileName));

            // The folder is resolved first because ResolveFileName needs the finished folder to
            // test which counter values are already taken.
            fullPathToFile[0] = ResolveFolderPath(folderPath);
            char[] invalidCharacters = null;

            // Only wildcard and quoting characters are refused in the folder. Colons and
            // separators must pass because the resolved folder is an absolute path such as
            // "C:\...".
            invalidCharacters = new char[] { '*', '?', '"', '<', '>', '|' };
            foreach (char invalidCharacter in invalidCharacters)
            {
                if (fullPathToFile[0].Contains("" + invalidCharacter))
                    throw new SyntaxException(String.Format(Resources.ReportCreator.Msg_InvalidCharacters, invalidCharacter));
            }

            fullPathToFile[1] = ResolveFileName(fileName, fullPathToFile[0], extension);
            // The full set of invalid file-name characters includes separators and ':'. The check
            // runs after substitution, so a variable value containing such a character is rejected
            // too.
            invalidCharacters = Path.GetInvalidFileNameChars();
            foreach (char invalidCharacter in invalidCharacters)
            {
                if (fullPathToFile[1].Contains("" + invalidCharacter))
                    throw new SyntaxException(String.Format(Resources.ReportCreator.Msg_InvalidCharacters, invalidCharacter));
            }

            return fullPathToFile;
        }

        /// <summary>
        /// Resolves a given file path containing variables denoted by square parentheses.
        /// </summary>
        /// <param name="fileName">Must not contains any slashes.</param>
        /// <param name="filePath">This method will use this parameter as a base for the file name.</param>
        /// <param name="extension">This method uses this parameter to find out if the file is an existing file.</param>
        /// <returns>The absolute file path.</returns>
        /// <exception cref="SyntaxException">Thrown if the path contains invalid characters or syntax.</exception>
        private string ResolveFileName(string fileName, string filePath, string extension)
        {
            // Find out whether all variables can be resolved.
            char[] openSeparator = { '[' };
            char[] closingSeparator = { ']' };

            List<string> input = new List<string>();
            string unresolvedString = fileName;
            bool counterActive = false;
            // The counter starts at 1. Each retry rebuilds the whole name from the pattern with
            // the next value, so every [C] in one name gets the same number.
            int currentCounter = 1;
            string output;

            while (true)
            {
                if (unresolvedString.Contains("["))              // Asssumption: The value does not start with a variable.
                {
                    do
                    {
                        // SplitString drops empty pieces. A pattern that starts with '[' therefore
                        // yields one piece, and no literal prefix is added.
                        string[] splittedVariableValuePair = SplitString(unresolvedString, openSeparator, 2);
                        unresolvedString = splittedVariableValuePair[0];
                        if (splittedVariableValuePair.Length == 2)
                        {
                            input.Add(splittedVariableValuePair[0]);
                            unresolvedString = splittedVariableValuePair[1];
                        }

                        // An empty variable name, as in "[]", is rejected.
                        if (unresolvedString[0] == ']')
                            throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax1);

                        // The current string should start with a variable now.
                        splittedVariableValuePair = SplitString(unresolvedString, closingSeparator, 2);
                        if (splittedVariableValuePair == null)
                            throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax1);

                        string variableName = splittedVariableValuePair[0];
                        // [PP] and [DP] may only appear in the folder part, never in the file
                        // name.
                        if (IsPathVariable(variableName))
                            throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax1);
                        else
                            input.Add(GetVariableValue(variableName, currentCounter));

                        // Only a pattern containing [C] triggers the retry loop below. Without
                        // [C], the name is returned even if the file already exists.
                        if (IsCounterVariable(variableName))
                            counterActive = true;

                        if (splittedVariableValuePair.Length != 2)
                        {
                            // Nothing follows the last variable.
                            unresolvedString = string.Empty;
                            break;
                        }

                        unresolvedString = splittedVariableValuePair[1];
                    }
                    while (unresolvedString.Contains("["));
                    // Keeps any literal text after the last variable.
                    input.Add(unresolvedString);
                }
                else                                             // No variable - nothing to resolve
                    input.Add(unresolvedString);

                output = ConcatenateStrings(input);
                // The extension is appended directly, so it must include its leading dot. If
                // "Report_1.pdf" exists, the loop retries and tests "Report_2.pdf", and so on.
                if (counterActive && File.Exists(filePath + @"\" + output + extension))
                {
                    input.Clear();
                    unresolvedString = fileName;
                    currentCounter++;
                }
                else
                    break;
            }

            return output;
        }

        /// <summary>
        /// Resolves the specified folder path containing variables denoted by square parentheses.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <returns>The absolute folder path.</returns>
        /// <exception cref="SyntaxException">Thrown if the path or syntax contains invalid characters.</exception>
        private string ResolveFolderPath(string folderPath)
        {
            // Only one path variable is allowed in the whole folder pattern; a second one is
            // rejected.
            bool projectVariableDefined = false;
            int currentCounter = 1;

            // This is ok.
            if (Path.IsPathRooted(folderPath) && !folderPath.StartsWith(@"\", StringComparison.Ordinal) && !folderPath.StartsWith(@"/", StringComparison.Ordinal))
            {
            }
            // Let a path variable come first.
            else if (!StartsWithPathVariable(folderPath))
            {
                // Reached when the folder is neither an absolute drive path nor starts with [PP]
                // or [DP]. A leading separator counts as rooted for IsPathRooted but is refused
                // here.
                throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax2);
            }

            folderPath = folderPath.Replace('\\', '/');
            // Empty entries are dropped, so doubled separators and the trailing separator left by
            // ResolvePath vanish. "[PP]\Reports\" becomes "[PP]" and "Reports".
            string[] pathComponents = folderPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // Find out whether all variables can be resolved.
            char[] openSeparator = { '[' };
            char[] closingSeparator = { ']' };

            List<string> output = new List<string>();
            foreach (string pathComponent in pathComponents)
            {
                bool appendWithSeparator = false;
                if (string.IsNullOrEmpty(pathComponent))
                    continue;

                // The counter restarts for each folder level, so a [C] in one level counts
                // independently of the others.
                currentCounter = 1;

                if (pathComponent.Contains("["))
                {
                    List<string> input = new List<string>();
                    string unresolvedString = pathComponent;
                    string resolvedString = "";
                    while (true)
                    {
                        bool counterActive = false;
                        do
                        {
                            string[] splittedVariableValuePair = SplitString(unresolvedString, openSeparator, 2);
                            if ((splittedVariableValuePair == null) || (splittedVariableValuePair.Length == 0))
                                throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax1);

                            string value = splittedVariableValuePair[0];

                            if (splittedVariableValuePair.Length == 2)
                            {
                                input.Add(splittedVariableValuePair[0]);
                                value = splittedVariableValuePair[1];
                            }

                            // An opening bracket without a matching closing bracket is rejected.
                            if (!value.Contains("]"))
                                throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax3);

                            // The current string should start with a variable now.
                            string[] variableValuePair = SplitString(value, closingSeparator, 2);
                            if ((variableValuePair == null) || (variableValuePair.Length == 0))
                                throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax1);

                            string variableName = variableValuePair[0];
                            if (IsPathVariable(variableName))
                            {
                                if (projectVariableDefined)
                                    throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax7);

                                appendWithSeparator = true;
                                projectVariableDefined = true;
                                // The path variable must start the whole folder pattern, not just
                                // the current level, so "Reports/[PP]" is rejected.
                                if (!folderPath.StartsWith("[" + variableName + "]", StringComparison.Ordinal))
                                    throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax8);
                            }
                            string aPath = GetVariableValue(variableName, currentCounter);
                            if (IsCounterVariable(variableName))
                                counterActive = true;

                            input.Add(aPath);

                            if (variableValuePair.Length == 1)
                            {
                                // Nothing follows the last variable.
                                unresolvedString = string.Empty;
                                break;
                            }

                            unresolvedString = variableValuePair[1];

                        } while (unresolvedString.Contains("["));
                        input.Add(unresolvedString);

                        // Text directly after a path variable becomes a subfolder of it.
                        // "[PP]Reports" resolves to the project path combined with "Reports". For
                        // "[PP]" alone, the value is combined with an empty string, which leaves
                        // it unchanged.
                        if (appendWithSeparator && input.Count > 1)
                        {
                            string joinedPath = Path.Combine(input[0], input[1]);
                            input.RemoveAt(0);
                            input.RemoveAt(0);
                            input.Insert(0, joinedPath);
                        }

                        resolvedString = ConcatenateStrings(input);

                        // A counted level is tested against the folders resolved so far. The loop
                        // moves on only when that directory does not yet exist.
                        if (counterActive && Directory.Exists(output.Count == 0 ? resolvedString : Path.Combine(AssemblePathFromComponents(output), resolvedString)))
                        {
                            input.Clear();
                            unresolvedString = pathComponent;
                            currentCounter++;
                            if (appendWithSeparator)
                                projectVariableDefined = false;
                        }
                        else
                            break;
                    }

                    output.Add(resolvedString);
                }
                else
                {   // No variable - nothing to resolve
                    // Literal levels, such as a drive "C:", are kept as they are.
                    output.Add(pathComponent);
                }
            }

            return AssemblePathFromComponents(output);
        }

        /// <summary>
        /// Determines whether the given name refers to a counter variable.
        /// </summary>
        private static bool IsCounterVariable(string variableName)
        {
            return GetVariableFromUserName(variableName) == Variables.Counter;
        }

        /// <summary>
        /// Determines whether the given name refers to a path variable.
        /// </summary>
        private static bool IsPathVariable(string variableName)
        {
            return (GetVariableFromUserName(variableName) == Variables.DrawingPath) || (GetVariableFromUserName(variableName) == Variables.ProjectPath);
        }

        /// <summary>
        /// Gets the value of the current date.
        /// </summary>
        /// <returns>The date.</returns>
        private static string GetDate(string variableName)
        {
            // Uses local time, and the value is read anew on every call.
            DateTime date = DateTime.Now;

            string month = date.Month.ToString();
            if (month.Length == 1)
                month = "0" + month;

            string day = date.Day.ToString();
            if (day.Length == 1)
                day = "0" + day;

            string year = date.Year.ToString();

            // A format such as "D:DD.MM.YY" replaces each MM, DD, and YY or YYYY token and copies
            // every other character literally.
            if (variableName.Contains(":"))
            {
                string[] splittedDate = variableName.Split(new char[] { ':' });
                // Exactly one colon and a non-empty format are required.
                if ((splittedDate == null) || (splittedDate.Length != 2) || (splittedDate[1].Length == 0))
                    throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax9);

                string dateFormat = splittedDate[1];
                string resultingDateString = "";
                int charCount = 0;

                for (int i = 0; i < dateFormat.Length; i++)
                {
                    switch (dateFormat[i])
                    {
                        case 'M':
                            // A single 'M' is an error; only the pair MM gives the two-digit
                            // month.
                            if ((i == dateFormat.Length - 1) || (dateFormat[i + 1] != 'M'))
                                throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax9);

                            resultingDateString += month;
                            i++;
                            break;

                        case 'D':
                            if ((i == dateFormat.Length - 1) || (dateFormat[i + 1] != 'D'))
                                throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax9);

                            resultingDateString += day;
                            i++;
                            break;

                        case 'Y':
                            {
                                charCount = 1;
                                // Counts the run of consecutive 'Y' characters. Only runs of
                                // exactly 2 or 4 are accepted, so YYY and YYYYY are rejected.
                                for (int j = i + 1; j < dateFormat.Length; j++)
                                {
                                    if (dateFormat[j] != 'Y')
                                        break;
                                    charCount++;
                                }

                                if (charCount == 4)
                                    resultingDateString += year.ToString();
                                else if (charCount == 2)
                                    resultingDateString += year[2] + "" + year[3];
                                else
                                    throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax9);

                                i += charCount - 1;
                            }
                            break;

                        default:
                            // Any other character, including lowercase letters, is copied
                            // unchanged, so "mm" is not a month.
                            resultingDateString += dateFormat[i];
                            break;
                    }
                }

                return resultingDateString;
            }

            // The default form is year, month and day with no separators, eight digits in total.
            return date.Year.ToString() + month + day;
        }

        /// <summary>
        /// Gets the value of the current time.
        /// </summary>
        /// <returns>The time.</returns>
        private static string GetTime(string variableName)
        {
            DateTime time = DateTime.Now;

            string hour = time.Hour.ToString();
            if (hour.Length == 1)
                hour = "0" + hour;

            string minute = time.Minute.ToString();
            if (minute.Length == 1)
                minute = "0" + minute;

            string second = time.Second.ToString();
            if (second.Length == 1)
                second = "0" + second;

            if (variableName.Contains(":"))
            {
                string[] splittedTime = variableName.Split(new char[] { ':' });
                if ((splittedTime == null) || (splittedTime.Length != 2) || (splittedTime[1].Length == 0))
                    throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax10);

                string dayFormat = splittedTime[1];
                string resultingDayString = "";

                for (int i = 0; i < dayFormat.Length; i++)
                {
                    switch (dayFormat[i])
                    {
                        case 'H':
                            // HH gives the two-digit hour on the 24-hour clock (00 to 23).
                            if ((i == dayFormat.Length - 1) || (dayFormat[i + 1] != 'H'))
                                throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax10);

                            resultingDayString += hour;
                            i++;
                            break;

                        // In a time format, MM means minutes, not months.
                        case 'M':
                            if ((i == dayFormat.Length - 1) || (dayFormat[i + 1] != 'M'))
                                throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax10);

                            resultingDayString += minute;
                            i++;
                            break;

                        case 'S':
                            if ((i == dayFormat.Length - 1) || (dayFormat[i + 1] != 'S'))
                                throw new SyntaxException(Resources.ReportCreator.Msg_InvalidSyntax10);

                            resultingDayString += second;
                            i++;
                            break;

                        default:
                            resultingDayString += dayFormat[i];
                            break;
                    }
                }

                return resultingDayString;
            }

            // The default form is six digits, HHMMSS, with no separators.
            return hour + minute + second;
        }

        /// <summary>
        /// Returns the value of the specified variable.
        /// </summary>
        /// <param name="variableName">The variable to resolve.</param>
        /// <param name="currentCounter">The current counter.</param>
        /// <returns>Thwe value of the specified variable.</returns>
        /// <exception cref="SyntaxException">Thrown if the variable is unknown.</exception>
        private string GetVariableValue(string variableName, int currentCounter)
        {
            Variables variable = GetVariableFromUserName(variableName);
            switch (variable)
            {
                case Variables.Date: // Parse the extension to variable D to get a more fine-granular date picture
                    return GetDate(variableName);

                case Variables.Time: // Do it analog to the date
                    return GetTime(variableName);

                case Variables.Counter:
                    // The counter has no zero padding, so the sequence runs 1, 2 … 9, 10.
                    return "" + currentCounter;

                case Variables.ProjectPath:
                case Variables.DrawingPath:
                    // Path variables are read without a key check, so they must have been set with
                    // SetVariable before resolving.
                    return m_variables[variable];

                default:
                    // Any other variable that was never set is reported by name as a syntax error.
                    if (!m_variables.ContainsKey(variable))
                        throw new SyntaxException(string.Format(Resources.ReportCreator.Msg_InvalidSyntax4, variableName));
                    return m_variables[variable]; // Everything else is either unknown or will be resolved here.
            }
        }

        /// <summary>
        /// Splits the string at the specified trenner.
        /// </summary>
        /// <param name="originalString">An unaltered string.</param>
        /// <param name="separator">Optionally one or more strings that split the given string into several strings.</param>
        /// <param name="count">The maximum number of strings to return.</param>
        /// <returns>An array that contains substrings of the original strings.</returns>
        private static string[] SplitString(string originalString, char[] separator, int count)
        {
            // At most count pieces are returned, so everything after the first separator stays in
            // one piece.
            string[] splittedString = originalString.Split(separator, count);
            if ((splittedString == null) || (splittedString.Length == 0))
                return null;

            int counter = 0;
            foreach (string value in splittedString)
            {
                // Empty pieces come from leading, trailing or adjacent separators. "[PN]_x" split
                // at '[' gives "" and "PN]_x", and only "PN]_x" is kept.
                if (string.IsNullOrEmpty(value))
                    counter++;
            }

            // Null means the string held nothing but separators, for example "[" alone.
            if (counter == splittedString.Length)
                return null;

            if (counter == 0)
                return splittedString;

            string[] resultingStrings = new string[splittedString.Length - counter];
            {
                int i = 0;
                foreach (string value in splittedString)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        resultingStrings[i] = value;
                        i++;
                    }
                }

                return resultingStrings;
            }
        }

        /// <summary>
        /// Determines whether the specified value starts with a path variable.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the specified value starts with a path variable; otherwise, <c>false</c>.</returns>
        private static bool StartsWithPathVariable(string value)
        {
            return value.StartsWith("[PP]", StringComparison.Ordinal) || value.StartsWith("[DP]", StringComparison.Ordinal);
        }

        /// <summary>
        /// Gets the variable value based on the variable user name.
        /// </summary>
        /// <param name="variableUserName">The variable user name.</param>
        /// <returns>An enumeration value.</returns>
        /// <exception cref="SyntaxException">Thrown if the user name is unknown.</exception>
        private static Variables GetVariableFromUserName(string variableUserName)
        {
            // Matching is exact and case-sensitive; unrecognised names end in a syntax error
            // below.
            if (variableUserName == "PN") // "Name of Project (string)". 
                return Variables.ProjectName;
            if (variableUserName == "DWG") // "File Name without extension (string)".
                return Variables.DrawingName;
            if (variableUserName == "DT") // "Current Drawing Name (without extension)". 
                return Variables.DrawingTitle;
            if (variableUserName == "C") // "Counter (increases until a filename does not exist)"
                return Variables.Counter;
            if (variableUserName == "RCFX" || variableUserName == "RCF") // "Name of report configuration (string)". 
                return Variables.ReportConfigurationName;
            if (variableUserName == "PID") // "PID Name (string)"  
                return Variables.ObjectPID; 
            if (variableUserName == "DP") // "Drawing Path".
                return Variables.DrawingPath;
            if (variableUserName == "PP") // "Project Path".
                return Variables.ProjectPath;
            // "T" and "T:" followed by a format are both the time variable. The format is parsed
            // later in GetTime.
            if (variableUserName == "T") // "Time" Optional add one separator for time date seperation and prepend an S, M and H 
                return Variables.Time;
            if (variableUserName.StartsWith("T:", StringComparison.Ordinal)) // "Time" Optional add one separator for time date seperation and prepend an S, M and H 
                return Variables.Time;
            // "D" and "D:" followed by a format are both the date variable. The format is parsed
            // later in GetDate.
            if (variableUserName == "D") // "Date" Optional add a seperator for time date seperation and prepend a MM and DD to get move seperation
                return Variables.Date;
            if (variableUserName.StartsWith("D:", StringComparison.Ordinal)) // "Date" Optional add a seperator for time date seperation and prepend a MM and DD to get move seperation
                return Variables.Date;

            throw new SyntaxException(string.Format(Resources.ReportCreator.Msg_InvalidSyntax5, variableUserName));
        }

        /// <summary>
        /// Assembles the path from components.
        /// </summary>
        /// <returns>The given list of components as single path.</returns>
        private static string AssemblePathFromComponents(List<string> components)
        {
            // The list must not be empty. The separator after the first component makes a drive
            // such as "C:" into "C:\"; Path.Combine("C:", "x") would otherwise give the
            // drive-relative "C:x".
            string path = components[0];
            path += Path.DirectorySeparatorChar;
            for (int i = 1; i < components.Count; i++)
            {
                // Path.Combine drops everything before a component that is itself rooted.
                path = Path.Combine(path, components[i]);
            }

            return path;
        }

        /// <summary>
        /// Concatenates the given strings.
        /// </summary>
        /// <param name="strings">The strings to concatenate.</param>
        /// <returns>The resulting string.</returns>
        private static string ConcatenateStrings(List<string> strings)
        {
            string resultingString = string.Empty;
            foreach (string value in strings)
            {
                resultingString += value;
            }

            return resultingString;
        }

        /// <summary>
        /// The list of variable values.
        /// </summary>
        private Dictionary<Variables, string> m_variables = new Dictionary<Variables, string>();

        #endregion
    }

}
