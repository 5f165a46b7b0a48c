/*
 * Shows a labelled row whose value opens a SelectOptionPage for picking one item from OptionList.
 * Label and Value feed the two text labels through property-changed callbacks. A tap passes the
 * list, the current SelectedOption and the three property-name strings to the page, awaits its
 * result and writes it back to SelectedOption. The property names let the options be any objects:
 * ValuePropertyName picks the value that is compared, and TitlePropertyName picks the text that is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;
using App.Platform.Utils;
using Xamarin.Forms;

namespace App.Platform.Forms
{
	public class CollectionSelectOptionItem : CollectionViewCell
	{
		public static readonly BindableProperty OptionListProperty = BindableProperty.Create("OptionList", typeof(IEnumerable<object>), typeof(CollectionSelectOptionItem), defaultBindingMode: BindingMode.OneWay);
		public IEnumerable<object> OptionList
		{
			get => (IEnumerable<object>)GetValue(OptionListProperty);
			set => SetValue(OptionListProperty, value);
		}

		public static readonly BindableProperty LabelProperty = BindableProperty.Create("Label", typeof(string), typeof(CollectionSelectOptionItem), defaultBindingMode: BindingMode.OneWay, propertyChanged: OnLabelChanged);
		public string Label
		{
			get => (string) GetValue(LabelProperty);
			set => SetValue(LabelProperty, value);
		}

		public static void OnLabelChanged(BindableObject binding, object oldValue, object newValue)
		{
			var selectOptionPage = (CollectionSelectOptionItem) binding;
			selectOptionPage.TitleLabel.Text = (string) newValue;
		}

		public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(string), typeof(CollectionSelectOptionItem), defaultBindingMode: BindingMode.OneWay, propertyChanged: OnValueChanged);
		public string Value
		{
			get => (string) GetValue(ValueProperty);
			set => SetValue(ValueProperty, value);
		}

		public static void OnValueChanged(BindableObject binding, object oldValue, object newValue)
		{
			var selectOptionPage = (CollectionSelectOptionItem)binding;
			selectOptionPage.ValueLabel.Text = (string) newValue;
		}
		
		
		public static readonly BindableProperty PageTitleProperty = BindableProperty.Create("PageTitle", typeof(string), typeof(CollectionSelectOptionItem), defaultBindingMode: BindingMode.OneWay);
		public string PageTitle
		{
			get => (string)GetValue(PageTitleProperty);
			set => SetValue(PageTitleProperty, value);
		}

		protected Label TitleLabel	{ get; set; }
		protected Label ValueLabel	{ get; set; }
		protected Image OptionalImage { get; set; }

		public CollectionSelectOptionItem (string pageTitle = null, Func<object, string> sortExpression = null)
		{
			TitleLabel = new Label {
				StyleClass = new [] {"SelectOptionCellStackLayoutLabelTitle"},
				HorizontalOptions = LayoutOptions.Start,
			};

			ValueLabel = new Label {
				StyleClass = new [] {"SelectOptionCellStackLayoutLabelValue"},
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
			};
			OptionalImage = new Image {
				StyleClass = new [] {"SelectOptionCellStackLayoutImage"},
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End
			};
			
			var separator = new BoxView();
			NavigableElementHelper.SetStyleClass(separator, "Separator");

			// The title takes its natural width, the image gets a fixed 40 units, and the value
			// fills the rest. Ignoring padding and spacing, a 300-wide row with an 80-wide title
			// leaves 180 for the value.
			var stackLayout = new Grid {
				StyleClass = new [] {"SelectOptionCellStackLayout"},
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = 40 }
				}
			};
			stackLayout.Children.Add (TitleLabel);
			stackLayout.Children.Add (ValueLabel,1,0);
			stackLayout.Children.Add (OptionalImage, 2, 0);
			// The separator sits in row 0 with the other views and spans all three columns, so it
			// overlays the whole row instead of taking a row of its own.
			stackLayout.Children.Add (separator, 0,0);
			
			Grid.SetColumnSpan(separator, 3);

			var tap = new TapGestureRecognizer();
			tap.Tapped += async (sender, e) => {
				// The captured pageTitle is overwritten here, so once it is filled from PageTitle
				// it stays fixed for later taps. An empty PageTitle is read again on the next tap.
				if (string.IsNullOrEmpty(pageTitle)) {
					pageTitle = PageTitle;
				}

				var navigationService = Resolver.Resolve<INavigationService>();
				// Every setting is copied to the page at tap time, so changes to OptionList or the
				// property-name strings apply only to the next tap.
				var selectOptionPage = await navigationService.NavigateToAsync<SelectOptionPage>(p => {
					p.PageTitle = pageTitle;
					p.SortExpression = sortExpression;
					p.OptionList = OptionList;
					p.SelectedOption = SelectedOption;
					p.TitlePropertyName = TitlePropertyName;
					p.DescriptionPropertyName = DescriptionPropertyName;
					p.ValuePropertyName = ValuePropertyName;
				}, true);
				// Whatever result the page hands back becomes SelectedOption.
				var selectedOption = await selectOptionPage.WaitForResult<object>();
				SelectedOption = selectedOption;
			};

			stackLayout.GestureRecognizers.Add (tap);

			Content = stackLayout;
		}

		public string TitlePropertyName { get; set; }
		public string DescriptionPropertyName { get; set; }
		
		public string ValuePropertyName { get; set; }

		public object SelectedOption
		{
			get { return GetValue(SelectedOptionProperty); }
			set { 
				SetValue(SelectedOptionProperty, value);

				if (SelectedOption == value)
					return;

				if (OptionList != null)
					foreach (var option in OptionList) {
						// Options are matched with object.Equals on the value read through Kvc; if
						// several match, the last one's title is shown.
						if (object.Equals(Kvc.GetPropertyValue(option, ValuePropertyName), value)) {
							ValueLabel.Text = (string) Kvc.GetPropertyValue(option, TitlePropertyName);
						}
					}
			}
		}

		/// <summary>
		/// Defaults to -1 and binds two-way, so a selection made through the page flows back to the
		/// bound source.
		/// </summary>
		public static readonly BindableProperty SelectedOptionProperty = BindableProperty.Create("SelectedOption", typeof(object), typeof(CollectionSelectOptionItem), -1, BindingMode.TwoWay, propertyChanging: (bindable, oldValue, newValue) => ((CollectionSelectOptionItem) bindable).SelectedOption = newValue);
	}
}
