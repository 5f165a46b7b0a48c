using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using App.Platform.Ioc;
using App.Platform.Providers;
using Xamarin.Essentials;

namespace App.Platform.Utils
{
    /// <summary>
    /// Downloads files into the app's cache folder, one local file per URL, and finds them again.
    /// </summary>
    [Provides(typeof(FileDownloader), Singleton = true)]
    public class FileDownloader
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        /// <summary>
        /// Downloads in progress by URL, so a second request for the same URL waits for the first.
        /// </summary>
        private readonly ConcurrentDictionary<string, Task<string>> _downloads = new ConcurrentDictionary<string, Task<string>>();

        private string CacheFolder => Path.Combine(FileSystem.CacheDirectory, "downloads");

        /// <summary>
        /// Makes sure the cache folder exists; with clear, every cached file is deleted first.
        /// </summary>
        public void LoadCachedFiles(bool clear = false)
        {
            if (clear && Directory.Exists(CacheFolder))
            {
                Directory.Delete(CacheFolder, true);
            }

            Directory.CreateDirectory(CacheFolder);
        }

        /// <summary>
        /// The local path of the file cached for this URL or name, or null when there is none.
        /// </summary>
        public string CheckCachedVersionOfFile(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            var path = GetLocalPathByUrl(url);
            return File.Exists(path) ? path : null;
        }

        /// <summary>
        /// The local path for a URL or name: a hash of it, with its file extension.
        /// </summary>
        public string GetLocalPathByUrl(string url)
        {
            using var sha = SHA1.Create();
            var hash = Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(url)));
            var extension = Path.GetExtension(url.Split('?')[0]);
            Directory.CreateDirectory(CacheFolder);
            return Path.Combine(CacheFolder, hash + extension);
        }

        public void CopyStream(Stream input, Stream output)
        {
            input.CopyTo(output);
        }

        /// <summary>
        /// Returns the local path of the downloaded file, from the cache when it is there; null
        /// when the download fails. Progress goes from 0 to 1 when the size is known.
        /// </summary>
        public Task<string> DownloadFile(string url, Action<double> progress = null)
        {
            var cached = CheckCachedVersionOfFile(url);
            if (cached != null)
            {
                progress?.Invoke(1);
                return Task.FromResult(cached);
            }

            return _downloads.GetOrAdd(url, u => Download(u, progress));
        }

        private async Task<string> Download(string url, Action<double> progress)
        {
            var path = GetLocalPathByUrl(url);
            var partPath = path + ".part";
            try
            {
                using (var response = await HttpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    var total = response.Content.Headers.ContentLength;
                    using (var input = await response.Content.ReadAsStreamAsync())
                    using (var output = File.Create(partPath))
                    {
                        var buffer = new byte[81920];
                        long read = 0;
                        int count;
                        while ((count = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, count);
                            read += count;
                            if (total > 0)
                            {
                                progress?.Invoke((double)read / total.Value);
                            }
                        }
                    }
                }

                File.Move(partPath, path, true);
                progress?.Invoke(1);
                return path;
            }
            catch (Exception e)
            {
                Resolver.Resolve<ILoggingServiceProvider>().Debug(e);
                File.Delete(partPath);
                return null;
            }
            finally
            {
                _downloads.TryRemove(url, out _);
            }
        }
    }
}
