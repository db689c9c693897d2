/*
 * Tests Multimedia.Timer with a 10 ms period and real sleeps, so the results depend on wall-clock
 * timing. Tick counts are shared with the timer's background thread through Interlocked and
 * Volatile. Ticks routed through QueueSynchronizer run only when the test drains its queue on its
 * own thread. WaitFor polls a condition for up to 5 seconds, and AssertNoTicksAfterStop stops the
 * timer and checks that the count stays still.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Multimedia;
using Xunit;
using Timer = Multimedia.Timer;

namespace Wrestling_Scoreboard.Tests
{
    public class TimerTests
    {
        /// <summary>
        /// Queues what BeginInvoke hands it, the way a UI thread's message queue does.
        /// </summary>
        private class QueueSynchronizer : ISynchronizeInvoke
        {
            private readonly Queue<Action> queue = new Queue<Action>();

            /// <summary>
            /// Always true, so the timer posts every tick here instead of raising it on its own
            /// thread.
            /// </summary>
            public bool InvokeRequired { get { return true; } }

            public int Count { get { lock (queue) return queue.Count; } }

            public IAsyncResult BeginInvoke(Delegate method, object[] args)
            {
                // The args hold the run number the timer passes; RaiseTick receives it later and
                // drops the tick if the generation has changed.
                lock (queue) queue.Enqueue(() => method.DynamicInvoke(args));
                return null;
            }

            public void RunQueued()
            {
                while (true)
                {
                    Action next;
                    lock (queue)
                    {
                        if (queue.Count == 0) return;
                        // The next call runs outside the lock, so a BeginInvoke from the timer
                        // thread never waits while a tick is being handled.
                        next = queue.Dequeue();
                    }
                    next();
                }
            }

            public object EndInvoke(IAsyncResult result) { throw new NotSupportedException(); }

            public object Invoke(Delegate method, object[] args) { throw new NotSupportedException(); }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (!condition())
            {
                if (waited.ElapsedMilliseconds > 5000) return false;
                Thread.Sleep(5);
            }
            return true;
        }

        private static void AssertNoTicksAfterStop(Timer timer, Func<int> ticks)
        {
            timer.Stop();
            // The 50 ms pause lets a tick that already passed its generation check finish before
            // the baseline is taken; the next 200 ms, twenty periods, must add none.
            Thread.Sleep(50);
            int afterStop = ticks();
            Thread.Sleep(200);
            Assert.Equal(afterStop, ticks());
        }

        private static Timer NewTimer(TimerMode mode, Action onTick)
        {
            Timer timer = new Timer();
            timer.Mode = mode;
            timer.Period = 10;
            timer.Resolution = 0;
            timer.Tick += (sender, e) => onTick();
            return timer;
        }

        [Fact]
        public void PeriodicTicksRepeatAndCeaseAfterStop()
        {
            int ticks = 0;
            Timer timer = NewTimer(TimerMode.Periodic, () => Interlocked.Increment(ref ticks));
            timer.Start();
            Assert.True(WaitFor(() => Volatile.Read(ref ticks) >= 5));
            AssertNoTicksAfterStop(timer, () => Volatile.Read(ref ticks));
        }

        [Fact]
        public void StartWhileRunningKeepsTheScheduleAndOneStopLeavesNoTicks()
        {
            int ticks = 0;
            Timer timer = NewTimer(TimerMode.Periodic, () => Interlocked.Increment(ref ticks));
            timer.Period = 30;
            timer.Start();
            // While running, each Start returns at once, so the first run's schedule goes on:
            // about 200 ms at a 30 ms period gives about 6 ticks, and at least 2 are required.
            for (int i = 0; i < 40; i++)
            {
                timer.Start();
                Thread.Sleep(5);
            }
            Assert.True(Volatile.Read(ref ticks) >= 2);
            AssertNoTicksAfterStop(timer, () => Volatile.Read(ref ticks));
        }

        [Fact]
        public void TicksKeepStepWithRealTimeWhileTheHandlerTakesTime()
        {
            int ticks = 0;
            Timer timer = NewTimer(TimerMode.Periodic, () => { Interlocked.Increment(ref ticks); Thread.Sleep(4); });
            Stopwatch running = Stopwatch.StartNew();
            timer.Start();
            Thread.Sleep(1000);
            timer.Stop();
            // With due times fixed at n times the period from Start, 1003 ms elapsed gives a due
            // of 100 and passes from 80 to 101; a delay of period plus the 4 ms handler would give
            // about 71 and fail.
            long due = running.ElapsedMilliseconds / 10;
            Assert.InRange(Volatile.Read(ref ticks), due * 8 / 10, due + 1);
        }

        [Fact]
        public void TicksGoThroughTheSynchronizingObjectAndQueuedTicksDropAfterStop()
        {
            int ticks = 0;
            QueueSynchronizer ui = new QueueSynchronizer();
            // A plain increment is enough here, because these ticks run only inside RunQueued on
            // the test thread.
            Timer timer = NewTimer(TimerMode.Periodic, () => ticks++);
            timer.SynchronizingObject = ui;
            timer.Start();
            Assert.True(WaitFor(() => ui.Count >= 2));
            ui.RunQueued();
            Assert.True(ticks >= 2);

            Assert.True(WaitFor(() => ui.Count >= 1));
            int beforeStop = ticks;
            timer.Stop();
            Thread.Sleep(50);
            // Ticks queued before Stop carry the old run number, so draining them now raises
            // nothing.
            ui.RunQueued();
            Assert.Equal(beforeStop, ticks);
        }

        [Fact]
        public void OneShotTicksOnceAndCanStartAgain()
        {
            int ticks = 0;
            Timer timer = NewTimer(TimerMode.OneShot, () => Interlocked.Increment(ref ticks));
            timer.Start();
            Assert.True(WaitFor(() => Volatile.Read(ref ticks) == 1));
            // Ten more periods pass without a second tick.
            Thread.Sleep(100);
            Assert.Equal(1, Volatile.Read(ref ticks));

            // The one-shot run cleared running after its tick, so this Start begins a new run.
            timer.Start();
            Assert.True(WaitFor(() => Volatile.Read(ref ticks) == 2));
        }

        [Fact]
        public void StartRefusesABadPeriodOrResolution()
        {
            Timer timer = NewTimer(TimerMode.Periodic, () => { });
            timer.Period = 0;
            Assert.Contains("period", Assert.Throws<TimerStartException>(() => timer.Start()).Message);
            timer.Period = 100;
            timer.Resolution = -1;
            Assert.Contains("resolution", Assert.Throws<TimerStartException>(() => timer.Start()).Message);
        }
    }
}
