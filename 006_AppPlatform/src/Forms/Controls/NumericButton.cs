/*
 * A rounded, bordered tile with a small one-line title above a large one-line value, which raises
 * Clicked when tapped. Update sets both texts.
 */
using App.Platform.Forms.Effects;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    public class NumericButton : Grid
    {
        private Label _title;
        private Label _subTitle;

        public System.Action Clicked;

        public NumericButton()
        {
            RowSpacing = 0;
            // The border is 2 wide on Android and 1 on other platforms; the corner radius is 15.
            Effects.Add(new BorderEffect() { BorderRadius = 15, BorderColor = Color.Gray, BorderWidth = Device.RuntimePlatform == "Android" ? 2 : 1 });
            // Both rows size to their content, so the tile's height follows the two labels.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition{Height = GridLength.Auto},
                new RowDefinition{Height = GridLength.Auto}            
            };
            _title = new Label
            {
                Margin = new Thickness(5, 10, 5, 0),
                HorizontalOptions = LayoutOptions.Center,
                MaxLines = 1,
                FontSize = 15
            };
            _subTitle = new Label
            {
                Margin = new Thickness(5, -15, 5, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.End,
                MaxLines = 1,
                FontSize = 70
            };

            Children.Add(_title);
            Children.Add(_subTitle, 0, 1);

            // The tap is relayed to Clicked, which may be null; in that case the tap does nothing.
            TapGestureRecognizer tap = new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Clicked?.Invoke();
                })
            };
            GestureRecognizers.Add(tap);
        }

        public void Update(string title, string subTitle)
        {
            _title.Text = title;
            _subTitle.Text = subTitle;
        }
    }
}
