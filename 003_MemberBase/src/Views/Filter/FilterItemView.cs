/*
 * Renders one filter row in a two-column grid, with the entry's title on the left. On the right is
 * either a switch for boolean entries or a value label with an indicator and an arrow. The item is
 * given a HeaderLayoutUpdateRequested callback, so it can ask the row to refresh through Update,
 * which re-reads the selection.
 */
using System;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Controls.BottomToolbars;
using App.Platform.Forms.Helpers;
using Xamarin.Forms;

namespace Member.Base.Views.Filter
{
    public class FilterItemView : Grid
    {
        private Label _leftText;
        private Label _rightText;
        private ExtendedSwitch _onOffControl;
        private BoxView _indicator;
        private Image _arrow;

        public FilterItemView(RollerEntryItem item, Action changedCallback = null)
        {
            item.HeaderLayoutUpdateRequested = () => this.Update(item);

            var separator = new BoxView();
            separator.SetStyleClass("Separator");

            _leftText = new Label
            {
                Text = item.Title
            };
            _leftText.SetStyleClass("LeftText");

            if (item.IsBoolValue)
            {
                _onOffControl = new ExtendedSwitch { HorizontalOptions = LayoutOptions.End };
                this.Children.Add(_onOffControl, 1, 0);
                // Stores the new boolean as the selection, then hands SelectedValues to the item's
                // UpdateAction before notifying the caller.
                _onOffControl.Toggled += (args) =>
                {
                    item.SelectedValue = args;
                    item.UpdateAction?.Invoke(item.SelectedValues);
                    changedCallback?.Invoke();
                };
            }
            else
            {
                _arrow = new Image();
                _arrow.SetStyleClass("IndicatorArrow");
                _indicator = new BoxView();
                _indicator.SetStyleClass("Indicator");
                _rightText = new Label();
                _rightText.SetStyleClass("RightText");

                this.Children.Add(_rightText, 1, 0);
                this.Children.Add(_indicator, 1, 0);
                this.Children.Add(_arrow, 1, 0);
            }

            this.Children.Add(_leftText);
            this.Children.Add(separator);

            Grid.SetColumnSpan(separator, 2);

            this.Update(item);
        }

        public void Update(RollerEntryItem item)
        {
            // Multi-selection entries name all selected values through NamesSelector, and single
            // ones use NameSelector. A missing selector yields null.
            var name = item.IsMultiSelection ? item.NamesSelector?.Invoke(item.SelectedValues) : item.NameSelector?.Invoke(item.SelectedValue);

            if (_onOffControl != null)
            {
                // A null selection shows the switch turned off.
                _onOffControl.IsToggled = ((bool?)item.SelectedValue) ?? false;
            }

            if (_rightText != null)
            {
                // With a name, the label and indicator are shown and the arrow is hidden. An empty
                // or null name hides both and shows only the arrow.
                if (!string.IsNullOrEmpty(name))
                {
                    _rightText.Text = name;
                    _rightText.IsVisible = true;
                    _indicator.IsVisible = true;
                    _arrow.IsVisible = false;
                }
                else
                {
                    _rightText.IsVisible = false;
                    _indicator.IsVisible = false;
                    _arrow.IsVisible = true;
                }
            }
        }
    }
}
