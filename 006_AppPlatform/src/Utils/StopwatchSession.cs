/*
 * Stopwatch with laps and an optional countdown, built on Session. Readings come from stored
 * timestamps, not counted ticks: a 50 ms timer only refreshes DateNow and raises ChangedWithSplit,
 * and TotalTime and LapTime subtract the start time and collected pause time from DateNow. Stop
 * notes when it happened, the next Start adds that gap to both pause totals, and Reset returns
 * everything to zero. Prepare counts down from 5 on a 1-second timer, then calls Start; Pause and
 * Resume do nothing here.
 */
using System;
using System.Collections.Generic;

namespace App.Platform.Utils
{
    public class StopwatchSession : Session
    {
        public class Lap
        {
            public TimeSpan Time { get; set; }
            public int Number { get; set; }
        }

        public Action<StopwatchSession, bool> ChangedWithSplit;

        const int TICK_DELAY = 50;

        public bool IsReseted
        {
            get
            {
                return !StartTime.HasValue;
            }
        }

        public TimeSpan TotalTime
        {
            get
            {
                // Example: started at t=0, stopped at t=20, started again at t=30, last tick at
                // t=40 gives 40 − 10 paused = 30 s. No timer runs while stopped, so the reading
                // holds still.
                return StartTime.HasValue ? (DateNow - StartTime.Value - PauseTotalTime) :
                                            new TimeSpan();
            }
        }

        public TimeSpan LapTime
        {
            get
            {
                // LapStartTime is set and cleared together with StartTime, so it has a value here.
                return StartTime.HasValue ? (DateNow - LapStartTime.Value - LapPauseTotalTime) :
                                            new TimeSpan();
            }
        }

        public List<Lap> Laps { get; }

        protected DateTime? StartTime { get; set; }
        protected DateTime? LapStartTime { get; set; }
        protected TimeSpan LapPauseTotalTime { get; set; }
        protected DateTime? PauseClickTime { get; set; }
        protected TimeSpan PauseTotalTime { get; set; }

        /// <summary>
        /// Last sampled clock time; it changes only on ticks, the first Start and Reset.
        /// </summary>
        protected DateTime DateNow { get; set; }

        public StopwatchSession()
        {
            State = StopwatchSessionState.Stopped;

            Laps = new List<Lap>();
        }

        protected override void OnSecondTick()
        {
            DateNow = DateTime.UtcNow;

            FireChangedEventWithSplit();
        }

        /// <summary>
        /// Needs a Start since the last Reset so LapStartTime has a value. The lap ends at the last
        /// tick's time, lap numbers count up from 1, and the next lap starts with no pause time.
        /// </summary>
        public void Split()
        {
            Laps.Add(new Lap()
            {
                Time = DateNow - LapStartTime.Value - LapPauseTotalTime,
                Number = Laps.Count + 1
            });

            LapStartTime = DateNow;
            LapPauseTotalTime = new TimeSpan();

            FireChangedEventWithSplit(true);
        }

        public void Reset()
        {
            Laps.Clear();

            StartTime = null;
            LapStartTime = null;
            PauseClickTime = null;
            LapPauseTotalTime = new TimeSpan();
            PauseTotalTime = new TimeSpan();

            DateNow = DateTime.UtcNow;

            FireChangedEventWithSplit(true);
        }

        public void Prepare()
        {
            // A countdown stopped before zero continues from its remaining seconds; only a
            // finished one restarts at 5.
            if (PrepareStateFinished)
            {
                PrepareTime = 5;
            }

            this.OnSecondTick();

            WaitHandle = new RepeatingTimer(PREPARE_TICK_DELAY, () =>
            {
                // Each tick lowers PrepareTime by one, e.g. 5 to 0 in five ticks; at zero this
                // timer is dropped, OnPrepareDone runs and Start begins timing.
                PrepareTime -= PrepareStateFinished ? 0 : 1;
                this.OnSecondTick();

                if (PrepareStateFinished && WaitHandle != null)
                {
                    WaitHandle.Stop();
                    WaitHandle = null;
                    OnPrepareDone?.Invoke();
                    Start();
                }
            });

            State = StopwatchSessionState.Running;
            FireStateChangedEvent();
            FireChangedEventWithSplit();
        }

        public override void Start()
        {
            var utcNow = DateTime.UtcNow;

            // Time since the last Stop counts as paused for both the session and the current lap;
            // e.g. a Stop 8 s ago adds 8 s to each.
            if (PauseClickTime != null)
            {
                var pauseTime = (utcNow - PauseClickTime.Value);
                PauseTotalTime += pauseTime;
                LapPauseTotalTime += pauseTime;
            }

            // Only the first Start after construction or Reset sets the origin; later ones
            // continue the same run.
            if (!StartTime.HasValue)
            {
                DateNow = utcNow;
                StartTime = utcNow;
                LapStartTime = utcNow;
            }

            // Stop here also sets PauseClickTime to now; it is cleared below because no time is
            // spent stopped.
            if (WaitHandle != null)
            {
                Stop();
            }

            PauseClickTime = null;

            // Ticks every 50 ms so the display keeps up; zeroing PrepareTime marks the countdown
            // as finished, so a later Stop records its time as pause time.
            WaitHandle = new RepeatingTimer(TICK_DELAY, () =>
            {
                //Just to update the Stopwatch manually
                PrepareTime = 0;
                OnSecondTick();
            });

            State = StopwatchSessionState.Running;
            FireStateChangedEvent();
            FireChangedEventWithSplit();
        }

        public override void Stop()
        {
            if (WaitHandle != null)
            {
                WaitHandle.Stop();
                WaitHandle = null;
            }

            // A Stop during the countdown records no pause, since timing has not begun.
            if (PrepareStateFinished)
            {
                PauseClickTime = DateTime.UtcNow;
            }

            State = StopwatchSessionState.Stopped;
            FireStateChangedEvent();
            FireChangedEventWithSplit();
        }

        /// <summary>
        /// Empty, so the Session Pause and Resume timer handling never applies here.
        /// </summary>
        public override void Resume()
        {
        }

        public override void Pause()
        {
        }

        void FireChangedEventWithSplit(bool withSplit = false)
        {
            ChangedWithSplit?.Invoke(this, withSplit);
        }
    }
}
