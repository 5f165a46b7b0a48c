/*
 * Page that asks the user to replace a temporary password before going on. SetupControls creates a
 * Password model and three password cells, and binds each cell to one of the model's properties.
 * SetupLayout makes the model the binding context of the list holding the cells, so typed text
 * flows into the model. Accept sends the model to the sessions controller. On success it reports
 * true; on a failed response it shows the first returned error in an alert, using localized text
 * looked up by field and error type. Only the accept button is placed on the page.
 */
using App.Platform.Api.Controllers;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Forms.CollectionItems;
using App.Platform.Forms.Helpers;
using System;
using Xamarin.Forms;
using Brasalia.Core.Api.Models.Sessions.ChangePassword;
using Brasalia.Core.Api.Models.Serialize.User;

namespace App.Platform.Forms.Pages.Commitment
{
    [Provides(typeof(ChangeTemporaryPasswordCommitmentPage))]
    public class ChangeTemporaryPasswordCommitmentPage : BaseCommitmentPage
    {
        public CollectionEntryItem CurrentPasswordCell { get; set; }

        public CollectionEntryItem NewPasswordCell { get; set; }

        public CollectionEntryItem ConfirmNewPasswordCell { get; set; }

        protected StackLayout SelectionList { get; set; }

        /// <summary>
        /// Binding context for the three cells; the binding paths below are its property names.
        /// </summary>
        protected Password Model { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            Model = new Password();

            SelectionList = new StackLayout();
            SelectionList.SetStyleClass("SelectionList");

            CurrentPasswordCell = new CollectionEntryItem
            {
                Label = Localization.SettingsChangePasswordPage.CurrentPasswordLabel,
                Placeholder = Localization.SettingsChangePasswordPage.CurrentPasswordPlaceholder,
                IsPassword = true
            };

            // Only the path is given here; the source is the BindingContext set on SelectionList
            // in SetupLayout, which the cells inherit as its children.
            CurrentPasswordCell.PasswordEntry.Entry.SetBinding(Entry.TextProperty, nameof(Model.CurrentPassword));

            NewPasswordCell = new CollectionEntryItem
            {
                Label = Localization.SettingsChangePasswordPage.NewPasswordLabel,
                Placeholder = Localization.SettingsChangePasswordPage.NewPasswordPlaceholder,
                IsPassword = true
            };

            NewPasswordCell.PasswordEntry.Entry.SetBinding(Entry.TextProperty, nameof(Model.NewPassword));

            ConfirmNewPasswordCell = new CollectionEntryItem
            {
                Label = Localization.SettingsChangePasswordPage.ConfirmNewPasswordLabel,
                Placeholder = Localization.SettingsChangePasswordPage.ConfirmNewPasswordPlaceholder,
                IsPassword = true
            };

            ConfirmNewPasswordCell.PasswordEntry.Entry.SetBinding(Entry.TextProperty, nameof(Model.PasswordConfirmation));

            // AcceptButton is typed as View, so its text is changed only when it really is a
            // Button.
            if (AcceptButton is Button acceptButton)
            {
                acceptButton.Text = Localization.CommitmentPage.Change;
            }
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            SelectionList.Children.Add(CurrentPasswordCell);
            SelectionList.Children.Add(NewPasswordCell);
            SelectionList.Children.Add(ConfirmNewPasswordCell);

            // Set after the cells are added, so all three inherit the model as their binding
            // context.
            SelectionList.BindingContext = Model;

            // The decline button is never added, so accepting is the only button that leaves this
            // page.
            Content = new StackLayout
            {
                Children =
                {
                    new ScrollView
                    {
                        Content = new StackLayout
                        {
                            StyleClass = new string[] { "StackLayoutScrollViewStackLayout" },
                            Children =
                            {
                                LogoImage,

                                new StackLayout
                                {
                                    StyleClass = new string[] { "StackLayoutScrollViewStackLayoutStackLayoutHint" },
                                    Children =
                                    {
                                        new Label
                                        {
                                            StyleClass = new string[] { "StackLayoutScrollViewStackLayoutStackLayoutHintLabel" },
                                            Text = Localization.CommitmentPage.PleaseChangePasswrod
                                        }
                                    }
                                },

                                SelectionList,

                                new StackLayout
                                {
                                    StyleClass = new string[] { "StackLayoutScrollViewStackLayoutStackLayoutButtons" },
                                    Children =
                                    {
                                        AcceptButton
                                    }
                                }
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// async void: nothing is returned to the caller, so every exception is caught below
        /// instead of escaping.
        /// </summary>
        protected override async void AcceptEula()
        {
            try
            {
                var request = new Request
                {
                    User = Model
                };

                var sessionsController = new SessionsController();
                var response = await sessionsController.ChangePasswordAsync(request);

                if (response.IsSuccessStatusCode)
                {
                    // The base override always passes false for isPopBack, whatever is given here.
                    SetForResult(true, false);
                }
                else
                {
                    // A failed response with no errors shows no alert and leaves the page as it
                    // is.
                    if (response.User?.Errors?.Count > 0)
                    {
                        var error = response.User.Errors[0];
                        var message = string.Empty;

                        // Errors are looked up first by the field named in error.On, then by
                        // error.Type; a missing field entry leaves attributeLocalization null, so
                        // the second lookup is skipped.
                        Localization.SettingsChangePasswordPage.Errors.TryGetValue(error.On, out var attributeLocalization);
                        // When the type is missing, TryGetValue sets message to null, and the next
                        // line falls back to the unknown-error text.
                        attributeLocalization?.TryGetValue(error.Type, out message);

                        message ??= Localization.CommitmentPage.UnknownError;

                        // Only the first error is shown, even when the response lists several.
                        await DisplayAlert(Localization.CommitmentPage.Error, GlobalConfig.ToUpperPopUpIfConfigured(message), Localization.CommitmentPage.Ok);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions such as a failed request are logged only; the user sees no alert and
                // no result is set.
                Resolver.Resolve<ILoggingServiceProvider>().Error(ex);
            }
        }
    }
}
