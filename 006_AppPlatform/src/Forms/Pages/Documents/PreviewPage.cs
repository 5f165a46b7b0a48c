using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Documents
{
    /// <summary>
    /// Base of the document preview pages; the platform registers which one is used. Adds a star
    /// button when the intent can toggle the star.
    /// </summary>
    public abstract class PreviewPage : BaseAsyncContentPageWithIntent<PreviewPageIntent>
    {
        protected Button toolbarOpenedButton;

        private LoadingStackLayout _starButtonLayout;

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            if (Intent?.ToggleStarred == null || _starButtonLayout != null)
            {
                return;
            }

            ToolbarStarButton = new Button();
            _starButtonLayout = new LoadingStackLayout { Children = { ToolbarStarButton } };
            ToolbarStarButton.Command = new Command(async () =>
            {
                await _starButtonLayout.WaitFor(Intent.ToggleStarred());
                UpdateStarButton();
            });
            UpdateStarButton();

            ToolbarElements.Insert(0, _starButtonLayout);
        }

        /// <summary>
        /// Marks the document opened, once.
        /// </summary>
        protected void MarkAsOpened()
        {
            if (Intent?.IsOpened?.Invoke() != true)
            {
                Intent?.SetOpened?.Invoke();
            }
        }

        private void UpdateStarButton()
        {
            ToolbarStarButton.SetStyleClass(Intent.IsStarred?.Invoke() == true
                ? "ToolbarLayoutButtonFilledToolbarStarButton"
                : "ToolbarLayoutButtonEmptyToolbarStarButton");
        }
    }
}
