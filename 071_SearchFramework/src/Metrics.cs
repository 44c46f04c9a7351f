using System;

namespace Search.Framework
{
    /// <summary>
    /// Represents the instrumentation for a search algorithm
    /// </summary>
    public class Metrics
    {
        // Instance variables
        private DateTime m_start;
        /// <summary>
        /// Read only once m_isEnded is set; until then EndTime reports the current time.
        /// </summary>
        private DateTime m_end;
        private bool m_isEnded;
        private uint m_visited;

        /// <summary>
        /// Default constructor that initializes member data
        /// </summary>
        public Metrics()
        {
            this.Reset();
        }

        /// <summary>
        /// Method that resets instance variables
        /// </summary>
        public void Reset()
        {
            // DateTime.Now is read twice, so the start and end times may differ by a few ticks
            // right after a reset.
            m_start = DateTime.Now;
            m_end = DateTime.Now;
            m_isEnded = false;
            m_visited = 0;
        }

        /// <summary>
        /// Property used to indicate the start of the search
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return m_start;
            }
            set
            {
                m_isEnded = false;
                m_start = value;
                m_end = value; // Set both so that if we don't mark an end time and get end time
                               // we'll still get sensible results
            }
        }

        /// <summary>
        /// Property used to indicate the end of the search
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                if (m_isEnded == true)
                {
                    return m_end;
                }
                else
                {
                    // An unfinished search reports elapsed time up to now, so ElapsedTime keeps
                    // growing while the search runs.
                    return DateTime.Now; // Not finished yet, indicate current time as end time
                }
            }
            set
            {
                m_isEnded = true;
                m_end = value;
            }
        }

        /// <summary>
        /// Elapsed TimeSpan between StartTime and EndTime
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get
            {
                return EndTime - StartTime;
            }
        }

        /// <summary>
        /// Property that represents the number of states that
        /// will be visited during the search.  (i.e. state space size!)
        /// </summary>
        public uint Visited
        {
            // Counts tested states, not the size of the state space; uint wraps to 0 after
            // 4,294,967,295.
            get
            {
                return m_visited;
            }
            set
            {
                m_visited = value;
            }
        }
    }
}
