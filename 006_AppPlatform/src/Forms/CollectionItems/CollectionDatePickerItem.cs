/*
 * Builds a date row that shows Date as formatted text in ValueLabel and edits it through a hidden
 * DatePicker. A tap on the row copies Date into the picker and focuses it. When the picker loses
 * focus, its date without the time is written back to Date. The property-changed callback then
 * reformats the label with DateFormat and the culture from the resolved localization service.
 */
#region

using System;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Forms.Helpers;
using Xamarin.Forms;

#endregion

namespace App.Platform.Forms.CollectionItems
{
	[Provides(typeof(CollectionDatePickerItem))]
	public class CollectionDatePickerItem : ContentView
	{
		public string Label
		{
			get => TitleLabel.Text;
			set => TitleLabel.Text = value;
		}

		public Label TitleLabel { get; set; }
		public Label ValueLabel { get; set; }
		protected Image OptionalImage { get; set; }

		public static readonly BindableProperty DateProperty =
			BindableProperty.Create(
				propertyName: "Date",
				returnType: typeof(DateTime?),
				declaringType: typeof(CollectionDatePickerItem),
				defaultValue: null,
				defaultBindingMode: BindingMode.TwoWay,
				propertyChanged: (bindable, oldValue, newValue) =>
				{
					var control = (CollectionDatePickerItem) bindable;
					control.Date = (DateTime?) newValue;
					// A null Date gives the label null text. Changing DateFormat on its own does
					// not reformat the label until Date changes again.
					control.ValueLabel.Text = control.Date?.ToString(control.DateFormat, Ioc.Resolver.Resolve<ILocalization>().Culture);
				});

		public DatePicker datePicker;

		public CollectionDatePickerItem()
		{
			// This picker is invisible in the layout, and only the tap handler and the Unfocused
			// handler below drive it.
			datePicker = new DatePicker
			{
				IsVisible = false
			};

			TitleLabel = new Label
			{
				StyleClass = new[] {"DatePickerCellStackLayoutLabelTitle"},
				HorizontalOptions = LayoutOptions.Start,
			};
			ValueLabel = new Label
			{
				StyleClass = new[] {"DatePickerCellStackLayoutLabelValue"},
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
			};

			OptionalImage = new Image
			{
				StyleClass = new[] {"DatePickerCellStackLayoutImage"},
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End
			};
			var separator = new BoxView();
			separator.SetStyleClass("Separator");
			var content = new Grid
			{
				StyleClass = new[] {"DatePickerCellStackLayout"}
			};

			content.Children.Add(datePicker);
			content.Children.Add(TitleLabel);
			content.Children.Add(ValueLabel, 1, 0);
			content.Children.Add(OptionalImage, 2, 0);
			content.Children.Add(separator);
			Grid.SetColumnSpan(separator, 3);

			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += (sender, e) =>
			{
				// With no Date set, the picker keeps its own date as the starting value.
				if (Date.HasValue)
					datePicker.Date = Date.Value;

				datePicker.Focus();
			};

			datePicker.Unfocused += (sender, e) =>
			{
				// This runs on every unfocus, so once the picker has been opened, Date is never
				// null again.
				Date = datePicker.Date.Date;
			};

			content.GestureRecognizers.Add(tapGestureRecognizer);
			Content = content;
		}

		public DateTime? Date
		{
			get { return (DateTime?) GetValue(DateProperty); }
			set { SetValue(DateProperty, value); }
		}

		public string DateFormat { get; set; } = "dddd dd MMMM yyyy";
	}
}
