/*
 * Shows rotating access QR codes, one carousel item per linked client, after checking that this
 * device is registered as a mobile identity. LoadPageAsync fetches identity types and the user's
 * identities. It then shows codes for a registered device, offers to register one while under the
 * limit, offers to replace an identity whose change period has passed, or leaves the page. The
 * mobile type and device identity are saved to preferences so LoadOfflinePage can decide without
 * the network. ShowQrCode builds the item view models with time-based one-time passwords. A
 * one-second timer updates the countdown and regenerates the codes at each new time step, and app
 * minimize and restore stop and restart that timer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Member.Base.Api.Controllers.Clubs;
using Member.Base.Api.Controllers;
using App.Platform.Commands;
using Member.Base.Api.Models.Identities.Create;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Services.PreferenceService;
using App.Platform.Services.ResourceService;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.Serialize.Client;
using Xamarin.Forms;
using App.Platform.Utils;
using System;
using OtpNet;
using App.Platform.Services;
using System.Security.Cryptography;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Effects;
using Member.Base.ViewModels.Views;
using Forms = App.Platform.Forms;

namespace Member.Base.Pages.Scan
{
    [Provides (typeof(GenerateQRCodePage))]
    public class GenerateQRCodePage : AsyncContentPageWithIntent<EmptyIntent>
    {
        private List<ItemQrCodeViewModel> _clients;


        private CarouselView _carousel;

        private Label _remainLabel;

        private Label _alignCodeLabel;

        private Label _swipeLabel;

        private MasterTimer _timer;

        private bool _isMinimized;

        /// <summary>
        /// Read once in the constructor from the current club settings. It is used both to create
        /// each item's Totp and to detect the start of a step in UpdateRemainTime.
        /// </summary>
        private readonly int _otpInterval;

        /// <summary>
        /// Holds the Totp of the last item built in ShowQrCode. It drives the countdown label for
        /// the whole carousel.
        /// </summary>
        private Totp _totpNet;

        /// <summary>
        /// The remaining-seconds value from the previous tick. It is compared with the current one
        /// to spot a step that began between ticks.
        /// </summary>
        private int? _lastRemainingSeconds;

        private IPreferencesService _preferences;

        private IRuntimeSettingsService _runtimeSettings;

        public List<ItemQrCodeViewModel> Clients
        {
            get { return _clients; }
            set { SetField(ref _clients, value); }
        }

        public GenerateQRCodePage(IPreferencesService preferences, IRuntimeSettingsService runtimeSettings)
        {
            _preferences = preferences;
            _runtimeSettings = runtimeSettings;

            _otpInterval = _runtimeSettings.Session.CurrentClubSettings.OtpInterval;
        }

        protected override void SetupControls()
        {
            base.SetupControls();

            Clients = new List<ItemQrCodeViewModel>();

            Title = Localization.GenerateQRCodePage.ClubAccess;

            _carousel = new CarouselView
            {
                ItemTemplate = new DataTemplate(CreateItemTemplate),
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };
            // Binds to Clients by name. ShowQrCode assigns a whole new list through the setter
            // rather than adding to the existing one.
            _carousel.SetBinding(CarouselView.ItemsSourceProperty, nameof(Clients));

            _alignCodeLabel = new Label
            {
                Text = Localization.GenerateQRCodePage.AlignYourQrCode,
            };
            _alignCodeLabel.SetStyleClass ("AlignCodeLabel");

            _swipeLabel = new Label
            {
                IsVisible = false,
                Text = Localization.GenerateQRCodePage.SwipeLeftOrRight
            };
            _swipeLabel.SetStyleClass("SwipeLabel");

            _remainLabel = new Label();
            _remainLabel.SetStyleClass("RemainLabel");

            // These handlers are removed again in Destroy.
            Resolver.Resolve<Forms.Application>().OnApplicationMinimized += OnApplicationMinimized;
            Resolver.Resolve<Forms.Application>().OnApplicationMaximized += OnApplicationMaximized;
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            Content = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        // Fixed rows: 100 for the hint, 400 for the carousel, and the rest for the
                        // bottom row. The swipe and countdown labels both sit in that bottom row.
                        Height = 100
                    },
                    new RowDefinition
                    {
                        Height = 400
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Star
                    }
                },
                Children =
                {
                    _alignCodeLabel,
                    {
                        _carousel,
                        0,
                        1
                    },
                    {
                        _swipeLabel,
                        0,
                        2
                    },
                    {
                        _remainLabel,
                        0,
                        2
                    }
                }
            };
        }

        protected override async Task LoadPageAsync()
        {
            var typesApi = new IdentityTypesController();
            var types = await typesApi.IdentityTypesAsync(cancellationToken: GenerateCts());
            // The checks below read the identity types, so the flow only makes sense after a
            // successful response.
            if (!types.IsSuccessStatusCode)
                await Task.FromException(null);

            // Only the mobile entity type matters here. Without one, the page skips registration
            // and shows codes directly.
            var mobileIdentityType = types.IdentityTypes.FirstOrDefault(x => x.EntityType == Brasalia.Core.Api.Models.Serialize.IdentitiesType.EntityTypeEnum.Mobile);
            if (mobileIdentityType != null)
            {
                // Cached so LoadOfflinePage can tell that device registration applies.
                _preferences.Save(AppPrefs.MOBILE_IDENTITY_TYPE, mobileIdentityType);

                var identitiesApi = new IdentityController();
                var response = await identitiesApi.IdentitiesAsync(cancellationToken: GenerateCts());

                if (response.IsSuccessStatusCode)
                {
                    var deviceId = await Resolver.Resolve<IDeviceInfo>().GetUniqueId();
                    var message = Localization.GenerateQRCodePage.RegisterNewDeviceAlert;
                    // Fills the type's minimum days between changes into the confirmation text.
                    // The same message is used for both registering and replacing.
                    message.Text = string.Format(message.Text, mobileIdentityType.MinDaysBetweenChanges);
                    var identities = response.Identities
                        .Where(x => x.IdentitiesType?.EntityType == mobileIdentityType.EntityType).ToList();
                    // An identity whose value equals this device's unique id means the device is
                    // already registered. It is cached and the codes are shown.
                    var local = identities.FirstOrDefault(x => x.Value == deviceId);
                    if (local != null)
                    {
                        _preferences.Save(AppPrefs.DEVICE_IDENTITY, local);

                        await ShowQrCode();
                    }
                    else if (identities.Count < mobileIdentityType.MaxPerClient)
                    {
                        var result = await DialogService.PushConfirmationPopup(message);
                        if (result == Forms.Popups.PopupResult.Confirmed)
                            await RegisterDevice(mobileIdentityType.Id, deviceId);
                        else
                            await NavigationService.PopAsync(animated: false);
                    }
                    else if (identities.Count >= mobileIdentityType.MaxPerClient)
                    {
                        // An identity can be replaced once its last update is more than
                        // MinDaysBetweenChanges old. For example, with 7 days, an identity updated
                        // 10 days ago gives UpdatedAt + 7 = 3 days ago, which is earlier than now,
                        // so it is chosen.
                        var expiredIdentity = identities
                            .FirstOrDefault(x => x.UpdatedAt.AddDays(mobileIdentityType.MinDaysBetweenChanges) < DateTime.UtcNow);
                        if (expiredIdentity == null)
                        {
                            // At the limit with nothing old enough to replace, the user is told
                            // and the page closes.
                            await DialogService.PushConfirmationPopup(Localization.GenerateQRCodePage.DeviceNotRegisteredAlert);
                            await NavigationService.PopAsync(animated: false);
                        }
                        else
                        {
                            var result = await DialogService.PushConfirmationPopup(message);
                            if (result == Forms.Popups.PopupResult.Confirmed)
                                await UpdateIdentity(expiredIdentity.Id, deviceId);
                            else
                                await NavigationService.PopAsync(animated: false);
                        }
                    }
                }
            }
            else
                await ShowQrCode();
        }

        protected override async Task LoadOfflinePage()
        {
            // Offline, a cached mobile type means registration applies, so codes show only if a
            // device identity was cached too. With no cached type, codes show as they would
            // online.
            var mobileType = _preferences.Get<Brasalia.Core.Api.Models.Serialize.IdentitiesType.Model>(
                AppPrefs.MOBILE_IDENTITY_TYPE, null);
            if (mobileType != null)
            {
                if (_preferences.Get<Brasalia.Core.Api.Models.Serialize.Identity.Model>(AppPrefs.DEVICE_IDENTITY, null) != null)
                    await ShowQrCode();
            }
            else
                await ShowQrCode();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance. SubscribeTimer disposes any earlier timer, so repeated
            // appearances still leave one timer.
            SubscribeTimer();
        }

        public override void Destroy()
        {
            base.Destroy();

            // Stops the ticks before the page goes away, and the handlers added in SetupControls
            // are detached.
            _timer?.Dispose();

            var application = Resolver.Resolve<Forms.Application>();
            application.OnApplicationMinimized -= OnApplicationMinimized;
            application.OnApplicationMaximized -= OnApplicationMaximized;
        }

        private async Task ShowQrCode()
        {
            var linkedClients = _runtimeSettings.LinkedClients?.All;
            var currentUser = _runtimeSettings.LinkedClients?.Current;

            var secureKeyBase32 = Resolver.Resolve<IConfiguration>().AccessControlSecureKey;
            // The MD5 hash of the device id goes into the current user's code pattern.
            var deviceIdHash = CryptoHelper.GetHash<MD5>(await Resolver.Resolve<IDeviceInfo>().GetUniqueId());

            if (linkedClients != null)
            {
                // Despite its name this is a flag for more than one linked client. It sets the
                // arrows, the swipe hint and looping.
                var clientsCount = linkedClients.Count > 1;
                var clients = new List<ItemQrCodeViewModel>();

                foreach (var clientModel in linkedClients)
                {
                    var clientItem = new ItemQrCodeViewModel
                    {
                        Id = clientModel.Id,
                        Name = clientModel.Name,
                        IsNotSingle = clientsCount,
                        QrCodePattern = clientModel.Id == currentUser.Id ? $@"K{deviceIdHash.Substring(0, 16)}{{0}}" : $@"{clientModel.Id}-{{0}}"
                    };

                    // Every item gets a Totp from the same key and interval, and its first QR
                    // string right away.
                    clientItem.CreateTotp(secureKeyBase32, _otpInterval);
                    clientItem.GenerateQrString();

                    // Reassigned on each pass, so the countdown follows the last client's Totp.
                    _totpNet = clientItem.TotpNet;

                    clients.Add(clientItem);
                }

                Clients = clients;
                _swipeLabel.IsVisible = clientsCount;
                // Looping is enabled only when there is more than one item to swipe between.
                _carousel.Loop = Clients.Count > 1;
            }
        }

        private async Task RegisterDevice(long typeId, string deviceId)
        {
            var request = new Request
            {
                Identity = new Request.IdentityHash
                {
                    Value = deviceId,
                    IdentitiesTypeId = typeId
                }
            };
            var response = await new IdentityController().CreateAsync(request, GenerateCts());
            // On success the created identity is cached for offline loads before the codes are
            // shown. On failure an alert appears and the page closes.
            if (response.IsSuccessStatusCode)
            {
                _preferences.Save(AppPrefs.DEVICE_IDENTITY, response.Identity);
                await ShowQrCode();
            }
            else if (!response.IsSuccessStatusCode)
            {
                await DialogService.PushConfirmationPopup(Localization.GenerateQRCodePage.DeviceRegistrationFailedAlert);
                await NavigationService.PopAsync(animated: false);
            }
        }

        private async Task UpdateIdentity(long identityId, string deviceId)
        {
            // The current linked client's id becomes the owner of the replaced identity.
            var client = _runtimeSettings.LinkedClients.Current;
            var request = new Member.Base.Api.Models.Identities.Update.Request
            {
                Id = identityId,
                Identity = new Member.Base.Api.Models.Identities.Update.Request.IdentityHash
                {
                    Value = deviceId,
                    UserId = client.Id
                }
            };
            // Rewrites the old identity's value to this device's id instead of creating a new one,
            // which keeps the count at the maximum.
            var response = await new IdentityController().UpdateAsync(identityId, request, GenerateCts());
            if (response.IsSuccessStatusCode)
            {
                _preferences.Save(AppPrefs.DEVICE_IDENTITY, response.Identity);
                await ShowQrCode();
            }
            else if (!response.IsSuccessStatusCode)
            {
                await DialogService.PushConfirmationPopup(Localization.GenerateQRCodePage.DeviceRegistrationFailedAlert);
                await NavigationService.PopAsync(animated: false);
            }
        }

        private void SubscribeTimer()
        {
            _timer?.Dispose();
            // The callback only calls UpdateRemainTime. All UI work happens inside that method on
            // the main thread.
            _timer = new MasterTimer(t => { UpdateRemainTime(); }, 0, 1000);
        }

        private void UpdateRemainTime(bool forceUpdate = false)
        {
            // Timer callbacks are marshalled to the main thread because they change a label and
            // the bound QR strings.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Null before ShowQrCode has built any item. The label then stays unchanged and no
                // codes are regenerated.
                var remainingSeconds = _totpNet?.RemainingSeconds();
                if (remainingSeconds != null)
                    _remainLabel.Text =
                        string.Format(Localization.GenerateQRCodePage.QrCodeWillRefreshPattern,
                            remainingSeconds);
                // RemainingSeconds equals the interval at the start of a new time step, or rises
                // above the previous tick's value when a new step began between ticks, so codes are
                // regenerated at each step. For example, with a 30-second interval this happens
                // when the value reads 30 or jumps back up from 1.
                var stepChanged = remainingSeconds > _lastRemainingSeconds;
                _lastRemainingSeconds = remainingSeconds;
                // A null remaining value compares false on every branch, so only forceUpdate can
                // still trigger regeneration.
                if (remainingSeconds == _otpInterval || stepChanged || forceUpdate)
                {
                    // Each item rebuilds its QR string for the current step, and the bound QR
                    // image updates.
                    Clients.ForEach(x => { x.GenerateQrString(); });
                }
            });
        }

        private void OnApplicationMinimized()
        {
            _isMinimized = true;

            // No ticks run while the app is in the background.
            _timer?.Dispose();
        }

        private void OnApplicationMaximized()
        {
            _isMinimized = false;

            SubscribeTimer();
            // Forces regeneration because a step may have passed while no ticks ran.
            UpdateRemainTime(true);
        }


        #region ItemTemplate

        /// <summary>
        /// Builds each carousel item. The left and right arrows are visible only when there are
        /// several clients. The name label is bound to the item's Name, and the QR image to its
        /// QrCodeString.
        /// </summary>
        private View CreateItemTemplate()
        {
            var resourceDictionaryManager = Resolver.Resolve<IResourceDictionaryService>();
            var layout = new Grid();
            layout.SetStyleClass("ItemViewLayout");
            // The border colour comes from a global resource looked up once for each item built.
            layout.Effects.Add(new BorderEffect()
            {
                BorderWidth = 2,
                BorderRadius = 10,
                BorderColor = resourceDictionaryManager
                    .GetGlobalResource<Xamarin.Forms.Color>("ColorsBrasaliaUltraLightGray")
            });

            var leftArrow = new TintImage();
            leftArrow.SetStyleClass("LeftArrow");
            leftArrow.SetBinding(IsVisibleProperty, nameof(ItemQrCodeViewModel.IsNotSingle));

            var rightArrow = new TintImage();
            rightArrow.SetStyleClass("RightArrow");
            rightArrow.SetBinding(IsVisibleProperty, nameof(ItemQrCodeViewModel.IsNotSingle));

            var clientName = new Label();
            clientName.SetStyleClass("ClientName");
            clientName.SetBinding(Label.TextProperty, nameof(ItemQrCodeViewModel.Name));

            var qrCode = new SkQrCodeImage();
            qrCode.SetBinding(SkQrCodeImage.QrCodeContentProperty, nameof(ItemQrCodeViewModel.QrCodeString));

            layout.Children.Add(leftArrow);
            layout.Children.Add(rightArrow);
            layout.Children.Add(clientName);
            // The QR image goes in column 0, row 1, below the arrows and name in row 0.
            layout.Children.Add(qrCode,
                0,
                1);

            return new ContentView
            {
                Content = layout
            };
        }

        #endregion
    }
}
