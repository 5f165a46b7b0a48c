using System;
using System.Threading;

namespace App.Platform.Utils
{
    /// <summary>
    /// A thread-pool timer that hands itself to its callback.
    /// </summary>
    public class MasterTimer : IDisposable
    {
        private readonly Timer _timer;

        /// <summary>
        /// Starts after dueTime ms and repeats every period ms; a period of -1 runs it once.
        /// </summary>
        public MasterTimer(Action<MasterTimer> callback, int dueTime, int period)
        {
            _timer = new Timer(_ => callback(this), null, dueTime, period);
        }

        /// <summary>
        /// Created stopped, under a name; Change starts it.
        /// </summary>
        public MasterTimer(Action<MasterTimer> callback, string name)
            : this(callback, Timeout.Infinite, Timeout.Infinite)
        {
        }

        public void Change(int dueTime, int period)
        {
            _timer.Change(dueTime, period);
        }

        public void Stop()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
