// Stand-in for the phone's main (UI) thread: one thread that runs posted work one item at a time,
// with a SynchronizationContext so that `await` continuations of the app come back to it, as on a
// phone. It also knows when the app is idle: no work queued or running, no HTTP request in flight
// and nothing happened for a short quiet time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace IxdeNor.Platform
{
    /// <summary>The one main thread of the process (Xamarin.Forms' static state is per process too).</summary>
    sealed class MainThread
    {
        public static readonly MainThread Instance = new MainThread();

        readonly BlockingCollection<WorkItem> queue = new BlockingCollection<WorkItem>();
        readonly Thread thread;
        readonly Stopwatch clock = Stopwatch.StartNew();
        int queuedWork;
        int running;
        long lastActivity;

        MainThread()
        {
            HttpTracker.Start(MarkActivity);
            thread = new Thread(Run) { IsBackground = true, Name = "phone main thread" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>
        /// Queues work for the main thread. Work of the app counts as activity; the animation
        /// ticker's frames do not, so that a running animation does not keep the app busy.
        /// </summary>
        public void Post(PhoneContext context, SendOrPostCallback callback, object state, bool isWork = true)
        {
            if (isWork)
            {
                Interlocked.Increment(ref queuedWork);
                MarkActivity();
            }
            queue.Add(new WorkItem { Context = context, Callback = callback, State = state, IsWork = isWork });
        }

        /// <summary>Runs the function on the main thread and hands back its result or exception.</summary>
        public T Invoke<T>(PhoneContext context, Func<T> function)
        {
            if (IsCurrent)
                return function();
            var done = new TaskCompletionSource<T>();
            Post(context, _ =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            if (!((IAsyncResult)done.Task).AsyncWaitHandle.WaitOne(TimeSpan.FromMinutes(1)))
                throw new TimeoutException("The phone's main thread did not answer within a minute.");
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>True when nothing is queued or running, no HTTP request is in flight and the last activity is older than quiet.</summary>
        public bool IsIdle(TimeSpan quiet)
        {
            return Volatile.Read(ref queuedWork) == 0 && Volatile.Read(ref running) == 0 && HttpTracker.InFlight == 0
                && clock.ElapsedTicks - Interlocked.Read(ref lastActivity) >= quiet.TotalSeconds * Stopwatch.Frequency;
        }

        void MarkActivity()
        {
            Interlocked.Exchange(ref lastActivity, clock.ElapsedTicks);
        }

        void Run()
        {
            foreach (var item in queue.GetConsumingEnumerable())
            {
                if (item.IsWork)
                    Interlocked.Exchange(ref running, 1);
                try
                {
                    if (item.Context.IsClosed)
                        continue;
                    SynchronizationContext.SetSynchronizationContext(item.Context);
                    try
                    {
                        item.Callback(item.State);
                        if (item.IsWork)
                            item.Context.AfterWork();
                    }
                    catch (Exception e)
                    {
                        // An exception that reaches the main loop (e.g. from an async void handler)
                        // would crash the app on a phone.
                        item.Context.Crash(e);
                    }
                }
                finally
                {
                    if (item.IsWork)
                    {
                        Interlocked.Decrement(ref queuedWork);
                        Interlocked.Exchange(ref running, 0);
                        MarkActivity();
                    }
                }
            }
        }

        struct WorkItem
        {
            public PhoneContext Context;
            public SendOrPostCallback Callback;
            public object State;
            public bool IsWork;
        }
    }

    /// <summary>The main thread's SynchronizationContext of one phone; closed when the phone is put away.</summary>
    sealed class PhoneContext : SynchronizationContext
    {
        readonly Phone phone;

        public PhoneContext(Phone phone)
        {
            this.phone = phone;
        }

        public bool IsClosed { get; private set; }

        public void Close()
        {
            IsClosed = true;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            if (!IsClosed)
                MainThread.Instance.Post(this, d, state);
        }

        /// <summary>Posts an animation frame: not the app's work, so that animations do not hold WaitIdle.</summary>
        public void PostFrame(Action frame)
        {
            if (!IsClosed)
                MainThread.Instance.Post(this, _ => frame(), null, false);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            MainThread.Instance.Invoke(this, () =>
            {
                d(state);
                return 0;
            });
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public void AfterWork()
        {
            phone.AfterWork();
        }

        public void Crash(Exception e)
        {
            phone.Crash(e);
        }
    }

    /// <summary>Counts the HTTP requests in flight in this process (System.Net.Http's diagnostic events).</summary>
    static class HttpTracker
    {
        static int inFlight;
        static Action activity;

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Start(Action onActivity)
        {
            activity = onActivity;
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(OnEvent), (name, _, _) => true);
            }));
        }

        static void OnEvent(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref inFlight);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref inFlight);
            activity();
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;

            public Observer(Action<T> next)
            {
                this.next = next;
            }

            public void OnNext(T value) => next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }
    }
}
