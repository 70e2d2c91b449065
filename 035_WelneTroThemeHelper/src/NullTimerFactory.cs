/*
 * Factory whose timers are inert NullTimer instances, ignoring the requested interval.
 */
using System;

namespace WelneTro.Theme.Helper
{
    public class NullTimerFactory : ITimerFactory
    {
        public ITimer BuildTimer(TimeSpan interval)
        {
            return new NullTimer();
        }
    }
}
