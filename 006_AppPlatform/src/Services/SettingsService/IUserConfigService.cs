using System.Threading.Tasks;
using App.Platform.Exceptions;
using Brasalia.Core.Api.Models.Sessions.Auth;

namespace App.Platform.Services.SettingsService
{
    /// <summary>
    /// Signs the member in and out and restores a saved session.
    /// </summary>
    public interface IUserConfigService
    {
        Task<bool> TryAutologin();

        Task ProceedBackgroundLogin(bool autoLogout = false);

        Task OnLoginSucceeded(Response response);

        Task CleanAccountAsync();

        void LogOut(BaseException exception = null);
    }
}
