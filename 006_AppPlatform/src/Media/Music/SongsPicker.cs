/*
 * Shows a modal songs page so the user can change a list of song ids, but only once the media and
 * storage-read permission request comes back. The page gets the configurable title and done-button
 * text, is pushed inside a navigation bar with no left button, is awaited for the user's pick and
 * is then popped.
 */
using App.Platform.Forms;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Pages.Music;
using App.Platform.Ioc;
using App.Platform.Services;
using App.Platform.Services.Navigation;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using NavigationPage = App.Platform.Forms.Pages.NavigationPage;

namespace App.Platform.Media.Music
{
    /// <inheritdoc cref="ISongsPicker"/>
    [Provides(typeof(ISongsPicker))]
    public class SongsPicker : ISongsPicker
    {
        /// <inheritdoc cref="ISongsPicker.Title"/>
        public string Title { get; set; } = "Modify music";

        /// <inheritdoc cref="ISongsPicker.DoneButtonTitle"/>
        public string DoneButtonTitle { get; set; } = "Done";

        /// <inheritdoc cref="ISongsPicker.PickSongsAsync"/>
        public virtual async Task<IEnumerable<string>> PickSongsAsync(INavigation navigation, IEnumerable<string> currentSelection)
        {
            var navigationService = Resolver.Resolve<INavigationService>();

            var page = new SongsPage
            {
                Title = Title,
                DoneButton = { Text = DoneButtonTitle },
            };

            var permissions = await Resolver.Resolve<IPermissionsService>()
                .CheckAndRequestPermissionsAsync<Permissions.BasePermission>(new Permissions.Media(), new Permissions.StorageRead());

            // The page is shown only when the result holds two entries, one per requested
            // permission. Otherwise the page is discarded and the caller gets its own selection
            // back unchanged.
            if (permissions.Count == 2)
            {
                await navigationService.PushModalAsync(new NavigationPage(page,
                    NavigationBarLeftButton.None), true);

                currentSelection = await page.PickSongs(currentSelection);

                await navigationService.PopModalAsync(true);
            }

            return currentSelection;
        }
    }
}
