/*
 * Builds a row with a round 50 by 50 avatar in a fixed 50-unit column, beside a name entry that
 * fills the remaining star column, with a separator across both columns. Setting the bindable
 * Image string loads the avatar through SourceFromCache at ImageResolution.R256. The name is read
 * and edited directly through NameEntry, and the Placeholder property forwards to that entry's
 * placeholder.
 */
#region

using App.Platform.Extensions;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Xamarin.Forms;

#endregion

namespace App.Platform.Forms.CollectionItems
{
	[Provides(typeof(CollectionNameAndAvatarItem))]
	public class CollectionNameAndAvatarItem : ContentView
	{
		public CircleImage AvatarImage { get; set; }

		public ExtendedEntry NameEntry { get; set; }

		/// <summary>
		/// The callback is registered as propertyChanging, so it runs before the new value is
		/// stored. It writes the value through the Image property and calls SourceFromCache on
		/// AvatarImage with null as the second argument.
		/// </summary>
		public static readonly BindableProperty ImageProperty = BindableProperty.Create("Image", typeof(string), typeof(CollectionNameAndAvatarItem), null, BindingMode.TwoWay, propertyChanging: (bindable, oldValue, newValue) =>
		{
			var control = (CollectionNameAndAvatarItem) bindable;
			var value = (string)newValue;
			control.Image = value;
			control.AvatarImage.SourceFromCache(value, null, ImageResolution.R256);
		});

		public string Placeholder
		{
			get => NameEntry.Placeholder;
			set => NameEntry.Placeholder = value;
		}

		public string Image
		{
			get => (string) GetValue(ImageProperty);
			set => SetValue(ImageProperty, value);
		}

		public CollectionNameAndAvatarItem()
		{
			AvatarImage = new CircleImage
			{
				WidthRequest = 50,
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				Aspect = Aspect.AspectFill                
			};

			NameEntry = new ExtendedEntry
			{
				StyleClass = new[] {"NameAndAvatarCellEntry"},
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HasBorder = false
			};

			var separator = new BoxView();
			separator.SetStyleClass("Separator");

			var content = new Grid
			{
				            StyleClass = new[] { "NameAndAvatarCellStackLayout" },
				            ColumnDefinitions =
				            {
					            new ColumnDefinition { Width = 50 },
					            new ColumnDefinition { Width = GridLength.Star }
				            }
			};

			content.Children.Add(AvatarImage);
			content.Children.Add(NameEntry, 1, 0);
			content.Children.Add(separator);
			Grid.SetColumnSpan(separator, 2);

			Content = content; 
		}
	}
}
