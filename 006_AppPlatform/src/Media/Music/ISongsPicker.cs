using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace App.Platform.Media.Music
{
    /// <summary>
    /// Lets the member pick songs from the device's music library.
    /// </summary>
    public interface ISongsPicker
    {
        string Title { get; set; }

        string DoneButtonTitle { get; set; }

        Task<IEnumerable<string>> PickSongsAsync(INavigation navigation, IEnumerable<string> currentSelection);
    }
}
