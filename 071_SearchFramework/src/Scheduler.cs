using System;

namespace Search.Framework
{
    public class Scheduler
    {
        /// <summary>
        /// The default constructor starts at 10 and multiplies by 0.99 per step.
        /// </summary>
        protected int m_initial_temperature;
        protected int m_current;
        protected double m_cooling_factor;

        public Scheduler()
            : this(10, 0.99)
        {
        }

        public Scheduler(int initial_temperature, double cooling_factor)
        {
            m_initial_temperature = initial_temperature;
            m_cooling_factor = cooling_factor;
            m_current = 0;
        }

        /// <summary>
        /// Back to the initial temperature, for a new run.
        /// </summary>
        public virtual void Reset()
        {
            m_current = 0;
        }

        public virtual bool CoolStep()
        {
            // CoolStep stops once the temperature reaches 0.0001. Example: at 10 and 0.99 that is
            // about 1146 steps; a cooling factor of 1 or more never stops.
            if (this.Temperature > 0.0001)
            {
                ++m_current;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Current temperature: the initial temperature multiplied by the
        /// cooling factor once for every step taken so far
        /// </summary>
        public virtual double Temperature
        {
            get
            {
                // Example: 10 × 0.99^100 ≈ 3.66.
                return m_initial_temperature * Math.Pow(m_cooling_factor, m_current);
            }
        }

    }
}
