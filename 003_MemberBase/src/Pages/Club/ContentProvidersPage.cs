/*
 * Lists content-provider clubs fetched from ContentProviderClubsController, with a search bar as
 * the list header. The intent's ShowFor value decides two things: the title and placeholder set
 * when the page loads, and whether a tapped item opens the announcement or the workout category
 * page. The fetched list is kept in ContentProviders, and OnPageLoaded binds it through
 * DoLocalFiltering, which a subclass can override.
 */
using App.Platform.Ioc;
using System.Threading.Tasks;
using Brasalia.Core.Api.Models.Serialize.Club;
using System.Collections.Generic;
using Member.Base.Pages.Announcement;
using Member.Base.Pages.Workouts;
using Member.Base.Api.Controllers.Clubs;
using App.Platform.Forms.Pages.Documents;
using Brasalia.Core.Api.Models.Serialize.Location;
using App.Platform.Services.SettingsService;
using Member.Base.Pages.Schedule;
using Member.Base.Cells;
using Xamarin.Forms;
using App.Platform.Forms.Pages;
using Member.Base.Api.Models.Serialize.Directory;
using Xamarin.Essentials;
using Member.Base.Api.Models.Serialize.DirectoryOpeningHours;
using Xamarin.Forms.Xaml;
using App.Platform.Services.LauncherService;
using App.Platform.Forms.Helpers;

namespace Member.Base.Pages.Club
{
	public class ContentProvidersPageIntent
	{
		public enum ShowForEnum
		{
			None,
			Workouts,
			Announcements
		}

		public ShowForEnum ShowFor { get; set; }
	}

	[Provides(typeof(ContentProvidersPage))]
	public class ContentProvidersPage : AsyncBaseListViewPageWithIntent<ContentProvidersPageIntent, EmptyCell>
	{
		protected List<Lookup> ContentProviders { get; set; }

		protected override void OnPageLoading()
		{
			base.OnPageLoading();

			// ShowFor None matches neither branch, so the base title and placeholder stay.
			if(Intent.ShowFor == ContentProvidersPageIntent.ShowForEnum.Announcements)
			{
				Title = Localization.AnnouncementCategoriesPage.Title;
				SearchBar.Placeholder = Localization.AnnouncementCategoriesPage.SearchPlaceholder;
			}

			if (Intent.ShowFor == ContentProvidersPageIntent.ShowForEnum.Workouts)
			{
				Title = Localization.WorkoutCategoriesPage.Title;
				SearchBar.Placeholder = Localization.WorkoutCategoriesPage.SearchPlaceholder;
			}
		}

		protected override async Task OnItemTapped(object item)
		{
			// Items are cast to Lookup, the type LoadPageAsync stores; with ShowFor None a tap
			// navigates nowhere.
			if(Intent.ShowFor == ContentProvidersPageIntent.ShowForEnum.Announcements)
			{
				await NavigationService.NavigateToAsync<Lookup, AnnouncementCategoriesPage>((Lookup)item);
			}

			if (Intent.ShowFor == ContentProvidersPageIntent.ShowForEnum.Workouts)
			{
				await NavigationService.NavigateToAsync<Lookup, WorkoutCategoriesPage>((Lookup)item);
			}
		}

		protected override void SetupListViewHeader()
		{
			ListView.Header = SearchBar;
		}

		protected override async Task LoadPageAsync()
		{
			var response = await new ContentProviderClubsController().LookupAsync();

			// On a failed response ContentProviders keeps its previous value, null on first load,
			// and the list binds that.
			if (response.IsSuccessStatusCode)
			{
				ContentProviders = response.Data;
			}
		}

		protected override void OnPageLoaded()
		{
			base.OnPageLoaded();

			ItemsSource = DoLocalFiltering();
		}

		/// <summary>
		/// Returns the full list unfiltered; overriding this is how a subclass narrows what gets
		/// bound to the list.
		/// </summary>
		protected virtual List<Lookup> DoLocalFiltering()
		{
			return ContentProviders;
		}
	}
}
