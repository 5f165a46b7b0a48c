/*
 * Plays a workout fetched by the intent's id. LoadPageAsync builds a music queue from the saved
 * settings and loads the full workout details into Model, and Autostart starts playback once the
 * page has loaded. StartWorkout creates a WorkoutPlayer and a one-second RepeatingTimer that calls
 * its Tick. Pause, resume, stop and exercise changes keep the timer in step with the player. The
 * workout is stopped when the page disappears or the application is minimized, and two virtual
 * hooks let subclasses react to the player and to the chosen tracks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using static Brasalia.Core.Api.Models.Stats.Create.Request;
using Member.Base.Api.Controllers.Media;
using App.Platform.Api.Controllers.Stats;
using Member.Base.Api.Models.Serialize.Workout;
using Member.Base.Api.Models.Workouts.Show;
using Member.Base.Models.Settings;
using Member.Base.Services;
using Member.Base.Services.SettingsService;
using App.Platform.Extensions;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Media.Audio;
using App.Platform.Services.DatabaseService;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Xamarin.Forms;
using Index = Member.Base.Api.Models.Serialize.Workout.Index;

namespace Member.Base.Pages.Workouts
{
    public partial class WorkoutPage : AsyncContentPageWithIntent<Index>
    {
        /// <summary>
        /// The detailed workout, separate from the Index intent; it stays null until LoadPageAsync
        /// has fetched it.
        /// </summary>
        public Api.Models.Serialize.Workout.Show Model { get; set; }
        public bool Autostart { get; set; }

        private IMusicQueue _mediaQueue;
        private RepeatingTimer _timer;
        protected WorkoutPlayer WorkoutPlayer { get; set; }

        private WorkoutPlayer _prevSubscribedWorkoutPlayer;
        private WorkoutPlayer _prevMustSubscribeWorkoutPlayer;

        private readonly IRepository _repo;

        public WorkoutPage()
        {
            _repo = Resolver.Resolve<IRepository>();

            Title = Localization.WorkoutPage.Title;

            // The handler captures this page and stops the workout on minimize only if a player
            // has been created.
            Resolver.Resolve<App.Platform.Forms.Application>().OnApplicationMinimized += () =>
            {
                if (WorkoutPlayer != null)
                    StopWorkout();
            };
        }

        protected override async Task LoadPageAsync()
        {
            // On a first load Model is normally still null here, so BuildMediaQueue takes the
            // workout id from Intent.
            _mediaQueue = await BuildMediaQueue();

            if (_prevMustSubscribeWorkoutPlayer != null)
            {
                // The field is copied and cleared before the callbacks are set up, so a held
                // player is handled by one load only.
                var prevMustSubscribeWorkoutPlayerHolder = _prevMustSubscribeWorkoutPlayer;
                _prevMustSubscribeWorkoutPlayer = null;

                SetupWorkoutMusicCallbacks(prevMustSubscribeWorkoutPlayerHolder);
            }

            var response = await new WorkoutsController().ShowAsync(Intent.Id);
            Model = response.Workout;
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            if (Autostart == true)
                StartWorkout();
        }

        protected void StartWorkout()
        {
            // Calling this before the details are loaded does nothing.
            if (Model == null)
                return;

            // kill previous thread
            _timer?.Stop();

            // The new player replaces any earlier one; the old timer was stopped above, so only
            // the new player is ticked.
            WorkoutPlayer = new WorkoutPlayer(Model);
            // Subclass handlers are attached before Start runs.
            SubscribeToWorkoutPlayerEvents(WorkoutPlayer);
            WorkoutPlayer.Start();

            _timer = new RepeatingTimer(1000, WorkoutPlayer.Tick);

            StatsController.TrackWorkoutEvent(TickHash.OperationNameEnum.Start, Model.Id);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (WorkoutPlayer != null)
                StopWorkout();
        }

        /// <summary>
        /// These three assume WorkoutPlayer exists; the callers in this file that stop the workout
        /// check for null first.
        /// </summary>
        protected void PauseWorkout()
        {
            WorkoutPlayer.Pause();
            _timer?.Stop();
        }

        protected void ResumeWorkout()
        {
            WorkoutPlayer.Resume();
            _timer?.Start();
        }

        protected void StopWorkout()
        {
            WorkoutPlayer.Stop();
            _timer?.Stop();
        }

        /// <summary>
        /// Restarts the timer so the one-second interval counts from the exercise change. If the
        /// player is paused, the timer stays stopped and Pause is applied again to the player.
        /// </summary>
        private void AfterExerciseChanged()
        {
            // kill previous thread
            if (_timer != null)
            {
                _timer.Stop();

                if (!WorkoutPlayer.IsPaused)
                {
                    _timer.Start();
                }
                else
                {
                    WorkoutPlayer.Pause();
                }
            }
        }

        protected void PrevExercise()
        {
            WorkoutPlayer.PrevExercise();

            AfterExerciseChanged();
        }

        protected void NextExercise()
        {
            WorkoutPlayer.NextExercise();

            AfterExerciseChanged();

            // The skip is reported with the index after moving, that is, the exercise skipped to.
            StatsController.TrackWorkoutEvent(
                TickHash.OperationNameEnum.Skip,
                Model.Id,
                WorkoutPlayer.CurrentExerciseIndex
            );
        }

        /// <summary>
        /// Returns null on a simulator, when no id is known, or when no songs are saved. Otherwise
        /// it builds a looping queue on the main thread. OnTracksSelected is called even with an
        /// empty array.
        /// </summary>
        private async Task<IMusicQueue> BuildMediaQueue()
        {
            var workoutId = Model?.Id ?? Intent?.Id;
            if (Resolver.Resolve<IDevice>().IsSimulator() || !workoutId.HasValue)
                return null;

            var settings = _repo.Get<WorkoutSettings>(workoutId.Value, true);
            var songsIds = settings?.SongIds?.ToArray() ?? new string[] { };

            OnTracksSelected(songsIds);

            var queue = songsIds.Length > 0
                ? await App.Platform.Extensions.TaskExtensions.BeginInvokeOnMainThreadAsync(() =>
                    {
                        var result = Resolver.Resolve<IMusicPlayer>().CreateQueueFromLibraryItems(songsIds);
                        result.Loop = true;
                        return result;
                    })
                : null;

            return queue;
        }

        private void OnMediaQueuePlayAsync()
        {
#pragma warning disable 4014
            // Playback starts without waiting for it, and the unawaited-task warning is silenced
            // for this call only.
            _mediaQueue.PlayAsync();
#pragma warning restore 4014
        }

        /// <summary>
        /// Prefers a cached download of the audio cue. If the cue is empty or not cached, the
        /// bundled fallback resource plays instead, and with neither, nothing plays.
        /// </summary>
        protected void PlayWorkoutSound(string audioCue, string fallbackSound)
        {
            if (!string.IsNullOrEmpty(audioCue))
            {
                var cachedPath = Resolver.Resolve<FileDownloader>().CheckCachedVersionOfFile(audioCue);
                if (!string.IsNullOrEmpty(cachedPath))
                {
                    Resolver.Resolve<ISoundPlayer>().PlayFileAsync(cachedPath, true);
                    return;
                }
            }

            if (!string.IsNullOrEmpty(fallbackSound))
            {
                Resolver.Resolve<ISoundPlayer>().PlayResourceAsync(fallbackSound);
            }
        }

        protected void LastThreeSecondsSound(long seconds)
        {
            // Matches 3, 2, 1 and also 0 or any negative value.
            if (seconds <= 3)
            {
                Resolver.Resolve<ISoundPlayer>().PlayResourceAsync("Sounds/WorkoutSeconds.mp3");
            }
        }

        /// <summary>
        /// Empty hook called from StartWorkout with each new player before it starts.
        /// </summary>
        protected virtual void SubscribeToWorkoutPlayerEvents(WorkoutPlayer workoutPlayer)
        {

        }

        /// <summary>
        /// Empty hook called from BuildMediaQueue with the saved track ids, possibly none.
        /// </summary>
        protected virtual void OnTracksSelected(string[] trackIds)
        {

        }
    }
}
