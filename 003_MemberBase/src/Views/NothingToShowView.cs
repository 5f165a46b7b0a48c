/*
 * Shows one centered label holding the home page's localized empty-state text, styled through its
 * style class; the Provides attribute registers the type with the platform container.
 */
using App.Platform.Ioc;
using Xamarin.Forms;

namespace Member.Base.Views
{
    [Provides(typeof(NothingToShowView))]
    public class NothingToShowView : ContentView
    {
        public Label Label { get; set; }

        public NothingToShowView()
        {
            Label = new Label
            {
                StyleClass = new[] { "NothingToShowViewLabel" },
                Text = Resolver.Resolve<Localization>().HomePage.NothingToShow,
                HorizontalTextAlignment = TextAlignment.Center
            };

            Content = Label;
        }
    }
}
