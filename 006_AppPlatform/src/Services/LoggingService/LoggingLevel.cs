namespace App.Platform.Services.LoggingService
{
    /// <summary>
    /// The kind of entries a logger takes.
    /// </summary>
    public enum LoggingLevel
    {
        Debug,
        Error
    }
}
