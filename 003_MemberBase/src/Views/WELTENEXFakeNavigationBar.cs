/*
 * Custom navigation bar holding two stacked contents, only one of them visible at a time. The
 * normal row has a back button, a title and a search button. The search area has a search bar and
 * a Library/Downloads segment switch. The two Toggle methods change Mode, the height request and
 * both visibilities together. The host assigns Reload, which is called when the search text, the
 * segment or the mode changes.
 */
using System;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using Xamarin.Forms;

namespace Member.Base.Views
{
    public class WELTENEXFakeNavigationBar : StackLayout
    {
        public enum NavbarMode
        {
            None,
            Normal,
            Search
        }

        public NavbarMode Mode { get; set; } = NavbarMode.Normal;

        public bool ShowDownloaded { get; set; }

        public Action Reload;

        public StackLayout NormalContents { get; set; }

        public Label TitleLabel { get; set; }

        public StackLayout SearchContents { get; set; }

        public App.Platform.Forms.Controls.SearchBar SearchBar { get; set; }

        public WELTENEXFakeNavigationBar()
        {
            // On iOS the 20 units of top padding are part of the 64-unit normal height that
            // ToggleToNormalMode requests.
            Padding = new Thickness(0, (Device.RuntimePlatform == "iOS") ? 20 : 0, 0, 0);
            IsClippedToBounds = true;

            SetupNormalContents();
            SetupSearchContents();

            Children.Add(NormalContents);
            Children.Add(SearchContents);

            // Both contents must exist before this call because it sets their visibility. It calls
            // Reload with ?.Invoke, so it can run before any host has set Reload.
            ToggleToNormalMode();
        }
        
        protected void SetupNormalContents()
        {
            TitleLabel = new Label
            {
                ClassId = "Title",
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center
            };

            NormalContents = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Button
                    {
                        ClassId = "Home",
                        Command = new Command(() =>
                        {
                            // Pops the current page from this element's navigation stack without
                            // awaiting it.
                            Navigation.PopAsync();
                        })
                    },
                    TitleLabel,
                    new Button
                    {
                        ClassId = "Search",
                        Command = new Command(ToggleToSearchMode)
                    }
                }
            };
        }

        protected void SetupSearchContents()
        {
            SearchBar = new App.Platform.Forms.Controls.SearchBar()
            {
                BackgroundColor = Color.Transparent,
                CancelCommand = new Command(ToggleToNormalMode)
            };

            // Each text change triggers a reload, so the host is called on every keystroke.
            SearchBar.TextChanged += (sender, e) =>
            {
                Reload();
            };

            var librarySegmentButton = new Button()
            {
                ClassId = "Selected",
                Text = "Library"
            };

            var downloadsSegmentButton = new Button()
            {
                ClassId = "",
                Text = "Downloads"
            };

            // The two segment commands keep ShowDownloaded and the "Selected" ClassId in step, so
            // exactly one button carries it. Each tap reloads, even when the segment that is
            // already selected is tapped again.
            librarySegmentButton.Command = new Command(() =>
            {
                ShowDownloaded = false;

                librarySegmentButton.ClassId = "Selected";
                downloadsSegmentButton.ClassId = "";
                
                Reload();
            });

            downloadsSegmentButton.Command = new Command(() =>
            {
                ShowDownloaded = true;

                librarySegmentButton.ClassId = "";
                downloadsSegmentButton.ClassId = "Selected";

                Reload();
            });
            
            var segmentLayout = new RelativeLayout
            {
                ClassId = "Segment"
            };

            // Both buttons are inset by borderWidth, leaving a one-unit frame of the container
            // around them. With a parent 200 wide and 30 high, Library sits at x 1 and Downloads
            // at x 100. Each is 99 wide and 28 high, which leaves one unit on the right.
            var borderWidth = 1;

            segmentLayout.Children.Add(librarySegmentButton,
               Constraint.Constant(borderWidth),
               Constraint.Constant(borderWidth),
               Constraint.RelativeToParent((p) => { return (p.Width - 2 * borderWidth) / 2; }),
               Constraint.RelativeToParent((p) => { return p.Height - 2 * borderWidth; })
            );

            segmentLayout.Children.Add(downloadsSegmentButton,
               Constraint.RelativeToParent((p) => { return (borderWidth + (p.Width - 2) / 2); }),
               Constraint.Constant(borderWidth),
               Constraint.RelativeToParent((p) => { return (p.Width - 2 * borderWidth) / 2; }),
               Constraint.RelativeToParent((p) => { return p.Height - 2 * borderWidth; })
            );
            
            SearchContents = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    SearchBar,
                    segmentLayout
                }
            };
        }

        public void ToggleToSearchMode()
        {
            // Search mode requests 105 units of height on every platform, enough for the search
            // bar and the segment row.
            HeightRequest = (Device.RuntimePlatform == "iOS") ? 105 : 105;

            Mode = NavbarMode.Search;
            
            NormalContents.IsVisible = false;
            SearchContents.IsVisible = true;

            // Focusing lets typing start at once, and the Reload that follows lets the host react
            // to the mode change.
            SearchBar.Focus();

            Reload();
        }

        public void ToggleToNormalMode()
        {
            HeightRequest = (Device.RuntimePlatform == "iOS") ? 64 : 55;

            Mode = NavbarMode.Normal;

            NormalContents.IsVisible = true;
            SearchContents.IsVisible = false;

            Reload?.Invoke();
        }
    }
}
