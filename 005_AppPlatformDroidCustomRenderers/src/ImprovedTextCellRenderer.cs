/*
 * Collapses text cells whose Text is null or empty into a hidden row with no children, padding or
 * minimum height, and keeps such collapsed rows from being reused for other cells.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using App.Platform.Droid.Platform;
using App.Platform.Droid.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace App.Platform.Droid.CustomRenderers
{

    public class ImprovedTextCellRenderer : TextCellRenderer
    {
        protected override global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView,
            ViewGroup parent, Context context)
        {
            // A collapsed row has lost its children and cannot be reused.
            if (convertView != null && convertView.Visibility == ViewStates.Gone)
                convertView = null;

            var cellCore = base.GetCellCore(item, convertView, parent, context) as ViewGroup;

            if (string.IsNullOrEmpty((item as TextCell).Text))
            {
                // Gone is the state the reuse check above looks for, so this row is never handed
                // back as convertView for a cell with text.
                cellCore.Visibility = ViewStates.Gone;

                while (cellCore.ChildCount > 0)
                    cellCore.RemoveViewAt(0);

                cellCore.SetMinimumHeight(0);
                cellCore.SetPadding(0, 0, 0, 0);
            }

            return cellCore;
        }
    }
}
