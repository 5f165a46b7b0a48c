/*
 * Fills the screen with an overlay that shows the assigned Content view and hides itself when
 * tapped.
 */
using System;
using Xamarin.Forms;

namespace App.Platform.Forms.Popups
{
    public class FullScreenPopup : Overlay
    {
        private readonly Action _onCancelAction;
        private bool _isHiding;

        public View Content { get; set; }

        public FullScreenPopup()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            // A tap on the overlay routes to CancelAsync, which hides it at most once per showing.
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(CancelAsync)
            });
        }

        public void ShowAsync()
        {
            _isHiding = false;
            // Earlier children are cleared first, so a view swapped into Content between calls
            // replaces the previous one instead of stacking on it.
            Children.Clear();
            if (Content != null)
            {
                Children.Add(Content);
            }
            Show();
        }

        protected void CancelAsync()
        {
            // Guards against repeated taps while hiding; the flag is reset when the popup
            // is shown again.
            if (_isHiding)
            {
                return;
            }

            _isHiding = true;

            _onCancelAction?.Invoke();

            Hide();
        }
    }
}
