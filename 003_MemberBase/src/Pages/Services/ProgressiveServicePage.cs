/*
 * Shows a service with a full-width 16:9 cover image at the top, and beneath it the title,
 * location, combined duration and group size, description and book button. It inherits
 * ServicePage's loading, starring and booking. It replaces only the layout and adds the image,
 * location label and duration/size label. OnPageLoaded first lets the base fill the shared labels
 * from Model, then fills the extra ones and restyles the title.
 */
using Xamarin.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using App.Platform.Extensions;
using Ioc = App.Platform.Ioc;

namespace Member.Base.Pages.Services
{
    public class ProgressiveServicePage : ServicePage
    {
		/// <summary>
		/// Stands in for the base DurationLabel and GroupSizeLabel, which this layout does not
		/// place, by showing both values on one line.
		/// </summary>
		public Label DurationSizeLabel { get; } = new Label
		{
			StyleClass = new[] { "ScrollerStackLayoutLabel", "ProgressiveBold" },
			ClassId = "ProgressiveBold"
		};
		public Label LocationLabel { get; } = new Label
		{
			StyleClass = new[] { "StackLayoutStackLayoutLabelLocationLabel" }
		};
		public Image Image { get; } = new Image { Aspect = Aspect.AspectFill };
		protected override void SetupLayout()
        {
            RelativeLayout relativeLayout = new RelativeLayout();
            // The image spans the full width at a 16:9 ratio; for example, a page 360 wide gives
            // an image 202.5 tall.
            relativeLayout.Children.Add(Image,
                Constraint.RelativeToParent((parent) => 0),
                Constraint.RelativeToParent((parent) => 0),
                Constraint.RelativeToParent((parent) => parent.Width),
                Constraint.RelativeToParent((parent) => parent.Width / 16 * 9)
            );
			
			StackLayout stackLayout;
            // The details stack starts where the image ends, with height Height - imageHeight + 1.
            // On a 360×640 page it starts at 202.5 and ends at 641, one unit past the bottom.
            relativeLayout.Children.Add(stackLayout = new StackLayout
			{
				StyleClass = new []{"StackLayoutLabelsLayout"},
				ClassId = "LabelsLayout",
				Children =
				{
					new StackLayout
					{
						// TitleLabel, DescriptionLabel and BookButton are created in
						// ServicePage.SetupControls and are null until it has run.
						Children =
						{
							TitleLabel,
							LocationLabel
						}
					},
                    new ContentView
                    {
						StyleClass = new []{"Separator"}, 
						ClassId = "Separator",
						StyleId = "Separator" 
					},
					new ScrollView
					{
                        ClassId = "Scroller",
						Content = new StackLayout
						{
							StyleClass = new []{"ScrollerStackLayout"},
							Children =
							{
								DurationSizeLabel,
								DescriptionLabel
							}
						}
					},
					new StackLayout
					{
						StyleClass = new []{"ProgressiveBottomStackLayout"},
						ClassId = "ProgressiveBottomLayout",
						Children =
						{
							BookButton
						}
					}
				}
			},
                Constraint.RelativeToParent((parent) => 0),
                Constraint.RelativeToParent((parent) => parent.Width / 16 * 9),
                Constraint.RelativeToParent((parent) => parent.Width),
                Constraint.RelativeToParent((parent) => parent.Height - parent.Width / 16 * 9 + 1));

            Content = relativeLayout;
        }

        protected override void OnPageLoaded()
        {
            // The base call sets TitleLabel.Text from Model first; the upper-casing further down
            // works on that text.
            base.OnPageLoaded();
            if (Model == null) 
                return;

            // Loads the service image through the cache at medium resolution and also passes the
            // club's default trainer cover URL.
            Image.SourceFromCache(
                Model.ServiceImageUrl,
                Ioc.Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings.TrainerDefaultCoverWallUrl,
                ImageResolution.Medium
            );

			string durationTimeString = string.Empty;
            // The hours part is left out when it is zero. For example, hours 0, minutes 45 and
            // size 1 give "45 [Mins] | 1 [Attendees]" in the localized words.
            if (Model.DurationInHours > 0)
			{
                durationTimeString += $"{Model.DurationInHours} {Localization.ServicePage.Hours} ";
            }

            durationTimeString += $"{Model.DurationInMinutes} {Localization.ServicePage.Mins} | {Model.GroupSize} {Localization.ServicePage.Attendees}";

			DurationSizeLabel.Text = durationTimeString;

            var location = Ioc.Resolver.Resolve<IRuntimeSettingsService>().Locations?.Current;
			// Without a current location, the label keeps its previous text, which is empty on the
			// first load.
			if(null != location)
			{
				// A location with a parent name reads as "[At] Parent (Name)"; otherwise it reads
				// "[At] Name".
				LocationLabel.Text = $"{Localization.OccurrencePage.At} " + (
					string.IsNullOrWhiteSpace(location.ParentName)
						? location.Name
						: $"{location.ParentName} ({location.Name})"
				);
			}

			TitleLabel.Text = UIConfig.ToUpperIfConfigured(TitleLabel.Text);
			TitleLabel.StyleClass = new[] 
			{ 
				"StackLayoutStackLayoutLabelTitleLabel", 
				"ProgressiveBold"
			};
			TitleLabel.ClassId += " ProgressiveBold";
        }
    }
}
