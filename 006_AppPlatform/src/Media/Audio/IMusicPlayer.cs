using System.Collections.Generic;

namespace App.Platform.Media.Audio
{
    /// <summary>
    /// Plays songs from the device's music library.
    /// </summary>
    public interface IMusicPlayer
    {
        IMusicQueue CreateQueueFromLibraryItems(IEnumerable<string> ids);
    }
}
