/*
 * Replaces the base announcements page with a filterable list whose filter bar overlays the list
 * in a single grid. SetupBottomBar builds that bar through ApplyBottomFilters, which creates the
 * Selected* lists that PrepareRequest later reads, so the bar must be set up before any request is
 * prepared. LoadPageAsync loads the announcements and then, until it succeeds once, loads the tag
 * and category options that fill the filter rollers. OnPageLoaded wraps the results in view
 * models, newest first, and reports their count to the bar. A change in the bar clears DefaultTags
 * and reloads, so from then on the user's selections decide the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Api;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Controls.BottomToolbars;
using App.Platform.Forms.Effects;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.ViewModels;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Serialize.Announcement;
using Brasalia.Core.Api.Models.Serialize.Tag;
using Member.Base.Api.Controllers.Media;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.AnnouncementCategories.Index;
using Member.Base.Api.Models.Tags.Index;
using Member.Base.Helpers;
using Member.Base.ViewModels.Views;
using Member.Base.Views.Filter;
using Member.Frame.ViewModels.Cells;
using Xamarin.Forms;
using Request = Member.Base.Api.Models.Announcements.Index.Request;

namespace Member.Frame.Pages.Announcement
{
    [Provides(typeof(Base.Pages.Announcement.AnnouncementsPage))]
    public class AnnouncementsPage : Base.Pages.Announcement.AnnouncementsPage
    {
        /// <summary>
        /// When true, the next LoadPageAsync skips the base load once and resets this flag.
        /// </summary>
        public bool ShowFilteredCollection { get; set; }

        /// <summary>
        /// Option lists for the rollers, stay null until LoadPageAsync has loaded both tags and
        /// categories.
        /// </summary>
        private List<RollerEntryItemValueViewModel> _trainerTags;
        private List<RollerEntryItemValueViewModel> _durationTags;
        private List<RollerEntryItemValueViewModel> _moodTags;
        private List<RollerEntryItemValueViewModel> _levelTags;
        private List<RollerEntryItemValueViewModel> _category;

        private List<AnnouncementViewModel> _announcementViewModels;
        private Grid _layoutPage;

        protected override bool UseCollectionView => true;

        protected override bool HasBottomToolbar => false;

        #region Filter

        /// <summary>
        /// The user's current roller selections, created empty by ApplyBottomFilters and replaced
        /// whole by each roller's update action.
        /// </summary>
        private List<RollerEntryItemValueViewModel> SelectedTrainer { get; set; }
        private List<RollerEntryItemValueViewModel> SelectedDuration { get; set; }
        private List<RollerEntryItemValueViewModel> SelectedCategory { get; set; }
        private List<RollerEntryItemValueViewModel> SelectedMood { get; set; }
        private List<RollerEntryItemValueViewModel> SelectedLevel { get; set; }

        /// <summary>
        /// Stays false after a failed load, so the options are fetched again on the next load.
        /// </summary>
        private bool _isFiltersLoaded;

        #endregion

        protected override void SetupControls()
        {
            base.SetupControls();

            // Items are stacked vertically with 3 units between them, and the template selector
            // picks a cell per item.
            CollectionList.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                ItemSpacing = 3
            };
            CollectionList.ItemTemplate = new AnnouncementTemplateSelector();
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            // Both children go to the grid's single cell, so the bottom toolbar is drawn over the
            // list instead of below it.
            _layoutPage = new Grid();
            NavigableElementHelper.SetStyleClass(_layoutPage, "PageLayout");
            _layoutPage.Children.Add(CollectionList);
            _layoutPage.Children.Add(BottomToolbar);

            Content = _layoutPage;
        }

        protected override void SetupToolbar()
        {
        }

        protected override void SetupBottomBar()
        {
            // Any change in the filter bar drops DefaultTags, so the reload uses the user's
            // selections in PrepareRequest.
            var toolbar = Resolver.Resolve<FilterBottomToolbar>();
            toolbar.ChangedCallback += () =>
            {
                DefaultTags = null;
                ReloadContent();
            };

            toolbar.Effects.Add(new BorderEffect
            {
                HasShadow = true,
                BorderRadius = 20,
                BorderColor = Color.Black,
                BorderWidth = 1.5f
            });

            BottomToolbar = toolbar;

            // Runs here so the Selected* lists exist before the first request is prepared.
            ApplyBottomFilters();
        }

        protected override void SetupListViewHeader()
        {
            // The 80-unit footer adds space after the last item, so it can scroll out from under
            // the overlaid toolbar.
            CollectionList.Footer = new BoxView {HeightRequest = 80};
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            Title = Intent?.Title;

            // The header with the category name, description and a divider is added only when the
            // category has a description.
            if (TagCategory?.Description != null)
            {
                var boxView = new BoxView();
                NavigableElementHelper.SetStyleClass(boxView, "HorizontalLineMain");

                var title = new Label {Text = TagCategory.Name, StyleClass = new[] {"TagTitle"}};
                var subtitle = new Label {Text = TagCategory.Description, StyleClass = new[] {"TagDescription"}};

                var header = new StackLayout {Spacing = 0};
                header.Children.Add(title);
                header.Children.Add(subtitle);
                header.Children.Add(boxView);
                CollectionList.Header = header;
            }
            if (Intent != null)
            {
                var toolbar = BottomToolbar as FilterBottomToolbar;
                if (toolbar != null)
                {
                    // Position 3 matches the SortPosition of the CLASS TYPE roller; with an intent
                    // set, PrepareRequest also ignores SelectedCategory.
                    toolbar.RemoveItemByPosition(3);
                }
            }
        }

        protected override Request PrepareRequest()
        {
            var request = base.PrepareRequest();

            // A FEATURED intent swaps the category filter for the featured flag.
            if (Intent?.Title == "FEATURED")
            {
                request.UnifiedFilters.CategoryIds = null;
                request.UnifiedFilters.Featured = true;
            }

            // Only the trainer, duration, mood and level picks become tag ids; the class type pick
            // is sent as CategoryIds below.
            List<long> selectedTagIds = new List<long>();
            selectedTagIds.AddRange(SelectedTrainer.Select(x => x.Id));
            selectedTagIds.AddRange(SelectedDuration.Select(x => x.Id));
            selectedTagIds.AddRange(SelectedMood.Select(x => x.Id));
            selectedTagIds.AddRange(SelectedLevel.Select(x => x.Id));

            // With an intent, the category ids set by the base request are kept.
            if (Intent == null)
            {
                request.UnifiedFilters.CategoryIds = RequestHelper.NullOrArray(SelectedCategory.Select(x => x.Id));
            }

            // DefaultTags, while set, wins over the roller picks. Example: with DefaultTags null,
            // trainer {12} and level {40} give TagIds built from [12, 40].
            request.UnifiedFilters.TagIds = DefaultTags ?? RequestHelper.NullOrArray(selectedTagIds);

            return request;
        }

        protected override async Task LoadPageAsync()
        {
            if (!ShowFilteredCollection)
            {
                await base.LoadPageAsync();
            }
            else
            {
                ShowFilteredCollection = false;
            }

            // The two requests run one after the other, and both must succeed before any option
            // list is replaced.
            if (!_isFiltersLoaded)
            {
                var announcementCategoriesResult = await new AnnouncementCategoriesController().IndexAsync(new Member.Base.Api.Models.AnnouncementCategories.Index.Request
                {
                    UnifiedFilters = new Member.Base.Api.Models.AnnouncementCategories.Index.Request.UnifiedFiltersHash
                    {
                        IsOverallCategory = false,
                        Disabled = false
                    },
                    UnifiedSorting = new Member.Base.Api.Models.AnnouncementCategories.Index.Request.UnifiedSortingHash
                    {
                        Priority = true
                    }
                }, false);

                var tagsResult = await new TagsController().IndexAsync(new Member.Base.Api.Models.Tags.Index.Request
                {
                    UnifiedFilters = new Member.Base.Api.Models.Tags.Index.Request.UnifiedFiltersHash
                    {
                        EntityType = TagEntityType.Announcement
                    },
                    UnifiedSorting = new Member.Base.Api.Models.Tags.Index.Request.UnifiedSortingHash {Name = true}
                });

                if (tagsResult.IsSuccessStatusCode && announcementCategoriesResult.IsSuccessStatusCode)
                {
                    // The category numbers passed here choose which tags feed the trainer,
                    // duration, mood and level lists.
                    var trainerTags = TagsHelper.GetSpecificTagsByCategory(tagsResult.Tags, 3);
                    var durationTags = TagsHelper.GetSpecificTagsByCategory(tagsResult.Tags, 7);
                    var moodTags = TagsHelper.GetSpecificTagsByCategory(tagsResult.Tags, 1);
                    var levelTags = TagsHelper.GetSpecificTagsByCategory(tagsResult.Tags, 4);

                    // Each option keeps its source model and shows its name in upper case.
                    _trainerTags = trainerTags
                        .Select(x => new RollerEntryItemValueViewModel(x)
                        {
                            Id = x.Id,
                            Name = x.Name.ToUpper()
                        }).ToList();

                    _durationTags = durationTags
                        .Select(x => new RollerEntryItemValueViewModel(x)
                        {
                            Id = x.Id,
                            Name = x.Name.ToUpper()
                        }).ToList();

                    // Class type options come from the announcement categories, using their Title
                    // as the label.
                    _category = announcementCategoriesResult.AnnouncementCategories
                        .Select(x => new RollerEntryItemValueViewModel(x)
                        {
                            Id = x.Id,
                            Name = x.Title.ToUpper()
                        }).ToList();

                    _moodTags = moodTags
                        .Select(x => new RollerEntryItemValueViewModel(x)
                        {
                            Id = x.Id,
                            Name = x.Name.ToUpper()
                        }).ToList();

                    _levelTags = levelTags
                        .Select(x => new RollerEntryItemValueViewModel(x)
                        {
                            Id = x.Id,
                            Name = x.Name.ToUpper()
                        }).ToList();

                    _isFiltersLoaded = true;
                }
            }
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            // Prepare View Models
            _announcementViewModels = Announcements.OrderByDescending(x => x.Timestamp)
                .Select((x, i) =>
                {
                    var item = new AnnouncementViewModel(x)
                    {
                        Index = DefaultTags != null ? i + 1 : -1,
                    };

                    // The colour comes from the id of the first tag in category 8, and a null id
                    // is passed on when there is none.
                    item.Background = OccurrenceHelper.GetTagColor(TagsHelper.GetSpecificTagsByCategory(x.Tags, 8)?.FirstOrDefault()?.Id);

                    item.ExpandCommand = new Command(UpdateItemSource);

                    return item;
                }).ToList();

            // The bar receives the item count after the source is replaced.
            ItemsSource = _announcementViewModels;

            BottomToolbar.Update(_announcementViewModels.Count);
        }

        protected override Task OnItemTapped(object item)
        {
            // The base handler receives the underlying announcement model, not the view model.
            var announcement = ViewModelHelper.GetModelFromObject<Brasalia.Core.Api.Models.Serialize.Announcement.Index>(item);
            return base.OnItemTapped(announcement);
        }

        /// <summary>
        /// Flips the expanded state and hands the item back to the collection so its cell is
        /// redrawn.
        /// </summary>
        private void UpdateItemSource(object obj)
        {
            var vm = obj as AnnouncementViewModel;
            if (vm != null)
            {
                vm.IsExpand = !vm.IsExpand;
            }

            // Runs even when obj is not an AnnouncementViewModel, in which case nothing is
            // toggled.
            ItemsCollection.ReplaceItem(obj);
        }

        /// <summary>
        /// Builds the bar's rollers only when the bar is a FilterBottomToolbar, in SortPosition
        /// order 0 to 5.
        /// </summary>
        protected void ApplyBottomFilters()
        {
            if (BottomToolbar is FilterBottomToolbar toolbar)
            {
                // Lists are created only when missing, so a rebuild keeps the existing selections.
                if (SelectedTrainer == null) { SelectedTrainer = new List<RollerEntryItemValueViewModel>(); }
                if (SelectedMood == null) { SelectedMood = new List<RollerEntryItemValueViewModel>(); }
                if (SelectedDuration == null) { SelectedDuration = new List<RollerEntryItemValueViewModel>(); }
                if (SelectedCategory == null) { SelectedCategory = new List<RollerEntryItemValueViewModel>(); }
                if (SelectedLevel == null) { SelectedLevel = new List<RollerEntryItemValueViewModel>(); }


                // Each factory reads the option list and the selection at the time it runs and
                // copies the selection into the roller.
                toolbar.WithValues(() =>
                {
                    var item = new RollerEntryItem<RollerEntryItemValueViewModel>
                    {
                        Title = "INSTRUCTOR",
                        SortPosition = 0,
                        LayoutOptions = LayoutOptions.Center,

                        SetItemsSource = _trainerTags,

                        SetUpadateAction = obj => SelectedTrainer = obj
                    };

                    item.SelectedValues.AddRange(SelectedTrainer);

                    return item;
                });

                // The favourite roller sits at position 1 and starts from ShowStarred, with null
                // shown as false.
                toolbar.WithFavourite(() =>
                {
                    var item = new RollerEntryItem<object>
                    {
                        SortPosition = 1,
                        SelectedValue = ShowStarred.GetValueOrDefault(),

                        SetUpadateAction = (v) =>
                        {
                            // A first value of false clears ShowStarred to null. True, or an empty
                            // list (its null unboxes to a null bool?), sets it to true.
                            bool? value = true;
                            if (((bool?)v.FirstOrDefault()) == false)
                            {
                                value = null;
                            }
                            ShowStarred = value;
                        }
                    };
                    return item;
                });

                toolbar.WithValues(() =>
                {
                    var item = new RollerEntryItem<RollerEntryItemValueViewModel>
                    {
                        Title = "DURATION",
                        SortPosition = 2,
                        LayoutOptions = LayoutOptions.Center,

                        SetItemsSource = _durationTags,

                        SetUpadateAction = (obj) => SelectedDuration = obj
                    };

                    item.SelectedValues.AddRange(SelectedDuration);

                    return item;
                });

                toolbar.WithValues(() =>
                {
                    var item = new RollerEntryItem<RollerEntryItemValueViewModel>
                    {
                        Title = "CLASS TYPE",
                        SortPosition = 3,
                        LayoutOptions = LayoutOptions.Center,

                        SetItemsSource = _category,

                        SetUpadateAction = (obj) => SelectedCategory = obj
                    };

                    item.SelectedValues.AddRange(SelectedCategory);

                    return item;
                });

                toolbar.WithValues(() =>
                {
                    var item = new RollerEntryItem<RollerEntryItemValueViewModel>
                    {
                        Title = "MOOD",
                        SortPosition = 4,
                        LayoutOptions = LayoutOptions.Center,

                        SetItemsSource = _moodTags,

                        SetUpadateAction = (obj) => SelectedMood = obj
                    };

                    item.SelectedValues.AddRange(SelectedMood);

                    return item;
                });

                toolbar.WithValues(() =>
                {
                    var item = new RollerEntryItem<RollerEntryItemValueViewModel>
                    {
                        Title = "LEVEL",
                        SortPosition = 5,
                        LayoutOptions = LayoutOptions.Center,

                        SetItemsSource = _levelTags,

                        SetUpadateAction = (obj) => SelectedLevel = obj
                    };

                    item.SelectedValues.AddRange(SelectedLevel);

                    return item;
                });

                // Build is called after all six rollers are registered.
                toolbar.Build();
            }
        }
    }
}
