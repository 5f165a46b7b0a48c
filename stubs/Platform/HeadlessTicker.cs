// Stands in for the phone's animation ticker (the display's frame clock).
using System.Threading;
using Xamarin.Forms.Internals;

namespace Stubs.Platform
{
    /// <summary>Sends animation frames on the UI thread about every 16 ms while animations run.</summary>
    public class HeadlessTicker : Ticker
    {
        readonly UiThread _ui;
        Timer _timer;
        int _framePending;

        public HeadlessTicker(UiThread ui) => _ui = ui;

        /// <summary>True while animations run.</summary>
        public bool IsRunning => _timer != null;

        protected override void EnableTimer()
        {
            _timer ??= new Timer(_ =>
            {
                if (Interlocked.Exchange(ref _framePending, 1) == 0)
                    _ui.PostQuiet(() =>
                    {
                        _framePending = 0;
                        SendSignals();
                    });
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
