/*
 * An inert timer: starting it does nothing, IsEnabled is always false and Tick is never raised.
 */
namespace WelneTro.Theme.Helper
{
    using System;

    public class NullTimer : ITimer
    {
        private TimeSpan m_Interval;

        /// <summary>
        /// Starting with an empty handler means subscribers can be added without any null check.
        /// </summary>
        public event EventHandler Tick = delegate { };

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public TimeSpan Interval
        {
            get
            {
                return this.m_Interval;
            }
            set
            {
                this.m_Interval = value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return false;
            }
        }
    }
}
