namespace App.Platform.Media.Audio
{
    /// <summary>
    /// Represents a playlist in music library
    /// </summary>
    public class Playlist
    {
        /// <summary>
        /// Playlist id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Playlist name
        /// </summary>
        public string Title { get; set; }
    }
}
