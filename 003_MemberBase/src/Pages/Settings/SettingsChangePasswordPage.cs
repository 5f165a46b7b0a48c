/*
 * Lets the member change their password through three password fields bound to one Password model,
 * with a toolbar save. SetupControls has to run before SetupLayout, because it creates the model,
 * the container and the cells that SetupLayout adds and binds. The bindings use property names on
 * Password, so the model fills as the user types and Save sends it as it is. When the server
 * reports a field error, the error is turned into localized text, with a generic message as the
 * fallback.
 */
using System.Threading.Tasks;
using App.Platform;
using App.Platform.Api.Controllers;
using Xamarin.Forms;
using App.Platform.Commands;
using App.Platform.Forms.CollectionItems;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using Brasalia.Core.Api.Models.Sessions.ChangePassword;
using Brasalia.Core.Api.Models.Serialize.Error;
using Brasalia.Core.Api.Models.Serialize.User;

namespace Member.Base.Pages.Settings
{
    [Provides(typeof(SettingsChangePasswordPage))]
    public class SettingsChangePasswordPage : AsyncContentPageWithIntent<EmptyIntent>
    {
        public static bool IsAvalaible { get; set; } = true;

        protected StackLayout SelectionList { get; set; }

        public CollectionEntryItem CurrentPasswordCell { get; set; }
        public CollectionEntryItem NewPasswordCell { get; set; }
        public CollectionEntryItem ConfirmNewPasswordCell { get; set; }

        /// <summary>
        /// Holds the typed values through the bindings; it is created once in SetupControls and
        /// reused by every save, and nothing here clears it after a save.
        /// </summary>
        protected Password Model { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            Title = Localization.SettingsChangePasswordPage.Title;

            //Create the Model
            Model = new Password();

            //Create the selectionlist container
            SelectionList = new StackLayout();
            NavigableElementHelper.SetStyleClass(SelectionList, "SelectionList");

            CurrentPasswordCell = new CollectionEntryItem
            {
                Label = Localization.SettingsChangePasswordPage.CurrentPasswordLabel,
                Placeholder = Localization.SettingsChangePasswordPage.CurrentPasswordPlaceholder,
                IsPassword = true
            };
            // Binding paths resolve against the BindingContext set on SelectionList in
            // SetupLayout, which the cells inherit; a misspelled path fails silently and leaves
            // that model property unset.
            CurrentPasswordCell.PasswordEntry.Entry.SetBinding(Entry.TextProperty, "CurrentPassword");

            NewPasswordCell = new CollectionEntryItem
            {
                Label = Localization.SettingsChangePasswordPage.NewPasswordLabel,
                Placeholder = Localization.SettingsChangePasswordPage.NewPasswordPlaceholder,
                IsPassword = true
            };
            NewPasswordCell.PasswordEntry.Entry.SetBinding(Entry.TextProperty, "NewPassword");

            ConfirmNewPasswordCell = new CollectionEntryItem
            {
                Label = Localization.SettingsChangePasswordPage.ConfirmNewPasswordLabel,
                Placeholder = Localization.SettingsChangePasswordPage.ConfirmNewPasswordPlaceholder,
                IsPassword = true
            };
            ConfirmNewPasswordCell.PasswordEntry.Entry.SetBinding(Entry.TextProperty, "PasswordConfirmation");
        }

        protected override void SetupLayout()
        {
            //Copy into collection
            SelectionList.Children.Add(CurrentPasswordCell);
            SelectionList.Children.Add(NewPasswordCell);
            SelectionList.Children.Add(ConfirmNewPasswordCell);

            // Setting the context after the cells are added still reaches them, because binding
            // context flows down to child elements.
            SelectionList.BindingContext = Model;

            Content = SelectionList;
        }

        protected override void SetupToolbar()
        {
            // AsyncCommand runs the Task-returning Save and awaits it.
            ToolbarElements.Add(new Button()
            {
                StyleClass = new[]{"ToolbarLayoutButtonToolbarSaveButton"},
                Command = new AsyncCommand(Save),
                Text = Localization.SettingsChangePasswordPage.SaveButtonText //Context based toolbar button text
            });
        }

        protected virtual async Task Save()
        {
            //Save user
            var request = new Request() { User = Model };

            var result = await new SessionsController().ChangePasswordAsync(request);

            //Check errors
            if (result?.User?.Errors?.Count > 0)
            {
                // Only the first error is shown, even when the server returns several.
                var error = result.User.Errors[0];

                //Find corresponding error
                var description = string.Empty;
                // The lookup has two levels, first by the field the error is on and then by the
                // error type. When the field's table has no entry for the type, TryGetValue writes
                // null into description, and the generic unknown-error text is used instead.
                Localization.SettingsChangePasswordPage.Errors.TryGetValue(error.On, out var errors);
                errors?.TryGetValue(error.Type, out description);
                if (description == null)
                    description = Localization.SettingsEditBillingAddressPage.UnknownError;

                // The alert title and button text come from the billing address page's
                // localization entries.
                await DisplayAlert(Localization.SettingsEditBillingAddressPage.Error,
                    GlobalConfig.ToUpperPopUpIfConfigured(description), Localization.SettingsEditBillingAddressPage.Ok);
            }
            else
            {
                await DisplayAlert(Localization.SettingsEditBillingAddressPage.Success,
                    GlobalConfig.ToUpperPopUpIfConfigured(Localization.SettingsChangePasswordPage.SuccessMessage), Localization.SettingsEditBillingAddressPage.Ok);
            }
        }
    }
}
