/*
 * Shows the user's notification preferences, linked-client email redirection switches and a
 * default location picker in one list, and sends each change back to the server. LoadPageAsync
 * fetches the personal notification settings and the profile, keeps only settings whose key starts
 * with "global_notifications", and builds a mixed item list; TemplateSelector maps each item's
 * type to a switch or option cell. Toggling a visible setting raises PropertyChanged, and
 * OnSettingPropertyChanged refuses to turn the last one off, waits two seconds for further
 * toggles, then posts the whole set. Handlers are attached after loading and on appearing, and
 * detached on disappearing. On iOS a bottom button requests a calendar subscription link and opens
 * it.
 */
using App.Platform;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Pages;
using App.Platform.Api.Controllers.Users;
using Member.Base.Api.Controllers.Settings;
using Member.Base.Api.Models.NotificationSettingsSet.Personal;
using Member.Base.Api.Models.NotificationSettingsSet.Update;
using Xamarin.Forms;
using System.Collections.Generic;
using System;
using System.Linq;
using Member.Base.ViewModels.Cells;
using System.ComponentModel;
using App.Platform.Forms.CollectionItems;
using System.Threading;
using System.Threading.Tasks;
using App.Platform.Ioc;
using App.Platform.Api.Controllers.Stats;
using App.Platform.Services.LauncherService;
using App.Platform.Services.PreferenceService;
using App.Platform.Services.PushNotificationService;
using App.Platform.Services.SettingsService;
using Xamarin.Essentials;
using App.Platform.Services.AppLinkService;
using Brasalia.Core.Api.Models.Profile.Show;
using Brasalia.Core.Api.Models.Profile.Update;
using Brasalia.Core.Api.Models.Serialize.Location;

namespace Member.Base.Pages.Settings
{
    [Provides(typeof(SettingsPreferencesPage))]
    public class SettingsPreferencesPage : AsyncBaseListViewPageWithIntent<EmptyIntent, App.Platform.Forms.CollectionViewCell>
    {
        protected override bool UseCollectionView => true;
        public static bool IsAvailable { get; set; } = true;

        /// <summary>
        /// Holds the calendar button; its IsLoading flag is raised while the subscription request
        /// and launch run.
        /// </summary>
        protected LoadingStackLayout BottomLayout { get; set; }

        /// <summary>
        /// The set from the last successful load, null before that, which makes subscribing and
        /// unsubscribing do nothing; its full list, not just the visible part, is sent back on
        /// every save.
        /// </summary>
        protected Member.Base.Api.Models.Serialize.NotificationSettingsSet.Index NotificationsSet { get; set; }

        /// <summary>
        /// Kept so the location handler can update the name shown in the picker cell.
        /// </summary>
        private SelectOptionCellViewModel _defaultLocationViewModel;
        /// <summary>
        /// Cached from the runtime settings so a chosen location id can be mapped back to its name
        /// code.
        /// </summary>
        private List<Brasalia.Core.Api.Models.Serialize.Location.Index> _locations;
        /// <summary>
        /// The visible setting whose key contains "global_notifications_by_pushes_enabled"; the
        /// change handler compares against it by reference to detect the push switch.
        /// </summary>
        private Member.Base.Api.Models.Serialize.NotificationSetting.Index _pushNotificationSet;

        public class TemplateSelector : DataTemplateSelector
        {
            public DataTemplate OptionCellTemplate { get; }
            /// <summary>
            /// The switch cell binds to properties named Name, IsEnabled, IsAvailable and
            /// DisabledText, so both notification settings and Item must expose them; Item supplies
            /// Name by forwarding Title.
            /// </summary>
            public DataTemplate SwitchCellTemplate { get; } = new DataTemplate(() => new CollectionSwitchItem("Name", "IsEnabled", "IsAvailable", "DisabledText"));

            public TemplateSelector()
            {
                // Each option shows its Name and uses its Id as the value; the bindings below
                // connect the cell to SelectOptionCellViewModel's title, options, selection and
                // shown value.
                this.OptionCellTemplate = new DataTemplate(() => new CollectionSelectOptionItem { TitlePropertyName = "Name", ValuePropertyName = "Id" });
                this.OptionCellTemplate.SetBinding(CollectionSelectOptionItem.PageTitleProperty, nameof(SelectOptionCellViewModel.Title));
                this.OptionCellTemplate.SetBinding(CollectionSelectOptionItem.OptionListProperty, nameof(SelectOptionCellViewModel.OptionItems));
                this.OptionCellTemplate.SetBinding(CollectionSelectOptionItem.SelectedOptionProperty, nameof(SelectOptionCellViewModel.SelectedItem));
                this.OptionCellTemplate.SetBinding(CollectionSelectOptionItem.LabelProperty, nameof(SelectOptionCellViewModel.Title));
                this.OptionCellTemplate.SetBinding(CollectionSelectOptionItem.ValueProperty, nameof(SelectOptionCellViewModel.Value));
            }

