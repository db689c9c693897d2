using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace Multimedia
{
    /// <summary>
    /// Raises Tick once or every Period milliseconds from a background thread. Each tick is due at
    /// a whole number of periods after Start, so waiting and handler time never add up to drift.
    /// </summary>
    public class Timer
    {
        /// <summary>
        /// How late a plain wait may end; the last part of a wait shorter than this is spun.
        /// </summary>
        private const int WaitSlack = 16;

        private readonly object sync = new object();
        private bool running;

        /// <summary>
        /// Counts the starts and stops; a tick raised or posted for an earlier one is dropped.
        /// </summary>
        private int generation;

        public TimerMode Mode { get; set; } = TimerMode.Periodic;

        /// <summary>
        /// The time between ticks, in milliseconds.
        /// </summary>
        public int Period { get; set; } = 1;

        /// <summary>
        /// How late a tick may be, in milliseconds; 0 asks for the best the machine can do.
        /// </summary>
        public int Resolution { get; set; }

        /// <summary>
        /// When set and its InvokeRequired is true, Tick is raised through its BeginInvoke.
        /// </summary>
        public ISynchronizeInvoke SynchronizingObject { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            lock (sync)
            {
                if (running) return;
                if (Period < 1) throw new TimerStartException("The period must be at least 1 ms, not " + Period + " ms.");
                if (Resolution < 0) throw new TimerStartException("The resolution must not be negative, not " + Resolution + " ms.");
                running = true;
                int run = ++generation;
                TimerMode mode = Mode;
                int period = Period;
                int resolution = Resolution;
                Thread thread = new Thread(() => Run(run, mode, period, resolution));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                if (!running) return;
                running = false;
                generation++;
                Monitor.PulseAll(sync);
            }
        }

        private void Run(int run, TimerMode mode, int period, int resolution)
        {
            Stopwatch clock = Stopwatch.StartNew();
            for (long n = 1; ; n++)
            {
                if (!WaitUntil(run, clock, n * period, resolution)) return;

                ISynchronizeInvoke target = SynchronizingObject;
                if (target != null && target.InvokeRequired)
                    target.BeginInvoke(new Action<int>(RaiseTick), new object[] { run });
                else
                    RaiseTick(run);

                if (mode == TimerMode.OneShot)
                {
                    lock (sync)
                    {
                        if (generation == run) running = false;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Waits until the clock reaches due milliseconds; false when the timer was stopped or
        /// started again meanwhile.
        /// </summary>
        private bool WaitUntil(int run, Stopwatch clock, long due, int resolution)
        {
            while (true)
            {
                double remaining = due - clock.Elapsed.TotalMilliseconds;
                lock (sync)
                {
                    if (generation != run) return false;
                    if (remaining <= 0) return true;
                    double wait = resolution >= WaitSlack ? remaining : remaining - WaitSlack;
                    if (wait >= 1)
                    {
                        Monitor.Wait(sync, (int)wait);
                        continue;
                    }
                }
                Thread.Yield();
            }
        }

        private void RaiseTick(int run)
        {
            lock (sync)
            {
                if (generation != run) return;
            }
            EventHandler handler = Tick;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
