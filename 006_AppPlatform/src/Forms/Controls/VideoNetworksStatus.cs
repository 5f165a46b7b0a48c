namespace App.Platform.Forms.Controls
{
    /// <summary>
    /// Player state reported by an embedded Vimeo or YouTube page.
    /// </summary>
    public enum VideoNetworksStatus
    {
        Loaded,
        Playing,
        Paused,
        Ended
    }
}
