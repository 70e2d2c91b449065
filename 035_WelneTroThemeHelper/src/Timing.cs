namespace WelneTro.Theme.Helper
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Builds timers through the injected factory. Each started timer stays in the static
    /// RunningTimers, which keeps it referenced until it finishes.
    /// </summary>
    public class Timing
    {
        private static List<ITimer> m_RunningTimers;
        private ITimerFactory m_TimerFactory;

        static Timing()
        {
            RunningTimers = new List<ITimer>();
        }

        public Timing(ITimerFactory timerFactory)
        {
            this.TimerFactory = timerFactory;
        }

        /// <summary>
        /// Waits a certain amount of time before invoking the specified method.
        /// </summary>
        /// <param name="duration">The period of time to wait.</param>
        /// <param name="action">The action to invoke at the specified time.</param>
        public ITimer DelayFor(TimeSpan duration, Action action)
        {
            // The always-true predicate makes the action run on the first tick, one duration after
            // the start.
            return this.DelayUntil(() => true, duration, action);
        }

        /// <summary>
        /// Waits a certain amount of time before invoking the specified method.
        /// </summary>
        /// <param name="duration">The period of time to wait.</param>
        /// <param name="action">The action to invoke at the specified time.</param>
        public ITimer DelayFor(ITimer existingToStop, TimeSpan duration, Action action)
        {
            // A null timer is allowed and simply skipped.
            if (existingToStop != null)
                existingToStop.Stop();
            RunningTimers.Remove(existingToStop);

            return this.DelayUntil(() => true, duration, action);
        }

        /// <summary>
        /// Waits until the specified date and time before invoking the specified method.
        /// </summary>
        /// <param name="dateTime">The time which the returned timer will invoke the action.</param>
        /// <param name="pollFrequency">The interval with which the evaluation of date time will be tested.</param>
        /// <param name="action">The action to invoke at the specified time.</param>
        public ITimer DelayUntil(DateTime dateTime, TimeSpan pollFrequency, Action action)
        {
            // Polls local time, so the action can run up to one pollFrequency after dateTime.
            return this.DelayUntil(() => DateTime.Now > dateTime, pollFrequency, action);
        }

        /// <summary>
        /// Waits until the predicate returns true before invoking the specified method.
        /// </summary>
        /// <param name="predicate">The predicate to be invoked to determine whether or not to invoke the action yet.</param>
        /// <param name="pollFrequency">The interval with which the predicate will be tested.</param>
        /// <param name="action">The action to invoke at the specified time.</param>
        public ITimer DelayUntil(Func<bool> predicate, TimeSpan pollFrequency, Action action)
        {
            ITimer timer = this.TimerFactory.BuildTimer(pollFrequency);

            timer.Tick += (s, e) =>
            {
                // The timer is stopped and removed before the action runs. An action that throws,
                // or that starts a new timer, therefore leaves this one finished.
                if (predicate())
                {
                    timer.Stop();
                    RunningTimers.Remove(timer);
                    action();
                }
            };

            timer.Start();
            RunningTimers.Add(timer);

            return timer;
        }

        /// <summary>
        /// Invokes the specified action after a delay of one millisecond.
        /// </summary>
        /// <param name="action">The action to invoke.</param>
        public ITimer OnNextOperation(Action action)
        {
            // One millisecond: days, hours, minutes, seconds, milliseconds.
            return this.DelayFor(new TimeSpan(0, 0, 0, 0, 1), action);
        }

        /// <summary>
        /// Repeats an action with the specified interval
        /// </summary>
        /// <param name="interval">The interval with which times the repeat.</param>
        /// <param name="action">The action to invoke at the specified interval.</param>
        public ITimer Repeat(TimeSpan interval, Action action)
        {
            return this.RepeatWhile(() => true, interval, action);
        }

        /// <summary>
        /// Repeats an action with the specified interval while the predicate returns true.
        /// </summary>
        /// <param name="predicate">The predicate that must return true in order for the repeat to continue.</param>
        /// <param name="interval">The interval with which times the repeat.</param>
        /// <param name="action">The action to invoke at the specified interval.</param>
        public ITimer RepeatWhile(Func<bool> predicate, TimeSpan interval, Action action)
        {
            ITimer timer = this.TimerFactory.BuildTimer(interval);

            timer.Tick += (s, e) =>
            {
                // The predicate is tested before each run, so a false on the first tick means the
                // action never runs.
                if (predicate())
                    action();
                else
                {
                    timer.Stop();
                    RunningTimers.Remove(timer);
                }
            };

            timer.Start();
            RunningTimers.Add(timer);

            return timer;
        }

        /// <summary>
        /// Repeats an action with the specified interval on the specified object until the object is garbage collected.
        /// </summary>
        /// <param name="target">The object to operated on.</param>
        /// <param name="interval">The interval with which times the repeat.</param>
        /// <param name="action">The action to invoke at the specified interval.</param>
        public ITimer RepeatWhileAlive<T>(T target, TimeSpan interval, Action<T> action) where T: class
        {
            // Held weakly so this timer, kept alive by RunningTimers, does not keep the target
            // alive. The action gets the object as an argument; capturing target in the action
            // would keep it alive.
            WeakReference<T> reference = new WeakReference<T>(target);
            ITimer timer = this.TimerFactory.BuildTimer(interval);

            timer.Tick += (s, e) =>
            {
                T obj = reference.Target;

                if (obj != null)
                {
                    action(obj);
                }
                else
                {
                    timer.Stop();
                    RunningTimers.Remove(timer);
                }
            };

            timer.Start();
            RunningTimers.Add(timer);

            return timer;
        }

        public static Timing Default
        {
            get
            {
                // A new instance on each call. Its timers never tick, so delayed and repeated
                // actions never run.
                return new Timing(new NullTimerFactory());
            }
        }

        public static List<ITimer> RunningTimers
        {
            get
            {
                return m_RunningTimers;
            }
            private set
            {
                m_RunningTimers = value;
            }
        }

        private ITimerFactory TimerFactory
        {
            get
            {
                return this.m_TimerFactory;
            }
            set
            {
                this.m_TimerFactory = value;
            }
        }
    }
}
