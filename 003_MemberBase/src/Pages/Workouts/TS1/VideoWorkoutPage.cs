/*
 * Lays out the video workout page as a grid with the inherited video view in row 1 and the scroll
 * area in row 2. Row 0 is left empty, and the base layout handler is hooked after Content is set.
 */
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Member.Base.Pages.Workouts.TS1
{
    public class VideoWorkoutPage : Member.Base.Pages.Workouts.VideoWorkoutPage
    {
        protected override void SetupLayout()
        {
            base.SetupLayout();
            
            var gridLayout = new Grid();
            
            gridLayout.SetStyleClass("PageLayout");

            gridLayout.Children.Add(VideoView, 0, 1);
            gridLayout.Children.Add(BottomScrollView, 0, 2);

            Content = gridLayout;

            gridLayout.LayoutChanged += OnRootStackLayoutChanged;
        }
    }
}
