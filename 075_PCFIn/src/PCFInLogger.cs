/*
 * Collects per-PCF import results in memory and writes them out as a text report. Callers reach
 * the single shared instance and add summary blocks, one per file and merged on repeats, and
 * detailed blocks, kept as a list per file. They also set the start time, elapsed time and
 * substitution count. CreateLogFile opens a uniquely named file in a "logs" subfolder of the
 * directory returned by Utils.GetPlant3DModelsDirectory. WriteLog then writes the header, summary
 * and detailed sections before CloseLog releases the streams and clears the collected data. Lines
 * reach disk only while a writer is open, and each is flushed at once.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using System;
using System.Collections.Generic;
using System.IO;

namespace PCFIn
{
    public class PCFInLogger
    {
        // Singleton object
        private static PCFInLogger mLogger;

        // Full path to log file
        private string mLogFile;
        // File stream object for read write operations of log file
        private FileStream mFileStream;
        // Stream writer object for write operations of log file
        private StreamWriter mStreamWriter;
        // If > 0, indent each line
        private int mIndents;

        // Summary results
        // for individual pcfs that got imported
        private Dictionary<string, LogSummaryBlock> mSummaryLogDic;

        // Detailed report
        // Custom P&IDs related logs => Part not found
        // Other logs => Other reasons
        private Dictionary<string, List<LogDetailedBlock>> mDetailedLogDic;

        // Calculate spec substitutions
        private int mSpecSubstitutions;

        // Start time of import
        private string mStartTime;
        // Elapsed time of import
        private string mElapsedTime;

        // Constructor
        private PCFInLogger()
        {
            // Initialize members
            mLogFile = string.Empty;
            mFileStream = null;
            mStreamWriter = null;
            mIndents = 0;
            mSummaryLogDic = new Dictionary<string, LogSummaryBlock>();
            mDetailedLogDic = new Dictionary<string, List<LogDetailedBlock>>();
            mStartTime = string.Empty;
            mElapsedTime = string.Empty;
            mSpecSubstitutions = 0;
        }

        // Single shared object of PCFInLogger
        public static PCFInLogger Logger
        {
            get
            {
                // Created on first access and reused afterwards, so data added from different
                // places accumulates in one object until CloseLog clears it.
                if (mLogger == null)
                {
                    // Create new object
                    mLogger = new PCFInLogger();
                }
                return mLogger;
            }
        }

        // Summary logs
        public Dictionary<string, LogSummaryBlock> SummaryLogDic
        {
            get
            {
                // Returns the live dictionary rather than a copy, so callers that change it change
                // what WriteLog reports.
                return mSummaryLogDic;
            }
        }

        // Detailed logs
        public Dictionary<string, List<LogDetailedBlock>> DetailedLogDic
        {
            get
            {
                return mDetailedLogDic;
            }
        }

        // Creates new log file in the logs directory
        public bool CreateLogFile(System.Collections.Specialized.StringCollection selectedPCFs, int indents = 0)
        {
            // get the log file path
            mLogFile = GetLogFile(selectedPCFs, false);

            // GetLogFile gives an empty path when no PCFs are selected or the logs directory
            // cannot be obtained; nothing is opened then, and the indent is left as it was.
            if(string.IsNullOrEmpty(mLogFile))
            {
                return false;
            }
            mIndents = indents;

            // Create stream writer for logging
            try
            {
                // A new stream is opened only when no writer exists, before first use or after
                // CloseLog; an already open writer is kept as it is.
                if (mStreamWriter == null)
                {
                    // FileMode.Create truncates an existing file of that name, though with
                    // overWrite false GetLogFile normally returns a name not yet on disk.
                    mFileStream = new FileStream(mLogFile, System.IO.FileMode.Create);
                    mStreamWriter = new StreamWriter(mFileStream);
                }
            }
            catch (Exception)
            {
                // With the writer null, AddLog silently drops every later line until a file is
                // opened successfully.
                mStreamWriter = null;
                return false;
            }
            return true;
        }

        // Allows caller to set log file indents
        public void SetIndents(int indents)
        {
            mIndents = indents;
        }

        // Sets PCF start time
        public void SetStartTime(string startTime)
        {
            mStartTime = startTime;
        }

        // Sets Elapsed time of PCF import
        public void SetElapsedTime(string elapsedTime)
        {
            mElapsedTime = elapsedTime;
        }

        // Sets calculated spec substitutions
        public void SetSpecSubstitutions(int specSubstitutions)
        {
            mSpecSubstitutions = specSubstitutions;
        }

        // Adds new summary log block
        // One summary log block per pcf file
        public void AddSummaryLog(string file, LogSummaryBlock summaryLog)
        {
            // A repeated file is merged into its stored block instead of being added again under
            // the same key.
            if(mSummaryLogDic.ContainsKey(file))
            {
                LogSummaryBlock modifiedSummaryLog = mSummaryLogDic[file];
                // The detail flag is the OR of both blocks, so once a file has detailed results it
                // keeps its asterisk.
                modifiedSummaryLog.HasDetailedResult = mSummaryLogDic[file].HasDetailedResult || summaryLog.HasDetailedResult;
                modifiedSummaryLog.Messages = mSummaryLogDic[file].Messages;
                modifiedSummaryLog.Status = mSummaryLogDic[file].Status;
                // Together with the line before, the incoming status always ends up in the block;
                // a stored OK followed by a Failed block leaves Failed.
                if(mSummaryLogDic[file].Status != summaryLog.Status)
                {
                    modifiedSummaryLog.Status = summaryLog.Status;
                }
                // Messages refers to the stored list, so new messages are appended to it in place.
                // A message equal in text and detail flag to one already there is skipped: stored
                // [A] plus incoming [A, B] gives [A, B].
                foreach (LogMessage message in summaryLog.Messages)
                {
                    if(!modifiedSummaryLog.Messages.Contains(message))
                    {
                        modifiedSummaryLog.Messages.Add(message);
                    }
                }
                // LogSummaryBlock is a struct, so the modified copy must be written back for the
                // flag and status changes to be kept.
                mSummaryLogDic[file] = modifiedSummaryLog;
            }
            else
            {
                mSummaryLogDic.Add(file, summaryLog);
            }
        }

        // Adds new detailed log block
        // One detailed log block per a part needs to be logged
        public void AddDetailedLog(string file, LogDetailedBlock detailedLog)
        {
            // Detailed blocks are never merged: each call appends, so duplicates are kept and each
            // one counts in the header total.
            if (mDetailedLogDic.ContainsKey(file))
            {
                mDetailedLogDic[file].Add(detailedLog);
            }
            else
            {
                List<LogDetailedBlock> newDetailedLogs = new List<LogDetailedBlock>();
                newDetailedLogs.Add(detailedLog);
                mDetailedLogDic.Add(file, newDetailedLogs);
            }
        }

        // Writes log messages to the log file
        public void WriteLog()
        {
            // Write log header
            WriteHeaderSection();
            // Write summary section containing summary of log
            WriteSummarySection();
            // Write detailed infomation of log
            WriteDetailedSection();
            // Close log file
            CloseLog();
        }

        // Allows caller to get generated log file
        public string GetLogFile()
        {
            return mLogFile;
        }

        // Clears cached PCF import info
        public void ClearLog()
        {
            // Does the same as CloseLog, so collected data is discarded without being written.
            CloseLog();
        }

        // Writes header section of log
        private void WriteHeaderSection()
        {
            AddEmptyLine(1);
            AddSeparator();
            // Title, five spaces, start time, five spaces and elapsed time; a time that was never
            // set prints as empty.
            string pcfHeader = Resource.LogTitle + RepeatChar(' ', 5) + mStartTime + RepeatChar(' ', 5) + mElapsedTime;
            AddLog(pcfHeader);
            AddSeparator();

            AddEmptyLine(1);
            // General summary

            int succeedPCFs = 0;
            int failedPCFs = 0;
            GetSummaryResults(out succeedPCFs, out failedPCFs);

            // Failed pcfs
            if (failedPCFs == 1)
            {
                // Singular and plural resource strings are chosen by count, and a count of zero
                // prints no line.
                AddLog(Resource.LogOnePCFFailed);
            }
            else if (failedPCFs > 1)
            {
                AddLog(string.Format(Resource.LogPCFsFailed, failedPCFs));
            }

            // Succeeded pcfs
            if (succeedPCFs == 1)
            {
                AddLog(Resource.LogOnePCFSuccessful);
            }
            else if (succeedPCFs > 1)
            {
                AddLog(string.Format(Resource.LogPCFsSuccessful, succeedPCFs));
            }

            // Counts every detailed block whatever its PartCouldNotBeFound flag, so blocks from
            // both detailed subsections are included.
            int partsNotFound = 0;
            foreach (string file in mDetailedLogDic.Keys)
            {
                foreach (LogDetailedBlock log in mDetailedLogDic[file])
                {
                    partsNotFound++;
                }
            }

            // Builds an optional bracketed note. With 2 substitutions and 3 detailed blocks it
            // becomes "(" + with-text + " " + substitution text + " " + and-text + " " + unmatched
            // text + ")". With neither count above zero, no line is written.
            string headTotal = string.Empty;
            if (mSpecSubstitutions > 0)
            {
                if (string.IsNullOrEmpty(headTotal))
                {
                    headTotal = headTotal + "(" + Resource.LogKeyWith + " ";
                }
                headTotal += string.Format(Resource.LogHeadSummarySubstitutionsSpec, mSpecSubstitutions);
            }
            if (partsNotFound > 0)
            {
                if (!string.IsNullOrEmpty(headTotal))
                {
                    headTotal = headTotal + " " + Resource.LogKeyAnd + " ";
                }
                else
                {
                    headTotal = headTotal + "(" + Resource.LogKeyWith + " ";
                }
                headTotal += string.Format(Resource.LogHeadSummaryUnmatchedParts, partsNotFound);
            }
            if (!string.IsNullOrEmpty(headTotal))
            {
                headTotal += ")";
                AddLog(headTotal);
            }
        }

        // Writes Summary section
        private void WriteSummarySection()
        {
            AddEmptyLine(2);
            AddSeparator();
            AddLog(Resource.LogSummaryTitle);
            AddSeparator();
            AddLog(Resource.LogSummaryComment);
            AddEmptyLine(1);

            // One line per file: the name without extension, an asterisk when detailed results
            // exist, three spaces and the status text. Any status other than Failed or Cancelled
            // prints as OK.
            foreach (string file in mSummaryLogDic.Keys)
            {
                string pcfFile = Path.GetFileNameWithoutExtension(file);
                string importResult = Resource.LogOKStatus;
                ImportStatus status = mSummaryLogDic[file].Status;
                if (status == ImportStatus.Failed)
                {
                    importResult = Resource.LogFailedStatus;
                }
                else if (status == ImportStatus.Cancelled)
                {
                    importResult = Resource.LogCancelledStatus;
                }
                AddLog(pcfFile + (mSummaryLogDic[file].HasDetailedResult ? "*" : "") + RepeatChar(' ', 3) + importResult);
                // Reverse works in place on the stored list, so messages print newest first and
                // the list stays reversed for WriteDetailedSection.
                mSummaryLogDic[file].Messages.Reverse();
                foreach (LogMessage message in mSummaryLogDic[file].Messages)
                {
                    // Messages with empty text, such as one from a block built with an empty
                    // message, print no line.
                    if (!string.IsNullOrEmpty(message.Message))
                    {
                        AddLog(RepeatChar(' ', 3) + "(" + message.Message + ")" + (message.HasDetailedResult ? "*" : ""));
                    }
                }
            }
        }

        // Writes Detailed section
		private void WriteDetailedSection()
        {
            AddEmptyLine(2);
            AddSeparator();
            AddLog(Resource.LogDetailedResultsTitle);
            AddSeparator();

            // Are there failed PCF files?
            // This happens if some messages could not be found,
            // since they came from PCF Header Loader
            // Part could not be found never gets into failed
            bool isFailed = false;
            // The failed heading is written only when at least one file has Failed status;
            // cancelled files are not listed here.
            foreach (string file in mSummaryLogDic.Keys)
            {
                if (mSummaryLogDic[file].Status == ImportStatus.Failed)
                {
                    isFailed = true;
                    break;
                }
            }
            if (isFailed)
            {
                AddEmptyLine(1);
                AddLog(Resource.LogFailedStatus);
                AddLog(Resource.LogPCFsCannotBeModelled);
                AddEmptyLine(1);
                foreach (string file in mSummaryLogDic.Keys)
                {
                    if (mSummaryLogDic[file].Status == ImportStatus.Failed)
                    {
                        // WriteSummarySection has already reversed the list, so index 0 is the
                        // most recently added message for that file.
                        string fileLog = Path.GetFileName(file) + " - " + mSummaryLogDic[file].Messages[0].Message;
                        AddLog(fileLog);
                    }
                }
                AddEmptyLine(1);
                AddSeparator();
            }

            // Are there any parts that could not be found?
            // This happens due custom pid handling
            // Custom pid settings show up under this section
            bool isPartNotFound = false;
            // The inner break only leaves the current file's list, so the flag is checked again to
            // stop the outer loop.
            foreach (string file in mDetailedLogDic.Keys)
            {
                foreach (LogDetailedBlock log in mDetailedLogDic[file])
                {
                    if (log.PartCouldNotBeFound)
                    {
                        isPartNotFound = true;
                        break;
                    }
                }
                if (isPartNotFound)
                {
                    break;
                }
            }
            if (isPartNotFound)
            {
                AddEmptyLine(1);
                AddLog(Resource.LogCreatePartFailed);
                AddEmptyLine(1);
                // A file name is printed only when that file has at least one matching block, so
                // other files leave no empty heading.
                foreach (string file in mDetailedLogDic.Keys)
                {
                    string pcfFile = Path.GetFileName(file);
                    bool printPCFFile = false;
                    foreach (LogDetailedBlock log in mDetailedLogDic[file])
                    {
                        if (log.PartCouldNotBeFound)
                        {
                            printPCFFile = true;
                            break;
                        }
                    }
                    if (printPCFFile)
                    {
                        AddLog(pcfFile);
                        foreach (LogDetailedBlock log in mDetailedLogDic[file])
                        {
                            if (log.PartCouldNotBeFound)
                            {
                                // Each block prints as name, description, message, a location
                                // label and then X, Y and Z on separate indented lines, followed
                                // by a blank line.
                                AddLog(RepeatChar(' ', 5) + log.PCFBlockName);
                                AddLog(RepeatChar(' ', 5) + log.PCFBlockDescription);
                                AddLog(RepeatChar(' ', 5) + log.Message);
                                AddLog(RepeatChar(' ', 5) + Resource.LogPartLocatedAt);
                                AddLog(RepeatChar(' ', 10) + string.Format(Resource.LogPartLocatedAtX, log.PCFBlockPosition.X));
                                AddLog(RepeatChar(' ', 10) + string.Format(Resource.LogPartLocatedAtY, log.PCFBlockPosition.Y));
                                AddLog(RepeatChar(' ', 10) + string.Format(Resource.LogPartLocatedAtZ, log.PCFBlockPosition.Z));
                                AddEmptyLine(1);
                            }
                        }
                        AddEmptyLine(1);
                    }
                }
                AddSeparator();
            }

            // Are there any custom parts?
            // Same conditions as above
            // However issue related to dnv datasheet conversion
            bool isCustomPart = false;
            // Same scan and layout as the section above, but for blocks whose PartCouldNotBeFound
            // is false.
            foreach (string file in mDetailedLogDic.Keys)
            {
                foreach (LogDetailedBlock log in mDetailedLogDic[file])
                {
                    if (!log.PartCouldNotBeFound)
                    {
                        isCustomPart = true;
                        break;
                    }
                }
                if (isCustomPart)
                {
                    break;
                }
            }
            if (isCustomPart)
            {
                AddEmptyLine(1);
                AddLog(Resource.LogPHCustomPartsTitle);
                AddLog(Resource.LogPHCustomPartsComment);
                AddEmptyLine(1);
                foreach (string file in mDetailedLogDic.Keys)
                {
                    string pcfFile = Path.GetFileName(file);
                    bool printPCFFile = false;
                    foreach (LogDetailedBlock log in mDetailedLogDic[file])
                    {
                        if (!log.PartCouldNotBeFound)
                        {
                            printPCFFile = true;
                            break;
                        }
                    }
                    if (printPCFFile)
                    {
                        AddLog(pcfFile);
                        foreach (LogDetailedBlock log in mDetailedLogDic[file])
                        {
                            if (!log.PartCouldNotBeFound)
                            {
                                AddLog(RepeatChar(' ', 5) + log.PCFBlockName);
                                AddLog(RepeatChar(' ', 5) + log.PCFBlockDescription);
                                AddLog(RepeatChar(' ', 5) + log.Message);
                                AddLog(RepeatChar(' ', 5) + Resource.LogPartLocatedAt);
                                AddLog(RepeatChar(' ', 10) + string.Format(Resource.LogPartLocatedAtX, log.PCFBlockPosition.X));
                                AddLog(RepeatChar(' ', 10) + string.Format(Resource.LogPartLocatedAtY, log.PCFBlockPosition.Y));
                                AddLog(RepeatChar(' ', 10) + string.Format(Resource.LogPartLocatedAtZ, log.PCFBlockPosition.Z));
                                AddEmptyLine(1);
                            }
                        }
                        AddEmptyLine(1);
                    }
                }
                AddSeparator();
            }
        }

        // Gets count for succeeded and failed pcf files
        private void GetSummaryResults(out int succeedPCFs, out int failedPCFs)
        {
            // Files with any other status, such as Cancelled, count in neither total, so the two
            // counts can add up to less than the number of files.
            succeedPCFs = 0;
            failedPCFs = 0;
            if (mSummaryLogDic.Count > 0)
            {
                foreach (string file in mSummaryLogDic.Keys)
                {
                    if (mSummaryLogDic[file].Status == ImportStatus.OK)
                    {
                        // Plus successful pcf files
                        succeedPCFs += 1;
                    }
                    else if (mSummaryLogDic[file].Status == ImportStatus.Failed)
                    {
                        // Plus failed pcf files
                        failedPCFs += 1;
                    }
                }
            }
        }

        // Adds log to the log file
        // Write stream is flushed as soon as line is written
        private void AddLog(string log)
        {
            // Lines are dropped while no writer is open, so WriteLog produces output only after a
            // successful CreateLogFile.
            if(mStreamWriter != null)
            {
                if (mIndents > 0)
                {
                    // The indent applies to every line, including blank lines and separators.
                    log = RepeatChar(' ', mIndents) + log;
                }
                mStreamWriter.WriteLine(log);
                // Flushing each line keeps what has been written on disk even if a later step
                // throws before CloseLog.
                mStreamWriter.Flush();
            }
        }

        // Closes the log file
        // Resets indent, logs and spec substitutions
        private void CloseLog()
        {
            // The writer is closed before the file stream it wraps.
            if(mStreamWriter != null)
            {
                // Closes stream writer
                mStreamWriter.Close();
                mStreamWriter.Dispose();
                mStreamWriter = null;
            }

            if (mFileStream != null)
            {
                // Closes file stream
                mFileStream.Close();
                mFileStream.Dispose();
                mFileStream = null;
            }

            // Collected data is reset for the next import, but mLogFile and the start and elapsed
            // times are kept, so GetLogFile still returns the path after WriteLog.
            mIndents = 0;
            mSummaryLogDic.Clear();
            mDetailedLogDic.Clear();
            mSpecSubstitutions = 0;
        }

        // Adds empty line to the log file
        private void AddEmptyLine(int lines = 1)
        {
            for (int i = 0; i < lines; i++)
            {
                AddLog("");
            }
        }

        // Adds a line separator to the log file
        private void AddSeparator()
        {
            // A line of 100 dashes, plus any current indent.
            string separator = RepeatChar('-', 100);
            AddLog(separator);
        }

        // Repeats a char character for desired size
        // Indents in log file
        public static string RepeatChar(char ch, int size)
        {
            // Zero or negative sizes give an empty string; RepeatChar('-', 3) gives "---".
            if (size < 1)
            {
                return "";
            }
            string str = "";
            for (; size > 0; size--)
            {
                str = string.Concat(str, ch);
            }
            return str;
        }

        // get the location of log files
        public static string GetLogsDirectory()
        {
            // An empty or missing base directory yields an empty result, which GetLogFile treats
            // as failure.
            string logDirectory = Utils.GetPlant3DModelsDirectory();
            if (!string.IsNullOrEmpty(logDirectory) && Directory.Exists(logDirectory))
            {
                // The trailing separator lets GetLogFile append a file name directly.
                logDirectory = Path.Combine(logDirectory, "logs") + Path.DirectorySeparatorChar;
                if(!Directory.Exists(logDirectory))
                {
                    try
                    {
                        Directory.CreateDirectory(logDirectory);
                    }
                    catch (System.Exception)
                    {
                        // If the folder cannot be created, the empty string is returned and no log
                        // file is opened.
                        logDirectory = string.Empty;
                    }
                }
                return logDirectory;
            }
            return string.Empty;
        }

        // get the log file path to be used for importing all the pcf files
        public static string GetLogFile(System.Collections.Specialized.StringCollection selectedPCFs, bool overWrite = false)
        {
            // A null or empty selection produces no path, and CreateLogFile then returns false.
            if (null == selectedPCFs || 0 == selectedPCFs.Count)
            {
                return string.Empty;
            }

            string logDirectory = GetLogsDirectory();
            string logFile = logDirectory;
            if(string.IsNullOrEmpty(logFile) || !Directory.Exists(logFile))
            {
                // Failed to get directory
                return string.Empty;
            }
            if (1 == selectedPCFs.Count)
            {
                // A single selected file Line1.pcf gives "PCF to Pipe (Line1).log"; several files
                // share the fixed "multiple PCF files" name.
                logFile += string.Format("PCF to Pipe ({0}).log", Path.GetFileNameWithoutExtension(selectedPCFs[0]));
            }
            else
            {
                logFile += "PCF to Pipe (multiple PCF files).log";
            }

            // generate new log file name
            if (!overWrite)
            {
                // Finds the first free name by adding -1, -2 and so on. If "PCF to Pipe
                // (Line1).log" and its -1 copy both exist, the result is "PCF to Pipe
                // (Line1)-2.log".
                int incr = 1;
                string tempLogFile = logFile;
                while (File.Exists(tempLogFile))
                {
                    // The base name is taken from the unsuffixed logFile on each pass, so suffixes
                    // replace each other instead of stacking.
                    string fileName = Path.GetFileNameWithoutExtension(logFile);
                    string extensionName = Path.GetExtension(logFile);
                    tempLogFile = string.Format("{0}{1}-{2}{3}",
                        logDirectory, fileName, incr, extensionName);
                    incr++;
                }
                logFile = tempLogFile;
            }

            return logFile;
        }
    }
}
