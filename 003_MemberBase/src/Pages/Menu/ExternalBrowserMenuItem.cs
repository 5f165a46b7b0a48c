/*
 * A menu item whose command opens the given URL in the browser. If the call throws before it
 * returns a task, the command returns null instead.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using App.Platform.Commands;

namespace Member.Base.Pages.Menu
{
    public class ExternalBrowserMenuItem : Item
    {
        public ExternalBrowserMenuItem (string sourceUrl)
        {
            Command = new AsyncCommand (() =>
            {
                try
                {
                    return Browser.OpenAsync (sourceUrl);
                }
                catch
                {
                    return null;
                }
            });
        }
    }
}
