/*
 * Lists payment transactions and opens a receipt preview when a tapped transaction has a receipt
 * address.
 */
using System.Threading.Tasks;
using App.Platform.Forms.Pages.Documents;
using App.Platform.Ioc;
using Member.Base;
using Member.Base.Api.Models.Serialize.PaymentTransaction;
using Member.Base.Cells.CollectionCells;
using Member.Frame.Cells.CollectionCells;
using Xamarin.Forms;

namespace Member.Frame.Pages.Settings
{
    [Provides(typeof(Base.Pages.Settings.TransactionsHistoryPage))]
    public class TransactionsHistoryPage : Base.Pages.Settings.TransactionsHistoryPage
    {
        protected override void OnPageLoaded()
        {
            // The base OnPageLoaded is not called; the list shows Data exactly as it was loaded.
            ItemsSource = Data;
        }

        protected override async Task OnItemTapped(object item)
        {
            // Items that are not Money, or whose ReceiptUrl is null or empty, are ignored.
            if (item is Money money && !string.IsNullOrEmpty(money?.ReceiptUrl))
            {
                await NavigationService.NavigateToAsync<PreviewPageIntent, PreviewPage>(new PreviewPageIntent
                    {Title = Localization.TransactionsHistoryPage.ReceiptTitle, Url = money.ReceiptUrl}, true);
            }
        }
    }
}
