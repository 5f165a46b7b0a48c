/*
 * Commitment page that shows a confirmation's text in a scrolling label under the club logo, above
 * the decline and accept buttons. The label text is chosen when the intent is set: guidelines
 * confirmations use the localized text when there is one, all others use the confirmation's own
 * text.
 */
using App.Platform.Ioc;
using Brasalia.Core.Api.Models.Serialize.Confirmation;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Commitment
{
    [Provides(typeof(CommitmentPage))]
    public class CommitmentPage : BaseCommitmentPage
    {
        protected View TextStackLayout;

        public Label TextLabel { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            TextLabel = new Label();

            TextStackLayout = new StackLayout
            {
                StyleClass = new string[] { "StackLayoutStackLayoutText" },
                Children =
                {
                    new ScrollView
                    {
                        Content = TextLabel
                    }
                }
            };
        }

        /// <summary>
        /// Content is replaced wholesale here, without calling the base layout.
        /// </summary>
        protected override void SetupLayout()
        {
            Content = new StackLayout
            {
                StyleClass = new string[] { "StackLayout" },
                Children =
                {
                    LogoImage,
                    TextStackLayout,

                    new StackLayout
                    {
                        StyleClass = new string[] { "StackLayoutStackLayoutButtons" },
                        ClassId = "Buttons",
                        Children =
                        {
                            SwapButtons ? DeclineButton : AcceptButton,
                            SwapButtons ? AcceptButton : DeclineButton
                        }
                    }
                }
            };
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // Confirmation has to be assigned before the intent is set, since its members are read
            // here without a null check.
            if (Confirmation.ActualConfirmationType == ActualConfirmationTypeEnum.Guidelines && Localization.CommitmentPage.DisplayedText != null)
            {
                TextLabel.Text = Localization.CommitmentPage.DisplayedText;
            }
            else
            {
                TextLabel.Text = Confirmation.Text;
            }
        }
    }
}
