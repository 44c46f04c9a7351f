using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Autodesk.Extensions;

namespace Autodesk.UnifiedLogging {
    /// <summary>
    /// UL Span Identifiers standard.
    /// </summary>
    public static class SpanIdUtility {
        private static readonly Regex HexaDecimalPattern = new Regex("^[a-fA-F0-9]*$", RegexOptions.Compiled);

        /// <summary>
        /// Generates a UL Head span id
        /// </summary>
        /// <param name="startTime">The start time with which to start.</param>
        /// <returns>a UL head span.</returns>
        public static string GenerateHeadSpanId(DateTimeOffset startTime) {
            // Format "version-epochHex-random". X2 pads to at least two digits, so current epoch
            // seconds give 8 hex digits, e.g. 1 then 8 digits then 24 random digits. This matches
            // the 3-part check below.
            return string.Format("{0}-{1:X2}-{2}", SpanContext.TraceIdVersion, startTime.ToUnixTimeSeconds(),
                GenerateSecureRandomHexString(24));
        }

        /// <summary>
        /// Generate a secure random hex string
        /// </summary>
        /// <param name="digits">the number of digits to create</param>
        /// <returns>the random hex string</returns>
        public static string GenerateSecureRandomHexString(int digits) {
            Check.IsPositive(digits, nameof(digits));
            // Two hex digits per byte, so an odd count yields one digit fewer, e.g. 5 gives 4
            // digits.
            var buffer = new byte[digits / 2];
            var rng = RandomNumberGenerator.Create();
            rng.GetBytes(buffer);
            return string.Concat(buffer.Select(x => x.ToString("X2")).ToArray());
        }

        /// <summary>
        /// Generates a UL Span Id
        /// </summary>
        /// <returns>a UL span.</returns>
        public static string GenerateSpanId() {
            // 16 hex digits, 8 random bytes; this is the length the child id check requires.
            return GenerateSecureRandomHexString(16);
        }

        /// <summary>
        /// A helper method to see if the string only contains hex characters i.e. [a-fA-F0-9]
        /// </summary>
        /// <param name="s">the string to validate.</param>
        /// <returns>true or false based if the string is hex or not</returns>
        public static bool IsHexaDecimal(string s) {
            // Blank input is rejected explicitly because the pattern's * would match an empty
            // string.
            return !string.IsNullOrWhiteSpace(s) && HexaDecimalPattern.IsMatch(s);
        }

        /// <summary>
        /// To the epoch time in hex.
        /// </summary>
        /// <param name="time">The time to be converted into epoch.</param>
        /// <returns>The epoch time in seconds as a hex string.</returns>
        public static string ToEpochTimeInHex(DateTimeOffset time) {
            return time.ToUnixTimeSeconds().ToString("X2");
        }

        /// <summary>
        /// Validates the child span identifier format.
        /// </summary>
        /// <param name="childSpanId">The child span identifier.</param>
        /// <exception cref="ArgumentException">Invalid UL SpanId Format: " + childSpanId + ". Invalid id. Must be 16 hex digits</exception>
        public static void ValidateChildSpanIdFormat(string childSpanId) {
            Check.IsNotNullOrWhitespace(childSpanId, nameof(childSpanId));
            // Accepts upper and lower case hex, while the generator emits upper case only.
            if (childSpanId.Length != 16 || !IsHexaDecimal(childSpanId)) {
                throw new ArgumentException("Invalid UL SpanId Format: " + childSpanId +
                                            ". Invalid id. Must be 16 hex digits");
            }
        }

        /// <summary>
        /// Validates the head span identifier format.
        /// </summary>
        /// <param name="parts">The parts.</param>
        /// <exception cref="ArgumentException">
        /// Invalid UL SpanId Format. Invalid id version
        /// or
        /// Invalid UL SpanId Format: " + parts[1] + ". Invalid epoch time
        /// or
        /// Invalid UL SpanId Format: " + parts[1] + ". Invalid epoch time
        /// </exception>
        public static void ValidateHeadSpanIdFormat(string[] parts) {
            Check.IsNotNull(parts, nameof(parts));
            Check.IsEqual(parts.Length, 3, nameof(parts));
            Check.IsNotNullOrWhitespace(parts[0], "part 0");
            Check.IsNotNullOrWhitespace(parts[1], "part 1");
            Check.IsNotNullOrWhitespace(parts[2], "part 2");
            // Versions newer than this library's are rejected, and older or equal ones pass. A
            // non-numeric version makes int.Parse throw FormatException, not ArgumentException.
            if (int.Parse(SpanContext.TraceIdVersion) < int.Parse(parts[0])) {
                throw new ArgumentException("Invalid UL SpanId Format. Invalid id version");
            }

            if (parts[1].Length != 8 || !IsHexaDecimal(parts[1])) {
                throw new ArgumentException("Invalid UL SpanId Format: " + parts[1] + ". Invalid epoch time");
            }

            if (parts[2].Length != 24 || !IsHexaDecimal(parts[2])) {
                throw new ArgumentException("Invalid UL SpanId Format: " + parts[1] + ". Invalid epoch time");
            }
        }

        /// <summary>
        /// Validates the span identifier format.
        /// </summary>
        /// <param name="newSpanId">The new span identifier.</param>
        /// <exception cref="ArgumentException">Invalid UL Span Format: " + newSpanId</exception>
        public static void ValidateSpanIdFormat(string newSpanId) {
            Check.IsNotNullOrWhitespace(newSpanId, nameof(newSpanId));
            // One part means a child id and three a head id; any other count, such as two or four,
            // throws.
            var parts = newSpanId.Split(new[] {'-'});
            switch (parts.Length) {
                case 1:
                    ValidateChildSpanIdFormat(parts[0]);
                    return;
                case 3:
                    ValidateHeadSpanIdFormat(parts);
                    return;
                default:
                    throw new ArgumentException("Invalid UL Span Format: " + newSpanId);
            }
        }
    }
}
