/*
 * Collection cell that stacks a title label and a description label, binds them to properties
 * under the item's Option object, and switches selected style classes from the item's Selected
 * flag. SetBindings names the bound properties, and OnModelUpdated reapplies the selection styling
 * each time the model changes.
 */
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Utils;
using Xamarin.Forms;

namespace App.Platform.Forms
{
    /// <summary>
    /// Collection Cell for Option
    /// </summary>
    [Provides(typeof(CollectionOptionCell))]
    public class CollectionOptionCell : CollectionViewCell
    {
        #region Properties

        protected Label TitleLabel { get; }
        protected Label DescriptionLabel { get; }

        #endregion

        #region Constructors
        /// <summary>
        /// The base style classes are set once here; the selected classes are only added or removed
        /// later by OnModelUpdated.
        /// </summary>
        public CollectionOptionCell()
        {
            TitleLabel = new Label();
            DescriptionLabel = new Label();
            var stackLayout = new StackLayout();
            stackLayout.Children.Add(TitleLabel);
            stackLayout.Children.Add(DescriptionLabel);
            Content = stackLayout;
            TitleLabel.SetStyleClass("OptionCellStackLayoutLabel");
            DescriptionLabel.SetStyleClass("OptionCellStackLayoutLabel");
            Content.SetStyleClass("OptionCellStackLayout");

        }
        #endregion

        #region Methods

        /// <summary>
        /// Expects at least two names, title first and description second; fewer throws
        /// IndexOutOfRangeException. For the names Name and Info, the bound paths are Option.Name
        /// and Option.Info.
        /// </summary>
        public override void SetBindings(params string[] propNameBindings)
        {
            base.SetBindings(propNameBindings);
            var titleBindingPath = propNameBindings[0];
            var descBindingPath = propNameBindings[1];

            TitleLabel.SetBinding(Label.TextProperty, new Binding("Option." + titleBindingPath));
            // A null or empty description name hides the description label instead of binding it.
            if (!string.IsNullOrEmpty(descBindingPath))
                DescriptionLabel.SetBinding(Label.TextProperty, new Binding("Option." + descBindingPath));
            else
                DescriptionLabel.IsVisible = false;
        }

        protected override void OnModelUpdated(object model)
        {
            base.OnModelUpdated(model);
            // The model must expose Selected as a bool, because the result is unboxed directly.
            if ((bool)Kvc.GetPropertyValue(model, "Selected"))
            {
                TitleLabel.AddStyleClass("OptionCellSelectedStackLayoutLabel");
                DescriptionLabel.AddStyleClass("OptionCellSelectedStackLayoutLabel");
                Content.AddStyleClass("OptionCellSelectedStackLayout");
            }
            else
            {
                TitleLabel.DeleteStyleClass("OptionCellSelectedStackLayoutLabel");
                DescriptionLabel.DeleteStyleClass("OptionCellSelectedStackLayoutLabel");
                Content.DeleteStyleClass("OptionCellSelectedStackLayout");
            }
        }

        #endregion
    }
}