            /// <summary>
            /// Notification settings and linked-client Items both get the switch cell, the location
            /// view model gets the option cell, and any other type gets no template.
            /// </summary>
            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                switch (item)
                {
                    case Api.Models.Serialize.NotificationSetting.Index _:
                    case Item _:
                        return SwitchCellTemplate;
                    case SelectOptionCellViewModel _:
                        return OptionCellTemplate;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Reuses the permissions page item but points ControlList at the email redirection list,
        /// so each switch controls redirection for one linked client.
        /// </summary>
        private class Item : SettingsPermissionsPage.Item
        {
            public Item(string title, long userId, long clientId, List<long> bookFor, List<long> emailRedirectionFor, Func<CancellationTokenSource> refreshTokeSource) : base(title, userId, clientId, bookFor, emailRedirectionFor, refreshTokeSource)
            {}
            protected override List<long> ControlList => _emailRedirectionFor;

            public string Name => Title;
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            Title = Localization.SettingsPage.Preferences.ToUpper();

            // Rows are not selectable; each cell's own switch or picker takes the input.
            CollectionList.SelectionMode = SelectionMode.None;
            CollectionList.ItemTemplate = new TemplateSelector();

            // The bottom stack sits beneath the list and is visible only on iOS.
            ContentStackLayout.Children.Add(
                BottomLayout = new LoadingStackLayout()
                {
                    IsVisible = Device.RuntimePlatform == Device.iOS,
                    StyleClass = new[] { "BottomButtonStack" },
                    Children =
                    {
                        new Button
                        {
                            StyleClass = new[] { "BottomButtonStackButton" },
                            Text = Localization.SettingsPreferencesPage.SubscribeCalendar.ToUpper(),
                            Command = new Command(OnCalendarClicked)
                        }
                    }
                });
        }

        /// <summary>
        /// The two requests run one after the other; if either fails, OnPageFailed is called and
        /// NotificationsSet and ItemsSource keep their earlier values.
        /// </summary>
        protected override async Task LoadPageAsync()
        {
            Member.Base.Api.Models.NotificationSettingsSet.Personal.Response notificationsResp;
            Brasalia.Core.Api.Models.Profile.Show.Response profileResp;
            List<object> data;
            {
                notificationsResp = await new NotificationSettingsSetsController().PersonalAsync();
                profileResp = await new ProfileController().ShowAsync();
            }

            if (!notificationsResp.IsSuccessStatusCode || !profileResp.IsSuccessStatusCode)
            {
                OnPageFailed();
                return;
            }

            NotificationsSet = notificationsResp.NotificationSettingsSet;

            var visibleSettings = FilterVisibleSettings(NotificationsSet.NotificationSettings);
            
            // Null when no push key is visible, in which case the push branch in the change
            // handler never matches.
            _pushNotificationSet = visibleSettings.FirstOrDefault(x => x.Key.Contains("global_notifications_by_pushes_enabled"));

            // A null flag counts as false. When the lead client has global notifications on, the
            // "global_notifications_enabled" switch is disabled and its text becomes RedirectedTo
            // followed by the lead client's name.
            if (NotificationsSet.GlobalNotificationsEnabledByLeadClient.GetValueOrDefault())
            {
                var notRemindSetRedirected = visibleSettings.FirstOrDefault(x => x.Key == "global_notifications_enabled");
                if (notRemindSetRedirected != null)
                {
                    notRemindSetRedirected.IsAvailable = false;
                    notRemindSetRedirected.DisabledText = Localization.SettingsPreferencesPage.RedirectedTo + NotificationsSet.LeadClientName;
                }
            }

            // List order is the visible settings, then one Item per linked client, then the
            // location picker last.
            data = new List<object>(visibleSettings);

            {
                // One token source factory is shared by every linked-client Item built below.
                var refreshTokeSource = Item.BuildTokeSourceFactory();
                var profile = profileResp.User;
                // A null LinkedClients adds nothing; each title is the trimmed client name
                // followed by the localized suffix.
                data.AddRange(profile.LinkedClients?.Select(c =>
                                  new Item(c.Name?.Trim() + Localization.SettingsPreferencesPage.LinkedClientEmails, profile.Id, c.Id, profile.HashedPermissions.BookFor, profile.HashedPermissions.EmailRedirectionFor, refreshTokeSource))
                              ?? Enumerable.Empty<Item>());
            }

            _locations = Resolver.Resolve<IRuntimeSettingsService>().Locations.All;
            // Falls back to the home location when the default id is not in the list; if neither
            // matches, the picker starts with no selection and a null shown value.
            Brasalia.Core.Api.Models.Serialize.Location.Index defaultLocation = _locations.FirstOrDefault(x => x.Id == profileResp.User.DefaultLocationId) ?? _locations.FirstOrDefault(x => x.Id == profileResp.User.HomeLocationId);
            var locationList = new List<object>();
            locationList.AddRange(_locations);
            _defaultLocationViewModel = new SelectOptionCellViewModel(defaultLocation?.Id, SelectedDefaultLocationHandler)
            {
                OptionItems = locationList,
                Title = Localization.SettingsPreferencesPage.DefaultLocation,
                Value = defaultLocation?.NameCode
            };
            data.Add(_defaultLocationViewModel);

            // Assigned before subscribing so the handlers attach to the same setting objects the
            // list displays.
            ItemsSource = data;
            
            // OnAppearing may have run while NotificationsSet was still null and attached nothing;
            // this call attaches handlers to the freshly loaded settings.
            SubscribeSettingPropertyChanged();
        }

        /// <summary>
        /// Receives the chosen option's id; values that are not a long are ignored. The shown name
        /// changes before the request, while the session profile and current location change only
        /// after a successful update.
        /// </summary>
        private async void SelectedDefaultLocationHandler(object obj)
        {
            if (obj is long locationId)
            {
                _defaultLocationViewModel.Value = _locations?.FirstOrDefault(x => x.Id == locationId)?.NameCode;
                var request = new Brasalia.Core.Api.Models.Profile.Update.Request
                {
                    User = new Brasalia.Core.Api.Models.Serialize.Profile.Form
                    {
                        DefaultLocationId = locationId
                    }
                };
                var controller = new ProfileController();
                var response = await controller.UpdateAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUserProfile.DefaultLocationId = locationId;
                    Resolver.Resolve<IRuntimeSettingsService>().UpdateCurrentLocation();
                }
            }
        }

