using App.Platform.Forms;
using Xamarin.Forms;

namespace Member.Base.Headers
{
    /// <summary>
    /// Section header row of a collection: one label showing the item, which is its text.
    /// </summary>
    public class CollectionTextHeader : CollectionViewCell
    {
        public Label Label { get; private set; }

        protected override void SetupUI()
        {
            Label = new Label { StyleClass = new[] { "CollectionTextHeaderLabel" } };
            Label.SetBinding(Label.TextProperty, ".");
            Content = Label;
        }
    }
}
