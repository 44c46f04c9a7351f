using System;

namespace Autodesk.ProcessPower
{
    //
    // Static TimeBomb class to disable Plant Express after a given date.
    //
    internal sealed class TimeBomb 
    {
        /// <summary>
        /// Always false here, whatever the expiration date says.
        /// </summary>
        public static bool IsEnabled { get { return false; } }

        // The expiration date to use
        private const int kExpirationYear  = 2025;
        private const int kExpirationMonth = 1;
        private const int kExpirationDay   = 1;

        // Did we check the logic yet?
        private static bool m_tested = false;

        // Compute number of days left until expiration
        public static bool GetExpired(out int remainingDays)
        {
            // The expiration falls at midnight local time at the start of that day, since the date
            // has no time part and is compared with DateTime.Now.
            return GetExpiredOnDateTime(out remainingDays, new DateTime(kExpirationYear, kExpirationMonth, kExpirationDay));
        }
        
        //
        // PRIVATES
        //        

        // Compute number of days left until expiration
        private static bool GetExpiredOnDateTime(out int remainingDays, DateTime expiration)
        {
            // From right now ...
            DateTime now = DateTime.Now;

            // ... to the expiration date
            if (now.CompareTo(expiration) > 0)
            {
                // Once past the expiration the count is clamped to 0 rather than going negative.
                remainingDays = 0;
                return true;
            }

            // Compute the number of days left
            TimeSpan remainingSpan = expiration.Subtract(now);

            // Round down to whole days
            remainingDays = (int)Math.Floor(remainingSpan.TotalDays);

            // Less than a day left still counts as not expired: 0.5 days left gives remainingDays
            // 0 and false.
            return false; // not expired
        }

        // Post-build logic test
        private static void SelfTest()
        {
            // Test run just once
            if (m_tested)
                return;

            DateTime now = DateTime.Now;

            int  i;
            bool b;

            // Half-day offsets on both sides of now reach both branches and the rounding: +1.5
            // gives 1, +0.5 gives 0, -0.5 gives expired.
            b = GetExpiredOnDateTime(out i, now.AddDays(-2.5));
            b = GetExpiredOnDateTime(out i, now.AddDays(-1.5));
            b = GetExpiredOnDateTime(out i, now.AddDays(-0.5));
            b = GetExpiredOnDateTime(out i, now.AddDays(0.5));
            b = GetExpiredOnDateTime(out i, now.AddDays(1.5));
            b = GetExpiredOnDateTime(out i, now.AddDays(2.5));

            // Mark the self test done      
            m_tested = true;
        }
    }
}
