/*
 * Shows one trainer's profile: cover image, name with an underline, scrollable biography, and a
 * book button that opens the club schedule for that trainer. LoadPageAsync fetches the trainer by
 * ModelId into Model. OnPageLoaded then copies Model into the labels and the image. SetupLayout
 * builds the whole grid itself and does not call the base layout.
 */
using System.Threading.Tasks;
using App.Platform.Commands;
using App.Platform.Exceptions;
using App.Platform.Extensions;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using Brasalia.Core.Api;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.Trainers.Show;
using Member.Base.Pages.Schedule;
using Xamarin.Forms;

namespace Member.Frame.Pages.Trainers
{
    [Provides(typeof(Base.Pages.Trainers.TrainerPage))]
    public class TrainerPage : Base.Pages.Trainers.TrainerPage
    {
        /// <summary>
        /// This page owns the cover image; NameLabel, BiographyLabel and BookButton come from the
        /// base class.
        /// </summary>
        readonly Image _coverImage = new Image();
        protected override void SetupLayout()
        {
            var layout = new Grid();
            NavigableElementHelper.SetStyleClass(layout, "MainLayout");
            
            NavigableElementHelper.SetStyleClass(_coverImage, "CoverImage");
            layout.Children.Add(_coverImage);
            
            NavigableElementHelper.SetStyleClass(NameLabel, "TrainerNameLabel");
            var view = new BoxView();
            NavigableElementHelper.SetStyleClass(view, "UnderlineTrainerNameView");
            
            var stackLayout = new StackLayout
            {
                StyleClass = new System.Collections.Generic.List<string> { "UnderlineTrainerNameLayout" },
                Children = {NameLabel, view }
            };
            
            // In the grid, row 0 holds the cover and row 1 the name block. The biography scroll
            // view spans rows 2 and 3, and row 3 also holds the book button, which is therefore
            // drawn over the bottom of the biography area.
            layout.Children.Add(stackLayout, 0, 1);

            var scrollView = new ScrollView
            {
                Content = BiographyLabel
            };
            layout.Children.Add(scrollView, 0, 2);
            Grid.SetRowSpan(scrollView, 2);
            
            NavigableElementHelper.SetStyleClass(BookButton, "BookTrainerButton");
            BookButton.CornerRadius = 27;
            BookButton.Command = new AsyncCommand(async () => {
                    await NavigationService.NavigateToAsync<ClubSchedulePage>(page =>
                    {
                        // -1 as the location list together with this trainer's index opens the
                        // schedule for that trainer; opened by id only (a single search result, a
                        // link), the loaded trainer stands for the index.
                        page.DefaultLocation = new long[] { -1 };
                        page.Trainer = ModelIndex ?? new Base.Api.Models.Serialize.Trainer.Index { Id = Model.Id, Name = Model.Name };
                    }, true);
                }
            );
            
            layout.Children.Add(BookButton, 0, 3);
            
            Content = layout;
        }

        protected override async Task LoadPageAsync()
        {
            var response = await new TrainersController().ShowAsync(ModelId);
            // On failure Model stays unchanged; OnPageLoaded shows nothing while it is null.
            if (response.IsSuccessStatusCode)
            {
                Model = response.Trainer;
            }
        }

        protected override void OnPageLoaded()
        {
            if (Model == null)
                return;

            NameLabel.Text = Model.Name;
            if (!string.IsNullOrEmpty(Model.Bio))
            {
                // Line breaks become <br/> tags, so "Coach\nRunner" turns into "Coach<br/>Runner";
                // an empty or missing bio leaves the label untouched.
                BiographyLabel.Text = Model.Bio.Replace("\n", "<br/>");
            }
            // The cover photo's Path is preferred, and its Url is used only when Path is null;
            // with no cover photo, null is passed.
            _coverImage.SourceFromCache(
                Model.CoverPhoto?.Path ?? Model.CoverPhoto?.Url);
        }

        /// <summary>
        /// Left empty so the page adds no toolbar items, and the base toolbar setup is not called.
        /// </summary>
        protected override void SetupToolbar()
        {
            
        }
    }
}
