/*
 * Plays a timed interval exercise as a state machine that moves from none through prepare, work
 * and rest to done, driven by repeated Tick calls. ConfigureSession resets the counters, defines
 * the transitions and entry actions, and performs the first tick. Each phase entry sets the timer
 * and the per-second callback that Tick calls with the remaining count. Entry actions invoke the
 * phase callbacks without null checks, so those callbacks should be set before ConfigureSession.
 */
using Member.Base.Api.Models.Serialize.Excercise;
using System;
using App.Platform.Utils;

namespace Member.Base
{
    public class ExercisePlayer
    {
        private SimpleStateMachine stateMachine;

        /// <summary>
        /// session counts started sessions and cycle counts work phases within the current session;
        /// both are passed to the phase callbacks.
        /// </summary>
        private long session;
        private long cycle;
        private long timer;

        public Show Exercise { get; private set; }

        public ExercisePlayer(Show exercise)
        {
            this.Exercise = exercise;
        }

        /// <summary>
        /// The machine advances first, so an entry action can reset timer and ticker before the
        /// count is reported, and the timer is decremented afterwards. A 3-second phase therefore
        /// reports 3, 2 and 1, then moves on at the tick after timer reaches 0.
        /// </summary>
        public void Tick()
        {
            var state = stateMachine.State;
            stateMachine.NextState();
            state = stateMachine.State;

            ticker(timer);
            timer--;
        }

        protected Action<long> ticker;

        public Action<long, long> OnPrepare { get; set; }
        public Action<long> OnPrepareTick { get; set; }

        public Action<long, long> OnWork { get; set; }
        public Action<long> OnWorkTick { get; set; }

        public Action<long, long> OnRest { get; set; }
        public Action<long> OnRestTick { get; set; }

        public Action OnDone { get; set; }

        public string CurrentState { get => this.stateMachine.State; }

        public void ConfigureSession()
        {
            stateMachine = new SimpleStateMachine("none");

            this.session = 0;
            this.cycle = 0;
            this.timer = 0;

            stateMachine.AddTransition("none", () =>
            {
                if (Exercise.Prepare > 0)
                {
                    return "prepare";
                }

                // Without a prepare phase, the first session is counted here, because entering
                // prepare is otherwise where session advances.
                session = session + 1;
                cycle = 0;
                return "work";
            });

            stateMachine.AddTransition("prepare", () =>
            {
                if (timer > 0)
                    return "prepare";

                return "work";
            });

            stateMachine.AddTransition("work", () =>
            {
                if (timer > 0)
                    return "work";

                // With no rest phase a Tabata exercise ends once the last cycle of the last session
                // is worked, passing through rest within the same tick; other kinds, whose sets
                // and reps are not timed, end after the first work phase.
                if (Exercise.Rest > 0)
                    return "rest";

                if (Exercise.Kind == Show.KindEnum.Tabata && (cycle < Exercise.Cycles || session < Exercise.Sessions))
                    return "rest";

                return "done";
            });

            stateMachine.AddTransition("rest", () =>
            {
                if (timer > 0)
                    return "rest";

                // When the cycles are done, another session restarts through prepare, which bumps
                // session and zeroes cycle. With Prepare at 0, that phase lasts one tick and
                // reports 0 before work begins.
                if (cycle >= Exercise.Cycles)
                {
                    if (session < Exercise.Sessions)
                    {
                        return "prepare";
                    }

                    return "done";
                }

                return "work";
            });

            stateMachine.OnEnter("prepare", () =>
            {
                session = session + 1;
                cycle = 0;

                timer = Exercise.Prepare;
                ticker = OnPrepareTick;

                OnPrepare(session, cycle);
            });

            stateMachine.OnEnter("work", () =>
            {
                cycle = cycle + 1;

                timer = Exercise.Work;
                ticker = OnWorkTick;

                OnWork(session, cycle);
            });

            stateMachine.OnEnter("rest", () =>
            {
                timer = Exercise.Rest;
                ticker = OnRestTick;

                OnRest(session, cycle);
            });

            stateMachine.OnEnter("done", () =>
            {
                // The no-op ticker keeps the trailing ticker call in the same Tick from reaching
                // the last phase's tick callback.
                ticker = (long seconds) => { };

                this.Stop();
                OnDone();
            });

            this.Tick();
        }

        public void Stop()
        {
        }
    }
}
