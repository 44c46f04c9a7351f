namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>Why a repository operation failed.</summary>
    public enum ErrorStatus
    {
        eOk = 0,
        eElementNotFound = 1,
        DuplicatePart = 2,
        eIncorrectFileType = 3
    }

    /// <summary>The repository's error codes as numbers (cast to ErrorStatus).</summary>
    public enum ERROR_STATUS
    {
        OK = ErrorStatus.eOk,
        ELEMENT_NOT_FOUND = ErrorStatus.eElementNotFound,
        DUPLICATE_PART = ErrorStatus.DuplicatePart,
        INCORRECT_FILE_TYPE = ErrorStatus.eIncorrectFileType
    }

    /// <summary>A repository operation that failed, with its error code.</summary>
    public class PartRepositoryException : Exception
    {
        public PartRepositoryException(ErrorStatus errorCode)
            : base("Parts repository error: " + errorCode)
        {
            ErrorCode = errorCode;
        }

        public ErrorStatus ErrorCode { get; private set; }
    }
}
