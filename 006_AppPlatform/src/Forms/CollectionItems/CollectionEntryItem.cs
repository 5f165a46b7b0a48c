/*
 * Builds a labelled text-entry row with the title in grid column 0, an editor in column 1 and a
 * separator across both. The editor starts as the plain ExtendedEntry. Setting IsPassword to true
 * swaps in the PasswordEntry, and IsPassword reports which of the two the grid currently holds.
 */
#region

using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Localization;
using App.Platform.Ioc;
using Xamarin.Forms;

#endregion

namespace App.Platform.Forms.CollectionItems
{
	[Provides(typeof(CollectionEntryItem))]
	public class CollectionEntryItem : ContentView
	{
		protected Label TitleLabel { get; set; }
		public Entry ValueEntry { get; set; }
		public PasswordEntry PasswordEntry { get; set; }

		public string Label
		{
			get => TitleLabel.Text;
			set => TitleLabel.Text = value;
		}

		public string Placeholder
		{
			// This reads and writes only the plain entry's placeholder, even after the password
			// swap.
			get => ValueEntry.Placeholder;
			set => ValueEntry.Placeholder = value;
		}

		public bool IsPassword
		{
			get => GridLayout.Children.Contains(PasswordEntry);
			set
			{
				// Setting false does nothing, so the swap cannot be undone through this property.
				if (value)
				{
					GridLayout.Children.Remove(ValueEntry);
					GridLayout.Children.Add(PasswordEntry, 1, 0);
				}
			}
		}

		private Grid GridLayout { get; set; }

		public CollectionEntryItem()
		{
			TitleLabel = new Label {StyleClass = new[] {"EntryCellStackLayoutLabelTitle"}};

			ValueEntry = new ExtendedEntry
			{
				StyleClass = new[] {"EntryCellStackLayoutEntry"},
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HasBorder = false
			};

			PasswordEntry = new PasswordEntry
			{
				Entry =
				{
					StyleClass = new[] {"EntryCellStackLayoutEntry", "PasswordEntry"},
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HasBorder = false
				}
			};

			var separator = new BoxView();
			separator.SetStyleClass("Separator");

			GridLayout = new Grid
			{
				StyleClass = new[] {"EntryCellStackLayout"}
			};

			GridLayout.Children.Add(TitleLabel);

			if (IsPassword)
				GridLayout.Children.Add(PasswordEntry, 1, 0);
			else
				GridLayout.Children.Add(ValueEntry, 1, 0);

			GridLayout.Children.Add(separator, 0, 0);
			Grid.SetColumnSpan(separator, 2);

			Content = GridLayout;
		}
	}
}
