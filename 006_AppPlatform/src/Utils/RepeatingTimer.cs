/*
 * Repeats an action on the main thread at an interval in milliseconds using the Xamarin.Forms
 * device timer, starting from the constructor. Each Start makes a new handle with its own stop
 * flag, and Stop sets the flag of the current handle only, so a handle replaced by another Start
 * keeps firing.
 */
using System;
using Xamarin.Forms;

namespace App.Platform.Utils
{
    public class RepeatingTimer
    {
        internal RepeatingTimerHandle handle;
        protected double interval;
        protected Action callback;

        public RepeatingTimer(double interval, Action action)
        {
            this.interval = interval;
            this.callback = action;

            this.Start();
        }

        public void Start()
        {
            handle = new RepeatingTimerHandle(interval, callback);
        }

        public void Stop()
        {
            handle.ShouldStop = true;
        }

        internal class RepeatingTimerHandle
        {
            public bool ShouldStop { get; set; }

            public RepeatingTimerHandle(double interval, Action action)
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(interval), () =>
                {
                    if (!this.ShouldStop)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            action.Invoke();
                        });
                    }

                    // Returning false ends the device timer, so it stops at the first tick after
                    // Stop and skips the action on that tick.
                    return !this.ShouldStop;
                });
            }
        }
    }
}
