/*
 * Shows a labelled picker row whose tap opens a SelectOptionPage and stores the option that page
 * returns. The Label and Value bindable properties push their text into TitleLabel and ValueLabel
 * through property-changed callbacks. The tap handler hands the page OptionList, the current
 * SelectedOption and the three property-name strings, awaits the page's result and assigns it to
 * SelectedOption. That setter, which bindings also reach through the SelectedOptionProperty
 * changing callback, finds the option whose ValuePropertyName value equals the new value and shows
 * its TitlePropertyName value in ValueLabel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Services.Navigation;
using App.Platform.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace App.Platform.Forms
{
    public class SelectOptionCell : ViewCell
    {
        /// <summary>
        /// Source of the choices; read by the tap handler and by the SelectedOption setter when
        /// matching a value.
        /// </summary>
        public static readonly BindableProperty OptionListProperty = BindableProperty.Create(
            nameof(OptionList),
            typeof(IEnumerable<object>),
            typeof(SelectOptionCell),
            default(IEnumerable<object>),
            BindingMode.OneWay);
        public IEnumerable<object> OptionList
        {
            get
            {
                return (IEnumerable<object>)GetValue(OptionListProperty);
            }
            set
            {
                SetValue(OptionListProperty, value);
            }
        }

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(
            nameof(Label),
            typeof(string),
            typeof(SelectOptionCell),
            default(string),
            BindingMode.OneWay,
            propertyChanged: OnLabelChanged);
        public string Label
        {
            get
            {
                return (string)GetValue(LabelProperty);
            }
            set
            {
                SetValue(LabelProperty, value);
                this.TitleLabel.Text = value;
            }
        }

        /// <summary>
        /// Binding updates go through SetValue and bypass the Label setter, so this callback keeps
        /// TitleLabel in sync with them.
        /// </summary>
        public static void OnLabelChanged(BindableObject binding, object oldValue, object newValue)
        {
            var thisRef = binding as SelectOptionCell;
            thisRef.TitleLabel.Text = (string)newValue;
        }

        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            nameof(Value),
            typeof(string),
            typeof(SelectOptionCell),
            default(string),
            BindingMode.OneWay,
            propertyChanged: OnValueChanged);

        public string Value
        {
            get
            {
                return (string)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        public static void OnValueChanged(BindableObject binding, object oldValue, object newValue)
        {
            var thisRef = binding as SelectOptionCell;
            // Value is display text only; it is not matched against options and does not change
            // SelectedOption.
            thisRef.ValueLabel.Text = (string)newValue;
        }

        public static readonly BindableProperty PageTitleProperty = BindableProperty.Create(
            nameof(PageTitle),
            typeof(string),
            typeof(SelectOptionCell),
            default(string),
            BindingMode.OneWay);

        public string PageTitle
        {
            get
            {
                return (string)GetValue(PageTitleProperty);
            }
            set
            {
                SetValue(PageTitleProperty, value);
            }
        }

        protected Label TitleLabel { get; set; }
        protected Label ValueLabel { get; set; }
        protected Image OptionalImage { get; set; }

        /// <summary>
        /// A non-empty pageTitle wins over the PageTitle property; sortExpression is passed
        /// unchanged to the option page.
        /// </summary>
        public SelectOptionCell(string pageTitle = null, Func<object, string> sortExpression = null)
        {
            TitleLabel = new Label
            {
                StyleClass = new string[] { "SelectOptionCellStackLayoutLabelTitle" },
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            ValueLabel = new Label
            {
                StyleClass = new string[] { "SelectOptionCellStackLayoutLabelValue" },
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            OptionalImage = new Image
            {
                StyleClass = new string[] { "SelectOptionCellStackLayoutImage" },
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };

            var separator = new BoxView()
            {
                StyleClass = new[] { "CellSeparator" },
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill
            };

            // The title column sizes to its text, the value column takes the remaining width and
            // the image gets a fixed 40 units.
            var layout = new Grid
            {
                StyleClass = new string[] { "SelectOptionCellStackLayout" },
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 40 },
                }
            };
            layout.Children.Add(TitleLabel);
            layout.Children.Add(ValueLabel, 1, 0);
            layout.Children.Add(OptionalImage, 2, 0);
            // Spans all three columns and, with End alignment, draws a one-unit line along the
            // bottom of the row.
            layout.Children.Add(separator, 0, 0);
            Grid.SetColumnSpan(separator, 3);

            View = layout;

            var tgr = new TapGestureRecognizer();
            tgr.Tapped +=  async (sender, e) =>
            {
                // pageTitle is the captured constructor argument, so once it is filled from
                // PageTitle that first value is kept for later taps.
                if (string.IsNullOrEmpty(pageTitle))
                    pageTitle = PageTitle;

                var optionPage = await Resolver.Resolve<INavigationService>().NavigateToAsync<SelectOptionPage>((p) =>
                {
                    p.PageTitle = pageTitle;
                    p.SortExpression = sortExpression;
                    p.OptionList = OptionList;
                    p.SelectedOption = SelectedOption;
                    p.TitlePropertyName = TitlePropertyName;
                    p.DescriptionPropertyName = DescriptionPropertyName;
                    p.ValuePropertyName = ValuePropertyName;
                }, true);

                // Whatever the page returns is assigned, which also runs the lookup that updates
                // ValueLabel.
                var selectedOption = await optionPage.WaitForResult<object>();
                    this.SelectedOption = selectedOption;
            };
            layout.GestureRecognizers.Add(tgr);
        }

        /// <summary>
        /// Names of properties read on each option: ValuePropertyName gives the value matched
        /// against SelectedOption and TitlePropertyName gives the text shown; all three are also
        /// handed to the option page.
        /// </summary>
        public string TitlePropertyName { get; set; }
        public string DescriptionPropertyName { get; set; }
        public string ValuePropertyName { get; set; }

        public object SelectedOption
        {
            get { return GetValue(SelectedOptionProperty); }
            set
            {
                SetValue(SelectedOptionProperty, value);
                if (SelectedOption != value)
                {
                    foreach (var option in OptionList)
                    {
                        // Options are compared with object.Equals on their value property; if
                        // several match, the last one's title is shown, and that title value is
                        // cast to string.
                        if (object.Equals(option.GetPropertyValue(ValuePropertyName), value))
                        {
                            // When selection changes, update ValueLabel
                            this.ValueLabel.Text = (string)option.GetPropertyValue(this.TitlePropertyName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// TwoWay by default so a choice made on the page flows back to the bound source; the
        /// changing callback routes bound values through the setter so the label lookup runs for
        /// them too.
        /// </summary>
        public static readonly BindableProperty SelectedOptionProperty = BindableProperty.Create(
            "SelectedOption", typeof(object), typeof(SelectOptionCell), null, defaultBindingMode: BindingMode.TwoWay, propertyChanging: (bindable, oldValue, newValue) => { (bindable as SelectOptionCell).SelectedOption = newValue; });
    }
}
