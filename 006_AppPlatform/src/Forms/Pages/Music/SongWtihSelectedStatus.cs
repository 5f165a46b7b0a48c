/*
 * Pairs an audio Song with a flag that tells whether it is selected.
 */
using App.Platform.Media.Audio;

namespace App.Platform.Forms.Pages.Music
{
    class SongWtihSelectedStatus
    {
        public Song Song { get; set; }

        public bool Selected { get; set; }
    }
}
