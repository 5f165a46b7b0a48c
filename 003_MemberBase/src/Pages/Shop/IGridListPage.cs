/*
 * Implemented by pages that react to a selected item, which is passed as an untyped object.
 */
using App.Platform;
using Brasalia.Core.Api;
using Xamarin.Forms;

namespace Member.Base.Pages.Shop
{
    public interface IGridListPage
    {
        void OnItemSelected(object item);
    }
}
