// Stands in for the phone's Xamarin.Forms start-up (Forms.Init and the activity that hosts the app).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Platform
{
    /// <summary>Sets up Xamarin.Forms on one headless UI thread, runs work there and waits for the app to settle.</summary>
    public static class Headless
    {
        #region - Fields

        const int CheckMilliseconds = 20;
        static readonly ConcurrentQueue<Exception> _errors = new();
        static HeadlessPlatformServices _services;

        #endregion

        #region - Properties

        /// <summary>The UI thread.</summary>
        public static UiThread Ui { get; private set; }

        /// <summary>The pages on screen.</summary>
        public static PageTracker Pages { get; private set; }

        /// <summary>The open alerts, action sheets and prompts.</summary>
        public static Dialogs Dialogs { get; private set; }

        /// <summary>The app's HTTP requests in flight.</summary>
        public static HttpWatch Http { get; private set; }

        /// <summary>How long the UI thread must stay idle, with no request in flight, before the app counts as settled.</summary>
        public static int QuietMilliseconds { get; set; } = 300;

        /// <summary>The longest a settle waits.</summary>
        public static int SettleTimeoutMilliseconds { get; set; } = 10000;

        #endregion

        #region - Public methods

        /// <summary>Sets up the platform once: services, system resources, phone idiom, dialogs.</summary>
        public static void Start()
        {
            if (Ui != null)
                return;
            Ui = new UiThread();
            Ui.Error += Report;
            Http = new HttpWatch();
            Device.PlatformServices = _services = new HeadlessPlatformServices(Ui);
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
            Device.SetIdiom(TargetIdiom.Phone);
            Dialogs = new Dialogs();
            Pages = new PageTracker();
            Pages.Error += Report;
            Device.Info = new HeadlessDeviceInfo(Pages.ScreenSize);
        }

        /// <summary>Creates the app on the UI thread, starts it (OnStart) and waits until it settles. The app before it is
        /// closed: its timers stop and its awaits no longer come back.</summary>
        public static Application Launch(Func<Application> create)
        {
            Start();
            Dialogs.Clear();
            var app = Invoke(() =>
            {
                _services.StopTimers();
                Ui.NewApp();
                var created = create();
                Application.Current = created;
                created.SendStart();
                return created;
            });
            Settle();
            return app;
        }

        /// <summary>Runs the action on the UI thread and waits; its exception is rethrown here.</summary>
        public static void Invoke(Action action) => Ui.Send(_ => action(), null);

        /// <summary>Runs the function on the UI thread and returns its result.</summary>
        public static T Invoke<T>(Func<T> func)
        {
            T result = default;
            Ui.Send(_ => result = func(), null);
            return result;
        }

        /// <summary>Starts the async work on the UI thread and waits until it ends (not from the UI thread).</summary>
        public static void Run(Func<Task> work) => Invoke(work).GetAwaiter().GetResult();

        /// <summary>Starts the async work on the UI thread and waits for its result (not from the UI thread).</summary>
        public static T Run<T>(Func<Task<T>> work) => Invoke(work).GetAwaiter().GetResult();

        /// <summary>Waits until the UI thread is idle, no request is in flight and no animation runs; false on time-out.</summary>
        public static bool Settle()
        {
            var deadline = Environment.TickCount64 + SettleTimeoutMilliseconds;
            // Quiet is counted in checks as well as in time: while a busy machine holds the process still, time passes
            // but no check runs, and the app's next step may not have begun.
            var quietChecks = 0;
            var lastQuiet = 0L;
            // A pool thread that works past the least seen since the settle began is the app's (e.g. saving a reply
            // between the request's end and the page's update); the threads busy all along are no step of this one.
            var leastBusy = int.MaxValue;
            while (Environment.TickCount64 < deadline)
            {
                var changed = false;
                using (var done = new ManualResetEventSlim())
                {
                    Ui.PostQuiet(() =>
                    {
                        try { changed = Pages.Sync(Application.Current); }
                        catch (Exception e) { Report(e); }
                        finally { done.Set(); }
                    });
                    if (!done.Wait((int)Math.Max(0, deadline - Environment.TickCount64)))
                        return false;
                }
                var quiet = Ui.QuietFor;
                var busy = BusyPoolThreads();
                leastBusy = Math.Min(leastBusy, busy);
                if (changed || Ui.IsBusy || quiet < lastQuiet || busy > leastBusy || Http.InFlight != 0
                    || _services.Ticker?.IsRunning == true || ThreadPool.PendingWorkItemCount != 0)
                    quietChecks = 0;
                else
                    quietChecks++;
                lastQuiet = quiet;
                if (changed)
                    Ui.Touch();
                else if (quiet >= QuietMilliseconds && quietChecks * CheckMilliseconds >= QuietMilliseconds)
                    return true;
                // The pause is a timer too: once it is over, every timer of the app's that fell due before it (e.g. the
                // Task.Delay before a cached reply) has fired, and what it posted is seen by the next check, however
                // late the machine runs timers.
                Task.Delay(CheckMilliseconds).Wait();
            }
            return false;
        }

        /// <summary>Reads the screen as it is now.</summary>
        public static Screen Capture() => Invoke(() => Screen.Capture(Pages, Dialogs));

        /// <summary>Returns and forgets the exceptions thrown on the UI thread since the last call.</summary>
        public static IList<Exception> TakeErrors()
        {
            var list = new List<Exception>();
            while (_errors.TryDequeue(out var e))
                list.Add(e);
            return list;
        }

        #endregion

        #region - Private methods

        static int BusyPoolThreads()
        {
            ThreadPool.GetMaxThreads(out var most, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return most - available;
        }

        static void Report(Exception e)
        {
            _errors.Enqueue(e);
            Console.Error.WriteLine("! unhandled on the UI thread: " + e);
        }

        #endregion
    }
}
