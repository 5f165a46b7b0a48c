/*
 * Lays the menu out as one styled stack: the row list, the version label, then a grid with the
 * logout and settings buttons added horizontally. It reuses the controls that MenuPage creates.
 */
using App.Platform.Forms.Helpers;
using Xamarin.Forms;

namespace Member.Base.Pages.Menu
{
    public class ModernMenuPage : MenuPage
    {
        protected override void SetupLayout()
        {
            StackLayout stackLayout = new StackLayout();
            stackLayout.SetStyleClass("MainLayout");
            stackLayout.Children.Add(MainList);

            stackLayout.Children.Add(VersionLabel);
            
            Grid buttonGrid = new Grid();
            buttonGrid.Children.AddHorizontal(LogoutButton);

            buttonGrid.Children.AddHorizontal(SettingsButton);

            stackLayout.Children.Add(buttonGrid);

            //separator
            var rightSeparator = new BoxView();
            rightSeparator.SetStyleClass("RightSeparator");

            Content = stackLayout;
        }
    }
}
