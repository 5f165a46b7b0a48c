/*
 * Replaces the base OccurrencePage through Provides with its own grid. The media views sit at the
 * top and share row 0. Below them come a header stack, a scrollable description, tag images and
 * the action view in rows 1 to 4. OnPageLoaded fills the labels from Model using club time and
 * Localization.Culture, and it binds the tags. OnIntentSet derives the page color from the
 * activity category. When credits run short, a one-click purchase starts, and on success the page
 * pops back to an OccurrencePage and retries the action.
 */
using App.Platform.Forms.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Member.Base.Api.Models.Serialize.Occurrence;
using Member.Base.Helpers;
using Member.Base.Pages.Schedule;
using Member.Base.Services;
using Member.Frame.Extensions;
using Brasalia.Core.Api;
using Xamarin.Forms;
using App.Platform.Utils;
using App.Platform.Ioc;

namespace Member.Frame.Pages.Schedule
{
    [Provides(typeof(Member.Base.Pages.Schedule.OccurrencePage))]
    public class OccurrencePage : Member.Base.Pages.Schedule.OccurrencePage
    {
        /// <summary>
        /// Created once and filled by binding in OnPageLoaded. Its item template turns each tag
        /// into an image.
        /// </summary>
        private readonly StackLayout _tagsLayout = new StackLayout();
        private readonly BoxView _separator = new BoxView();

        /// <summary>
        /// Assigned in OnIntentSet from ActivityCategoryId through SetField.
        /// </summary>
        private Color _occurenceColor;
        public Color OccurenceColor { 
            get => _occurenceColor;
        set => SetField(ref _occurenceColor, value);
        }

        protected override  void SetupLayout()
        {
            // A fresh Grid replaces the layout. Image, LivestreamButton and VideoView are added
            // without a row or column, so they overlap in cell 0,0.
            PageLayout = new Grid();
            PageLayout.SetStyleClass("MainLayout");
            PageLayout.Children.Add(Image);
            PageLayout.Children.Add(LivestreamButton);
            PageLayout.Children.Add(VideoView);

            ServiceTitleLabel.SetStyleClass("ServiceTitleLabel");
            TimeLabel.SetStyleClass("ServiceSubtitleLabel");
            LocationLabel.SetStyleClass("ServiceSubtitleLabel");
            TrainerLabel.SetStyleClass("CoachNameLabel");
            ServiceDurationLabel.SetStyleClass("DurationLabel");
            ServiceDescriptionLabel.SetStyleClass("DescriptionLabel");
            _separator.SetStyleClass("UnderlineTitleView");

            var titleLayout = new StackLayout
            {
                StyleClass = new List<string>()
                {
                    "UnderlineTitleLayout",
                },
                Children =
                {
                    ServiceTitleLabel,
                    _separator,
                }
            };

            var infoLayout = new StackLayout
            {
                StyleClass = new List<string>()
                {
                   
                    "TrainingInfoLayout",
                },
                Children =
                {
                    TrainerLabel,
                    ServiceDurationLabel,
                }
            };

            _tagsLayout.SetStyleClass("TagsLayout");
            BindableLayout.SetItemTemplate(_tagsLayout, new DataTemplate(() =>
            {
                var image = new Image();
                // The TagImageUrl path is resolved against each element of Model.Tags, which
                // becomes the items source in OnPageLoaded.
                image.SetBinding(Xamarin.Forms.Image.SourceProperty, "TagImageUrl");
                image.SetStyleClass("TagItem");
                return image;
            }));

            var headerLayout = new StackLayout()
            {
                Children =
                {
                    titleLayout,
                    TimeLabel,
                    LocationLabel,
                    infoLayout,
                    // The base page's stack, left with the booked spot ("Bike N") once its labels move here.
                    DescriptionStack,
                }
            };

            // Rows 1 to 4 below the media hold the header, the scrolling description, the tags and
            // then ActionView.
            PageLayout.Children.Add(headerLayout, 0, 1);
            PageLayout.Children.Add(new ScrollView()
            {
                Content = ServiceDescriptionLabel
            }, 0, 2);

           
            PageLayout.Children.Add(_tagsLayout, 0, 3);
            PageLayout.Children.Add(ActionView, 0, 4);

            Content = PageLayout;
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            // When Model is null, the labels keep their earlier text and the tags stay unbound.
            if (Model == null)
            {
                return;
            }

            ServiceTitleLabel.Text = Model.ServiceTitle.RemoveAwesomeBracketForFastSorting();

            TrainerLabel.Text = Localization.OccurrencePage.With + " " + Model.TrainerName;
            // The date and the time both come from ToClubTime and are formatted with
            // Localization.Culture. This label gets the date, and LocationLabel gets the HH:mm
            // time.
            TimeLabel.Text = Model.OccursAt.ToClubTime().ToString("ddddd dd MMM", Localization.Culture);
            // The singular unit is used only when TotalMinutes is 1 or less. For example, 45 gives
            // "45" plus the lowercased Mins text, and 1 gives the Min text. TotalMinutes is a
            // double, so 1.5 still takes the plural.
            ServiceDurationLabel.Text = $"{Model.Duration.TotalMinutes} {((Model.Duration.TotalMinutes > 1)? Localization.ServicePage.Mins : Localization.ServicePage.Min ).ToLower()}";
            var locationpart = Localization.OccurrencePage.At + " " + Model.LocationName;

            // The result is the time, a space, then the localized At word and the location name,
            // for example "18:30 " followed by locationpart.
            LocationLabel.Text = Model.OccursAt.ToClubTime().ToString("HH:mm", Localization.Culture) + " " + locationpart;

            BindableLayout.SetItemsSource(_tagsLayout, Model.Tags);
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // This runs on each intent set, so the color follows the ActivityCategoryId passed by
            // MySchedulePage's tap handler.
            OccurenceColor = OccurrenceHelper.GetActivityCategoryColor(ActivityCategoryId);
        }

        protected override async Task NotEnoughCreditsHandler(Member.Base.Api.Models.Serialize.Occurrence.Action action)
        {
            
            PurchaseService purchaser = Resolver.Resolve<PurchaseService>();

            // The callback is assigned before the purchase starts. On success it pops back to the
            // nearest OccurrencePage, then calls PerformAction again with the current Model and
            // the same action.
            purchaser.SuccessCallback = async (model) =>
            {
              
               await NavigationService.PopToAsync((page) => page is Member.Base.Pages.Schedule.OccurrencePage);
               PerformAction(Model, action);
            };
            // The purchase is made for this occurrence's ServiceId and TrainerId.
            await purchaser.OneClickPurchase(Model.ServiceId, Model.TrainerId);
        }
    }
}
