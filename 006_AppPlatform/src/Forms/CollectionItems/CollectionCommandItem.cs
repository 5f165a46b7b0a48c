/*
 * Builds a tappable list row as a grid: the title label in column 0, an image in column 1, and a
 * separator over both columns. Assigning Command wires a tap anywhere on the row to that command.
 */
#region

using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Xamarin.Forms;

#endregion

namespace App.Platform.Forms.CollectionItems
{
	[Provides(typeof(CollectionCommandItem))]
	public class CollectionCommandItem : ContentView
	{
		public Label TitleLabel { get; set; }

		public string Label
		{
			get => TitleLabel.Text;
			set => TitleLabel.Text = value;
		}

		protected Image OptionalImage { get; set; }

		public System.Windows.Input.ICommand Command
		{
			set
			{
				var tapGestureRecognizer = new TapGestureRecognizer
				{
					Command = value
				};

				// Clearing first makes each assignment replace the previous tap handler instead of
				// adding a second one. The property has no getter, so the command cannot be read
				// back.
				Content.GestureRecognizers.Clear();
				Content.GestureRecognizers.Add(tapGestureRecognizer);
			}
		}

		public CollectionCommandItem()
		{
			TitleLabel = new Label();
			TitleLabel.SetStyleClass("CommandCellStackLayoutLabel");

			OptionalImage = new Image
			{
				StyleClass = new[] {"CommandCellStackLayoutImage"},
				HorizontalOptions = LayoutOptions.EndAndExpand,
			};

			var content = new Grid
			{
				StyleClass = new[] {"CommandCellStackLayout"},
			};

			var separator = new BoxView();
			separator.SetStyleClass("Separator");

			content.Children.Add(TitleLabel);
			content.Children.Add(OptionalImage, 1, 0);
			content.Children.Add(separator);
			Grid.SetColumnSpan(separator, 2);

			Content = content;
		}
	}
}
