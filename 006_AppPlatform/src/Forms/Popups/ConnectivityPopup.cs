/*
 * Presents a connectivity error card with a single button. Depending on what the caller allows,
 * that button either switches to offline mode or has no command. It ignores overlay taps, and its
 * labels stay empty until an update method fills them from an AlertLocalization.
 */
using System;
using App.Platform.Commands;
using App.Platform.Ioc;
using App.Platform.Localization;
using Xamarin.Forms;

namespace App.Platform.Forms.Popups
{
    public class ConnectivityPopup : BasePopup
    {
        #region - Fields

        readonly Button _tryAgainButton;
        readonly Label _errorLabel;
        readonly Label _descriptionLabel;
        readonly IAsyncCommand _tryAgainCommand;

        #endregion

        #region - Constructors

        public ConnectivityPopup() : base(false)
        {
            var separator = new BoxView();
            Helpers.NavigableElementHelper.SetStyleClass(separator, "TopSeparator");

            _errorLabel = new Label();
            Helpers.NavigableElementHelper.SetStyleClass(_errorLabel, "ErrorLabel");
            _descriptionLabel = new Label();
            Helpers.NavigableElementHelper.SetStyleClass(_descriptionLabel, "DescriptionLabel");

            _tryAgainButton = new Button();
            Helpers.NavigableElementHelper.SetStyleClass(_tryAgainButton, "TryAgainButton");

            // The command resolves the Application from the container only when it runs, then
            // calls ActivateOfflinePage on it.
            _tryAgainCommand = new AsyncCommand(
                execute: () => Resolver.Resolve<Application>().ActivateOfflinePage());

            ContentLayout.Add(separator);
            ContentLayout.Add(_errorLabel);
            ContentLayout.Add(_descriptionLabel);
            ContentLayout.Add(_tryAgainButton);
        }

        #endregion

        #region - Public methods

        /// <summary>
        /// Leaves the button command untouched, so any command set earlier by UpdateButtons still
        /// applies.
        /// </summary>
        public void UpdateErrorContent(AlertLocalization alert)
        {
            _errorLabel.Text = alert.Title;
            _descriptionLabel.Text = alert.Text;
            _tryAgainButton.Text = alert.ConfirmButton.ToUpper();
        }

        /// <summary>
        /// Whichever of ConfirmButton or CancelButton is used must be non-null, because ToUpper is
        /// called on it.
        /// </summary>
        public void UpdateButtons(AlertLocalization alert, bool offlineAllowed = false)
        {
            _errorLabel.Text = alert.Title;
            _descriptionLabel.Text = alert.Text;

            // With offline allowed, the button shows the CancelButton text and runs the offline
            // command. Otherwise it shows the ConfirmButton text and its command is cleared.
            if (offlineAllowed)
            {
                _tryAgainButton.Text = alert.CancelButton.ToUpper();
                _tryAgainButton.Command = _tryAgainCommand;

                return;
            }

            _tryAgainButton.Text = alert.ConfirmButton.ToUpper();
            _tryAgainButton.Command = null;
        }

        #endregion
    }
}
