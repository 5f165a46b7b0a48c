namespace App.Platform.Media.Audio
{
    /// <summary>
    /// Represents an album in music library
    /// </summary>
    public class Album
    {
        /// <summary>
        /// Album id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Album title
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Album artist
        /// </summary>
        public string Artist { get; set; }
    }
}