        /// <summary>
        /// ONLY FOR UI PRESENTATION FILTERING
        /// </summary>
        protected virtual List<Member.Base.Api.Models.Serialize.NotificationSetting.Index> FilterVisibleSettings(List<Member.Base.Api.Models.Serialize.NotificationSetting.Index> list)
        {
            // Case-insensitive prefix match under the current culture; a new list is returned each
            // call but holds the same setting objects, so subscribe and unsubscribe reach the same
            // instances.
            return list.Where(x => x.Key.StartsWith("global_notifications", StringComparison.CurrentCultureIgnoreCase)).ToList();
        }

        /// <summary>
        /// The finally block clears the loading state on the error alert, the early return and any
        /// exception.
        /// </summary>
        private async void OnCalendarClicked()
        {
            try
            {
                BottomLayout.IsLoading = true;
                var calendarController = new Member.Base.Api.Controllers.Users.ProfileController();
                var calendarResponse = await calendarController.SubscribeCalendarAsync(new Member.Base.Api.Models.Profile.SubscribeCalendar.Request { Force = true });
                if (!calendarResponse.IsSuccessStatusCode)
                {
                    await this.DisplayAlert(Localization.CommitmentPage.UnknownError, null, Localization.SettingsEditBillingAddressPage.Ok);
                    return;
                }

                await Resolver.Resolve<ILauncherService>().TryOpenAsync(calendarResponse.SubscribableCalendarLink);
                // Keeps the bottom stack in its loading state for five more seconds after the
                // launcher call returns.
                await Task.Delay(5000);
            }
            finally
            {
                BottomLayout.IsLoading = false;
            }
        }

        /// <summary>
        /// Together with OnDisappearing, handlers are attached only while the page is shown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            SubscribeSettingPropertyChanged();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            UnsubscribeSettingPropertyChanged();
        }

        private void SubscribeSettingPropertyChanged()
        {
            if (NotificationsSet == null) return;
            // Detaching first means repeated calls, after loading and on each appearing, never
            // attach a handler twice.
            UnsubscribeSettingPropertyChanged();

            foreach (var setting in FilterVisibleSettings(NotificationsSet.NotificationSettings))
            {
                setting.PropertyChanged += OnSettingPropertyChanged;
            }
        }

        /// <summary>
        /// The pending save's token; each new IsEnabled change cancels the previous one so only the
        /// last toggle in a burst saves.
        /// </summary>
        private CancellationTokenSource _settingChangedTokenSource;
        private void UnsubscribeSettingPropertyChanged()
        {
            if (NotificationsSet == null) return;
            foreach (var setting in FilterVisibleSettings(NotificationsSet.NotificationSettings))
            {
                setting.PropertyChanged -= OnSettingPropertyChanged;
            }
        }

