using System.Threading.Tasks;

namespace App.Platform.Media.Audio
{
    /// <summary>
    /// Songs queued for playing.
    /// </summary>
    public interface IMusicQueue
    {
        bool Loop { get; set; }

        Task PlayAsync();
    }
}
