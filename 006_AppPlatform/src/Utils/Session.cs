/*
 * Abstract base for timed sessions: while running, a RepeatingTimer calls the subclass's
 * OnSecondTick every 1000 ms. Start replaces any timer, Pause and Stop discard it and differ only
 * in the state they set, and Resume creates one only when none exists. Every state change raises
 * StateChanged and then Changed, with the session as argument.
 */
using System;

namespace App.Platform.Utils
{
    public abstract class Session
    {
        /// <summary>
        /// These are public delegate fields, so assigning with = replaces any handler set before.
        /// </summary>
        public Action<Session> StateChanged;
        public Action<Session> Changed;
        public Action OnDoneAction;
        public Action OnPrepareDone;

        protected RepeatingTimer WaitHandle;
        protected const int PREPARE_TICK_DELAY = 1000;

        protected abstract void OnSecondTick();

        public enum StopwatchSessionState
        {
            Stopped,
            Paused,
            Running
        }

        public StopwatchSessionState State { get; protected set; }

        public int PrepareTime { get; protected set; }

        public bool PrepareStateFinished
        {
            // The preparation phase counts as finished once PrepareTime is zero or below.
            get { return PrepareTime <= 0; }
        }

        public virtual void Start()
        {
            if (WaitHandle != null)
            {
                // The old timer is stopped before being replaced, which also raises Stopped
                // notifications before the Running ones.
                Stop();
            }

            WaitHandle = new RepeatingTimer(PREPARE_TICK_DELAY, OnSecondTick);

            State = StopwatchSessionState.Running;
            FireStateChangedEvent();
            FireChangedEvent();
        }

        public virtual void Stop()
        {
            if (WaitHandle != null)
            {
                WaitHandle.Stop();
                WaitHandle = null;
            }

            State = StopwatchSessionState.Stopped;
            FireStateChangedEvent();
            FireChangedEvent();
        }

        public virtual void Pause()
        {
            if (WaitHandle != null)
            {
                WaitHandle.Stop();
                WaitHandle = null;
            }

            State = StopwatchSessionState.Paused;
            FireStateChangedEvent();
            FireChangedEvent();
        }

        public virtual void Resume()
        {
            // A live timer means the session is already running, so nothing changes and no
            // notification fires.
            if (WaitHandle != null)
            {
                return;
            }

            WaitHandle = new RepeatingTimer(PREPARE_TICK_DELAY, OnSecondTick);

            State = StopwatchSessionState.Running;
            FireStateChangedEvent();
            FireChangedEvent();
        }

        protected void FireStateChangedEvent()
        {
            StateChanged?.Invoke(this);
        }

        void FireChangedEvent()
        {
            Changed?.Invoke(this);
        }
    }
}
