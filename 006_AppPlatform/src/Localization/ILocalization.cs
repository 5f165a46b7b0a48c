/*
 * Declares the interface texts for one language: plain strings for shared buttons and prompts, and
 * typed localization groups for single pages, menus and alerts. Every member except
 * CurrentLanguageCode is read-only here, so callers change the texts only through that setter.
 */
using System.Globalization;

namespace App.Platform.Localization
{
    /// <summary>
    /// The interface texts in the current language.
    /// </summary>
    public interface ILocalization
    {
        CultureInfo Culture { get; }

        /// <summary>
        /// Setting it loads the texts of that language, or of the best supported one.
        /// </summary>
        string CurrentLanguageCode { get; set; }

        /// <summary>
        /// These are Locale entries, not language-code strings, although CurrentLanguageCode is set
        /// with a string.
        /// </summary>
        Locale[] SupportedLanguages { get; }

        string Continue { get; }

        string Finish { get; }

        string Close { get; }

        string Cancel { get; }

        string Back { get; }

        string SkipText { get; }

        string ThankYou { get; }

        string QuestionStepOfCountPattern { get; }

        string Select { get; }

        string SelectUpTo { get; }

        string SelectAtLeast { get; }

        string SelectAsManyAsYouLike { get; }

        string AllOptions { get; }

        string FacebookTitle { get; }

        string InstagramTitle { get; }

        string TwitterTitle { get; }

        PreviewPageLocalization PreviewPage { get; }

        ImagePickerMenuLocalization ImagePickerMenu { get; }

        ScheduleLocalization Schedule { get; }

        SelectOptionPageLocalization SelectOptionPage { get; }

        /// <summary>
        /// The two connection alerts below use this same AlertLocalization type, and
        /// IDialogService.PushConfirmationPopup takes that type, so any of the three can fill a
        /// confirmation popup.
        /// </summary>
        AlertLocalization OutdatedVersionAlert { get; }

        RateMeLocalization RateMe { get; }

        StopwatchSettingsPageLocalization StopwatchSettingsPage { get; }

        StopwatchPageLocalization StopwatchPage { get; }

        AlertLocalization NoInternetConnectionAlert { get; }

        AlertLocalization NoServerConnectionAlert { get; }

        CommitmentPageLocalization CommitmentPage { get; }

        SettingsChangePasswordPageLocalization SettingsChangePasswordPage { get; }

        GettingStartedPageLocalization GettingStartedPage { get; }

        LoginPageLocalization LoginPage { get; }
    }
}
