/*
 * Replaces the platform questionnaire commitment page through Provides. After base setup, if a
 * skip button exists, it is made visible and the back button moves into the header.
 */
using App.Platform.Ioc;
using App.Platform.Forms.Pages.Commitment;

namespace Member.Frame.Pages.Commitment
{
    [Provides(typeof(App.Platform.Forms.Pages.Commitment.QuestionnaireCommitmentPage))]
    public class QuestionnaireCommitmentPage : App.Platform.Forms.Pages.Commitment.QuestionnaireCommitmentPage
    {
        protected override void SetupControls()
        {
            base.SetupControls();

            // Both changes depend on the base having created a skip button.
            if (SkipButton != null)
            {
                SkipButton.IsVisible = true;

                IsBackButtonInTheHeader = true;
            }
        }
    }
}
