// Stands in for the phone's three-button alert: shown as an action sheet of the current page.
using System.Threading.Tasks;
using App.Platform.Utils;
using Xamarin.Forms;

namespace Stubs.Platform.Services
{
    /// <summary>Asks with the title and message, and answers with the button chosen.</summary>
    public class ActionSheetAlert : IExtendedAlert
    {
        public Task<string> DisplayAlert(string title, string message, string cancel, string accept, string other) =>
            (Headless.Pages?.Visible ?? Application.Current.MainPage).DisplayActionSheet($"{title}\n{message}", cancel, null, accept, other);
    }
}
