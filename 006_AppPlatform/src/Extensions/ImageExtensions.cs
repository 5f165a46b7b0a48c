/*
 * Loads images into Image views through the shared file downloader, showing an optional
 * placeholder first. Remote URLs are rewritten to a sized variant by adding a suffix to the file
 * name, and fall back to the unsized URL when the sized download returns nothing. Strings that are
 * not absolute URLs are used directly as sources.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using App.Platform.Ioc;
using App.Platform.Utils;
using Xamarin.Forms;

namespace App.Platform.Extensions
{
    public static class ImageExtensions
    {
        /// <summary>
        /// Suffixes inserted before the file extension; Original adds nothing.
        /// </summary>
        private static readonly Dictionary<ImageResolution, string> ResolutionsTemplate = new Dictionary<ImageResolution, string>()
        {
            {ImageResolution.Original,""},
            {ImageResolution.R24,"_icon24"},
            {ImageResolution.R36,"_icon36"},
            {ImageResolution.R48,"_icon48"},
            {ImageResolution.R256,"_small_square"},
            {ImageResolution.R512,"_square"},
        };

        /// <summary>
        /// Being async void, callers cannot await it, and the view's Source may change twice: first
        /// to the placeholder, then to the downloaded file.
        /// </summary>
        public static async void SourceFromCache(this Image source,  string url, string templateImage = null, ImageResolution resolution = ImageResolution.R512)
        {
            var isUrlTemplate = false;
            
            if (!string.IsNullOrEmpty(templateImage))
            {
                isUrlTemplate = System.Uri.IsWellFormedUriString(templateImage, System.UriKind.Absolute);
                source.Source = isUrlTemplate
                    ? Resolver.Resolve<FileDownloader>().CheckCachedVersionOfFile(templateImage)
                    : templateImage;
            }

            var result = await DownloadImage(url, resolution);

            if (!string.IsNullOrEmpty(result))
            {
                source.Source = result;
            }
            else if (string.IsNullOrEmpty(result) && isUrlTemplate)
            {
                var templateResult = await DownloadImage(templateImage, resolution);
                source.Source = templateResult;
            }
        }

        private static async Task<string> DownloadImage(string url, ImageResolution resolution)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            if (System.Uri.IsWellFormedUriString(url, System.UriKind.Absolute))
            {
                var downloadUrl = url;
                if (resolution != ImageResolution.Original)
                {
                    // Only jpeg, jpg or png paths containing cloudfront or amazonaws match: for
                    // R48, a cloudfront path ending in img/cat.png becomes img/cat_icon48.png, and
                    // URLs that do not match stay unchanged.
                    var regexPattern = @"(.*(?:cloudfront|amazonaws).*/)(.*)\.(jpeg|jpg|png)";
                    downloadUrl = Regex.Replace(url, regexPattern, "$1$2" + ResolutionsTemplate[resolution] + ".$3");
                }

                var result = await Resolver.Resolve<FileDownloader>().DownloadFile(downloadUrl);
                
                // If the sized variant fails, the original URL is tried once; a failed Original
                // is not retried.
                if (string.IsNullOrEmpty(result) && resolution != ImageResolution.Original)
                {
                    result = await DownloadImage(url, ImageResolution.Original);
                }

                return result;
            }

            // Relative or local strings are returned as they are, for Image to resolve.
            return url;
        } 
    }
}
