// Stands in for the Android head's registrator (004 over Member.Base.Android): this machine's implementations of the
// platform-only services the parts resolve and no part implements.
using App.Platform.Forms.FSS.Renderers;
using App.Platform.Forms.Pages.Documents;
using App.Platform.Ioc;
using App.Platform.Media;
using App.Platform.Media.Audio;
using App.Platform.Services;
using App.Platform.Services.PushNotificationService;
using App.Platform.Utils;

namespace Stubs.Platform.Services
{
    /// <summary>Registers the headless device, push, players, cookies, alerts and renderer stand-ins.</summary>
    public class PlatformRegistrator : IDependencyRegistrator
    {
        /// <summary>Overrides Configuration.json's BaseUrl when set (the host's --base-url).</summary>
        public string BaseUrl { get; set; }

        /// <summary>The club's access-control key (base32) for the QR codes, when set (the host's --access-key).</summary>
        public string AccessControlSecureKey { get; set; }

        public void RegisterTypes(IDependencyContainer c)
        {
            HostConfiguration.BaseUrlOverride = string.IsNullOrEmpty(BaseUrl) ? null : BaseUrl;
            HostConfiguration.AccessControlSecureKeyOverride = string.IsNullOrEmpty(AccessControlSecureKey) ? null : AccessControlSecureKey;
            c.RegisterSingle<IConfiguration, HostConfiguration>();
            c.RegisterSingle<IDevice, HeadlessDevice>();
            c.RegisterSingle<IFileUtils, HeadlessDevice>();
            c.RegisterSingle<IDeviceInfo, HeadlessDeviceId>();
            c.RegisterSingle<IPushNotificationService, NoPushNotifications>();
            c.RegisterSingle<INormalizeImageOrientation, KeepImageOrientation>();
            c.RegisterSingle<ICookieManager, WebViewCookies>();
            c.RegisterSingle<IExtendedAlert, ActionSheetAlert>();
            c.RegisterSingle<ISoundPlayer, DummySoundPlayer>();
            c.RegisterSingle<IMusicPlayer, DummyMusicPlayer>();
            c.RegisterSingle<ISvgImageProvider, NoSvgImages>();
            c.RegisterSingle<ImageProperty<IIcon>, NoImageProperty<IIcon>>();
            c.RegisterSingle<ImageProperty<IBackground>, NoImageProperty<IBackground>>();
            c.Register<PreviewPage, WebViewPreviewPage>();
        }
    }
}
