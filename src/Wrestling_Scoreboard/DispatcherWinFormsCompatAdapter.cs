/*
 * Adapts a WPF Dispatcher to ISynchronizeInvoke, so a component such as Multimedia.Timer, which
 * posts through BeginInvoke whenever InvokeRequired is true, runs its calls on the dispatcher's
 * thread. BeginInvoke queues the call and wraps the resulting DispatcherOperation in a private
 * IAsyncResult. EndInvoke unwraps it, blocks until the operation finishes and returns its result.
 * Invoke runs the call synchronously on the dispatcher.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;

namespace Wrestling_Scoreboard
{
    /// <summary>
    /// Lets a component that synchronizes through ISynchronizeInvoke, such as the match clock's
    /// timer, run its calls on a WPF dispatcher's thread.
    /// </summary>
    public class DispatcherWinFormsCompatAdapter : ISynchronizeInvoke
    {
        private readonly Dispatcher dispatcher;

        public DispatcherWinFormsCompatAdapter(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public bool InvokeRequired
        {
            // CheckAccess is true only on the dispatcher's own thread, so calls from there run
            // directly while calls from the timer's background thread are queued.
            get { return !dispatcher.CheckAccess(); }
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            return new DispatcherAsyncResult(dispatcher.BeginInvoke(method, args));
        }

        public object EndInvoke(IAsyncResult result)
        {
            // Only results returned by this adapter's BeginInvoke can be passed here; any other
            // IAsyncResult fails the cast.
            DispatcherOperation operation = ((DispatcherAsyncResult)result).Operation;
            operation.Wait();
            return operation.Result;
        }

        public object Invoke(Delegate method, object[] args)
        {
            return dispatcher.Invoke(method, args);
        }

        /// <summary>
        /// The IAsyncResult of one queued dispatcher operation.
        /// </summary>
        private class DispatcherAsyncResult : IAsyncResult
        {
            public readonly DispatcherOperation Operation;

            public DispatcherAsyncResult(DispatcherOperation operation)
            {
                Operation = operation;
            }

            public bool IsCompleted
            {
                // Aborted counts as completed, so a caller polling IsCompleted stops waiting for
                // an operation that will never run.
                get { return Operation.Status == DispatcherOperationStatus.Completed || Operation.Status == DispatcherOperationStatus.Aborted; }
            }

            public WaitHandle AsyncWaitHandle
            {
                // The handle comes from the operation's Task and is signalled when that task
                // finishes.
                get { return ((IAsyncResult)Operation.Task).AsyncWaitHandle; }
            }

            public object AsyncState
            {
                get { return null; }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }
        }
    }
}
