// Stand-in for the CAD host's exception type (Autodesk.AutoCAD.Runtime.Exception) and its error codes.
namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        OK = 0,
        NotImplementedYet = 4,
        InvalidInput = 5,
        InvalidIndex = 8,
        KeyNotFound = 9,
        DuplicateKey = 11,
        NullObjectId = 13,
        NotApplicable = 14,
        InvalidDxfCode = 18,
        WrongDatabase = 21,
        NullObjectPointer = 24,
        DuplicateRecordName = 42,
        NotOpenForWrite = 85,
        NotOpenForRead = 86,
        WasErased = 87,
        WasNotErased = 89,
        WasOpenForWrite = 88,
        NotInDatabase = 91,
        NoActiveTransactions = 130,
        NotTopTransaction = 131,
        InvalidOwnerObject = 138,
        FileNotFound = 1000,
        InvalidExtents = 158,
        NoDatabase = 25,
        UserBreak = 161,
        IllegalEntityType = 47,
        IsLocked = 74,
        OnLockedLayer = 84,
        EntityErased = 92,
        DegenerateSolid = 324,
        NotFromThisDocument = 9999,
    }

    public class Exception : System.Exception
    {
        public Exception() : this(ErrorStatus.NotApplicable) { }
        /// <summary>
        /// The message is the bare enum name, unlike AutoCAD, whose messages read like
        /// eKeyNotFound.
        /// </summary>
        public Exception(ErrorStatus errorStatus) : base(errorStatus.ToString()) { ErrorStatus = errorStatus; }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { ErrorStatus = errorStatus; }

        public ErrorStatus ErrorStatus { get; }
    }
}
