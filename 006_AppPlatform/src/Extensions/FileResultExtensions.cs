/*
 * Makes sure a picked file exists on disk: a file already present is returned as it is, and any
 * other is copied into the cache directory under its own file name.
 */
using Xamarin.Essentials;
using System.IO;
using System.Threading.Tasks;

namespace App.Platform.Extensions
{
    public static class FileResultExtensions
    {
        public static async Task<FileResult> LoadPhotoAsync(this FileResult photo)
        {
            if (photo is null)
            {
                return null;
            }

            if (File.Exists(photo.FullPath))
            {
                return photo;
            }

            var newFile = Path.Combine(FileSystem.CacheDirectory, photo.FileName);
            // File.Create overwrites an earlier cached copy with the same file name.
            await using (var stream = await photo.OpenReadAsync())
            await using (var newStream = File.Create(newFile))
                await stream.CopyToAsync(newStream);

            return new FileResult(newFile, photo.ContentType);
        }
    }
}