        /// <summary>
        /// Only IsEnabled changes are acted on; exceptions from the alert, the push lookup or the
        /// request are swallowed by the empty catch.
        /// </summary>
        protected virtual async void OnSettingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case nameof(Api.Models.Serialize.NotificationSetting.Index.IsEnabled):
                    {
                        var setting = (Api.Models.Serialize.NotificationSetting.Index) sender;
                        // Runs after the change is applied. Example: with two visible settings,
                        // one already off, turning off the other leaves all off, so it is switched
                        // back on and the alert shown.
                        if (NotificationsSet.NotificationSettings
                            .Where(x => x.Key.StartsWith("global_notifications", StringComparison.CurrentCultureIgnoreCase)).All(x => !x.IsEnabled))
                        {
                            // Detaching around the revert keeps the revert from re-entering this
                            // handler and scheduling a save.
                            setting.PropertyChanged -= OnSettingPropertyChanged;
                            setting.IsEnabled = true;
                            setting.PropertyChanged += OnSettingPropertyChanged;
                            await DisplayAlert(null, Resolver.Resolve<Localization>().Notifications.OneMustBeOn.ToUpperPopUpIfConfigured(),
                                Resolver.Resolve<Localization>().OccurrencePage.Ok);
                            return;
                        }

                        // Example: toggling A then B within two seconds cancels A's wait; only B's
                        // call saves, and since the request carries every setting, A's change is
                        // still sent.
                        _settingChangedTokenSource?.Cancel();
                        _settingChangedTokenSource = new CancellationTokenSource();
                        var cancellationToken = _settingChangedTokenSource.Token;

                        await Task.Delay(2000);
                        if (cancellationToken.IsCancellationRequested) return;
                        // Only when the push switch has just been turned off. The newest
                        // notification dated after the saved one is chosen: with a saved date D
                        // and notifications at D+1h and D+2h, the D+2h one is picked. With no
                        // saved notification the date comparison is false for all, so currentPush
                        // stays null.
                        if (setting == _pushNotificationSet && !setting.IsEnabled)
                        {
                            var savedNotification = Resolver.Resolve<IPreferencesService>().Get<AppLinkData>(AppPrefs.LAST_PUSH_NOTIFICATION);
                            var notifications = await Resolver.Resolve<IPushNotificationService>().Notifications();
                            var currentPush = notifications.OrderByDescending(x => x.Date).FirstOrDefault(x => x.Date > savedNotification?.Date);
                            if (currentPush is null)
                            {
                                currentPush = savedNotification;
                            }

                            
                            if (currentPush != null)
                            {
                                Resolver.Resolve<IPreferencesService>().Save(AppPrefs.LAST_PUSH_NOTIFICATION, currentPush);
                                // The disable event is tracked only when the chosen push is less
                                // than one day old relative to UTC now.
                                if (currentPush.Date > DateTime.UtcNow.AddDays(-1))
                                {
                                    StatsController.TrackPushNotificationEvent(Brasalia.Core.Api.Models.Stats.Create.Request.TickHash.OperationNameEnum.Disable, savedNotification.CommunicationId);
                                }
                            }
                        }

                        // Rebuilds the whole set, copying each setting's id, key, recipient flags
                        // and set id, including settings that are not shown.
                        var controller = new NotificationSettingsSetsController();
                        var request = new Api.Models.NotificationSettingsSet.Update.Request
                        {
                            NotificationSettingsSet = new Api.Models.Serialize.NotificationSettingsSet.Form
                            {
                                Id = NotificationsSet.Id,
                                ClubId = NotificationsSet.ClubId,
                                UserId = NotificationsSet.UserId,
                                NotificationSettingsAttributes = NotificationsSet.NotificationSettings?.Select(s =>
                                    new Api.Models.Serialize.NotificationSetting.Form
                                    {
                                        Id = s.Id,
                                        Key = s.Key,
                                        ToClient = s.ToClient,
                                        ToSystem = s.ToSystem,
                                        ToTrainer = s.ToTrainer,
                                        ToManager = s.ToManager,
                                        ToPtManager = s.ToPtManager,
                                        ToAccountant = s.ToAccountant,
                                        ToContentUser = s.ToContentUser,
                                        ToSelfEmployed = s.ToSelfEmployed,
                                        ToSjdAccountant = s.ToSjdAccountant,
                                        ToAdministrator = s.ToAdministrator,
                                        ToContentProvider = s.ToContentProvider,
                                        ToFrontHouseManager = s.ToFrontHouseManager,
                                        ToIndependentTrainer = s.ToIndependentTrainer,
                                        NotificationSettingsSetId = s.NotificationSettingsSetId
                                    })?.ToList()
                            }
                        };
                        // A null set id is sent as 0.
                        var response = await controller.UpdateAsync(NotificationsSet.Id.GetValueOrDefault(), request);
                    }
                        break;
                }
            }
            catch
            {
            }
        }
    }
}
