/*
 * Builds a collection row with a bound title and a toggle switch, plus an optional availability
 * binding that swaps the switch for a disabled-state label. All bindings are paths on the cell's
 * binding context, set once in the constructor.
 */
using Xamarin.Forms;
using App.Platform.Localization;
using App.Platform.Ioc;
using App.Platform.Forms.Helpers;

namespace App.Platform.Forms.CollectionItems
{
    public class CollectionSwitchItem : CollectionViewCell
    {
        private Label _title;
        private Switch _switcher;
        private Label _disabledLabel;

        public CollectionSwitchItem(string labelBinding, string switchBinding, string isAvailableBinding = null, string disabledLabelBinding = null)
        {
            _title = new Label { StyleClass = new[] { "SwitchCellStackLayoutLabel" } };
            _switcher = new Switch { StyleClass = new[] { "SwitchCellStackLayoutSwitch" } };
            _disabledLabel = new Label { StyleClass = new[] { "SwitchCellStackLayoutLabelDisabled" }, IsVisible = false};

            var line = new BoxView();
            NavigableElementHelper.SetStyleClass(line, "HorizontalLine");

            Grid grid;
            // The second column is 55 units wide and holds both the switch and the disabled label,
            // which take turns being visible.
            Content = grid = new Grid { StyleClass = new[] { "SwitchCellStackLayout" }, ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = 55 } } };
            grid.Children.Add(_title);
            grid.Children.Add(_switcher, 1, 0);
            grid.Children.Add(_disabledLabel, 1, 0);
            grid.Children.Add(line, 0, 0);
            // The line spans both columns so it stretches across the whole row.
            Grid.SetColumnSpan(line, 2);

            _title.SetBinding(Label.TextProperty, labelBinding);
            _switcher.SetBinding(Switch.IsToggledProperty, switchBinding);

            if (isAvailableBinding != null)
            {
                if (disabledLabelBinding != null)
                    _disabledLabel.SetBinding(Label.TextProperty, disabledLabelBinding);
                _switcher.SetBinding(VisualElement.IsVisibleProperty, isAvailableBinding);
                // Watching the switch's visibility keeps the label in the opposite state; without
                // an availability binding the label stays hidden.
                _switcher.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == IsVisibleProperty.PropertyName)
                    {
                        _disabledLabel.IsVisible = !_switcher.IsVisible;
                    }
                };
            }
        }
    }
}
