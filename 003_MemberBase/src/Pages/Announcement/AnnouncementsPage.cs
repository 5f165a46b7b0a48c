/*
 * Lists the announcements of one category, given as the intent, with a search bar, a grid of three
 * columns on tablets, and optional star and read/unread toolbar filters. LoadPageAsync sends a
 * request built from the category id, the current runtime tags, the starred flag and the search
 * text. OnPageLoaded then filters the result locally by SubTitle and read state and sorts it by
 * name for the list. Tapping a document fetches its details, falling back to the local repository
 * when the request fails, and opens a preview; other kinds open AnnouncementPage. Read state is
 * kept per announcement id as AnnouncementLocal records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Api;
using App.Platform.Api.Controllers.Stats;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Pages.Documents;
using App.Platform.Ioc;
using App.Platform.Services;
using App.Platform.Services.DatabaseService;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.Serialize.Announcement;
using Member.Base.Api.Controllers.Media;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.Announcements.Index;
using Member.Base.Api.Models.Stars;
using Member.Base.Cells.CollectionCells;
using Member.Base.Views.BottomToolbars;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Member.Base.Pages.Announcement
{
    [Provides(typeof(AnnouncementsPage))]
    [XamlRef("AnnouncementsPage")]
    public class AnnouncementsPage : AsyncBaseListViewPageWithIntent<Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index, CollectionAnnouncementCell>
    {
        public static Boolean ShouldShowStarButtonInToolbar = false;
        public static Boolean ShouldShowReadFilterInToolbar = false;
        /// <summary>
        /// The filter button cycles only through All, Read and Unread; None reaches the default
        /// branch of DoLocalFiltering and so acts like Unread.
        /// </summary>
        protected enum ReadFilterStatusValues { None, All, Read, Unread };
        protected ReadFilterStatusValues ReadFilterStatus = ReadFilterStatusValues.All;


        protected override bool UseCollectionView => true;
        protected override bool EnableStarButton => true;
        /// <summary>
        /// Subclasses can override this to build the page without the bottom toolbar.
        /// </summary>
        protected virtual bool HasBottomToolbar => true;

        public long[] DefaultTags { get; set; }
        public Brasalia.Core.Api.Models.Serialize.Tag.Index TagCategory { get; set; }

        protected Button ReadUnreadFilterButton { get; set; }

        public List<Brasalia.Core.Api.Models.Serialize.Announcement.Index> Announcements { get; set; }
        /// <summary>
        /// When SubTitle is null, no announcements are dropped by subtitle in DoLocalFiltering.
        /// </summary>
        public string SubTitle { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                this.CollectionList.ItemsLayout = new GridItemsLayout(3, ItemsLayoutOrientation.Vertical);
            }
        }

        protected override void SetupBottomBar()
        {
            if (this.HasBottomToolbar)
            {
                // The toolbar's tag builder is handed ReloadContent as its callback.
                this.BottomToolbar = new RollersBottomToolbar().WithTags(this.ReloadContent).Build();
            }
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();
            // Falls back to the localized title when the intent or its Title is null.
            this.Title = this.Intent?.Title ?? this.Localization.AnnouncementsPage.Title;

            this.SearchBar.Placeholder = this.Localization.AnnouncementsPage.SearchPlaceholder;
        }

        protected override async Task OnItemTapped(object item)
        {

            if (item is Brasalia.Core.Api.Models.Serialize.Announcement.Index model)
            {
                Brasalia.Core.Api.Models.Serialize.Announcement.Show showModel;
                // A view is tracked for every tapped announcement, while a play is tracked only
                // for documents.
                StatsController.TrackAnnouncementView(model.Id);
                if (model.Kind == Brasalia.Core.Api.Models.Serialize.Announcement.Index.KindEnum.Document)
                {
                    StatsController.TrackAnnouncementPlay(model.Id);
                    IRepository repo = Resolver.Resolve<IRepository>();

                    Member.Base.Api.Models.Announcements.Show.Response r = await new AnnouncementsController().ShowAsync(model.Id);
                    // A successful response is saved to the repository, so a later failed request
                    // can still find the announcement in the local store.
                    if (r.IsSuccessStatusCode)
                    {
                        showModel = r.Announcement;
                        repo.Save(showModel);
                    }
                    else
                    {
                        // This can return null, in which case the preview intent gets a null Title
                        // and Url.
                        showModel = repo.Get<Brasalia.Core.Api.Models.Serialize.Announcement.Show>(model.Id);
                    }

                    var pageIntent = new PreviewPageIntent
                    {
                        Title = showModel?.Name,
                        Url = showModel?.ContentUrl,
                        AllowPDFSharing = Resolver.Resolve<IConfiguration>().AllowPDFSharing
                    };

                    // Star actions are attached only when details were found; the toggle flips the
                    // local flag first and then sends the new value to the server.
                    if (AnnouncementPage.ShouldShowStarButtonInToolbar && showModel != null)
                    {
                        pageIntent.IsStarred = () => showModel.Starred;
                        pageIntent.ToggleStarred = async () =>
                        {
                            showModel.Starred = !showModel.Starred;
                            await new StarsController().StarAnnouncement(showModel.Id, showModel.Starred);
                        };
                    }

                    if (AnnouncementPage.ShouldShowReadFilterInToolbar)
                    {
                        // Opened state is read and set through the same local AnnouncementLocal
                        // records that the read filter uses.
                        pageIntent.IsOpened = () => GetOpened(showModel.Id);
                        pageIntent.SetOpened = () => SetOpened(showModel.Id, true);
                    }

                    await NavigationService.NavigateToAsync<PreviewPageIntent, PreviewPage>(pageIntent);
                }
                else
                {
                    await NavigationService.NavigateToAsync<Brasalia.Core.Api.Models.Serialize.Announcement.Index, AnnouncementPage>(model);
                }
            }
        }

        public void SetOpened(long id, bool isOpen)
        {
            IRepository repo = Resolver.Resolve<IRepository>();
            // Saves a record holding only the id and the opened flag under that announcement's id.
            repo.Save(new AnnouncementLocal { Id = id, Opened = isOpen });
        }

        public bool GetOpened(long id)
        {
            IRepository repo = Resolver.Resolve<IRepository>();
            // An id with no local record counts as not opened.
            return repo.Get<AnnouncementLocal>(id)?.Opened ?? false;

        }

        protected override void SetupListViewHeader()
        {
            // The search bar is placed above all other content.
            this.ContentStackLayout.Children.Insert(0, this.SearchBar);
        }

        protected override async Task LoadPageAsync()
        {
            var request = PrepareRequest();
            Response response = await new AnnouncementsController().IndexAsync(request);

            if (response.IsSuccessStatusCode)
            {
                this.Announcements = response.Announcements;

                // The response is also stored on the first current tag, together with this
                // category, for other screens to use. Nothing is stored if the current tag list is
                // empty.
                Brasalia.Core.Api.Models.Serialize.Tag.Index firstTag = Resolver.Resolve<IRuntimeSettingsService>().Tags.Current?.All.FirstOrDefault();
                if (firstTag != null)
                {
                    // The current category is stored as a single-item list alongside the
                    // announcements.
                    firstTag.AnnouncementCategories = new List<Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index> { Intent };
                    firstTag.Announcements = this.Announcements;
                }
            }
        }

        protected override void OnPageLoaded()
        {
            // ItemsSource is replaced on every load with a filtered, sorted copy, while
            // Announcements keeps the full server result.
            this.ItemsSource = this.DoLocalFiltering();
            base.OnPageLoaded();
        }

        protected virtual List<Brasalia.Core.Api.Models.Serialize.Announcement.Index> DoLocalFiltering()
        {
            // For example, with SubTitle "A" and the Read filter, only announcements whose
            // SubTitle is "A" and whose local record says opened are kept, then ordered by Name;
            // each read check resolves the repository again.
            return this.Announcements
                .Where(x => x.SubTitle == this.SubTitle || this.SubTitle == null)
                .Where(x =>
                {
                    switch (this.ReadFilterStatus)
                    {
                        case ReadFilterStatusValues.All:
                            return true;
                        case ReadFilterStatusValues.Read:
                            return GetOpened(x.Id);
                        default:
                            return !GetOpened(x.Id);
                    }
                }
                )
                .OrderBy(x => x.Name)
                .ToList();
        }

        protected virtual Request PrepareRequest()
        {

            var request = new Request
            {
                UnifiedFilters = new Request.UnifiedFiltersHash
                {
                    CategoryIds = RequestHelper.NullOrArray(this.Intent?.Id),
                    TagIds = RequestHelper.NullOrArray(Resolver.Resolve<IRuntimeSettingsService>().Tags.Current?.All.Select(x => x.Id)),
                    Starred = this.ShowStarred,
                    Fulltext = this.SearchBar.Text,
                    Kind = null,
                }
            };
            return request;
        }

        protected override void SetupToolbar()
        {
            // The base toolbar is built only when the star button is enabled.
            if (ShouldShowStarButtonInToolbar)
            {
                base.SetupToolbar();
            }

            if (ShouldShowReadFilterInToolbar)
            {
                var readUnreadFilterButton = new Button
                {
                    StyleClass = new[] { "ReadFilterAllButton" },
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                this.ReadUnreadFilterButton = readUnreadFilterButton;

                this.ReadUnreadFilterButton.Command = new Command(
                    x =>
                    {
                        // Each tap advances All → Read → Unread → All, restyles the button to
                        // match, and then calls ReloadContent, so the list is fetched and filtered
                        // again.
                        if (this.ReadFilterStatus == ReadFilterStatusValues.All)
                        {
                            this.ReadFilterStatus = ReadFilterStatusValues.Read;
                            this.ReadUnreadFilterButton.StyleClass = new[] { "ReadFilterReadButton" };
                        }
                        else if 
                            (this.ReadFilterStatus == ReadFilterStatusValues.Read)
                        {
                            this.ReadFilterStatus = ReadFilterStatusValues.Unread;
                            this.ReadUnreadFilterButton.StyleClass = new[] { "ReadFilterUnreadButton" };
                        }
                        else
                        {
                            this.ReadFilterStatus = ReadFilterStatusValues.All;
                            this.ReadUnreadFilterButton.StyleClass = new[] { "ReadFilterAllButton" };
                        }
                        this.ReloadContent();
                    });
                this.ToolbarElements.Add(this.ReadUnreadFilterButton);
            }
        }
    }
}
