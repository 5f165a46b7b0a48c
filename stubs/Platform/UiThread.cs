// Stands in for the phone's UI thread: one thread running a message loop, and its SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Stubs.Platform
{
    /// <summary>One thread that runs posted work in order; awaits on it come back to it.</summary>
    public sealed class UiThread : SynchronizationContext
    {
        #region - Fields

        readonly BlockingCollection<(SendOrPostCallback Callback, object State, bool Counts)> _queue = new();
        readonly Thread _thread;
        int _running;
        long _lastActivity = Environment.TickCount64;
        bool _ticking;
        AppContext _app;

        #endregion

        #region - Constructors

        public UiThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        #endregion

        #region - Properties

        /// <summary>True on the UI thread.</summary>
        public bool IsCurrent => Thread.CurrentThread == _thread;

        /// <summary>True while work is queued or running.</summary>
        public bool IsBusy => _queue.Count > 0 || Volatile.Read(ref _running) > 0;

        /// <summary>Milliseconds since the last work item (other than animation frames) ran.</summary>
        public long QuietFor => Environment.TickCount64 - Interlocked.Read(ref _lastActivity);

        /// <summary>Gets exceptions thrown by work on the UI thread (an app would crash on them).</summary>
        public event Action<Exception> Error;

        #endregion

        #region - Public methods

        /// <summary>Work posted by a repeated timer tick, or by work it posted, is a tick too.</summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            if (IsCurrent && _ticking)
                PostTick(() => d(state));
            else
                _queue.Add((d, state, true));
        }

        /// <summary>Posts work that does not count as app activity (animation frames, the harness's own checks).</summary>
        public void PostQuiet(Action action) => _queue.Add((_ => action(), null, false));

        /// <summary>Posts a repeated timer's tick: it does not count as app activity, nor does what it posts, so a
        /// running clock lets the app settle.</summary>
        public void PostTick(Action action) => _queue.Add((_ =>
        {
            _ticking = true;
            try { action(); }
            finally { _ticking = false; }
        }, null, false));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            _queue.Add((s =>
            {
                try { d(s); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            }, state, true));
            done.Wait();
            if (error != null)
                ExceptionDispatchInfo.Throw(error);
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Marks now as app activity.</summary>
        public void Touch() => Interlocked.Exchange(ref _lastActivity, Environment.TickCount64);

        /// <summary>
        /// A new app starts (on the UI thread): the awaits of the one before no longer come back to this thread, as a
        /// closed app's don't.
        /// </summary>
        public void NewApp()
        {
            if (_app != null)
                _app.Closed = true;
            _app = new AppContext(this);
            SetSynchronizationContext(_app);
        }

        #endregion

        #region - Private methods

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var item in _queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref _running);
                try
                {
                    item.Callback(item.State);
                }
                catch (Exception e)
                {
                    Error?.Invoke(e);
                }
                finally
                {
                    if (item.Counts)
                        Touch();
                    Interlocked.Decrement(ref _running);
                }
            }
        }

        #endregion

        /// <summary>One app's context on the UI thread; once closed, what is posted to it is dropped.</summary>
        sealed class AppContext : SynchronizationContext
        {
            readonly UiThread _ui;

            public AppContext(UiThread ui) => _ui = ui;

            public bool Closed { get; set; }

            public override void Post(SendOrPostCallback d, object state)
            {
                if (!Closed)
                    _ui.Post(d, state);
            }

            public override void Send(SendOrPostCallback d, object state) => _ui.Send(d, state);

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
