/*
 * Builds a commitment page that greets the signed-in user by name, shows their access PIN and
 * offers one accept button. MemberPinLabel is created only in SetupLayout and filled in
 * OnIntentSet, so the layout must be built before the intent is set. The PIN comes from the
 * confirmation when there is one, otherwise from the current session user.
 */
using App.Platform.Ioc;
using App.Platform.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace App.Platform.Forms.Pages.Commitment
{
    [Provides(typeof(MemberPinCommitmentPage))]
    public class MemberPinCommitmentPage : BaseCommitmentPage
    {
        public Label MemberPinLabel { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            // The text is replaced only when AcceptButton is a Button; any other control keeps its
            // own text.
            if (AcceptButton is Button btn)
                btn.Text = Localization.CommitmentPage.Next;
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            Content = new StackLayout
            {
                StyleClass = new[] { "StackLayout" },
                Children =
                {
                    LogoImage,
                    // StackLayout
                    new StackLayout
                    {
                        StyleClass = new[] { "StackLayoutStackLayout" },
                        Children =
                        {
                            new Label
                            {
                                // The user's name is read from the session once, while the layout
                                // is built, and shown on a second line under the welcome text.
                                StyleClass = new[] { "StackLayoutStackLayoutLabelWelcome" },
                                Text = Localization.CommitmentPage.Welcome + "\n" + Resolver.Resolve<App.Platform.Services.SettingsService.IRuntimeSettingsService>().Session.CurrentUser.Name
                            },
                            new Label { Text = Localization.CommitmentPage.SeeAccessPin  },
                            (MemberPinLabel = new Label { StyleClass = new[] { "StackLayoutStackLayoutLabelMemberPin" } })
                        }
                    },
                    // StackLayoutButtons
                    new StackLayout
                    {
                        StyleClass = new[] { "StackLayoutButtons" },
                        Children =
                        {
                            AcceptButton
                        }
                    }
                }
            };
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // A null Confirmation falls back to the session user's PIN.
            MemberPinLabel.Text = Confirmation != null ? Confirmation.AccessPin : Resolver.Resolve<App.Platform.Services.SettingsService.IRuntimeSettingsService>().Session.CurrentUser.AccessPin;
        }
    }
}
