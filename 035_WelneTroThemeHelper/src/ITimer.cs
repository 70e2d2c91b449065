/*
 * A startable, stoppable timer that raises Tick at each Interval.
 */
namespace WelneTro.Theme.Helper
{
    using System;

    public interface ITimer
    {
        void Start();
        void Stop();
        event EventHandler Tick;

        TimeSpan Interval { get; set; }
        bool IsEnabled { get; }
    }
}
