/*
 * Builds a settings list of switches that set which linked accounts may book for whom, and saves
 * each change to the server. LoadPageAsync reads the signed-in user's profile and lays out one
 * header string per account, each followed by an Item switch per other account. TemplateSelector
 * renders header strings as headers and Item objects as switches. Each Item edits a permission
 * list it shares with the profile model and with the other switches under its header. Switches in
 * one group also share a debounce factory, so a burst of toggles sends one request carrying the
 * group's whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Platform.Exceptions;
using App.Platform.Forms.CollectionItems;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Services.Navigation;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.Serialize.Profile;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.Profile.Permissions;
using Member.Base.Api.Models.Serialize.NotificationSettingsSet;
using Member.Base.Headers;
using Xamarin.Forms;
using PlatformProfileController = App.Platform.Api.Controllers.Users.ProfileController;
using Index = Member.Base.Api.Models.Serialize.NotificationSettingsSet.Index;

namespace Member.Base.Pages.Settings
{

    [Provides(typeof(SettingsPermissionsPage))]
    public class SettingsPermissionsPage : AsyncBaseListViewPageWithIntent<EmptyIntent, CollectionSwitchItem>
    {
        protected override bool UseCollectionView => true;
        public static bool IsAvailable { get; set; } = true;
        protected LoadingStackLayout BottomLayout { get; set; }

        protected Index NotificationsSet { get; set; }

        protected override void SetupLayout()
        {
            base.SetupLayout();
            Title = Localization.SettingsPage.Permissions.ToUpper();
            // A selector rather than one template lets header strings and Item objects render in
            // the same collection.
            CollectionList.ItemTemplate = new TemplateSelector();
        }

        protected override async Task LoadPageAsync()
        {
            var result = (await new PlatformProfileController().ShowAsync())?.User;
            var source = new List<object>();
            // One debounce factory for every switch in the first group, all of which edit the
            // signed-in user's own lists.
            var targetDateTokenMaker = Item.BuildTokeSourceFactory();
            source.Add(string.Format(Localization.SettingsPermissionsPage.WhoCanBookForPattern, Localization.SettingsPermissionsPage.I));
            foreach (var linkedClient in result.LinkedClients)
            {
                // Inserting at the client's position plus one keeps the first group's switches
                // together right after its header, ahead of the groups appended below. With linked
                // clients A and B, the list ends as: header for I, A, B, header for A, Me, B,
                // header for B, Me, A.
                source.Insert(result.LinkedClients.IndexOf(linkedClient) + 1, new Item(linkedClient.Name, result.Id, linkedClient.Id, result.HashedPermissions.BookFor, result.HashedPermissions.EmailRedirectionFor, targetDateTokenMaker));
                // Each linked client's group gets its own factory, so toggles in different groups
                // don't cancel each other's pending saves.
                var targetInforTokenSource = Item.BuildTokeSourceFactory();
                source.Add(string.Format(Localization.SettingsPermissionsPage.WhoCanBookForPattern, linkedClient.Name));
                // The ids are swapped here: the linked client grants the permission and the
                // signed-in user receives it.
                source.Add(new Item(Localization.SettingsPermissionsPage.Me, linkedClient.Id, result.Id, linkedClient.HashedPermissions.BookFor, linkedClient.HashedPermissions.EmailRedirectionFor, targetInforTokenSource));
                // Except leaves out the group's own client, so no one is offered a switch for
                // themselves.
                foreach (var others in result.LinkedClients.Except(Enumerable.Repeat(linkedClient, 1)))
                    source.Add(new Item(others.Name, linkedClient.Id, others.Id, linkedClient.HashedPermissions.BookFor, linkedClient.HashedPermissions.EmailRedirectionFor, targetInforTokenSource));
            }

            ItemsSource = source;
        }

        sealed class TemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Switch cells bind their label to Title and their state to IsEnabled by property
            /// name.
            /// </summary>
            readonly DataTemplate _itemTemplate = new DataTemplate(() => new CollectionSwitchItem(nameof(Item.Title), nameof(Item.IsEnabled), null, null));
            readonly DataTemplate _separatorTemplate = new DataTemplate(() => new CollectionTextHeader());

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                // Anything that isn't an Item, which here means the header strings, gets the
                // header template.
                return item is Item ? _itemTemplate : _separatorTemplate;
            }
        }

        public class Item
        {
            private bool _isEnabled;
            private readonly long _userId;
            private readonly long _clientId;
            protected readonly List<long> _bookFor;
            protected readonly List<long> _emailRedirectionFor;
            private readonly Func<CancellationTokenSource> _refreshTokeSource;

            /// <summary>
            /// The list this switch toggles; subclasses can override it to toggle another list,
            /// while the request still sends both lists.
            /// </summary>
            protected virtual List<long> ControlList => _bookFor;

            public Item(string title, long userId, long clientId, List<long> bookFor, List<long> emailRedirectionFor,
                Func<CancellationTokenSource> refreshTokeSource)
            {
                Title = title;
                _userId = userId;
                _clientId = clientId;
                _bookFor = bookFor;
                _emailRedirectionFor = emailRedirectionFor;
                _refreshTokeSource = refreshTokeSource;
                // The starting state is whether the granting user's list already holds this client
                // id.
                _isEnabled = ControlList.Contains(clientId);
            }

            public string Title { get; }

            public bool IsEnabled
            {
                get => _isEnabled;
                set
                {
                    // Setting the same value returns early, without touching the list or
                    // scheduling a save.
                    if (_isEnabled == value)
                        return;
                    _isEnabled = value;
                    // Removing first and adding back only when enabled leaves one entry for the id
                    // after switching on, and none after switching off if it was listed once.
                    ControlList.Remove(_clientId);
                    if (value) ControlList.Add(_clientId);
                    // Calling the factory cancels the group's previous pending save.
                    var tokenSource = _refreshTokeSource();
                    var token = tokenSource.Token;
                    Task.Run(async () =>
                    {
                        // If another switch in the group changes within 1500 ms, this token is
                        // cancelled and only the later save runs. Because the lists are shared,
                        // that later save carries both changes.
                        await Task.Delay(1500);
                        if (token.IsCancellationRequested) return;
                        await MakeUpdateRequest().ConfigureAwait(false);
                    });
                }
            }

            public static Func<CancellationTokenSource> BuildTokeSourceFactory()
            {
                // Captured by the returned lambda, so each factory holds only its latest source.
                CancellationTokenSource tokenSource = null;
                return () =>
                {
                    tokenSource?.Cancel();
                    return tokenSource = new CancellationTokenSource();
                };
            }

            private async Task MakeUpdateRequest()
            {
                try
                {
                    // Sends both full lists for _userId rather than the single change, so the
                    // server gets the lists as they stand at send time.
                    var response = await new ProfileController().PermissionsAsync(new Request
                    {
                        User = new Request.UserHash
                        {
                            Id = _userId,
                            HashedPermissions = new Request.UserHash.HashedPermissionsHash
                            {
                                Client = new Request.UserHash.HashedPermissionsHash.ClientHash
                                {
                                    EmailRedirectionFor = _emailRedirectionFor,
                                    BookFor = _bookFor
                                }
                            }
                        }
                    });
                    // A refused update is told to the member, and the session is refreshed only
                    // after the permissions call succeeds, so it picks up the new permissions.
                    if (!response.IsSuccessStatusCode)
                    {
                        var localization = Resolver.Resolve<Localization>().SettingsEditBillingAddressPage;
                        // After a refusal the switch and the list keep their new state, because
                        // nothing here reverts them.
                        await Resolver.Resolve<IDialogService>().PushConfirmationPopup(localization.Error, localization.UnknownError, localization.Ok);
                        return;
                    }
                    await Resolver.Resolve<IUserConfigService>().ProceedBackgroundLogin(false);
                }
                catch (LogoutException e)
                {
                    // A LogoutException is only logged, and the switch keeps its new state.
                    Resolver.Resolve<ILoggingServiceProvider>().Error(e);
                }
            }
        }
    }
}
