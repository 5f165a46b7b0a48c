/*
 * Builds a tappable item from a short text wrapped in a nested stack tagged "Circle", followed by
 * a description label. The ClassId values "Short", "Description" and "Circle" tag each part so
 * other code can tell them apart, and tap handling comes from the CommandStackLayout base.
 */
using Xamarin.Forms;

namespace Member.Base.Views
{
    public class RobLabeledRoundButton : CommandStackLayout
    {
        public Label ShortLabel { get; set; }
        public Label DescriptionLabel { get; set; }

        public RobLabeledRoundButton(string shortText, string descriptionText)
        {
            ShortLabel = new Label
            {
                ClassId = "Short",
                Text = shortText
            };

            DescriptionLabel = new Label
            {
                ClassId = "Description",
                Text = descriptionText
            };

            Children.Add(new StackLayout
            {
                ClassId = "Circle",
                Children =
                {
                    ShortLabel
                }
            });

            Children.Add(DescriptionLabel);
        }
    }
}
