using System.Collections.Generic;
using System.Threading.Tasks;
using App.Platform.Services.AppLinkService;

namespace App.Platform.Services.PushNotificationService
{
    /// <summary>
    /// The device's push notifications: setup, the member's subscription and the ones received.
    /// </summary>
    public interface IPushNotificationService
    {
        void Initialization(bool usePushNotifications);

        void Subscribe(long userId);

        void Unsubscribe(long userId);

        Task<IEnumerable<AppLinkData>> Notifications();
    }
}
