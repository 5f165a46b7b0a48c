// Stand-in for Xamarin.Essentials (its netstandard build throws here): the browser; the page is recorded in
// Launcher.Opened.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Launcher.Open("browser", uri);
            return Task.CompletedTask;
        }
    }
}
