namespace App.Platform.Media.Audio
{
    /// <summary>
    /// Represents a song in music library
    /// </summary>
    public class Song
    {
        /// <summary>
        /// Song id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Song title
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Song artist
        /// </summary>
        public string Artist { get; set; }
    }
}
