/*
 * Builds a three-column bottom bar: an optional left button, a title label and an optional right
 * button, over a separator spanning all columns, each styled by class name.
 */
using System.Windows.Input;
using App.Platform.Forms;
using App.Platform.Forms.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Member.Base.Views
{
    public class BottomToolbar : BaseBottomToolbar
    {
        public Button LeftButton { get; set; }

        public Label TitleLabel { get; set; }

        public Button RightButton { get; set; }

        public override string Title
        {
            get => TitleLabel.Text;
            set => TitleLabel.Text = value;
        }

        public BottomToolbar(ICommand leftButtonCommand, ICommand rightButtonCommand)
        {
            // A button with no command is hidden, so passing null leaves that column empty.
            LeftButton = new Button { Command = leftButtonCommand, IsVisible = leftButtonCommand != null };
            LeftButton.SetStyleClass("BottomToolbarButtonLeft");

            TitleLabel = new Label();
            TitleLabel.SetStyleClass("BottomToolbarTitle");

            RightButton = new Button { Command = rightButtonCommand, IsVisible = rightButtonCommand != null };
            RightButton.SetStyleClass("BottomToolbarButtonRight");

            BoxView separator = new BoxView();
            separator.SetStyleClass("BottomBarSeparator");

            Grid grid = new Grid();
            grid.SetStyleClass("BottomToolbarGridLayout");
            grid.Children.Add(separator, 0, 0);
            // Added without a position, the left button goes to column 0, row 0, alongside the
            // separator.
            grid.Children.Add(LeftButton);
            grid.Children.Add(TitleLabel, 1, 0);
            grid.Children.Add(RightButton, 2, 0);
            // The span lets the separator run under all three columns.
            Grid.SetColumnSpan(separator, 3);

            Children.Add(grid);
        }
    }
}
