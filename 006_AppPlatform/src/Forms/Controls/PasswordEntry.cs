/*
 * Password field with an image that toggles whether the text is masked. The image's style class
 * tracks the current state.
 */
using App.Platform.Forms.Helpers;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    public class PasswordEntry : Grid
    {
        public ExtendedEntry Entry { get; set; }
        public Image ShowPasswordButton { get; set; }

        public PasswordEntry()
        {
            VerticalOptions = LayoutOptions.FillAndExpand;
            // The iOS return key shows Go.
            Entry = new ExtendedEntry { IsPassword = true, IOSReturnKey = ExtendedEntry.IOSReturnKeyEnum.Go };
            ShowPasswordButton = new Image();
            ShowPasswordButton.SetStyleClass("ShowPasswordImage");
            ShowPasswordButton.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnShowButtonClicked) });
            Children.Add(Entry);
            // Both children are added without a row or column, so they share the grid's first cell
            // and the image overlays the entry.
            Children.Add(ShowPasswordButton);
        }

        private void OnShowButtonClicked()
        {
            Entry.IsPassword = !Entry.IsPassword;
            // The style class switches so the image shows the action the next tap will perform.
            ShowPasswordButton.SetStyleClass(Entry.IsPassword ? "ShowPasswordImage" : "HidePasswordImage");
        }
    }
}
