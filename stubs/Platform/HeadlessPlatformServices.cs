// Stands in for the phone's Xamarin.Forms platform services (set up by Forms.Init on a device).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Platform
{
    /// <summary>Xamarin.Forms platform services over one <see cref="UiThread"/>, as on an Android phone.</summary>
    public class HeadlessPlatformServices : IPlatformServices
    {
        readonly UiThread _ui;
        readonly ConcurrentDictionary<Timer, bool> _timers = new();
        readonly HeadlessStorage _storage = new(Path.Combine(Path.GetTempPath(), "headless-store-" + Environment.ProcessId));

        public HeadlessPlatformServices(UiThread ui) => _ui = ui;

        public bool IsInvokeRequired => !_ui.IsCurrent;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _ui.Post(_ => action(), null);

        /// <summary>The animation ticker made for Xamarin.Forms, once it asked for one.</summary>
        public HeadlessTicker Ticker { get; private set; }

        public Ticker CreateTicker() => Ticker = new HeadlessTicker(_ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>Repeats the callback on the UI thread every interval until it returns false; ticks after the first
        /// do not keep the app from settling.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            var ticks = 0;
            void Tick()
            {
                if (!_timers.ContainsKey(timer))
                    return;
                var again = false;
                try { again = callback(); }
                finally
                {
                    if (again)
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else if (_timers.TryRemove(timer, out var ___))
                        timer.Dispose();
                }
            }
            timer = new Timer(_ =>
            {
                if (Interlocked.Increment(ref ticks) == 1)
                    _ui.Post(__ => Tick(), null);
                else
                    _ui.PostTick(Tick);
            });
            _timers[timer] = true;
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Stops every timer started so far, as a closed app's stop (on the UI thread).</summary>
        public void StopTimers()
        {
            foreach (var timer in _timers.Keys)
                if (_timers.TryRemove(timer, out var ___))
                    timer.Dispose();
        }

        /// <summary>Android's default text sizes, in device-independent units.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Subtitle => 16,
            NamedSize.Title => 24,
            _ => 14
        };

        /// <summary>A rough native size: text about 8 units a character on 20-unit lines, controls 48 high, others 0.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = view switch
            {
                Label label => label.FormattedText?.ToString() ?? label.Text,
                Button button => button.Text,
                InputView input => input.Text ?? (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder,
                _ => null
            };
            var width = Math.Min(widthConstraint, (text?.Length ?? 0) * 8 + (view is Label ? 0 : 32));
            var lines = view is Label && width > 0 ? Math.Ceiling((text?.Length ?? 0) * 8 / width) : 1;
            var height = view is Label ? 20 * lines : view is Button or InputView or Picker or DatePicker or TimePicker ? 48 : 0;
            return new SizeRequest(new Size(view is Label or Button or InputView ? width : 0, height));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => _storage;

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            return await client.GetStreamAsync(uri, cancellationToken);
        }

        public void OpenUriAction(Uri uri) => Console.Error.WriteLine("(open " + uri + ")");

        public void QuitApplication() { }
    }
}
