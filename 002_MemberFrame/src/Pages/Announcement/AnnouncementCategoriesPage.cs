/*
 * Shows the announcement category list with a made-up FEATURED entry first, and adds a bottom
 * filter toolbar that searches announcements by tags, category and starred state. LoadPageAsync
 * fetches the announcement-category tags once and splits them into per-group lists. The entry
 * factories registered in ApplyBottomFilters use those lists as item sources. The factories'
 * update actions store choices in the Selected* properties, which FindAnnouncements turns into one
 * request whose result count the toolbar shows. Completing the filter opens the announcements page
 * with the last results; tapping a category opens either a tags page or that category's
 * announcements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Platform.Api;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Controls.BottomToolbars;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Xamarin.Forms;
using Member.Base.Api.Controllers.Media;
using Brasalia.Core.Api.Models.Serialize.Tag;
using Member.Base.Api.Controllers.Tags;
using Member.Base.ViewModels.Views;
using Member.Base.Helpers;
using Member.Base.Views.Filter;
using AnnouncementCategory = Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index;

namespace Member.Frame.Pages.Announcement
{
    [Provides(typeof(Base.Pages.Announcement.AnnouncementCategoriesPage))]
    public class AnnouncementCategoriesPage : Base.Pages.Announcement.AnnouncementCategoriesPage
    {
        #region -- Private Structure --

        /// <summary>
        /// Item sources for the filter rows, built from tag groups in LoadPageAsync; they stay null
        /// until the first successful tag request.
        /// </summary>
        private List<RollerEntryItemValueViewModel> _trainerTags;
        private List<RollerEntryItemValueViewModel> _durationTags;
        private List<RollerEntryItemValueViewModel> _moodTags;
        private List<RollerEntryItemValueViewModel> _levelTags;
        private List<RollerEntryItemValueViewModel> _category;
        private List<RollerEntryItemValueViewModel> _genreColour;

        /// <summary>
        /// Latest search results. ApplyBottomFilters starts this as an empty list, so
        /// FindAnnouncements can always read Count. A failed request leaves the previous results in
        /// place.
        /// </summary>
        private List<Brasalia.Core.Api.Models.Serialize.Announcement.Index> _findAnnouncements;

        private Grid _layoutPage;

        /// <summary>
        /// Set only after a successful tag response, so a failed fetch is retried on the next
        /// LoadPageAsync.
        /// </summary>
        private bool _isFiltersLoaded;
        /// <summary>
        /// Source for the in-flight search; FindAnnouncements cancels it whenever a newer search
        /// starts.
        /// </summary>
        private CancellationTokenSource _ctsFilter;

        /// <summary>
        /// User choices per filter row, written by the rows' update actions; ApplyBottomFilters
        /// makes each one non-null.
        /// </summary>
        private List<RollerEntryItemValueViewModel> SelectedTrainer { get; set; }
        private List<RollerEntryItemValueViewModel> SelectedDuration { get; set; }
        private List<RollerEntryItemValueViewModel> SelectedCategory { get; set; }
        private List<RollerEntryItemValueViewModel> SelectedMood { get; set; }
        private List<RollerEntryItemValueViewModel> SelectedLevel { get; set; }
        private List<RollerEntryItemValueViewModel> SelectedGenreColour { get; set; }

        #endregion

        #region Setup Page



        protected override void SetupControls()
        {
            base.SetupControls();
            // Vertical list with 3 units between items.
            CollectionList.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                ItemSpacing = 3
            };
        }


        protected override void SetupLayout()
        {
            base.SetupLayout();
            // Neither child gets a row or column, so both sit in the grid's single cell and the
            // bottom toolbar is drawn over the list.
            _layoutPage = new Grid();
            _layoutPage.SetStyleClass("PageLayout");
            _layoutPage.Children.Add(CollectionList);
            _layoutPage.Children.Add(BottomToolbar);
            Content = _layoutPage;
        }


        /// <summary>
        /// Left empty without calling the base, so the base page adds no toolbar here.
        /// </summary>
        protected override void SetupToolbar()
        {
        }

        protected override void SetupBottomBar()
        {
            var filter = Resolver.Resolve<FilterBottomToolbar>();
            // Every filter change reruns the search and pushes the new total into the toolbar.
            filter.ChangedCallback += async () =>
            {
                var total = await FindAnnouncements();
                BottomToolbar.Update(total);
            };
            // On completion the results already held in _findAnnouncements are handed over; no new
            // search is made. The page is set up only when it is the AnnouncementsPage type
            // resolved in this namespace.
            filter.Compleated += async () =>
            {
                await NavigationService.NavigateToAsync<AnnouncementCategory, Base.Pages.Announcement.AnnouncementsPage>(page =>
                {
                    if (page is AnnouncementsPage announcementsPage)
                    {
                        announcementsPage.ShowFilteredCollection = true;
                        announcementsPage.Announcements = _findAnnouncements;
                    }
                }, default, false);
            };

            filter.Effects.Add(new App.Platform.Forms.Effects.BorderEffect()
            {
                HasShadow = true,
                BorderRadius = 20,
                BorderColor = Xamarin.Forms.Color.Black,
                BorderWidth = 1.5f
            });

            // The toolbar must be assigned first, because ApplyBottomFilters only builds entries
            // when BottomToolbar is a FilterBottomToolbar.
            BottomToolbar = filter;
            ApplyBottomFilters();
        }


        protected override void SetupListViewHeader()
        {
            var cl = CollectionList;
            // An 80-high empty footer adds blank space after the last item, which the overlaid
            // toolbar would otherwise cover.
            cl.Footer = new BoxView
            {
                HeightRequest = 80
            };
        }

        #endregion

        #region Setup Data

        protected override async Task LoadPageAsync()
        {
            // The base load runs first so AnnouncementCategories is available when _category is
            // built below.
            await base.LoadPageAsync();

            if (!_isFiltersLoaded)
            {
                var response = await new TagsController().IndexAsync(new Base.Api.Models.Tags.Index.Request
                {
                    UnifiedFilters = new Base.Api.Models.Tags.Index.Request.UnifiedFiltersHash
                    {
                        EntityType = TagEntityType.AnnouncementCategory
                    },
                    UnifiedSorting = new Base.Api.Models.Tags.Index.Request.UnifiedSortingHash
                    {
                        Name = true
                    }
                });

                if (response.IsSuccessStatusCode)
                {
                    // Each number picks one tag group from the response and feeds the list it is
                    // assigned to; changing a number moves a different group into that filter row.
                    var trainerTags = response.Tags.GetSpecificTagsByCategory(3);
                    var durationTags = response.Tags.GetSpecificTagsByCategory(7);
                    var moodTags = response.Tags.GetSpecificTagsByCategory(1);  
                    var levelTags = response.Tags.GetSpecificTagsByCategory(4);  
                    var genreTags = response.Tags.GetSpecificTagsByCategory(8);  
                    
                    _trainerTags = trainerTags.Select(x => new RollerEntryItemValueViewModel(x)
                    {
                        Id = x.Id,
                        Name = x.Name.ToUpper(),
                    }).ToList();
                    
                    _durationTags = durationTags.Select(x => new RollerEntryItemValueViewModel(x)
                    {
                        Id = x.Id,
                        Name = x.Name.ToUpper(),
                    }).ToList();
                    
                    // Built from the loaded announcement categories, using Title instead of Name;
                    // all labels are upper-cased.
                    _category = AnnouncementCategories.Select(x => new RollerEntryItemValueViewModel(x)
                    {
                        Id = x.Id,
                        Name = x.Title.ToUpper(),
                    }).ToList();
                    
                    _moodTags = moodTags.Select(x => new RollerEntryItemValueViewModel(x)
                    {
                        Id = x.Id,
                        Name = x.Name.ToUpper(),
                    }).ToList();
                    
                    _levelTags = levelTags.Select(x => new RollerEntryItemValueViewModel(x)
                    {
                        Id = x.Id,
                        Name = x.Name.ToUpper(),
                    }).ToList();
                    
                    _genreColour = genreTags.Select(x => new RollerEntryItemValueViewModel(x)
                    {
                        Id = x.Id,
                        Name = x.Name.ToUpper(),
                        Background = OccurrenceHelper.GetTagColor(x.Id)
                    }).ToList();

                    _isFiltersLoaded = true;
                }
            }
        }

        protected override List<AnnouncementCategory> DoLocalFiltering()
        {
            // This entry sets no Id, so it keeps the default 0. When tapped, 0 matches no case in
            // GetTagCategoryByAnnouncementCategoryId, so it opens the announcements page.
            var featuredAnnouncementCategory = new AnnouncementCategory
            {
                Title = "FEATURED",
                LogoUrl = "featured_announcement_category"
            };

            var items = base.DoLocalFiltering();
            // Inserted after the base filtering, so FEATURED stays at index 0 whatever the base
            // keeps.
            items.Insert(0, featuredAnnouncementCategory);
            
            return items;
        }

        protected override async Task OnItemTapped(object item)
        {
            if (item is AnnouncementCategory announcementCategory)
            {
                // Example: id 11 gives "HOW TO" and opens TagsPage for that tag category; any id
                // other than 11 or 12 gives null and falls through to the announcements page.
                var tagCategory = GetTagCategoryByAnnouncementCategoryId(announcementCategory.Id);
                if (!string.IsNullOrEmpty(tagCategory))
                {
                    await NavigationService.NavigateToAsync<Base.Pages.Tags.TagsPage>(page =>
                    {
                        page.Title = announcementCategory.Title;
                        page.AnnouncementCategory = announcementCategory;
                        page.EntityType = TagEntityType.AnnouncementCategory;
                        page.TagCategory = tagCategory;
                    }, true);
                    // Return so the announcements navigation below does not also run.
                    return;
                }

                await NavigationService.NavigateToAsync<AnnouncementCategory,
                    Base.Pages.Announcement.AnnouncementsPage>(announcementCategory, true);
            }
        }
        
        protected void ApplyBottomFilters()
        {
            if (BottomToolbar is FilterBottomToolbar filter)
            {
                // Each call resets the results to empty, so the count starts at 0 until a search
                // succeeds.
                _findAnnouncements = new List<Brasalia.Core.Api.Models.Serialize.Announcement.Index>();
                
                // Each ??= keeps choices made earlier and only fills missing lists. This matters
                // because FindAnnouncements and the factories below read them without null checks.
                SelectedTrainer ??= new List<RollerEntryItemValueViewModel>();
                SelectedMood ??= new List<RollerEntryItemValueViewModel>();
                SelectedDuration ??= new List<RollerEntryItemValueViewModel>();
                SelectedCategory ??= new List<RollerEntryItemValueViewModel>();
                SelectedLevel ??= new List<RollerEntryItemValueViewModel>();
                SelectedGenreColour ??= new List<RollerEntryItemValueViewModel>();

                // Each factory is a lambda, so fields such as _trainerTags and SelectedTrainer are
                // read when it runs, not when it is registered. The SortPosition values 0 to 5 are
                // distinct across the six entries.
                filter.WithValues(() =>
                {
                    var rollerItem = new RollerEntryItem<RollerEntryItemValueViewModel>
                    {
                        Title = "INSTRUCTOR",
                        SortPosition = 0,
                        LayoutOptions = LayoutOptions.Center,
                        SetItemsSource = _trainerTags,
                        SetUpadateAction = obj =>
                        {
                            SelectedTrainer = obj;
                        }
                    };
                    // Previous choices are copied into the new row so they show as selected again.
                    rollerItem.SelectedValues.AddRange(SelectedTrainer);
                    return rollerItem;
                });

                filter.WithFavourite(() =>
                {
                    return new RollerEntryItem<object>
                    {
                        SortPosition = 1,
                        SelectedValue = ShowStarred ?? false,
                        SetUpadateAction = v =>
                        {
                            // Trace: a first value of false gives null, leaving the starred filter
                            // unset instead of asking for unstarred items. A first value of true
                            // gives true.
                            ShowStarred = (bool?)v.FirstOrDefault() == false ? null : (bool?)true;
                        }
                    };
                });

                filter.WithValues(() =>
                {
                    var rollerItem = new RollerEntryItem<RollerEntryItemValueViewModel>
                    {
                        Title = "DURATION",
                        SortPosition = 2,
                        LayoutOptions = LayoutOptions.Center,
                        SetItemsSource = _durationTags,
                        SetUpadateAction = obj =>
                        {
                            SelectedDuration = obj;
                        }
                    };
                    rollerItem.SelectedValues.AddRange(SelectedDuration);
                    return rollerItem;
                });

                filter.WithValues(() =>
                {
                    var rollerItem = new RollerEntryItem<RollerEntryItemValueViewModel>
                    {
                        Title = "CLASS TYPE",
                        SortPosition = 3,
                        LayoutOptions = LayoutOptions.Center,
                        SetItemsSource = _genreColour,
                        SetUpadateAction = obj =>
                        {
                            SelectedGenreColour = obj;
                        }
                    };
                    rollerItem.SelectedValues.AddRange(SelectedGenreColour);
                    return rollerItem;
                }, () => GetFilterItemView("WithValuesItemViewColored"));

                filter.WithValues(() =>
                {
                    var rollerItem = new RollerEntryItem<RollerEntryItemValueViewModel>
                    {
                        Title = "MOOD",
                        SortPosition = 4,
                        LayoutOptions = LayoutOptions.Center,
                        SetItemsSource = _moodTags,
                        SetUpadateAction = obj =>
                        {
                            SelectedMood = obj;
                        }
                    };
                    rollerItem.SelectedValues.AddRange(SelectedMood);
                    return rollerItem;
                });
                
                filter.WithValues(() =>
                {
                    var rollerItem = new RollerEntryItem<RollerEntryItemValueViewModel>
                    {
                        Title = "LEVEL",
                        SortPosition = 5,
                        LayoutOptions = LayoutOptions.Center,
                        SetItemsSource = _levelTags,
                        SetUpadateAction = obj =>
                        {
                            SelectedLevel = obj;
                        }
                    };
                    rollerItem.SelectedValues.AddRange(SelectedLevel);
                    return rollerItem;
                });

                // Called after all entries are registered.
                filter.Build();
            }
        }
        
        private Xamarin.Forms.View GetFilterItemView(string styleClass = "WithValuesItemView")
        {
            // Label and arrow image share the grid's single cell. The label's Text binds to the
            // Name property of each item's binding context.
            var grid = new Grid();
            
            var label = new ExtendedLabel();
            label.SetStyleClass(styleClass);
            label.SetBinding(Label.TextProperty, "Name");
            
            var img = new Image();
            img.SetStyleClass("WithValuesItemViewArrow");

            grid.Children.Add(label);
            grid.Children.Add(img);

            // Relative basis: the view takes 90% of its flex container's main axis.
            FlexLayout.SetBasis(grid, new FlexBasis(0.9f, true));
            
            return grid;
        }
        
        private async Task<int> FindAnnouncements()
        {
            // Cancelling the previous source stops an older, slower request when the filter
            // changes again. Only the newest source is kept.
            _ctsFilter?.Cancel();
            _ctsFilter = new CancellationTokenSource();
            
            // Choices from the five tag rows are merged into one TagIds list. Category choices go
            // separately as CategoryIds, and Starred comes from ShowStarred.
            var tags = new List<long>();
            tags.AddRange(SelectedTrainer.Select(x => x.Id));
            tags.AddRange(SelectedDuration.Select(x => x.Id));
            tags.AddRange(SelectedMood.Select(x => x.Id));
            tags.AddRange(SelectedLevel.Select(x => x.Id));
            tags.AddRange(SelectedGenreColour.Select(x => x.Id));
            
            var request = new Base.Api.Models.Announcements.Index.Request
            {
                UnifiedFilters = new Base.Api.Models.Announcements.Index.Request.UnifiedFiltersHash
                {
                    CategoryIds = SelectedCategory.Select(x => x.Id).NullOrArray(),
                    TagIds = tags.NullOrArray(),
                    Starred = ShowStarred,
                    Kind = null  
                }
            };

            var response = await new AnnouncementsController().IndexAsync(request, _ctsFilter);
            
            // On failure the previous _findAnnouncements is kept, so the returned count is the
            // last successful total, or 0 if none yet.
            if (response.IsSuccessStatusCode)
            {
                _findAnnouncements = response.Announcements;
            }

            return _findAnnouncements.Count;
        }

        private string GetTagCategoryByAnnouncementCategoryId(long id)
        {
            // Maps the two category ids that have a tags page to their tag category name; null
            // means use the plain announcements list.
            return id switch
            {
                11 => "HOW TO",
                12 => "WORKOUT WEEKS",
                _ => null
            };
        }

        #endregion
    }
}
