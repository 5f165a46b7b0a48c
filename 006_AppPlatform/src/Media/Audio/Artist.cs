namespace App.Platform.Media.Audio
{
    /// <summary>
    /// Represents an artist in music library
    /// </summary>
    public class Artist
    {
        /// <summary>
        /// Artist id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Artist name
        /// </summary>
        public string Title { get; set; }
    }
}
