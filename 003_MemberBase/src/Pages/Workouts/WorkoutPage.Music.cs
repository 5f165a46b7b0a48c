using System.Collections.Generic;
using System.Linq;
using App.Platform.Ioc;
using App.Platform.Media.Music;
using Member.Base.Models.Settings;

namespace Member.Base.Pages.Workouts
{
    /// <summary>
    /// The workout's music: the member picks songs, which are saved per workout and start
    /// playing when the workout starts.
    /// </summary>
    public partial class WorkoutPage
    {
        /// <summary>
        /// Starts the music queue on the player's start. Until LoadPageAsync has built the queue the
        /// player is kept and subscribed then.
        /// </summary>
        protected void SetupWorkoutMusicCallbacks(WorkoutPlayer workoutPlayer)
        {
            if (_prevSubscribedWorkoutPlayer != null)
            {
                _prevSubscribedWorkoutPlayer.OnStart -= OnMediaQueuePlayAsync;
                _prevSubscribedWorkoutPlayer = null;
            }

            if (_mediaQueue == null)
            {
                _prevMustSubscribeWorkoutPlayer = workoutPlayer;
                return;
            }

            workoutPlayer.OnStart += OnMediaQueuePlayAsync;
            _prevSubscribedWorkoutPlayer = workoutPlayer;
        }

        /// <summary>
        /// Lets the member pick the songs for this workout, saves them and rebuilds the queue.
        /// </summary>
        protected async void OnPickMusicTracksClicked()
        {
            var workoutId = Model?.Id ?? Intent?.Id;
            if (!workoutId.HasValue)
                return;

            var settings = _repo.Get<WorkoutSettings>(workoutId.Value) ?? new WorkoutSettings { Id = workoutId.Value };

            var picker = Resolver.Resolve<ISongsPicker>();
            picker.Title = Localization.WorkoutPage.MusicPickerTitle;
            picker.DoneButtonTitle = Localization.WorkoutPage.MusicPickerDone;
            var songs = await picker.PickSongsAsync(Navigation, settings.SongIds ?? new List<string>());
            if (songs == null)
                return;

            settings.SongIds = songs.ToList();
            _repo.Save(settings);

            _mediaQueue = await BuildMediaQueue();
            if (WorkoutPlayer != null)
                SetupWorkoutMusicCallbacks(WorkoutPlayer);
        }
    }
}
