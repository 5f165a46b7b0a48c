using System.Threading.Tasks;

namespace App.Platform.Media.Audio
{
    /// <inheritdoc cref="IMusicQueue"/>
    public class DummyMusicQueue : IMusicQueue
    {
        /// <inheritdoc cref="IMusicQueue.Loop"/>
        public bool Loop { get; set; }

        /// <inheritdoc cref="IMusicQueue.PlayAsync"/>
        public Task PlayAsync() => Task.FromResult<object>(null);

        /// <inheritdoc cref="IMusicQueue.Resume"/>
        public void Resume()
        {
        }

        /// <inheritdoc cref="IMusicQueue.Pause"/>
        public void Pause()
        {
        }

        /// <inheritdoc cref="IMusicQueue.Stop"/>
        public void Stop()
        {
        }
    }
}
