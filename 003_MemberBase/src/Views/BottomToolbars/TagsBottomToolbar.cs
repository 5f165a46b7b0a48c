/*
 * Lets the user pick the current tag from a submenu. The title label mirrors the current tag's
 * name from the runtime settings. Choosing an entry stores that tag, refreshes the title and
 * raises OnTagChanged.
 */
using System.Linq;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.Serialize.Client;
using static Brasalia.Core.Api.Tags;
using Member.Base.Api.Models.Serialize.Service;
using Member.Base.Pages.Schedule;
using Member.Base.Pages.ServicePackage;
using Member.Base.Views;
using Xamarin.Forms;

namespace Member.Base.Views.BottomToolbars
{
    public class TagsBottomToolbar : BottomToolbar
    {
        public System.Action OnTagChanged;

        public TagsBottomToolbar()
            :base(null, null)
        {
            LeftButton.Command = new Command(ShowBottomMenu);
            LeftButton.IsVisible = true;
            TitleLabel.Text = Resolver.Resolve<IRuntimeSettingsService>().Tags?.Current?.Name;
        }

        protected async void ShowBottomMenu()
        {
            var tags = Resolver.Resolve<IRuntimeSettingsService>().Tags;
            // Without a tag list, no menu opens at all.
            if (tags?.All == null)
                return;
            // Entries are matched to the current tag by name, not by reference, to pick the
            // selected style, so tags sharing a name all get that style.
            var submenuItems = tags.All.Select(tag => new Submenu.SubmenuItem
            {
                Title = tag.Name,
                StyleClass = tag.Name == tags.Current?.Name ? "SubmenuItemButtonSelected" : "SubmenuItemButton",
                Command = new Command(() => TagChanged(tag))
            }).ToList();

            await new Submenu { Entries = submenuItems }.ShowAsync();
        }

        protected void TagChanged(CombinedTag tag)
        {
            Resolver.Resolve<IRuntimeSettingsService>().Tags.Current = tag;
            TitleLabel.Text = Resolver.Resolve<IRuntimeSettingsService>().Tags.Current.Name;

            OnTagChanged?.Invoke();
        }
    }
}
