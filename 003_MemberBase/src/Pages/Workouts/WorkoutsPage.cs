/*
 * Shows workouts as a grid, optionally limited to the one category passed as the intent, with a
 * search bar above and an optional footer. LoadPageAsync asks the workouts controller using the
 * starred flag, the search text and the category id, and OnPageLoaded binds the result. A toolbar
 * button toggles between all workouts and private workouts and then reloads. The private filter is
 * applied on the device to the response. Two static flags control the toolbar button and the
 * direct opening of video workouts for every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Api;
using App.Platform.Ioc;
using Member.Base.Api.Controllers.Media;
using Workout = Member.Base.Api.Models.Serialize.Workout;
using WorkoutCategory = Member.Base.Api.Models.Serialize.WorkoutCategory;
using Member.Base.Api.Models.Workouts.Index;
using Member.Base.Cells.CollectionCells;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Index = Member.Base.Api.Models.Workouts.Index;

namespace Member.Base.Pages.Workouts
{
    [XamlRef("WorkoutsPage")]
    [Provides(typeof(WorkoutsPage))]
    public class WorkoutsPage : AsyncBaseListViewPageWithIntent<WorkoutCategory.Index, CollectionWorkoutCell>
    {
        /// <summary>
        /// Static, so it applies to every WorkoutsPage; it is read when SetupToolbar runs.
        /// </summary>
        public static bool ShouldShowPrivateFilterInToolbar { get; set; } = true;
        /// <summary>
        /// Static; when true, video workouts skip the landing page and open straight into
        /// VideoWorkoutPage.
        /// </summary>
        public static bool ShouldShowVideoPageImmediately { get; set; } = true;
        
        public bool ShowPrivateWorkoutsOnly { get; set; }
        public Button ToolbarPrivateWorkoutsButton { get; set; }

        protected override bool UseCollectionView => true;
        
        protected override bool EnableStarButton => true;

        public List<Workout.Index> Workouts { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();
            
            CollectionList.ItemsLayout = new GridItemsLayout(CellsInRow, ItemsLayoutOrientation.Vertical);
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            // The footer is optional: it is resolved only if one has been registered, and it is
            // added at the end of ContentStackLayout.
            if (Resolver.IsRegistered<IWorkoutsPageFooter>())
            {
                ContentStackLayout.Children.Add(Resolver.Resolve<IWorkoutsPageFooter>() as View);
            }
        }

        protected override void OnPageLoading()
        {
            base.OnPageLoading();

            // Without an intent, the page shows the general workouts title.
            Title = Intent != null ? Intent.Name : Localization.WorkoutsPage.Title;

            SearchBar.Placeholder = Localization.WorkoutsPage.SearchPlaceholder;
        }

        protected override async Task OnItemTapped(object item)
        {
            if (item is Workout.Index model)
            {
                // A video workout goes straight to VideoWorkoutPage only when the flag is on, and
                // that page's intent carries only the workout id. Every other case opens the
                // landing page with the full model.
                if (ShouldShowVideoPageImmediately && model.ItemType is Workout.Index.ItemTypeEnum.Video)
                {
                    await NavigationService.NavigateToAsync<PreviewExercisesPage.IntentType, VideoWorkoutPage>(new PreviewExercisesPage.IntentType
                    {
                        WorkoutId = model.Id
                    });
                }
                else
                {
                    await NavigationService.NavigateToAsync<WorkoutLandingPage>(page => page.Model = model);
                }
            }
        }

        protected override void SetupListViewHeader()
        {
            ContentStackLayout.Children.Insert(0, SearchBar);
        }

        protected override async Task LoadPageAsync()
        {
            // The list is replaced at the start of every load, so a failed response leaves an
            // empty list rather than the previous results.
            Workouts = new List<Workout.Index>();

            // Starred comes from the base's ShowStarred, Fulltext from the current search text and
            // CategoryIds from the intent id. Results are sorted by title.
            var request = new Index.Request
            {
                UnifiedFilters = new Index.Request.UnifiedFiltersHash
                {
                    Starred = ShowStarred,
                    Fulltext = SearchBar.Text,
                    CategoryIds = RequestHelper.NullOrArray(Intent?.Id)
                },
                UnifiedSorting = new Index.Request.UnifiedSortingHash
                {
                    Title = true,
                    CreatedAt = false
                }
            };

            var controller = new WorkoutsController();
            var response = await controller.IndexAsync(request);
            
            if (response.IsSuccessStatusCode)
            {
                // The private filter is not sent in the request but applied here to the returned
                // list; for example, 10 workouts with 3 private ones leave 3.
                if (ShowPrivateWorkoutsOnly)
                {
                    response.Workouts = response.Workouts.Where(x => x.Visibility == Workout.Index.VisibilityEnum.Private).ToList();
                }
                    
                Workouts.AddRange(response.Workouts);
            }
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            ItemsSource = Workouts;
        }

        protected override void SetupToolbar()
        {
            base.SetupToolbar();

            if (ShouldShowPrivateFilterInToolbar)
            {
                // The initializer sets the text to "all", and the line after the object sets it
                // from the current flag. A page whose ShowPrivateWorkoutsOnly is already true
                // therefore starts with "my".
                ToolbarPrivateWorkoutsButton = new Button
                {
                    StyleClass = new[]{ "ToolbarLayoutButtonToolbarCircleButton" },
                    Text = Localization.AllText,
                    Command = new Command(x =>
                    {
                        // Each tap flips the flag and relabels the button before the reload, so
                        // the reload sees the new flag.
                        ShowPrivateWorkoutsOnly = !ShowPrivateWorkoutsOnly;

                        ToolbarPrivateWorkoutsButton.Text = ShowPrivateWorkoutsOnly ? Localization.MyText : Localization.AllText;
                
                        ReloadContent();
                    })
                };

                ToolbarPrivateWorkoutsButton.Text = ShowPrivateWorkoutsOnly ? Localization.MyText : Localization.AllText;
                
                ToolbarElements.Add(ToolbarPrivateWorkoutsButton);
            }
        }
    }
}
