using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    /// <summary>
    /// Grid for BindableLayout items: each child takes the next row.
    /// </summary>
    public class BindableGrid : Grid
    {
        protected override void OnAdded(View view)
        {
            base.OnAdded(view);
            SetRow(view, Children.IndexOf(view));
        }
    }
}
