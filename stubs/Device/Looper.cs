// The phone's main thread: one thread with a queue of posted callbacks as its SynchronizationContext, so awaits and BeginInvokeOnMainThread land on it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Device
{
    public sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> posted = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly BlockingCollection<Action> jobs = new BlockingCollection<Action>();

        public Looper(string name)
        {
            Thread = new Thread(Run) { IsBackground = true, Name = name };
            Thread.Start();
        }

        public Thread Thread { get; }
        public bool IsCurrent => Thread.CurrentThread == Thread;
        public int Pending => posted.Count;

        public override void Post(SendOrPostCallback d, object state)
        {
            try
            {
                posted.Add((d, state));
            }
            catch (InvalidOperationException)
            {
                // The phone is off: nothing runs any more.
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
            }
            else
            {
                if (posted.IsAddingCompleted)
                {
                    throw new InvalidOperationException("The phone is off.");
                }
                Exception error = null;
                using var done = new ManualResetEventSlim();
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                }, null);
                // This wait ends only after some TryTake on the main thread takes the callback,
                // because Run never drains the posted queue.
                done.Wait();
                if (error != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
                }
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        // Takes one posted callback, waiting up to the timeout; false when none came.
        public bool TryTake(TimeSpan timeout, out SendOrPostCallback callback, out object state)
        {
            if (posted.TryTake(out var item, timeout < TimeSpan.Zero ? TimeSpan.Zero : timeout))
            {
                callback = item.Callback;
                state = item.State;
                return true;
            }
            callback = null;
            state = null;
            return false;
        }

        // Runs the function on the main thread and waits for it; exceptions come back to the caller.
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
            {
                return function();
            }
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            jobs.Add(() =>
            {
                try
                {
                    result = function();
                }
                catch (Exception e)
                {
                    error = e;
                }
                done.Set();
            });
            done.Wait();
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        public void Invoke(Action action)
        {
            Invoke(() =>
            {
                action();
                return 0;
            });
        }

        public void Stop()
        {
            jobs.CompleteAdding();
            posted.CompleteAdding();
        }

        void Run()
        {
            SetSynchronizationContext(this);
            // Only jobs from Invoke run here: posted callbacks wait in their queue until TryTake
            // takes them, unlike Android's Looper, which dispatches its own message queue.
            foreach (var job in jobs.GetConsumingEnumerable())
            {
                job();
            }
        }
    }
}
