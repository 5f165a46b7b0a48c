/*
 * Shows a single announcement category as a logo with its title, a row of tag buttons and an
 * optional registered footer. SetupControls must run before OnIntentSet because it creates
 * LogoImage and the layouts that the later steps fill. LoadPageAsync fetches the category's tags,
 * merges tags that share a name and stores the groups in the shared runtime settings. OnPageLoaded
 * reads those groups back and makes one button each; a tap records the chosen group as current and
 * opens AnnouncementsPage for the category.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Brasalia.Core.Api.Models.Serialize.AnnouncementCategory;
using Brasalia.Core.Api.Models.Serialize.Tag;
using static Brasalia.Core.Api.Tags;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.Tags;
using Member.Base.Cells.CollectionCells;
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Views;
using Xamarin.Essentials;
using App.Platform;
using Member.Base.Api.Models.Announcements;

namespace Member.Base.Pages.Announcement
{
    [Provides(typeof(AnnouncementCategoryPage))]
	public class AnnouncementCategoryPage : AsyncContentPageWithIntent<Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index>
	{
		public StackLayout TagsLayout { get; set; }
		public RelativeLayout LogoLayout { get; set; }
		public Image LogoImage { get; set; }
		public EscapeTitleLabel TitleLabel { get; set; }
		public Image CornerImage { get; set; }
		public View Footer { get; set; }
		/// <summary>
		/// Static, so setting it switches the tag endpoint for every instance of this page.
		/// </summary>
		public static bool UseMobileTags { get; set; }

		protected List<Brasalia.Core.Api.Models.Serialize.Tag.Index> Tags { get; set; }

		protected override void OnIntentSet()
		{
			Title = Localization.AnnouncementCategoryPage.Title;
			LogoImage.SourceFromCache(Intent?.LogoUrl);
		}

		protected override async Task LoadPageAsync()
		{
			Member.Base.Api.Models.Tags.Index.Request tagsRequest = new Member.Base.Api.Models.Tags.Index.Request
			{
				UnifiedFilters = new Member.Base.Api.Models.Tags.Index.Request.UnifiedFiltersHash
				{
					AnnouncementCategoryId = Intent.Id
				},
				UnifiedSorting = new Member.Base.Api.Models.Tags.Index.Request.UnifiedSortingHash
				{
					Name = true
				}
			};

			var response = await FetchTags(tagsRequest);
			if (response.IsSuccessStatusCode)
			{
				Tags = response.Tags;
				// Each tag's category list is replaced with a one-item list holding this page's
				// category.
				Tags.ForEach(x =>
				{
					x.AnnouncementCategories = new List<Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index>
					{
						Intent
					};
				});
			}

			List<CombinedTag> combinedTags = new List<CombinedTag>();

			// If the request fails, Tags keeps its earlier value; on a first load it is null and
			// the list stays empty.
			foreach (var tag in Tags ?? new List<Brasalia.Core.Api.Models.Serialize.Tag.Index>())
			{
				// Groups tags by exact Name; for tags Sport(1), Sport(2) and Music(3) it yields
				// Sport with two entries in All and Music with one, taking name and image from the
				// first of each.
				var combinedTag = combinedTags.Find(x => x.Name == tag.Name);
				if (combinedTag == null)
				{
					combinedTag = new CombinedTag
					{
						Name = tag.Name,
						TagImageUrl = tag.TagImageUrl,
						All = new List<Brasalia.Core.Api.Models.Serialize.Tag.Index>()
					};
					combinedTags.Add(combinedTag);
				}
				combinedTag.All.Add(tag);
			}

			// Stored in the shared runtime settings, which OnPageLoaded reads back instead of
			// using a local field.
			Resolver.Resolve<IRuntimeSettingsService>().Tags.SetTags(combinedTags);
		}

		protected virtual async Task<Member.Base.Api.Models.Tags.Index.Response> FetchTags(Member.Base.Api.Models.Tags.Index.Request request)
		{
			if (UseMobileTags)
			{
				return await new TagsController().IndexMobileAsync(request);
			}

			return await new TagsController().IndexAsync(request);
		}

		protected override void OnPageLoaded()
		{
			base.OnPageLoaded();

			// Clearing first keeps a reload from adding a second set of buttons.
			TagsLayout.Children.Clear();

			foreach (var combinedTag in Resolver.Resolve<IRuntimeSettingsService>().Tags.All)
			{
				// Each loop iteration has its own combinedTag variable, so every button keeps its
				// own group.
				var button = new Button { StyleClass = new[] { "ButtonTag" }, Text = combinedTag.Name, Command = new AsyncCommand(async () =>
				{
					// Set before navigating so the next page can read which tag group was chosen.
					Resolver.Resolve<IRuntimeSettingsService>().Tags.Current = combinedTag;
					await NavigationService.NavigateToAsync<Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index, AnnouncementsPage>(Intent, true);
					}) };
				TagsLayout.Children.Add(button);
			}

			TitleLabel.Text = Intent.Title;
		}

		protected override void SetupControls()
		{
			base.SetupControls();

			TagsLayout = new StackLayout { VerticalOptions = LayoutOptions.End, Padding = 15 };

			// Converts pixel height to device-independent units; for example, 2400 px at density 3
			// gives 800.
			var deviceHeight = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
			var lastSaneHeight = 0.0;
			// Accepts a proposed height only when it leaves room for the tags, the footer and a
			// 50-unit margin, and otherwise returns the last accepted one. With deviceHeight 800,
			// tags 200 and no footer, the limit is 550: 500 is accepted and a later 700 still
			// returns 500. Until any value passes it returns 0.
			Func<double, double> sanitazeHeight = (double h) =>
			{
				var footerHeight = Footer?.Height ?? 0;

				if (h < deviceHeight - TagsLayout.Height - footerHeight - 50)
				{
					lastSaneHeight = h;
				}

				return lastSaneHeight;
			};

			LogoLayout = new RelativeLayout();

			LogoImage = new Image { ClassId = "Background", Aspect = Aspect.AspectFill};
			// The logo is inset by 15 on every side of the sanitized area.
			LogoLayout.Children.Add(LogoImage,
				p => 15,
				p => 15,
				p => p.Width - 30,
				p => sanitazeHeight(p.Height) - 30
			);

			TitleLabel = new EscapeTitleLabel();
			// The title sits 200 above the bottom of the sanitized height, is 170 tall and is
			// inset 30 on each side.
			LogoLayout.Children.Add(TitleLabel,
				p => 30,
				p => sanitazeHeight(p.Height) - 200,
				p => p.Width - 60,
				p => 170
			);

			CornerImage = new Image { StyleClass = new[] { "ImageCornerImage" }, ClassId = "CornerImage" };
			// Fixed 50 by 50 image in the top-right corner with a 15 margin, so x is width - 65.
			LogoLayout.Children.Add(CornerImage,
				p => p.Width - 50 - 15,
				p => 15,
				p => 50,
				p => 50
			);
		}

		protected override void SetupLoadingLayout()
		{
			DefaultLoadingLayout();
			// Assumes DefaultLoadingLayout left a StackLayout in Content, since the footer is
			// appended to its children.
			if (Resolver.IsRegistered<IEscapeAnnouncementCategoryPageFooter>())
			{
				(Content as StackLayout).Children.Add(Resolver.Resolve<IEscapeAnnouncementCategoryPageFooter>() as View);
			}
		}

		protected override void SetupLoadedLayout()
		{
			var stackLayout = new StackLayout
			{
				Spacing = 0,
				Children = {
					new StackLayout
					{
						// FillAndExpand gives the logo area the leftover height, pushing
						// TagsLayout and the footer to the bottom.
						VerticalOptions = LayoutOptions.FillAndExpand,
						Children = { LogoLayout }
					},
					TagsLayout
				}
			};

			if (Resolver.IsRegistered<IEscapeAnnouncementCategoryPageFooter>())
			{
				// Stored in Footer so sanitazeHeight can subtract its height.
				Footer = Resolver.Resolve<IEscapeAnnouncementCategoryPageFooter>() as View;
				stackLayout.Children.Add(Footer);
			}

			Content = stackLayout;
		}
	}
}
