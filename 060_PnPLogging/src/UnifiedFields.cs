using Newtonsoft.Json;

namespace PnPLogging
{
    /// <summary>
    /// 로거에서 사용할 표준 LogData의 키 값 모음.
    /// </summary>
    internal class UnifiedFields
    {
        public UnifiedFields()
        { }

        /// <summary>
        /// Keys stored in every entry; renaming one changes the JSON that log readers see.
        /// </summary>
        public static readonly string LogStart = "ul-start";
        public static readonly string LogDuration = "ul-duration";
        public static readonly string LogOperation = "ul-opeartion";
    }
}
