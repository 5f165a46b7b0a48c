using System.Threading.Tasks;

namespace App.Platform.Media.Audio
{
    /// <summary>
    /// Plays short sounds from files or embedded resources.
    /// </summary>
    public interface ISoundPlayer
    {
        Task<bool> PlayFileAsync(string filename, bool duck);

        Task<bool> PlayResourceAsync(string resourceName);

        void StopAllSounds();

        void PauseAllSounds();

        void ResumeAllSounds();
    }
}
