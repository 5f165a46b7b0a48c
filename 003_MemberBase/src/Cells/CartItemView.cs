/*
 * Shows one shopping-cart item as a square product image beside the item's name and one of two
 * panes. The regular pane shows unit price, quantity and total price. The edit pane shows minus,
 * plus and remove buttons and the quantity. The three commands are bindable properties set by the
 * parent, and each button forwards its binding context (the cart item) as the command parameter.
 * When the binding context changes, the view moves its PropertyChanged subscription to the new
 * item, which switches between the two panes and refreshes the quantity and total labels.
 * _boundIndex and _indexChanged hold that subscription between calls.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Member.Base.Api.Models.Serialize.ContentProviderProduct;
using Xamarin.Forms;
using Index = Member.Base.Api.Models.Serialize.ContentProviderProduct.Index;

namespace Member.Base.Cells
{
    public class CartItemView : ContentView
    {
        #region Bindable properties

        /// <summary>
        /// Registered under the name "PlusQuantityCommand". Each change raises PropertyChanged with
        /// that name, which matches the CLR property the plus button's Binding looks up through
        /// nameof, so the button picks up a command that is set after construction.
        /// </summary>
        public static readonly BindableProperty PlusQuantityCommanddProperty =
            BindableProperty.CreateAttached(
                "PlusQuantityCommand",
                typeof(ICommand),
                typeof(CartItemView),
                default(ICommand));
        /// <summary>
        /// CLR wrapper over the bindable property; the plus button binds to this property with this
        /// view as the source.
        /// </summary>
        public ICommand PlusQuantityCommand
        {
            get { return (ICommand)base.GetValue(PlusQuantityCommanddProperty); }
            set { base.SetValue(PlusQuantityCommanddProperty, value); }
        }

        /// <summary>
        /// Same pattern as the plus command; the minus button binds to this property through
        /// nameof.
        /// </summary>
        public static readonly BindableProperty MinusQuantityCommandProperty =
            BindableProperty.CreateAttached(
                "MinusQuantityCommand",
                typeof(ICommand),
                typeof(CartItemView),
                default(ICommand));
        public ICommand MinusQuantityCommand
        {
            get { return (ICommand)base.GetValue(MinusQuantityCommandProperty); }
            set { base.SetValue(MinusQuantityCommandProperty, value); }
        }

        /// <summary>
        /// Same pattern; the trash button binds to it and passes the cart item as the parameter.
        /// </summary>
        public static readonly BindableProperty RemoveCommandProperty =
            BindableProperty.CreateAttached(
                "RemoveCommand",
                typeof(ICommand),
                typeof(CartItemView),
                default(ICommand));
        public ICommand RemoveCommand
        {
            get { return (ICommand)base.GetValue(RemoveCommandProperty); }
            set { base.SetValue(RemoveCommandProperty, value); }
        }

        #endregion

        /// <summary>
        /// Regular (read-only) pane; its visibility is always set opposite to _editView's when
        /// IsEditMode changes.
        /// </summary>
        private View _regularView;
        private View _editView;
        /// <summary>
        /// The three label fields get a binding in the constructor, and the PropertyChanged handler
        /// also sets them by hand, so they must stay reachable as fields.
        /// </summary>
        private Label _quantity;
        private Label _editQuantity;
        private Label _totalPrice;
        /// <summary>
        /// Item whose PropertyChanged currently carries _indexChanged, or null when the context is
        /// not a cart Index.
        /// </summary>
        private Index _boundIndex;
        /// <summary>
        /// Kept so the exact delegate that was added can be removed when the context changes.
        /// </summary>
        private PropertyChangedEventHandler _indexChanged;
        protected Localization Localization { get; }

        public CartItemView() : base()
        {
            // Must be resolved before the layout below is built, because several labels read
            // Localization.CartPage texts during construction.
            Localization = Resolver.Resolve<Localization>();

            // Image source is bound to the item's LogoUrl and fills its border with AspectFill
            // cropping.
            var border = new ContentView { StyleClass = new[] { "CartItemCellStackLayoutBorder" }, Content = Bind(new Image { Aspect = Aspect.AspectFill }, "LogoUrl", Image.SourceProperty) };
            // Makes the image border square and gives both panes the remaining width. With Width
            // 360 and border Height 80, the border gets width 80 and each pane 360 - 80 - 30 =
            // 250.
            border.SizeChanged += (sender, e) =>
            {
                // Skips the zero-height passes that come before the first real layout, which would
                // otherwise produce a zero-width border.
                if (border.Height > 0)
                {
                    border.WidthRequest = border.Height;
                    // Refers to _editView and _regularView, which are assigned further down in
                    // this constructor.
                    _editView.WidthRequest = _regularView.WidthRequest = Width - border.WidthRequest - 30;
                }
            };

            var plus = new Button { Text = "+" };
            // Source is this view, not the binding context, so the button follows whatever command
            // the parent puts on PlusQuantityCommand.
            plus.SetBinding(Button.CommandProperty, new Binding(nameof(PlusQuantityCommand), source: this));
            // Path "." binds the parameter to the inherited binding context itself, so the command
            // receives the whole cart item.
            plus.SetBinding(Button.CommandParameterProperty, ".");

            var minus = new Button { Text = "-" };
            minus.SetBinding(Button.CommandProperty, new Binding(nameof(MinusQuantityCommand), source: this));
            minus.SetBinding(Button.CommandParameterProperty, ".");

            var remove = new Button();
            // The button has no text; its look comes only from this style class.
            remove.SetStyleClass("CartItemCellExtendedButtonTrash");
            remove.SetBinding(Button.CommandProperty, new Binding(nameof(RemoveCommand), source: this));
            remove.SetBinding(Button.CommandParameterProperty, ".");

            // Fields such as _regularView and _quantity are captured with assignment expressions
            // inside the initializer, so they point at the same instances that end up in the tree.
            Content = new StackLayout
            {
                StyleClass = new[] { "CartItemCellStackLayout" },
                Children =
                {
                    border,
                    new StackLayout
                    {
                        StyleClass = new[] { "CartItemCellStackLayoutStackLayout" },
                        Children =
                        {
                            Bind(new Label { FontAttributes = FontAttributes.Bold }, "Name", Label.TextProperty),
                            (_regularView = new StackLayout
                            {
                                StyleClass = new[] { "CartItemCellStackLayoutStackLayoutStackLayout" },
                                Children =
                                {
                                    new StackLayout
                                    {
                                        StyleClass = new[] { "CartItemCellCenter" },
                                        Children =
                                        {
                                            new StackLayout
                                            {
                                                StyleClass = new[] { "CartItemCellHorizontal" },
                                                Children =
                                                {
                                                    new Label { Text = Localization.CartPage.ItemUnitPrice },
                                                    Bind(
                                                        new Label { StyleClass = new[] { "CartItemCellLabelValue" } },
                                                        "Price.PrettyPrice",
                                                        Label.TextProperty)
                                                }
                                            },
                                            new StackLayout
                                            {
                                                StyleClass = new[] { "CartItemCellHorizontal" },
                                                Children =
                                                {
                                                    new Label { Text = Localization.CartPage.ItemQuantity },
                                                    (_quantity = Bind(
                                                        new Label
                                                        {
                                                            StyleClass = new[] { "CartItemCellLabelValue" }
                                                        },
                                                        "Quantity",
                                                        Label.TextProperty) as Label)
                                                }
                                            }
                                        }
                                    },
                                    new StackLayout
                                    {
                                        StyleClass = new[] { "CartItemCellHorizontal" },
                                        Children =
                                        {
                                            new Label { Text = Localization.CartPage.ItemTotalPrice, FontAttributes = FontAttributes.Bold },
                                            (_totalPrice = Bind(
                                                new Label
                                                {
                                                    StyleClass = new[] { "CartItemCellLabelValue" },
                                                    FontAttributes = FontAttributes.Bold
                                                },
                                                "TotalPrice",
                                                Label.TextProperty) as Label)
                                        }
                                    }
                                }
                            }),
                            (_editView = new StackLayout
                            {
                                StyleClass = new[] { "CartItemCellStackLayoutStackLayoutStackLayout" },
                                IsVisible = false,
                                Children =
                                {
                                    new StackLayout
                                    {
                                        // Button order in the edit pane is minus, plus, then
                                        // remove.
                                        StyleClass = new[] { "CartItemCellEditButtons", "CartItemCellHorizontal", "CartItemCellCenter" },
                                        Children =
                                        {
                                            minus,
                                            plus,
                                            remove
                                        }
                                    },
                                    new StackLayout
                                    {
                                        StyleClass = new[] { "CartItemCellHorizontal" },
                                        Children =
                                        {
                                            new Label
                                            {
                                                ClassId = "ItemQuantityLabel",
                                                Text = Localization.CartPage.ItemQuantity,
                                                FontAttributes = FontAttributes.Bold
                                            },
                                            (_editQuantity = Bind(
                                                new Label { FontAttributes = FontAttributes.Bold },
                                                "Quantity",
                                                Label.TextProperty) as Label)
                                        }
                                    }
                                }
                            })
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Visibility and the quantity and total labels are pushed by hand from PropertyChanged, on
        /// top of the bindings. The handler on the previous item is removed on every context
        /// change, so a reused view listens only to its current item.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // Calls the base first so the binding context reaches the child views before the
            // bindings below are applied again.
            base.OnBindingContextChanged();

            // Detaches from the previous item so a recycled view no longer reacts to an item it no
            // longer shows.
            if (_boundIndex != null)
            {
                _boundIndex.PropertyChanged -= _indexChanged;
                _boundIndex = null;
            }
            // Setting Text by hand in the handler clears a OneWay binding in Xamarin.Forms, so the
            // bindings are applied again here for the new context.
            _quantity.SetBinding(Label.TextProperty, "Quantity");
            _editQuantity.SetBinding(Label.TextProperty, "Quantity");
            _totalPrice.SetBinding(Label.TextProperty, "TotalPrice");

            // Only a cart Index gets a handler. Any other context, including null, leaves no
            // subscription and the panes keep their current visibility.
            switch (BindingContext)
            {
                case Index index:
                    // The lambda captures this index, so it always reads the item it was built
                    // for, not BindingContext at the time it fires.
                    _indexChanged = (sender, e) =>
                    {
                        // Panes switch only when the item raises IsEditMode. Until then they keep
                        // their current state, and the edit pane starts hidden.
                        if (e.PropertyName == nameof(Index.IsEditMode))
                        {
                            _regularView.IsVisible = !index.IsEditMode;
                            _editView.IsVisible = index.IsEditMode;
                        }
                        if (e.PropertyName == nameof(Index.Quantity))
                        {
                            // Quantity is formatted with ToString. TotalPrice is read again at the
                            // same moment, because a quantity change also changes the total.
                            _quantity.Text = _editQuantity.Text = index.Quantity.ToString();
                            _totalPrice.Text = index.TotalPrice;
                        }
                    };
                    index.PropertyChanged += _indexChanged;
                    _boundIndex = index;
                    break;
            }
        }

        /// <summary>
        /// Sets a binding on the given view and returns it, so it can be used inline in object
        /// initializers; callers cast the result back with "as Label".
        /// </summary>
        View Bind(View view, string propName, BindableProperty prop)
        {
            view.SetBinding(prop, propName);
            return view;
        }
    }
}
