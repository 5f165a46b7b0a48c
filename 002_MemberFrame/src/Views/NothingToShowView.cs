/*
 * Replaces the base empty-state layout with the base Label inside a black padded box, followed by
 * a separator line, centered vertically.
 */
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Member.Frame.Views;
using Xamarin.Forms;

namespace Member.Frame.Views
{
    [Provides(typeof(Member.Base.Views.NothingToShowView))]
    public class NothingToShowView : Base.Views.NothingToShowView
    {
        public NothingToShowView()
        {
            NavigableElementHelper.SetStyleClass(this, "NothingToShowView");

            var borderLine = new BoxView();
            NavigableElementHelper.SetStyleClass(borderLine, "BottomNothingToShowSeparator");

            // Spacing 0 keeps the separator flush against the black box.
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children =
                {
                    new Grid()
                    {
                        // Thickness(20, 40) puts 20 units left and right and 40 units above and
                        // below the label.
                        BackgroundColor = Color.Black,
                        Padding = new Thickness(20, 40),
                        Children =
                        {
                            Label
                        }    
                    },
                    borderLine,
                }
            };
        }
    }
}
