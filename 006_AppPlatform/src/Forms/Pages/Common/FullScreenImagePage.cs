/*
 * Full-screen viewer for one image, given as an ImageSource or an address, with pinch zoom,
 * panning and a back button on a black page. Both gestures are attached to the content grid: pan
 * moves the image by the change since the previous update, and pinch changes its scale within
 * fixed bounds. Each new page size computes a fit scale, _minScale, and resets the image to it; a
 * pan that ends while the image is at that scale snaps the image back to the centre. The
 * orientation effect added in the constructor is cleared once the page disappears.
 */
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Forms.Effects;
using App.Platform.Ioc;
using System;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Common
{
    [Provides(typeof(FullScreenImagePage))]
    public class FullScreenImagePage : BaseAsyncContentPageWithIntent<object> // Image Source or URL
    {
        #region private
        Image _imagepopup;
        Button _backButton;
        float _delta;
        Grid _gridContent;
        /// <summary>
        /// _width and _height keep the last allocated page size so the fit is redone only when the
        /// size changes; _minScale is the fit scale shared with the pan handler.
        /// </summary>
        double _width, _height, _minScale;
        #endregion

        #region constructor
        public FullScreenImagePage()
        {
            BackgroundColor = Color.Black;
            Effects.Add(new OrientationEffect());

            NavigationPage.SetHasNavigationBar(this, false);
            HideNavigationBar();
        }
        #endregion

        #region override
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The effect is added only in the constructor, so a page shown again after
            // disappearing has no orientation effect.
            Effects.Clear();
        }

        protected override void SetupControls()
        {
            base.SetupControls();

            _gridContent = new Grid();

            _backButton = new Button
            {
                HeightRequest = 50,
                WidthRequest = 50,
                Margin = Device.RuntimePlatform == "iOS"
                    ? new Thickness(0, 40, 0, 0)
                    : new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Command = new AsyncCommand(() => NavigationService.PopAsync(false))
            };

            AppLayout.SetTintColor(_backButton, Color.White);
            AppLayout.SetBackgroundImage(_backButton, "LeftArrow.svg");

            _imagepopup = new Image
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // TotalX and TotalY grow from the gesture's start, so these keep the previous totals
            // and only the difference is applied: totals of 10 and then 25 move the image by 10
            // and then by 15.
            double deltaX = 0, deltaY = 0;
            var panGestureRecognizer = new PanGestureRecognizer();
            panGestureRecognizer.PanUpdated += (sender, args) =>
            {
                switch (args.StatusType)
                {
                    case GestureStatus.Running:
                        if (args.TotalX != 0) _imagepopup.TranslationX += args.TotalX - deltaX;
                        if (args.TotalY != 0) _imagepopup.TranslationY += args.TotalY - deltaY;
                        deltaX = args.TotalX;
                        deltaY = args.TotalY;
                        break;
                    case GestureStatus.Canceled:
                    case GestureStatus.Completed:
                        deltaX = 0;
                        deltaY = 0;

                        // The offset is cleared only while the image is at exactly the fit scale;
                        // a zoomed image keeps where it was moved.
                        if (_imagepopup.Scale == _minScale)
                        {
                            _imagepopup.TranslationX = 0;
                            _imagepopup.TranslationY = 0;
                        }

                        break;
                }
            };

            var pinchGestureRecognizer = new PinchGestureRecognizer();
            pinchGestureRecognizer.PinchUpdated += (sender, args) =>
            {
                switch (args.Status)
                {
                    case GestureStatus.Started:
                        _delta = 0;
                        break;
                    case GestureStatus.Running:
                        // Each update sets _delta to (1 - args.Scale), so pinching out (scale
                        // above 1) lowers _delta and raises the result; with Scale 2 and update
                        // 1.1, _delta is -0.1 and the result is 2.1.
                        _delta = (float)(1 - args.Scale);
                        // Results strictly between 1 and 5 are taken, 5 or more is pinned to 5,
                        // and 1 or less is ignored, leaving the scale unchanged. For example,
                        // scale 4.95 and an update of 1.1 give 5.05, which becomes 5.
                        double value = _imagepopup.Scale - _delta;

                        if (value > 1 && value < 5)
                        {
                            _imagepopup.Scale = value;
                        }
                        else
                        {
                            if (value >= 5)
                            {
                                _imagepopup.Scale = 5;
                            }
                        }

                        break;
                    case GestureStatus.Completed:
                    case GestureStatus.Canceled:
                        _delta = 0;
                        break;
                }
            };

            // The recognizers sit on the grid, not on the image, so gestures work anywhere on the
            // page.
            _gridContent.GestureRecognizers.Add(pinchGestureRecognizer);
            _gridContent.GestureRecognizers.Add(panGestureRecognizer);
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            // The button is added after the image, so in the shared cell it is drawn on top.
            _gridContent.Children.Add(_imagepopup);
            _gridContent.Children.Add(_backButton);

            Content = _gridContent;
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            if (Intent is ImageSource)
            {
                _imagepopup.Source = (ImageSource)Intent;
                return;
            }

            if (Intent is string | Intent is String)
            {
                // Address intents load the original resolution through the image cache.
                _imagepopup.SourceFromCache(Intent as string, null, ImageResolution.Original);
                return;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Repeated calls with the same size, which layout can produce, leave the zoom and
            // offset as they are.
            if (_width != width || _height != height)
            {
                _width = width;
                _height = height;

                // Before the image has been measured its Width is not above 1, so nothing is
                // computed and the scale stays as it was.
                if (_imagepopup.Width > 1)
                {
                    if (_width > _height)
                    {
                        // In landscape the image is fitted by its smaller side: an 800x400 page
                        // with a 300x400 image gives 800 / 300, about 2.67, and with a 400x200
                        // image gives 400 / 200 = 2. In portrait the scale is 1.
                        _minScale = _imagepopup.Width < _imagepopup.Height ? (_width / _imagepopup.Width) : (_height / _imagepopup.Height);
                    }
                    else
                    {
                        _minScale = 1;
                    }

                    _imagepopup.Scale = _minScale;
                    _imagepopup.TranslationX = 0;
                    _imagepopup.TranslationY = 0;
                }
            }
        }
        #endregion
    }
}
