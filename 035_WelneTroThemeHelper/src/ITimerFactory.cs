/*
 * Builds ITimer instances for a given interval, so timer creation can be swapped.
 */
namespace WelneTro.Theme.Helper
{
    using System;

    public interface ITimerFactory
    {
        ITimer BuildTimer(TimeSpan interval);
    }
}
