// Stand-in for Xamarin.Forms: the single UI thread of the device (work queue, timers, SynchronizationContext). Not the real library.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Xamarin.Forms
{
    public static class UiLoop
    {
        sealed class Timer { public DateTime Due; public TimeSpan Interval; public Func<bool> Callback; }

        sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiLoop.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsUiThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Exception error = null;
                UiLoop.Post(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
                if (error != null) throw error;
            }
            public override void OperationStarted() { lock (gate) asyncOps.Add(DateTime.UtcNow); }
            public override void OperationCompleted() { lock (gate) if (asyncOps.Count > 0) asyncOps.RemoveAt(0); }
            public override SynchronizationContext CreateCopy() => this;
        }

        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<DateTime> asyncOps = new List<DateTime>();
        static readonly LoopContext context = new LoopContext();
        static int uiThread = -1;

        // An async void handler (e.g. a command awaiting the web API) keeps the loop busy for at most this long.
        public static int AsyncWaitMs { get; set; } = 5000;

        public static bool Installed => uiThread != -1;
        public static bool IsUiThread => Thread.CurrentThread.ManagedThreadId == uiThread;
        public static event EventHandler<Exception> UnhandledException;

        // Makes the calling thread the UI thread (once) and installs the loop's SynchronizationContext on it.
        public static void Install()
        {
            if (uiThread == -1) uiThread = Thread.CurrentThread.ManagedThreadId;
            if (IsUiThread && SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        public static void Post(Action action)
        {
            if (action == null) return;
            lock (gate) { queue.Enqueue(action); Monitor.PulseAll(gate); }
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (gate) { timers.Add(new Timer { Due = DateTime.UtcNow + interval, Interval = interval, Callback = callback }); Monitor.PulseAll(gate); }
        }

        public static int Pending { get { lock (gate) return queue.Count; } }

        /// <summary>
        /// A device's main loop runs for the app's whole lifetime, but this one returns once
        /// nothing has run for settleMs and no async void operation started within AsyncWaitMs, or
        /// once maxMs has passed. The async check is skipped while TextScreen.HasDialog. A timer
        /// due later than that waits for the next call.
        /// </summary>
        public static void RunUntilIdle(int settleMs = 300, int maxMs = 8000)
        {
            Install();
            var sw = Stopwatch.StartNew();
            long lastWork = 0;
            while (true)
            {
                Action next = null;
                Timer timer = null;
                lock (gate)
                {
                    if (queue.Count > 0) next = queue.Dequeue();
                    else
                    {
                        var now = DateTime.UtcNow;
                        timer = timers.Where(t => t.Due <= now).OrderBy(t => t.Due).FirstOrDefault();
                        if (timer != null) timers.Remove(timer);
                    }
                }
                if (next != null) { Run(next); lastWork = sw.ElapsedMilliseconds; continue; }
                if (timer != null)
                {
                    bool again = false;
                    Run(() => again = timer.Callback());
                    if (again) lock (gate) { timer.Due = DateTime.UtcNow + timer.Interval; timers.Add(timer); }
                }
                long elapsed = sw.ElapsedMilliseconds;
                if (elapsed >= maxMs) return;
                bool asyncBusy;
                lock (gate) asyncBusy = !TextScreen.HasDialog && asyncOps.Any(t => (DateTime.UtcNow - t).TotalMilliseconds < AsyncWaitMs);
                long idle = elapsed - lastWork;
                if (idle >= settleMs && !asyncBusy) return;
                if (timer != null) continue;
                long wait = asyncBusy ? 20 : settleMs - idle;
                lock (gate)
                {
                    if (timers.Count > 0) wait = Math.Min(wait, (long)Math.Max(1, (timers.Min(t => t.Due) - DateTime.UtcNow).TotalMilliseconds));
                    wait = Math.Max(1, Math.Min(wait, maxMs - elapsed));
                    if (queue.Count == 0) Monitor.Wait(gate, (int)wait);
                }
            }
        }

        static void Run(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        // An exception nothing caught on the UI thread: on a phone the app would crash; here it is recorded and shown.
        internal static void Report(Exception e)
        {
            while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.Error.WriteLine("[forms] unhandled: " + e);
            TextScreen.Log("[crash] " + e.GetType().Name + ": " + e.Message);
            try { Microsoft.AppCenter.Crashes.Crashes.RecordCrash(e); } catch { }
            UnhandledException?.Invoke(null, e);
        }
    }
}
