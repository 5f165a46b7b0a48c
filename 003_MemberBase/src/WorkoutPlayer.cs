/*
 * Plays a workout as a sequence of exercises, handing each exercise to an ExercisePlayer and
 * re-raising its prepare, work, rest and tick callbacks as its own events. An outside caller
 * drives time by calling Tick; Pause and Stop only set flags that make Tick do nothing. When an
 * exercise finishes, the player tracks an ExerciseEnd stat and moves to the next exercise. After
 * the last exercise it marks itself stopped, raises OnDone and tracks WorkoutEnd.
 */
using Debug = System.Diagnostics.Debug;
using App.Platform.Api.Controllers.Stats;
using Member.Base.Api.Models.Serialize.Workout;
using static Brasalia.Core.Api.Models.Stats.Create.Request;


namespace Member.Base
{
    public class WorkoutPlayer
    {
        public delegate void EmptyEventHandler();

        public delegate void ExerciseStartHandler(int index);

        public delegate void StateChangeEventHandler(long session, long cycles);

        public delegate void StateTickEventHandler(long seconds);

        /// <summary>
        /// Static, so switching it affects every player. When true, the forwarding callbacks write
        /// a trace of phases and ticks to debug output.
        /// </summary>
        private static bool DebugLog = false;

        public Show Workout { get; set; }

        public ExercisePlayer ExercisePlayer { get; private set; }

        /// <summary>
        /// Each event starts with an empty delegate, so raising it without subscribers does not
        /// throw.
        /// </summary>
        public event EmptyEventHandler OnStart = delegate {};

        public event EmptyEventHandler OnPause = delegate {};

        public event EmptyEventHandler OnResume = delegate {};

        public event EmptyEventHandler OnStop = delegate {};

        public event ExerciseStartHandler OnExerciseStart = delegate {};

        public event StateChangeEventHandler OnPrepare = delegate {};

        public event StateTickEventHandler OnPrepareTick = delegate {};

        public event StateChangeEventHandler OnWork = delegate {};

        public event StateTickEventHandler OnWorkTick = delegate {};

        public event StateChangeEventHandler OnRest = delegate {};

        public event StateTickEventHandler OnRestTick = delegate {};
        
        public event EmptyEventHandler OnDone = delegate { };

        //  States

        public bool IsPaused { get; private set; }

        public bool IsStopped { get; private set; }

        //  Workout

        public int CurrentExerciseIndex  { get; private set; }

        /// <summary>
        /// Throws when CurrentExerciseIndex is past the end.
        /// </summary>
        public Member.Base.Api.Models.Serialize.Excercise.Show CurrentExercise => Workout.Excercises[CurrentExerciseIndex];

        /// <summary>
        /// Holds the sum of the durations from the current exercise to the end, and drops by one on
        /// each active Tick.
        /// </summary>
        public long TimeRemaining  { get; private set; }

        public WorkoutPlayer(Show workout)
        {
            this.Workout = workout;
        }


        public void Start()
        {
            // Start needs at least one exercise, since StartExercise reads index 0. OnStart is
            // raised only after the first exercise is set up.
            this.CurrentExerciseIndex = 0;
            this.IsPaused = false;
            this.IsStopped = false;
            StartExercise(CurrentExerciseIndex);
            OnStart();
        }

        public void Pause()
        {
            this.IsPaused = true;
            OnPause();
        }

        public void Resume()
        {
            this.IsPaused = false;
            OnResume();
        }

        /// <summary>
        /// The current ExercisePlayer is left in place, but Tick stops forwarding because it checks
        /// IsStopped. Resume does not clear IsStopped.
        /// </summary>
        public void Stop()
        { 
            this.IsStopped = true;
            OnStop();
        }

        public void PrevExercise()
        {
            // From index 0 this stays 0 and restarts the first exercise.
            this.CurrentExerciseIndex = System.Math.Max(this.CurrentExerciseIndex - 1, 0);
            StartExercise(this.CurrentExerciseIndex);
        }

        public void NextExercise()
        {
            // Clamped at the last exercise, so going forward from the last exercise restarts it.
            this.CurrentExerciseIndex = System.Math.Min(this.CurrentExerciseIndex + 1, Workout.Excercises.Count - 1);
            StartExercise(this.CurrentExerciseIndex);
        }

        public void Tick()
        {
            // Before Start, and after the last exercise finishes, ExercisePlayer is null and the
            // tick is ignored.
            if (!this.IsStopped && !this.IsPaused && this.ExercisePlayer != null)
            {
                this.TimeRemaining--;
                this.ExercisePlayer.Tick();
            }
        }

        protected void StartExercise(int exerciseIndex)
        {
            if (this.ExercisePlayer != null)
            {
                this.ExercisePlayer.Stop();
            }

            // calculate remaining time
            this.TimeRemaining = 0;
            // For durations 30, 45 and 60 starting at index 1, TimeRemaining becomes 45 + 60 =
            // 105.
            for (int i = exerciseIndex; i < Workout.Excercises.Count; i++)
            {
                TimeRemaining += Workout.Excercises[i].Duration;
            }

            this.ExercisePlayer = new ExercisePlayer(Workout.Excercises[exerciseIndex]);
            this.ExercisePlayer.OnPrepare = (session, cycles) => { if (DebugLog) Debug.WriteLine($"P S:{session} C:{cycles}"); OnPrepare(session, cycles); };
            this.ExercisePlayer.OnPrepareTick = (seconds) => { if (DebugLog) Debug.Write(".");  OnPrepareTick(seconds); };
            this.ExercisePlayer.OnWork = (session, cycles) => { if (DebugLog) Debug.WriteLine($"W S:{session} C:{cycles}"); OnWork(session, cycles); };
            this.ExercisePlayer.OnWorkTick = (seconds) => {  if (DebugLog) Debug.Write("o");  OnWorkTick(seconds); };
            this.ExercisePlayer.OnRest = (session, cycles) => { if (DebugLog) Debug.WriteLine($"R S:{session} C:{cycles}"); OnRest(session, cycles); };
            this.ExercisePlayer.OnRestTick = (seconds) => { if (DebugLog) Debug.Write("."); OnRestTick(seconds); };

            this.ExercisePlayer.OnDone = () =>
            {
                // With three exercises, index 1 gives 2 < 3 and advances. Index 2 gives 3 < 3,
                // which is false, and the workout ends.
                if (this.CurrentExerciseIndex + 1 < Workout.Excercises.Count)
                {
                    StatsController.TrackWorkoutEvent(TickHash.OperationNameEnum.ExerciseEnd, Workout.Id, CurrentExerciseIndex);
                    if (DebugLog) Debug.WriteLine("");
                    if (DebugLog) Debug.WriteLine($"NEXT");
                    NextExercise();
                }
                else
                {
                    if (DebugLog) Debug.WriteLine("");
                    if (DebugLog) Debug.WriteLine("DONE");
                    // The player is cleared after OnDone is raised, so handlers still see the
                    // finished ExercisePlayer, and later Ticks do nothing.
                    this.IsStopped = true;
                    OnDone();
                    this.ExercisePlayer = null;
                    StatsController.TrackWorkoutEvent(TickHash.OperationNameEnum.WorkoutEnd, Workout.Id);
                }
            };

            // Listeners learn the new index before ConfigureSession is called on the new player.
            OnExerciseStart(exerciseIndex);

            this.ExercisePlayer.ConfigureSession();
        }
    }
}
