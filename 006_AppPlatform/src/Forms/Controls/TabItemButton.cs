/*
 * Bottom-tab button showing a model's icon above its upper-cased title, both tinted with one of
 * two colours depending on selection. Tapping passes the button itself to Clicked so a shared
 * handler can tell which tab was hit. SetSelected sets the colour; until it is called, the default
 * colours apply.
 */
using App.Platform.Extensions;
using App.Platform.Models;
using System;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    public class TabItemButton : Grid
    {
        public Action<TabItemButton> Clicked { get; set; }
        private Color _itemColorSelected;
        private Color _itemColor;

        private TintImage _icon;
        private Label _text;        

        /// <summary>
        /// The model's Title must not be null, since it is upper-cased here.
        /// </summary>
        public TabItemButton(TabItemModel model, Color itemColor, Color itemColorSelected, string fontFamily)
        {
            BindingContext = model;

            _itemColor = itemColor;
            _itemColorSelected = itemColorSelected;

            ColumnSpacing = 0;

            // The 20 bottom margin leaves room for the label, which shares the same cell and is
            // pinned to the bottom.
            _icon = new TintImage { Margin = new Thickness(0, 7, 0, 20) };
            // Loaded from cache at the R48 size, with no placeholder image.
            _icon.SourceFromCache(model.Icon, null, ImageResolution.R48);
            _text = new Label
            {
                Text = model.Title.ToUpper(),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.End,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = fontFamily,
                FontSize = 10
            };

            Children.Add(_icon);
            Children.Add(_text);
            
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(ItemClickedHandler) });

        }

        private void ItemClickedHandler()
        {
            Clicked?.Invoke(this);
        }

        public void SetSelected(bool selected)
        {
            // Icon tint and label colour always change together.
            if (selected)
            {
                _icon.TintColor = _itemColorSelected;
                _text.TextColor = _itemColorSelected;
            }
            else
            {
                _icon.TintColor = _itemColor;
                _text.TextColor = _itemColor;
            }
        }
    }
}
