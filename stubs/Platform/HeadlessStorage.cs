// Stands in for the phone's per-app isolated storage (used by Xamarin.Forms' image cache).
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Stubs.Platform
{
    /// <summary>The app's private store as a folder on disk.</summary>
    public class HeadlessStorage : IIsolatedStorageFile
    {
        readonly string _root;

        public HeadlessStorage(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        /// <summary>
        /// Unlike the platform's store, which wraps .NET isolated storage, paths become plain files
        /// under one temp folder, with leading slashes dropped.
        /// </summary>
        string Full(string path) => Path.Combine(_root, path.TrimStart('/', '\\'));

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
