using System.Collections.Generic;

namespace App.Platform.Media.Audio
{
    /// <inheritdoc cref="IMusicPlayer"/>
    public class DummyMusicPlayer : IMusicPlayer
    {
        /// <inheritdoc cref="IMusicPlayer.CreateQueueFromLibraryItems(IEnumerable{string})"/>
        public IMusicQueue CreateQueueFromLibraryItems(IEnumerable<string> ids) => new DummyMusicQueue();
    }
}
