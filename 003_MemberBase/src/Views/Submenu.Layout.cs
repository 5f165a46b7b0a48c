using Xamarin.Forms;

namespace Member.Base.Views
{
    public partial class Submenu
    {
        /// <summary>
        /// The rows sit at the bottom over the dimmed page; a tap beside them cancels.
        /// </summary>
        public Submenu()
        {
            StyleClass = new[] { "Submenu" };

            itemsLayout = new StackLayout
            {
                StyleClass = new[] { "SubmenuStackLayout" },
                VerticalOptions = LayoutOptions.End
            };

            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(CancelAsync) });
        }
    }
}
