/*
 * Tutorial shown one image at a time, with a bar of buttons at the bottom, that ends by calling
 * AcceptEula. The constructor picks, from the configured tutorial asset sets, the set whose ratio
 * is closest to the display's height-to-width ratio. Index moves through that set: OnNext advances
 * it, fades the content and redraws. UpdateBottomButtonsLayout shows one full-width button on the
 * first and last image, and Close and Next halves on the images in between. _isBusy stops a second
 * tap from advancing twice during the fade, and Close is ignored while it is set.
 */
namespace App.Platform.Forms.Pages.Commitment
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Brasalia.Core;
    using Ioc;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    [Provides(typeof(TutorialCommitmentPage))]
    public class TutorialCommitmentPage : BaseCommitmentPage
    {
        /// <summary>
        /// Resource names of the chosen set, one per tutorial step; Count follows its length and is
        /// 0 when it is null.
        /// </summary>
        private string[] _asset;
        private bool _isBusy;

        public Button CloseButton { get; set; }
        public Button NextButton { get; set; }
        public Button ContinueButton { get; set; }
        public ContentView BottomSeparator { get; set; }
        public AbsoluteLayout BottomLayout { get; set; }
        public Image MainImage { get; set; }

        protected int Index { get; set; }
        protected int Count => _asset?.Length ?? 0;

        public TutorialCommitmentPage()
        {
            // Figure device ratio
            var deviceRatio = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Width;

            // Figure closest ratio weighted item
            var weightedRatios = GlobalConfig.TutorialAssets.Select(x => 
                    new
                    {
                        RatioDiff = Math.Abs(x.Ratio - deviceRatio),
                        x.Asset
                    });

            // Figure weighted item set
            var minRatioDiff = weightedRatios.Min(x => x.RatioDiff);
            // With set ratios 1.78 and 2.17 and a device ratio of 2.1, the differences are 0.32
            // and 0.07, so the 2.17 set wins; on a tie the first set is taken. Min throws if
            // TutorialAssets is empty.
            _asset = weightedRatios.First(x => Math.Abs(x.RatioDiff - minRatioDiff) <= Double.Epsilon)
                .Asset;
        }

        protected override void SetupControls()
        {
            base.SetupControls();

            // Build bottom buttons layout
            BottomLayout = new AbsoluteLayout
            {
                StyleClass = new[] { "ProgressiveBottomLayout" }
            };
            BottomSeparator = new ContentView
            {
                StyleClass = new[] { "Separator" }
            };
            CloseButton = new Button {
                StyleClass = new[] { $"{nameof(CloseButton)}", "ProgressiveBottomLayoutButton" },
                Command = new Command(OnClose),
                Text = Localization.Close.ToUpper()
            };
            NextButton = new Button {
                StyleClass = new[] { "ProgressiveBottomLayoutButton" },
                Command = new Command(OnNext),
                Text = Localization.CommitmentPage.Next.ToUpper()
            };
            // Has no text here because UpdateBottomButtonsLayout sets it; it shares OnNext with
            // NextButton.
            ContinueButton = new Button {
                StyleClass = new[] { "ProgressiveBottomLayoutButton" },
                Command = new Command(OnNext)
            };

            // Build page content
            MainImage = new Image();
        }
        
        protected override void SetupLayout()
        {
            base.SetupLayout();

            HideNavigationBar();

            // Layout bottom buttons
            var layout = new AbsoluteLayout();
            BottomLayout.Children.Add(CloseButton);
            BottomLayout.Children.Add(NextButton);
            BottomLayout.Children.Add(ContinueButton);
            BottomLayout.Children.Add(BottomSeparator);
            var allFlags = (AbsoluteLayoutFlags) AbsoluteLayoutFlags.All;
            AbsoluteLayout.SetLayoutFlags(CloseButton, allFlags);
            // Proportional bounds: Close fills the left half of the bar, Next is anchored to the
            // right edge with half the width, and Continue fills the whole bar.
            AbsoluteLayout.SetLayoutBounds(CloseButton, new Rectangle(0, 0, 0.5, 1));
            AbsoluteLayout.SetLayoutFlags(NextButton, allFlags);
            AbsoluteLayout.SetLayoutBounds(NextButton, new Rectangle(1, 0, 0.5, 1));
            AbsoluteLayout.SetLayoutFlags(ContinueButton, allFlags);
            AbsoluteLayout.SetLayoutBounds(ContinueButton, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(BottomSeparator, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.HeightProportional);
            // Centred horizontally by proportional X 0.5, with an absolute width of 2 and the full
            // bar height.
            AbsoluteLayout.SetLayoutBounds(BottomSeparator, new Rectangle(0.5, 0, 2, 1));

            // Layout content
            layout.Children.Add(
                MainImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            // Full width, anchored to the bottom by proportional Y 1, with an absolute height of
            // 80; this matches the 80 bottom margin SetImage gives the image, so the two do not
            // overlap.
            layout.Children.Add(BottomLayout, new Rectangle(0, 1, 1, 80), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);

            // Wrap all
            Content = layout;
            // Queued on the main thread; this draws image 0 and sets the starting button state.
            Device.BeginInvokeOnMainThread(UpdateContent);
        }

        protected void UpdateContent()
        {
            UpdateBottomButtonsLayout();

            // Update content
            if (Index >= 0 && Index < Count && GlobalConfig.TutorialAssets != null)
            {
                // Groups the margin, aspect and source changes so they are applied together.
                MainImage.BatchBegin();

                // Load image from assets
                SetImage();

                MainImage.BatchCommit();
            }
        }

        protected virtual void SetImage()
        {
            MainImage.Margin = new Thickness(0, 0, 0, 80);
            MainImage.Aspect = Aspect.Fill;
            MainImage.Source = ImageSource.FromResource(_asset[Index], GetType().Assembly);
        }

        protected void UpdateBottomButtonsLayout()
        {
            // Update text for last index
            var continueModeActivated = Index <= 0 || Index >= (Count - 1);
            ContinueButton.Text = (Index == 0 ? Localization.Continue : Localization.Finish).ToUpper();
            ContinueButton.IsVisible = continueModeActivated;
            CloseButton.IsVisible = !continueModeActivated;
            NextButton.IsVisible = !continueModeActivated;
            BottomSeparator.IsVisible = !continueModeActivated;
        }

        protected virtual Task BlinkContent()
        {
            // Disable content
            Content.IsEnabled = false;

            // Trigger fire anim
            var animation = new Animation();
            // Opacity drops from 1 to 0.5 in the first half and returns in the second half; the
            // content is enabled again in the finished callback.
            animation.Add(0, 0.5, new Animation(v => Content.Opacity = v, 1, 0.5));
            animation.Add(0.5, 1, new Animation(v => Content.Opacity = v, 0.5, 1));
            // Runs on BottomLayout as "bottomAnim" for 1000 ms in 16 ms steps; the method returns
            // after 500 ms, at the dimmest point, so the image is swapped while it is faded.
            animation.Commit(BottomLayout, "bottomAnim", 16, 1000, Easing.CubicInOut,
                (d, b) =>
                {
                    Content.IsEnabled = true;
                });

            // Wait half the animation
            return Task.Delay(500);
        }

        protected async void OnNext()
        {
            // Dispose if busy
            if (_isBusy) return;
            // Set before the first await, so a second tap during the fade returns at once.
            _isBusy = true;

            try
            {
                // Advance
                Index++;

                // Continue, if not done
                if (Index == Count)
                {
                    AcceptEula();
                    return;
                }

                // The image and buttons change only after this half-way wait.
                await BlinkContent();

                // Define new content
                Device.BeginInvokeOnMainThread(UpdateContent);
            }
            finally
            {
                // Cleared in finally so that both the early EULA return and an exception re-enable
                // taps.
                _isBusy = false;
            }
        }

        protected void OnClose()
        {
            // Ignored during a fade; otherwise the EULA is accepted at once and the remaining
            // images are skipped.
            if (_isBusy) return;
            AcceptEula();
        }
    }
}
