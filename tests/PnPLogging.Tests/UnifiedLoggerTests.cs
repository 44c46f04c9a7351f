/*
 * Each test builds a UnifiedLogger and lets its Dispose write one entry. LastEntry then flushes
 * NLog and parses the newest line of today's file as JSON. The entry's message field is itself a
 * JSON string holding the logged values and the calling class and method. That field is parsed a
 * second time. Each test reads only the last line, so nothing written before it matters.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NLog;
using PnPLogging;
using Xunit;

namespace PnPLogging.Tests
{
    public class UnifiedLoggerTests
    {
        // The last entry of today's file in the folder that PnPLogging.json names.
        static JObject LastEntry()
        {
            // Flushed first so the entry written by the preceding Dispose is in the file before it
            // is read.
            LogManager.Flush();
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testlogs", DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            // ReadWrite and Delete sharing let the file be opened while NLog may still hold it for
            // writing. Open throws if nothing has been logged today.
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
                return JObject.Parse(reader.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Last());
        }

        [Fact]
        public void DisposeWritesTheValuesAndCallerAsOneJsonEntry()
        {
            using (var log = new UnifiedLogger())
            {
                log.WithValue("drawing", "P-101.dwg");
                // A null value for a key already set keeps the earlier value: the entry still
                // carries P-101.dwg.
                log.WithValue("drawing", null);
            }

            var entry = LastEntry();
            Assert.Equal("Info", (string)entry["level"]);
            var message = JObject.Parse((string)entry["message"]);
            Assert.Equal("P-101.dwg", (string)message["drawing"]);
            Assert.Equal("UnifiedLoggerTests.DisposeWritesTheValuesAndCallerAsOneJsonEntry", (string)message["ul-opeartion"]);
            Assert.True((long)message["ul-duration"] >= 0);
        }

        [Fact]
        public void AnErrorSetBeforeDisposeIsWrittenAtErrorLevelWithTheException()
        {
            using (var log = new UnifiedLogger())
                log.Error = new InvalidOperationException("pipe spec missing");

            var entry = LastEntry();
            Assert.Equal("Error", (string)entry["level"]);
            Assert.Equal("System.InvalidOperationException", (string)entry["exception"]["type"]);
            Assert.Equal("pipe spec missing", (string)entry["exception"]["message"]);
        }

        [Fact]
        public void TryGetValueFindsOnlyValuesOfTheAskedType()
        {
            var log = new UnifiedLogger();
            log.WithValues(new System.Collections.Generic.Dictionary<string, object> { { "count", 3 } });

            Assert.True(log.TryGetValue("count", out int count));
            Assert.Equal(3, count);
            // The stored 3 is a boxed int, so asking for it as long fails rather than converting.
            Assert.False(log.TryGetValue("count", out long _));
            Assert.False(log.TryGetValue("missing", out int _));
        }
    }
}
