/*
 * Shows a cart row with the product logo, the name, and a details area that switches between a
 * read-only summary and an edit panel with minus, plus and remove buttons. Both panels sit in the
 * same grid cell, and OnModelUpdated toggles their visibility from the product's IsEditMode. The
 * three commands are bindable properties on the cell itself, so the hosting view supplies them,
 * while each button passes the row's item as the parameter. Each model update detaches the
 * PropertyChanged handler from the previous product and attaches a new one, which keeps mode,
 * quantity and total in step as the item changes.
 */
using System.Windows.Input;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Brasalia.Core.Api.Fields;
using Member.Base.Api.Models.Serialize.ContentProviderProduct;


namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionCartItem))]
    public class CollectionCartItem : App.Platform.Forms.CollectionViewCell
    {
        #region BindableProperty

        /// <summary>
        /// These back the command properties below and default to null, so the buttons have no
        /// command until one is bound.
        /// </summary>
        public static readonly BindableProperty PlusQuantityCommanddProperty = BindableProperty.CreateAttached(
            "PlusQuantityCommand", typeof (ICommand), typeof (CartItemView), null, BindingMode.OneWay);

        public static readonly BindableProperty MinusQuantityCommandProperty = BindableProperty.CreateAttached(
            "MinusQuantityCommand", typeof (ICommand), typeof (CartItemView), null, BindingMode.OneWay);

        public static readonly BindableProperty RemoveCommandProperty = BindableProperty.CreateAttached(
            "RemoveCommand", typeof (ICommand), typeof (CartItemView), null, BindingMode.OneWay);

        #endregion

        #region UI

        protected View _regularView;
        protected View _editView;

        protected Label _quantity;
        protected Label _editQuantity;
        protected Label _totalPrice;
        protected Label _unitValue;

        /// <summary>
        /// Product whose PropertyChanged currently carries _productChangedHandler; it is kept so
        /// the handler can be removed when the cell gets a new model.
        /// </summary>
        private Index _boundProduct;
        private System.ComponentModel.PropertyChangedEventHandler _productChangedHandler;

        #endregion

        #region Properties

        public ICommand PlusQuantityCommand
        {
            get { return (ICommand) GetValue(PlusQuantityCommanddProperty); }
            set { SetValue(PlusQuantityCommanddProperty, value); }
        }

        public ICommand MinusQuantityCommand
        {
            get { return (ICommand) GetValue(MinusQuantityCommandProperty); }
            set { SetValue(MinusQuantityCommandProperty, value); }
        }

        public ICommand RemoveCommand
        {
            get { return (ICommand) GetValue(RemoveCommandProperty); }
            set { SetValue(RemoveCommandProperty, value); }
        }

        protected Localization Localization { get; } = Resolver.Resolve<Localization>();

        #endregion

        #region Overrides

        protected override void SetupUI()
        {
            // Converts the screen width from pixels to device-independent units; for example, 1080
            // px at density 3 gives 360.
            var width = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;

            // The logo is a square half the screen width, 180 by 180 in the 360-unit example, and
            // it is cropped to fill that square.
            var _logoImage = new Image()
            {
                HeightRequest = (int)(width / 2),
                WidthRequest = (int)(width / 2),
                Aspect = Aspect.AspectFill
            };

            _logoImage.SetBinding(Image.SourceProperty, "LogoUrl");

            var logoContentView = new ContentView()
            {
                StyleClass = new[] { "BorderView" },
                Content = _logoImage
            };

            var _nameLabel = new Label() { StyleClass = new[] { "BoldLabel" } };
            _nameLabel.SetBinding(Label.TextProperty, "Name");

            var _descriptionGrid = new Grid();
            _descriptionGrid.SetStyleClass("DescriptionGrid");

            _descriptionGrid.Children.Add(_nameLabel, 0, 0);
            // Both panels go into row 1 of column 0, so only the one made visible in
            // OnModelUpdated shows.
            _descriptionGrid.Children.Add(InitRegularView(), 0, 1);
            _descriptionGrid.Children.Add(InitEditView(), 0, 1);
            
            var _mainLayout = new StackLayout() { StyleClass = new[] { "MainLayout" } };
            _mainLayout.Children.Add(logoContentView);
            _mainLayout.Children.Add(_descriptionGrid);

            Content = _mainLayout;
        }

        #endregion

        #region Handlers

        /// <summary>
        /// Builds the read-only summary and stores it in _regularView along with _unitValue,
        /// _quantity and _totalPrice. OnModelUpdated and the change handler write to these fields,
        /// so this must run before any model update.
        /// </summary>
        protected View InitRegularView()
        {
            _unitValue = new Label { StyleClass = new[] { "ValueLabel" } };

            var unitPriceStackLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
            // The row captions come from the localized cart page texts, and only the value labels
            // change per item.
            unitPriceStackLayout.Children.Add(new Label() { Text = Localization.CartPage.ItemUnitPrice });
            unitPriceStackLayout.Children.Add(_unitValue);

            _quantity = new Label() { StyleClass = new[] { "ValueLabel" } };
            _quantity.SetBinding(Label.TextProperty, "Quantity");

            var quantityStackLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
            quantityStackLayout.Children.Add(new Label() { Text = Localization.CartPage.ItemQuantity });
            quantityStackLayout.Children.Add(_quantity);

            _totalPrice = new Label() { StyleClass = new[] { "ValueLabel" } };
            _totalPrice.SetBinding(Label.TextProperty, "TotalPrice");

            var totalPricetackLayout = new StackLayout();
            totalPricetackLayout.Orientation = StackOrientation.Horizontal;
            totalPricetackLayout.VerticalOptions = LayoutOptions.End;
            totalPricetackLayout.Children.Add(new Label() { Text = Localization.CartPage.ItemTotalPrice, StyleClass = new[] { "BoldLabel" } });
            totalPricetackLayout.Children.Add(_totalPrice);

            // This local shadows the field of the same name, and the field is assigned from it
            // just before returning.
            var _regularView = new StackLayout() { Orientation = StackOrientation.Vertical };
            _regularView.Children.Add(new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = {unitPriceStackLayout, quantityStackLayout}
            });
            _regularView.Children.Add(totalPricetackLayout);

            this._regularView = _regularView;

            return _regularView;
        }

        /// <summary>
        /// Builds the edit panel and stores it in _editView, along with the _editQuantity label
        /// that mirrors the quantity.
        /// </summary>
        protected View InitEditView()
        {

            var moreQuantityButton = new Button() { Text = "+" };
            // The command binds to this cell's PlusQuantityCommand rather than to the item, while
            // the parameter "." is the cell's binding context, that is, the cart item itself.
            moreQuantityButton.SetBinding(Button.CommandProperty, new Binding("PlusQuantityCommand", source: this));
            moreQuantityButton.SetBinding(Button.CommandParameterProperty, ".");
            moreQuantityButton.SetStyleClass("SmallCornerButton");

            var lessQuantityButton = new Button() { Text = "-" };
            lessQuantityButton.SetBinding(Button.CommandProperty, new Binding("MinusQuantityCommand", source: this));
            lessQuantityButton.SetBinding(Button.CommandParameterProperty, ".");
            lessQuantityButton.SetStyleClass("SmallCornerButton");

            var trashImage = new Button();
            trashImage.SetStyleClass("TrashButton");
            trashImage.SetBinding(Button.CommandProperty, new Binding("RemoveCommand", source: this));
            trashImage.SetBinding(Button.CommandParameterProperty, ".");

            // Buttons are ordered minus, plus, then remove, 10 units apart.
            var quantityButtons = new StackLayout() { Orientation = StackOrientation.Horizontal };
            quantityButtons.VerticalOptions = LayoutOptions.CenterAndExpand;
            quantityButtons.Spacing = 10;
            quantityButtons.Children.Add(lessQuantityButton);
            quantityButtons.Children.Add(moreQuantityButton);
            quantityButtons.Children.Add(trashImage);

            _editQuantity = new Label { FontAttributes = FontAttributes.Bold };
            _editQuantity.SetBinding(Label.TextProperty, "Quantity");

            var quantityStackLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
            quantityStackLayout.Children.Add(new Label() { Text = Localization.CartPage.ItemQuantity, StyleClass = new[] { "BoldLabel" } });
            quantityStackLayout.Children.Add(_editQuantity);

            var _editView = new StackLayout() { Orientation = StackOrientation.Vertical };
            _editView.Children.Add(quantityButtons);
            _editView.Children.Add(quantityStackLayout);

            this._editView = _editView;

            return _editView;
        }

        protected override void OnModelUpdated(object model)
        {
            base.OnModelUpdated(model);

            // Unsubscribing from the previous product stops a reused cell from reacting to edits
            // on an item it no longer shows.
            if (_boundProduct != null && _productChangedHandler != null)
            {
                _boundProduct.PropertyChanged -= _productChangedHandler;
                _boundProduct = null;
                _productChangedHandler = null;
            }
            // The bindings are set again on every update because the handler below writes Text
            // directly on these same labels.
            _quantity.SetBinding(Label.TextProperty, "Quantity");
            _editQuantity.SetBinding(Label.TextProperty, "Quantity");
            _totalPrice.SetBinding(Label.TextProperty, "TotalPrice");

            if (model is Index product)
            {
                // This runs on every model update, so a reused cell shows the current item's mode.
                // Later edits to the same item rely on the PropertyChanged handler.
                if (_regularView != null && _editView != null)
                {
                    _regularView.IsVisible = !product.IsEditMode;
                    _editView.IsVisible = product.IsEditMode;

                    // The unit price is written once per update, since the handler below reacts
                    // only to mode and quantity changes.
                    _unitValue.Text = MoneyHelper.GetPrettyPrice(product.Price);
                }

                // The lambda captures this product, so it always reads the item it was attached
                // to; the stored delegate is what allows removing it on the next update.
                _productChangedHandler = (sender, e) =>
                {
                    if (e.PropertyName == "IsEditMode")
                    {
                        _regularView.IsVisible = product.IsEditMode == false;
                        _editView.IsVisible = product.IsEditMode;
                    }
                    if (e.PropertyName == "Quantity")
                    {
                        // One quantity string feeds both the summary label and the edit label, and
                        // the total comes from the product's TotalPrice.
                        _quantity.Text = _editQuantity.Text = product.Quantity.ToString();
                        _totalPrice.Text = product.TotalPrice;
                    }

                };
                // The subscription and the stored _boundProduct are set together, so the detach
                // check at the top of the next update finds both.
                product.PropertyChanged += _productChangedHandler;
                _boundProduct = product;
            }
        }

        #endregion
    }
}
