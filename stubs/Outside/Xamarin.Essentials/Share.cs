// Stand-in for Xamarin.Essentials (its netstandard build throws here): the share sheet; the files are recorded
// in Launcher.Opened as a share: target.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareMultipleFilesRequest
    {
        public List<ShareFile> Files { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareMultipleFilesRequest request)
        {
            Launcher.Open("share", "share:" + string.Join(",", (request?.Files ?? new List<ShareFile>()).Select(f => f.FullPath)));
            return Task.CompletedTask;
        }
    }
}
