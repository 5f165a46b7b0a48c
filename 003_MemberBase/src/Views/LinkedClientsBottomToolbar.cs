/*
 * A bottom bar that shows the current linked client's name. When more than one linked client
 * exists, it also shows a right button that opens a submenu of all linked clients. Picking one
 * stores it as the current client in runtime settings, refreshes the title and raises
 * OnBookingClientChanged.
 */
using System;
using System.Linq;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.Serialize.Client;

// ReSharper disable once RedundantUsingDirective
using Xamarin.Forms;
using Index = Brasalia.Core.Api.Models.Serialize.Client.Index;

namespace Member.Base.Views
{
    public class LinkedClientsBottomToolbar : BottomToolbar
    {
        public Action<Index> OnBookingClientChanged;

        /// <summary>
        /// Names pass through unchanged unless the constructor is given a formatter.
        /// </summary>
        protected Func<string, string> processUserName = name => name;

        public LinkedClientsBottomToolbar(Command menuCommand = null, Func<string, string> processUserName = null) : base(menuCommand, null)
        {
            if (processUserName != null)
            {
                this.processUserName = processUserName;
            }

            UpdateTitleLabelText();
            
            // Replaces the null command passed to the base constructor.
            RightButton.Command = new Command(ShowLinkedClientsPopup);

            // A null client list compares as false, so the button stays hidden; a single client
            // also hides it.
            RightButton.IsVisible =
                Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.All?.Count > 1;
            RightButton.StyleId = "Booking Clients Button";
        }

        protected async void ShowLinkedClientsPopup()
        {
            var users = Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.All?.Select(client => new Submenu.SubmenuItem
            {
                Title = processUserName(client.Name),
                Command = new Command(() => BookingClientChanged(client))
            }).ToList();

            await new Submenu
            {
                Title = Resolver.Resolve<Localization>().SchedulePage.LinkedClientsSubmenu.Title,
                Entries = users
            }.ShowAsync();
        }

        protected void BookingClientChanged(Index client)
        {
            Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current = client;
            UpdateTitleLabelText();
            OnBookingClientChanged?.Invoke(client);
        }

        public void UpdateTitleLabelText()
        {
            // With no current client the formatter receives null, and the default one puts null in
            // the label.
            TitleLabel.Text = processUserName(Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current?.Name);
        }
    }
}
