// Stand-in for Android.OS.Looper and Handler: the main thread's message queue. The thread that calls
// PrepareMainLooper runs it (Loop); a SynchronizationContext posts awaits and async-void work to it and
// counts the async-void calls still running, so the host can tell when the app has gone idle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic]
        static Looper _current;

        readonly List<(long Due, Action Action)> _queue = new List<(long, Action)>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly Thread _thread;
        int _outstanding;
        bool _busy;
        bool _quit;

        Looper()
        {
            _thread = Thread.CurrentThread;
        }

        public static Looper MainLooper { get; private set; }

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        /// <summary>Makes the calling thread the main thread.</summary>
        public static void PrepareMainLooper()
        {
            // A second call here just replaces the main looper, while Android throws
            // IllegalStateException once the main looper has been prepared.
            MainLooper = _current = new Looper();
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(MainLooper));
        }

        /// <summary>Runs the calling thread's queue until Quit.</summary>
        public static void Loop()
        {
            // On a thread that never called PrepareMainLooper this is null and the loop fails with
            // NullReferenceException, where Android throws RuntimeException saying no Looper was
            // prepared.
            var looper = _current;
            while (true)
            {
                Action next = null;
                lock (looper._queue)
                {
                    while (next == null && !looper._quit)
                    {
                        var now = looper._clock.ElapsedMilliseconds;
                        var index = looper._queue.FindIndex(m => m.Due <= now);
                        if (index >= 0)
                        {
                            next = looper._queue[index].Action;
                            looper._queue.RemoveAt(index);
                            looper._busy = true;
                        }
                        else
                        {
                            var wait = looper._queue.Count == 0 ? 1000 : Math.Max(1, looper.NextDue() - now);
                            Monitor.Wait(looper._queue, (int)Math.Min(wait, 1000));
                        }
                    }
                }
                if (next == null)
                {
                    return;
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    // Android lets the exception leave Loop and the app crash, while here it is
                    // caught and handed to ActivityThread.ReportCrash.
                    Android.App.ActivityThread.ReportCrash(e);
                }
                finally
                {
                    lock (looper._queue)
                    {
                        looper._busy = false;
                    }
                }
            }
        }

        public void Quit()
        {
            lock (_queue)
            {
                // Android refuses to quit the main looper with IllegalStateException, while this
                // stub lets any looper, the main one too, quit.
                _quit = true;
                Monitor.PulseAll(_queue);
            }
        }

        /// <summary>
        /// For the host: true while nothing else runs, nothing is due within the horizon and no
        /// async-void call of the app is still awaiting (unless ignoreAwaiting).
        /// </summary>
        public bool IsIdle(TimeSpan horizon, bool ignoreAwaiting)
        {
            lock (_queue)
            {
                return (!_busy || IsCurrentThread) && (_queue.Count == 0 || NextDue() - _clock.ElapsedMilliseconds > horizon.TotalMilliseconds) &&
                    (ignoreAwaiting || Volatile.Read(ref _outstanding) == 0);
            }
        }

        long NextDue()
        {
            var due = long.MaxValue;
            foreach (var message in _queue)
            {
                due = Math.Min(due, message.Due);
            }
            return due;
        }

        internal void Enqueue(Action action, long delayMillis)
        {
            lock (_queue)
            {
                _queue.Add((_clock.ElapsedMilliseconds + Math.Max(0, delayMillis), action));
                Monitor.PulseAll(_queue);
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Enqueue(() => d(state), 0);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    _looper.Enqueue(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    }, 0);
                    done.Wait();
                }
            }

            public override void OperationStarted() => Interlocked.Increment(ref _looper._outstanding);

            public override void OperationCompleted() => Interlocked.Decrement(ref _looper._outstanding);

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper)
        {
            Looper = looper;
        }

        public Looper Looper { get; }

        public bool Post(Action action)
        {
            // This stub always answers true, while Android's Post gives false once the looper is
            // quitting.
            Looper.Enqueue(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.Enqueue(action, delayMillis);
            return true;
        }
    }
}
