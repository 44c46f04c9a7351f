/*
 * Holds the constant log message texts the uploaders write when a part size is adjusted or
 * checked.
 */
namespace Autodesk.Storage.Client
{
    /// <summary>Texts of the messages the uploaders log.</summary>
    public static class Messages
    {
        public static class UploadMessage
        {
            /// <summary>
            /// {StorageObjectSize} is a message template placeholder, filled by the logging call's
            /// first argument.
            /// </summary>
            public const string FileLargerThanPartMessage =
                "File of {StorageObjectSize} bytes goes up in parts; the part size asked for is below the resumable minimum, so the minimum is used";

            public const string OnlyMinPartSupportedMessage =
                "Only the minimum part size is checked; the part size asked for is used as given";
        }
    }
}
