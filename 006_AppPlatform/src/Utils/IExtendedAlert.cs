using System.Threading.Tasks;

namespace App.Platform.Utils
{
    /// <summary>
    /// An alert with three buttons, which the platform shows.
    /// </summary>
    public interface IExtendedAlert
    {
        /// <summary>
        /// Returns the text of the button pressed.
        /// </summary>
        Task<string> DisplayAlert(string title, string message, string cancel, string accept, string other);
    }
}
