/*
 * Base page for commitment screens: it builds the club logo and the accept and decline buttons
 * that subclasses place in their own layouts, and it turns either button into a page result.
 * Accept sends a confirmation request for the current Confirmation, when there is one, and then
 * reports true; decline reports false. Assigning Confirmation runs the OnConfirmationSet hook, so
 * subclasses can fill their views from it. SetupControls has to run before a subclass uses
 * LogoImage or the buttons.
 */
using App.Platform.Api.Controllers.Users;
using App.Platform.Extensions;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.Confirmations.Confirm;
using Brasalia.Core.Api.Models.Serialize.Confirmation;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Commitment
{
    public class BaseCommitmentPage : BaseAsyncContentPageWithIntent<EmptyIntent>
    {
        private Index _confirmation;

        protected override bool IsBottomTabBarEnabled => false;
        protected override bool UseSafeAreaOnPage => false;

        public Index Confirmation 
        { 
            get 
            { 
                return _confirmation; 
            } 
            set 
            { 
                _confirmation = value;

                // The hook runs on every assignment, after the field is stored, so overrides read
                // the new value.
                OnConfirmationSet();
            } 
        }

        public Image LogoImage { get; set; }
        /// <summary>
        /// Static, so it is shared by every commitment page; true puts the decline button first or
        /// on the left in the layouts that read it.
        /// </summary>
        public static bool SwapButtons = true;

        public View AcceptButton { get; set; }
        public View DeclineButton { get; set; }

        protected virtual void OnConfirmationSet()
        {
        }

        protected override void SetupControls()
        {
            LogoImage = new Image
            {
                StyleClass = new string[] { "StackLayoutImage" }
            };

            // CurrentClub may be null, in which case a null address is passed on.
            LogoImage.SourceFromCache(Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClub?.ImageUrl, null, ImageResolution.R512);

            AcceptButton = new Button
            {
                StyleClass = new string[] { "StackLayoutStackLayoutsButtonAccept" },
                Text = Localization.CommitmentPage.AcceptButtonText,
                Command = new Command(AcceptEula)
            };

            DeclineButton = new Button
            {
                StyleClass = new string[] { "StackLayoutStackLayoutsButtonDecline" },
                Text = Localization.CommitmentPage.DeclineButtonText,
                Command = new Command(DeclineEula)
            };
        }

        protected virtual void AcceptEula()
        {
            // With no confirmation there is nothing to send, so accept reports true at once.
            if (Confirmation == null)
            {
                SetForResult(true);
                return;
            }

            var userController = new ConfirmationsController();

            var request = new Request
            {
                Confirmation = new Request.ConfirmationHash
                {
                    Id = Confirmation.Id,
                    Type = Confirmation.Type
                }
            };

            // ContinueWith runs once the request task ends in any state, so true is reported even
            // when the request faults.
            userController.ConfirmAsync(request).ContinueWith((result) =>
            {
                SetForResult(true);
            });
        }

        /// <summary>
        /// The phone's back button leaves the page showing: the navigation service swallows it on
        /// commitment pages, before any result is set.
        /// </summary>
        protected override bool OnBackButtonPressed() => NavigationService.OnBackButtonPressed();

        protected virtual void DeclineEula()
        {
            SetForResult(false);
        }

        protected override void SetForResult(object result = null, bool isPopBack = true)
        {
            // Null results become false, and the isPopBack argument is dropped: false is always
            // passed to the base.
            base.SetForResult(result ?? false, false);
        }
    }
}
