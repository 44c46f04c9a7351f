using System.Collections.Generic;

namespace PCFIn
{
    public struct StringPoint
    {
        // X coordinate
        public string X;
        // Y coordinate
        public string Y;
        // Z coordinate
        public string Z;

        // Struct constructor
        public StringPoint(string x, string y, string z)
        {
            X = x; Y = y; Z = z;
        }
        public StringPoint(double x, double y, double z)
        {
            // Uses the current culture, so the decimal separator in the log follows the machine
            // settings.
            X = x.ToString() ; Y = y.ToString(); Z = z.ToString();
        }
    }

    // List of messages could be returned
    // if PCF is not converted to pipe object
    public struct LogMessage
    {
        // Log message
        public string Message;
        // Detailed attached or not
        // TRUE = ATTACHED
        // FALSE = NOT ATTACHED
        public bool HasDetailedResult;

        // Struct constructor
        public LogMessage(string message, bool hasDetailedResult)
        {
            Message = message;
            HasDetailedResult = hasDetailedResult;
        }

        // Compare function
        public bool Equals(LogMessage lm)
        {
            if (this.HasDetailedResult == lm.HasDetailedResult &&
                this.Message == lm.Message)
            {
                return true;
            }
            return false;
        }
    }

    // Summary log's structure
    // Summary logs (Header, Summary section of log)
    public struct LogSummaryBlock
    {
        // PCF File name
        public string PCFFile;
        // PCF Import status
        public ImportStatus Status;
        // List of less detailed summary messages
        public List<LogMessage> Messages;
        // TRUE - Detailed results attached
        // FALSE - No attachment
        public bool HasDetailedResult;

        // Struct constructor
        public LogSummaryBlock(string pcfFile, ImportStatus status, bool hasDetailedResult, string message)
        {
            PCFFile = pcfFile;
            Status = status;
            HasDetailedResult = hasDetailedResult;
            Messages = new List<LogMessage>() { new LogMessage(message, hasDetailedResult) };
        }
    }

    // Detailed log's structure
    // Detailed logs (Detailed Results Section)
    public struct LogDetailedBlock
    {
        // PCF File Name
        public string PCFFile;
        // PCF Component name/type
        public string PCFBlockName;
        // PCF Component description
        public string PCFBlockDescription;
        // PCF Block position
        public StringPoint PCFBlockPosition;
        // Detailed log messsage
        public string Message;
        // Custom P&ID => Cannot be positioned
        // TRUE = Cannot be positioned
        // FALSE = Persists
        public bool PartCouldNotBeFound;
        // PCF File Header has been reacted with Custom P&ID setting
        // TRUE = Reacted
        // FALSE = No Reaction
        public bool CreatedWithCustomPart;

        // Struct constructor
        public LogDetailedBlock(string pcfFile,
            string pcfBlockName, string pcfBlockDescription,
            StringPoint pcfBlockPosition, string message,
            bool partCouldNotBeFound, bool createdWithCustomPart)
        {
            PCFFile = pcfFile;
            PCFBlockName = pcfBlockName;
            PCFBlockDescription = pcfBlockDescription;
            PCFBlockPosition = pcfBlockPosition;
            Message = message;
            PartCouldNotBeFound = partCouldNotBeFound;
            CreatedWithCustomPart = createdWithCustomPart;
        }
    }
}
