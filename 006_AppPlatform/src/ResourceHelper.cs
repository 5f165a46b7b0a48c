/*
 * Finds embedded resources by looking in the app assembly first and then in the base assembly, and
 * returns them as an image source, a stream or a file path on disk. CachedFile uses the
 * downloader's cached copy when one exists. Otherwise it copies the embedded resource to the
 * downloader's local path for that name, so a write happens only on a cache miss.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Forms;
using App.Platform.Ioc;
using App.Platform.Utils;
using Xamarin.Forms;
using App.Platform.Providers;

namespace App.Platform
{
    public static class ResourceHelper
    {
        public static ImageSource FromAssembly(string image)
        {
            var app = Resolver.Resolve<AppDomain>();

            var appAssembly = app.AppAssembly;
            var baseAssembly = app.BaseAssembly;
            
            var available = appAssembly.GetManifestResourceNames();
            // Needs an exact name match in the app assembly. Any other name falls back to the base
            // assembly, which is not checked first.
            return ImageSource.FromResource(image, available.Contains(image) ? appAssembly : baseAssembly);
        }

        public static Stream LoadStreamFromResource(string file)
        {
            var app = Resolver.Resolve<AppDomain>();
            var assemblies = new[] { app.AppAssembly, app.BaseAssembly };
            foreach (var assembly in assemblies)
            {
                var files = assembly.GetManifestResourceNames().Where(x => x.Contains(file)).ToArray();
                var name = files.FirstOrDefault();
                
                // Substring matching can hit several names: "logo.png" matches both "X.logo.png"
                // and "X.biglogo.png", and preferring ".logo.png" keeps only the first. If no
                // match has the dot prefix, name becomes null and the next assembly is tried.
                if (files.Length > 1)
                    name = files.FirstOrDefault(x => x.Contains($".{file}"));
                
                if (!string.IsNullOrEmpty(name))
                {
                    var stream = assembly.GetManifestResourceStream(name);
                    if (stream != null)
                        return stream;
                }
            }

            var logging = Resolver.Resolve<ILoggingServiceProvider>();
            logging.Debug($"Error retrieving {file} file – make sure Build Action is Embedded Resource");
            
            // Callers get null when neither assembly has a match.
            return null;
        }

        public static async Task<string> CachedFile(string file)
        {
            var fd = Resolver.Resolve<FileDownloader>();

            string localPath = null;
            var cached = fd.CheckCachedVersionOfFile(file);
            
            if (!string.IsNullOrEmpty(cached))
            {
                localPath = cached;
            }
            else
            {
                var stream = LoadStreamFromResource(file);
                if (stream != null)
                {
                    localPath = fd.GetLocalPathByUrl(file);
                    // The file is created before copying, so an existing file at that path is
                    // overwritten.
                    await using var localFile = File.Create(localPath);
                    fd.CopyStream(stream, localFile);
                }
            }

            return localPath;
        }
    }
}
