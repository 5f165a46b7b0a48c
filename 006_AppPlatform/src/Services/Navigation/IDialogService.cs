/*
 * Declares the dialogs shown over the top page: popups and confirmations awaited for a
 * PopupResult, action sheets answered with a string, and a loading popup shown and hidden by
 * separate calls.
 */
using System.Threading.Tasks;
using App.Platform.Forms.Popups;
using App.Platform.Localization;

namespace App.Platform.Services.Navigation
{
    /// <summary>
    /// Shows popups, alerts and action sheets over the top page.
    /// </summary>
    public interface IDialogService
    {
        Task<PopupResult> PushPopup(BasePopup popup, object parameter = null);

        Task<PopupResult> PushConfirmationPopup(AlertLocalization alertLocalization, string okButtonText = null, string cancelButtonText = null);

        Task<PopupResult> PushConfirmationPopup(string title, string description, string okButtonText = null, string cancelButtonText = null);

        Task<string> PushActionSheet(string title, string cancel, string destruction, params string[] buttons);

        void ShowLoadingPopup();

        void HideLoadingPopup();

        /// <summary>
        /// Same signature as INavigationService.OnBackButtonPressed.
        /// </summary>
        bool OnBackButtonPressed();
    }
}
