using System.Reflection;
using System.Threading.Tasks;

namespace App.Platform.Media.Audio
{
    /// <inheritdoc cref="ISoundPlayer"/>
    public class DummySoundPlayer : ISoundPlayer
    {
        /// <inheritdoc cref="ISoundPlayer.PlayFileAsync(string, bool)"/>
        public Task<bool> PlayFileAsync(string filename, bool duck) => Task.FromResult(true);

        /// <inheritdoc cref="ISoundPlayer.PlayResourceAsync(string)"/>
        public Task<bool> PlayResourceAsync(string resourceName) => Task.FromResult(true);

        /// <inheritdoc cref="ISoundPlayer.PlayResourceAsync(string, Assembly)"/>
        public Task<bool> PlayResourceAsync(string resourceName, Assembly assembly) => Task.FromResult(true);

        /// <inheritdoc cref="ISoundPlayer.SoundIsDisabled"/>
        public bool SoundIsDisabled() => true;

        /// <inheritdoc cref="ISoundPlayer.StopAllSounds"/>
        public void StopAllSounds()
        {
        }

        /// <inheritdoc cref="ISoundPlayer.PauseAllSounds"/>
        public void PauseAllSounds()
        {
        }

        /// <inheritdoc cref="ISoundPlayer.ResumeAllSounds"/>
        public void ResumeAllSounds()
        {
        }
    }
}
