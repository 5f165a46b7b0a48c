/*
 * Commitment page that shows a confirmation's images as slides and offers Cancel and OK only once
 * the last slide is reached. The carousel is fed with the image addresses when Confirmation is
 * assigned, and each change of position shows or hides the button grid. Because OnConfirmationSet
 * uses both the carousel and the grid, Confirmation must be assigned after SetupControls and
 * SetupLayout have run.
 */
using App.Platform.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace App.Platform.Forms.Pages.Commitment
{
    [Provides(typeof(ImageSlidesCommitmentPage))]
    public class ImageSlidesCommitmentPage : BaseCommitmentPage
    {
        Grid _buttonsGrid;

        public CarouselView Carousel { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            ((Button)DeclineButton).Text = Localization.Cancel.ToUpper();
            ((Button)AcceptButton).Text = Localization.CommitmentPage.Ok.ToUpper();

            // Loop is off, so the last position is a real end and the user cannot wrap back to the
            // first slide.
            var carousel = new CarouselView()
            {
                Loop = false,
                ItemTemplate = new DataTemplate(() =>
                 {
                     var image = new Image()
                     {
                         Aspect = Aspect.AspectFit
                     };

                     // The path "." binds each item, an image address, straight to the image
                     // source.
                     image.SetBinding(Image.SourceProperty, ".");

                     return image;
                 }),
            };
            // Runs on every change of slide and re-checks whether the buttons should show.
            carousel.PositionChangedCommand = new Command(this.OnItemAppearing);

            Carousel = carousel;
        }

        protected override void SetupLayout()
        {
            var buttonsGrid = new Grid()
            {
                IsVisible = false,
                ColumnSpacing = 0,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 60,
            };

            // Both buttons share row 0; SwapButtons decides which one takes the left column.
            buttonsGrid.Children.Add(DeclineButton, SwapButtons ? 0 : 1, 0);
            buttonsGrid.Children.Add(AcceptButton, SwapButtons ? 1 : 0, 0);

            _buttonsGrid = buttonsGrid;

            // The carousel and the grid share one cell, so the buttons lie over the bottom of the
            // slides, where EndAndExpand pushes them.
            Content = new Grid()
            {
                Children =
                {
                    Carousel,
                    _buttonsGrid
                }
            };
        }

        protected override void OnConfirmationSet()
        {
            base.OnConfirmationSet();

            Carousel.ItemsSource = Confirmation.ImageUrls;
            // With a single image no position change may ever come, so the buttons show at once;
            // with 3 images they start hidden.
            _buttonsGrid.IsVisible = Confirmation.ImageUrls.Length == 1;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The bottom padding follows the iOS bottom safe-area inset, so the buttons sit above
            // it.
            var safeArea = On<iOS>().SafeAreaInsets();

            _buttonsGrid.Padding = new Thickness(0, 0, 0, safeArea.Bottom);
		}

        void OnItemAppearing(object obj)
        {
            // With 3 images the buttons show only at position 2, and swiping back to 0 or 1 hides
            // them again.
            _buttonsGrid.IsVisible = Carousel.Position == Confirmation.ImageUrls.Length - 1;
        }
    }
}
