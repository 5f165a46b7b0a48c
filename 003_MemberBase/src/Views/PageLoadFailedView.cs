/*
 * Vertically centered stack with a localized load-failure message and a retry button below it. The
 * caller passes in the command the button runs, so what a retry does is decided outside this view;
 * the localization object is resolved once and used for both texts.
 */
using App.Platform.Ioc;
using Xamarin.Forms;

namespace Member.Base.Views
{
    public class PageLoadFailedView : StackLayout
    {
        public Label Label { get; set; }
        public Button Button { get; set; }

        public PageLoadFailedView(Command command)
        {
            VerticalOptions = LayoutOptions.CenterAndExpand;

            var localization = Resolver.Resolve<Localization>();

            Label = new Label
            {
                Text = localization.MenuPage.FailedLoadData,
                HorizontalTextAlignment = TextAlignment.Center
            };

            Button = new Button
            {
                Text = localization.MenuPage.Retry,
                Command  = command
            };

            Children.Add(Label);
            Children.Add(Button);
        }
    }
}
