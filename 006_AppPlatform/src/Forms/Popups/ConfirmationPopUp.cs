/*
 * Builds a confirmation dialog with a title, a description and one or two buttons. It sits on a
 * BasePopup that ignores overlay taps, so it closes only through its OK or Cancel button. The
 * button texts decide the layout: both present gives a side-by-side grid, and one present gives
 * that button alone.
 */
using System;
using Xamarin.Forms;
using App.Platform.Localization;

namespace App.Platform.Forms.Popups
{
    public class ConfirmationPopUp : BasePopup
    {
        #region - Fields

        Grid buttonsGrid;

        BoxView _separator;

        Label _titleLabel;
        Label _descriptionLabel;

        Button _okButton;
        Button _cancelButton;

        #endregion

        #region - Constructors

        /// <summary>
        /// Explicit button texts take priority over the localized ConfirmButton and CancelButton
        /// values; a null text falls back to them.
        /// </summary>
        public ConfirmationPopUp(AlertLocalization popUpContent, string okButtonText = null, string cancelButtonText = null)
            : this(popUpContent.Title, popUpContent.Text, okButtonText ?? popUpContent.ConfirmButton, cancelButtonText ?? popUpContent.CancelButton)
        {
        }

        public ConfirmationPopUp(string title, string description, string okButtonText = null, string cancelButtonText = null)
            : base(false)
        {
            // Null and empty strings count the same here, so at least one non-empty label is
            // required.
            if (string.IsNullOrEmpty(okButtonText) && string.IsNullOrEmpty(cancelButtonText))
            {
                throw new Exception("PopUp must have at least one button.");
            }

            InitializeControls();

            _titleLabel.Text = title;
            _descriptionLabel.Text = description;

            // A null text stays null through the conditional operator instead of being
            // upper-cased.
            _okButton.Text = okButtonText?.ToUpper();
            _cancelButton.Text = cancelButtonText?.ToUpper();

            if (!string.IsNullOrEmpty(okButtonText) &&
                !string.IsNullOrEmpty(cancelButtonText))
            {
                buttonsGrid = new Grid
                {
                    ColumnSpacing = 2,
                };

                // Cancel goes in column 0 on the left and OK in column 1 on the right.
                buttonsGrid.Children.Add(_cancelButton, 0, 0);
                buttonsGrid.Children.Add(_okButton, 1, 0);
            }

            ContentLayout.Add(_separator);
            ContentLayout.Add(_titleLabel);
            ContentLayout.Add(_descriptionLabel);

            // Children are added in order: separator, title, description, then buttons. With only
            // one label, only that button is added, and OK takes precedence whenever its text is
            // non-empty.
            if (buttonsGrid != null)
            {
                ContentLayout.Add(buttonsGrid);
            }
            else if (!string.IsNullOrEmpty(okButtonText))
            {
                ContentLayout.Add(_okButton);
            }
            else
            {
                ContentLayout.Add(_cancelButton);
            }
        }

        #endregion

        #region - Helpers

        private void InitializeControls()
        {
            _separator = new BoxView();
            Helpers.NavigableElementHelper.SetStyleClass(_separator, "TopSeparator");

            _titleLabel = new Label();
            Helpers.NavigableElementHelper.SetStyleClass(_titleLabel, "TitleLabel");

            _descriptionLabel = new Label();
            Helpers.NavigableElementHelper.SetStyleClass(_descriptionLabel, "DescriptionLabel");

            _cancelButton = new Button();
            _cancelButton.Clicked += OnCancel;
            Helpers.NavigableElementHelper.SetStyleClass(_cancelButton, "CancelButton");

            _okButton = new Button();
            _okButton.Clicked += OnConfirm;
            Helpers.NavigableElementHelper.SetStyleClass(_okButton, "OkButton");
        }

        /// <summary>
        /// Each button closes the popup, completing the task from Show with OK or Cancel
        /// respectively.
        /// </summary>
        async void OnConfirm(object sender, EventArgs e)
        {
            await Close(PopupResult.OK);
        }

        async void OnCancel(object sender, EventArgs e)
        {
            await Close(PopupResult.Cancel);
        }

        #endregion
    }
}
