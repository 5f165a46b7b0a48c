/*
 * Lists the given song ids, each with a switch that starts on, and returns the ids still switched
 * on when Done is pressed. Done does nothing until PickSongs has run, because PickSongs creates
 * the completion source the button completes. Each call to PickSongs also rebuilds the page
 * content.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Media.Audio;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Music
{
    /// <summary>
    /// Lists the selected songs, each with a switch; Done returns the ids still switched on.
    /// </summary>
    public class SongsPage : ContentPage
    {
        private TaskCompletionSource<IEnumerable<string>> _pickTcs;
        private List<SongWtihSelectedStatus> _songs;

        public Button DoneButton { get; } = new Button();

        public SongsPage()
        {
            // TrySetResult ignores presses after the first. ToList copies the ids, so toggles made
            // later do not change the result.
            DoneButton.Command = new Command(() =>
                _pickTcs?.TrySetResult(_songs.Where(x => x.Selected).Select(x => x.Song.Id).ToList()));
        }

        public Task<IEnumerable<string>> PickSongs(IEnumerable<string> currentSelection)
        {
            _pickTcs = new TaskCompletionSource<IEnumerable<string>>();
            // A null selection gives an empty list; each id doubles as its title.
            _songs = (currentSelection ?? Enumerable.Empty<string>())
                .Select(id => new SongWtihSelectedStatus { Song = new Song { Id = id, Title = id }, Selected = true })
                .ToList();

            var list = new StackLayout();
            foreach (var song in _songs)
            {
                var selectedSwitch = new Switch { IsToggled = song.Selected };
                // Each switch captures its own song, so a toggle updates just that entry.
                selectedSwitch.Toggled += (sender, e) => song.Selected = e.Value;

                list.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { new Label { Text = song.Song.Title, HorizontalOptions = LayoutOptions.StartAndExpand }, selectedSwitch }
                });
            }

            Content = new StackLayout { Children = { new ScrollView { Content = list }, DoneButton } };

            return _pickTcs.Task;
        }
    }
}
