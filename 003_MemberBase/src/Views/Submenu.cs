/*
 * Slide-up menu overlay. ShowAsync rebuilds the overlay around itemsLayout, adds a button for each
 * entry and animates the layout up from below. Tapping an entry runs the entry's own command
 * together with ApplyAsync, while CancelAsync first calls the cancel callback. Both end in
 * HideAsync, and the shared _isHiding flag lets only the first of them run.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using App.Platform.Commands;
using App.Platform.Forms;
using Xamarin.Forms;

namespace Member.Base.Views
{
    public partial class Submenu : Overlay
    {
        public class SubmenuItem
        {
            public string Title { get; set; }
            public ICommand Command { get; set; }
            public string StyleClass { get; set; }
        }

        public List<SubmenuItem> Entries { get; set; }

        public string Title { get; set; }

        private readonly System.Action _onCancelAction;
        /// <summary>
        /// Set by the first apply or cancel, so further taps during the slide-out are ignored.
        /// </summary>
        private bool _isHiding;
        
        protected StackLayout itemsLayout;
        
        public Submenu(System.Action onCancelAction) : this()
        {
            _onCancelAction = onCancelAction;
        }

        public async Task ShowAsync()
        {
            Children.Clear();
            Children.Add(itemsLayout);

            itemsLayout.Children.Add(new ContentView { StyleClass = new[] { "SubmenuTopSeparator" }, ClassId = "TopSeparator" });
		   
		    if (!string.IsNullOrEmpty(Title))
		    {
		       itemsLayout.Children.Add(new Label { Text = Title });
		    }

            foreach (var entry in Entries)
            {
                itemsLayout.Children.Add(new Button
                {
                    StyleClass = new[] { entry.StyleClass },
                    Text = entry.Title,
                    Command = new CompositeCommand(entry.Command, new Command(ApplyAsync))
                });
            }

            base.Show();

            // ForceLayout measures the layout so that Height is known. Shifting it down by that
            // height moves it below its resting place before the 250 ms slide back to zero.
            itemsLayout.ForceLayout();

            itemsLayout.TranslationY = itemsLayout.Height;

            await itemsLayout.TranslateTo(0, 0, 250);
        }

        protected async void ApplyAsync()
        {
            if (_isHiding)
            {
                return;
            }

            _isHiding = true;

            await HideAsync();
        }

        protected async void CancelAsync()
        {
            if (_isHiding)
            {
                return;
            }

            _isHiding = true;

            _onCancelAction?.Invoke();

            await HideAsync();

        }

        protected async Task HideAsync()
        {
            // Mirrors the opening animation: it slides down by its own height and only then hides
            // the overlay.
            await itemsLayout.TranslateTo(0, itemsLayout.Height, 250);

            base.Hide();
        }
    }
}
