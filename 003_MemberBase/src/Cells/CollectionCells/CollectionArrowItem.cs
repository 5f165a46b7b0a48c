/*
 * Builds an arrow list row in the constructor: a label beside the base class's GetArrowImage
 * result. The label text is bound to a property of the row's binding context.
 */
using App.Platform.Forms;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Xamarin.Forms;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionArrowItem))]
    public sealed class CollectionArrowItem : App.Platform.Forms.CollectionViewCell
    {
        private Label ItemTitle { get; set; }

        public CollectionArrowItem()
        {
            ItemTitle = new Label();
            ItemTitle.SetStyleClass("ArrowCellStackLayoutLabel");

            Content = new StackLayout
            {
                StyleClass = new[] { "ArrowCellStackLayout" },
                Children = { ItemTitle, GetArrowImage() }
            };
        }

        /// <summary>
        /// Only the first property name is used, and an empty array throws on the index.
        /// </summary>
        public override void SetBindings(params string[] propNameBindings)
        {
            ItemTitle.SetBinding(Label.TextProperty, propNameBindings[0]);
        }
    }
}
