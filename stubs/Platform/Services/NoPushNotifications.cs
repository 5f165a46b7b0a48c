// Stands in for the phone's push service (Firebase on Android), which this machine has not: nothing arrives.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Services.AppLinkService;
using App.Platform.Services.PushNotificationService;

namespace Stubs.Platform.Services
{
    /// <summary>Keeps which users are subscribed; no notification is ever delivered.</summary>
    public class NoPushNotifications : IPushNotificationService
    {
        public HashSet<long> Subscribed { get; } = new HashSet<long>();

        public void Initialization(bool usePushNotifications)
        {
        }

        public void Subscribe(long userId) => Subscribed.Add(userId);

        public void Unsubscribe(long userId) => Subscribed.Remove(userId);

        public Task<IEnumerable<AppLinkData>> Notifications() => Task.FromResult(Enumerable.Empty<AppLinkData>());
    }
}
