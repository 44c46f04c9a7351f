using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Newtonsoft.Json;

namespace PnPLogging
{
    /// <summary>
    /// 로그 모델
    /// JSON String 타입의 로그를 기록함.
    /// <code>
    /// using (UnifiedLogger log = new UnifiedLogger())
    /// {
    ///     log.WithValue("key", "value");
    /// }
    /// </code>
    /// </summary>
    public class UnifiedLogger : IDisposable
    {
        public Exception Error { get; set; }

        private IDictionary<string, object> _logData;

        public UnifiedLogger()
        {
            _logData = new Dictionary<string, object>();
            // Stored as a long because Dispose unboxes it with a long cast; any other type there
            // would fail.
            _logData[UnifiedFields.LogStart] = DateTime.Now.Ticks; // long

            // 호출한 메서드에 UnifiedLogger 인스턴스 생성한 경우는 상관 없지만
            // 보통은 UnifiedLogger클래스를 다시 Wrapping하기 때문에 호출한 메서드 정보가 제대로 잡히지 않고
            // UnifiedLogger 인스턴스를 생성한 다시 호출자의 메서드 정보가 잡할 수 있도록 한다.
            LogMethodInfo();
        }

        public void WithValue(string key, object value)
        {
            // Null values are dropped, so a null never overwrites an earlier value for the same
            // key.
            if (value != null)
                _logData[key] = value;
        }

        public void WithValues(IDictionary<string, object> dict)
        {
            foreach (KeyValuePair<string, object> each in dict)
            {
                WithValue(each.Key, each.Value);
            }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            value = default(T);
            object objValue;

            // Returns false when the stored type differs from T, even if it could be converted.
            if (_logData.TryGetValue(key, out objValue) && objValue is T)
            {
                value = (T)objValue;

                return true;
            }
            return false;
        }

        /// <summary>
        /// 로그를 호출한 스택정보에서 UnifiedLogger가 아닌 첫 메서드 정보를 가져온다.
        /// </summary>
        private void LogMethodInfo()
        {
            StackTrace stackTrace = new StackTrace(false);
            foreach (var frame in stackTrace.GetFrames())
            {
                var methodInfo = frame.GetMethod();
                // Frames from this class, including the constructor, are skipped so the first
                // outside caller is recorded.
                if (methodInfo == null || methodInfo.DeclaringType == null || methodInfo.DeclaringType.Name == "UnifiedLogger")
                {
                    continue;
                }

                WithValue(UnifiedFields.LogOperation, $"{methodInfo.DeclaringType.Name}.{methodInfo.Name}");
                return;
            }
        }

        public void Dispose()
        {
            // Duration is in ticks of 100 ns; 10,000,000 ticks equal one second.
            _logData[UnifiedFields.LogDuration] = DateTime.Now.Ticks - ((long)_logData[UnifiedFields.LogStart]);
            var jsonLog = JsonConvert.SerializeObject(_logData);

            // Set Error before disposal to write the entry at Error level with the exception
            // attached.
            if (Error != null)
            {
                NLogHelper.Instance.Error(Error, jsonLog);
            }
            else
            {
                NLogHelper.Instance.Info(jsonLog);
            }
        }
    }
}
