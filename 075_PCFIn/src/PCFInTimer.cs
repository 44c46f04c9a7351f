/*
 * Keeps one shared stopwatch that measures wall-clock time since the last Start, minus any time
 * spent between Pause and Restart, and turns that span into seconds, separate
 * day/hour/minute/second parts or a localized message. Pause records a moment and Restart adds the
 * gap since that moment to an accumulated pause total, so the two are meant to be called in that
 * order. Every elapsed-time method goes through GetElapsedTimeSpan, which subtracts both the start
 * time and the pause total from the current time.
 */
using PCFIn;
using System.Globalization;
using Res = global::PCFIn.Resource;

namespace PCFIn
{
    public class PCFInTimer
    {
        static private PCFInTimer mTimer;
        System.DateTime mStartTime;
        System.DateTime mPauseTime;
        System.TimeSpan mPauseTimeSpan;

        /// <summary>
        /// The single instance is created on first access, and its constructor already starts
        /// timing.
        /// </summary>
        static public PCFInTimer Timer
        {
            get
            {
                if (mTimer == null)
                {
                    mTimer = new PCFInTimer();
                }
                return mTimer;
            }
        }

        private PCFInTimer()
        {
            Reset();
        }

        public void Start()
        {
            Reset();
        }

        public void Pause()
        {
            mPauseTime = System.DateTime.Now;
        }

        public void Restart()
        {
            // Adds the time since the last Pause to the total excluded from elapsed time; it
            // relies on Pause having set mPauseTime first.
            mPauseTimeSpan += System.DateTime.Now - mPauseTime;
        }

        public long GetEllapsedSeconds()
        {
            System.TimeSpan ellapsedTimeSpan = GetElapsedTimeSpan();
            // Fractional seconds are truncated, so 90.9 seconds gives 90.
            return (long)ellapsedTimeSpan.TotalSeconds;
        }

        public void GetEllapsedTimes(out int day, out int hr, out int min, out int sec)
        {
            System.TimeSpan ellapsedTimeSpan = GetElapsedTimeSpan();
            // These are components, not totals: 26 hours gives day 1 and hr 2.
            day = ellapsedTimeSpan.Days;
            hr = ellapsedTimeSpan.Hours;
            min = ellapsedTimeSpan.Minutes;
            sec = ellapsedTimeSpan.Seconds;
        }

		public string GetEllapsedTimesString()
		{
			GetEllapsedTimes(out int day, out int hr, out int min, out int sec);
			string retString = string.Empty;

			// Picks the format by the largest nonzero unit: 0 days, 0 hours, 5 min, 3 sec uses the
			// minute-second resource.
			if (day > 0)
			{
				retString = string.Format(CultureInfo.CurrentCulture, Res.LogElapsedTimeDayHrMinSec, day, hr, min, sec);
			}
			else if (day == 0 && hr > 0)
			{
				retString = string.Format(CultureInfo.CurrentCulture, Res.LogElapsedTimeHrMinSec, hr, min, sec);
			}
			else if (day == 0 && hr == 0 && min > 0)
			{
				retString = string.Format(CultureInfo.CurrentCulture, Res.LogElapsedTimeMinSec, min, sec);
			}
			else
			{
				retString = string.Format(CultureInfo.CurrentCulture, Res.LogElapsedTimeSec, sec);
			}

			return retString;
		}

        public string GetStartTimeString(string format = "yyyy-MM-dd HH:mm:ss")
        {
            return mStartTime.ToString(format);
        }

        static public string GetCurrentTimeString(string format = "yyyy-MM-dd HH:mm:ss")
        {
            return System.DateTime.Now.ToString(format);
        }

        private void Reset()
        {
            mStartTime = System.DateTime.Now;
            // Clearing the pause total means pauses from before a Start are not subtracted
            // afterwards.
            mPauseTimeSpan = System.TimeSpan.Zero;
        }

        private System.TimeSpan GetElapsedTimeSpan()
        {
            // Example: started at 10:00:00 with 5 minutes paused in total, at 10:20:00 this gives
            // 15 minutes.
            return System.DateTime.Now - mStartTime - mPauseTimeSpan;
        }
    }
}
