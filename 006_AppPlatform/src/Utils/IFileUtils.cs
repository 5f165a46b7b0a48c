namespace App.Platform.Utils
{
    /// <summary>
    /// Paths of the device's file system.
    /// </summary>
    public interface IFileUtils
    {
        /// <summary>
        /// Where older versions of the app kept the database.
        /// </summary>
        string PersonalFolderPath { get; }
    }
}
