/*
 * Plain record pairing a source URL with a local path and download progress.
 */
namespace App.Platform.Database
{
    public class DownloadedFile
    {
        public string Url { get; set; }
        public string Path { get; set; }
        public double Progress { get; set; }
    }
}
