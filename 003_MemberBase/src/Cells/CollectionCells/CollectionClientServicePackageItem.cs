/*
 * Shows a client service package row in a two-column grid: the name and net price on the left,
 * remaining credits and expiry on the right, and a separator spanning both columns underneath.
 * OnModelUpdated extracts the package Index from the model and fills each label from localized
 * patterns. Paused packages also get a different style class on the grid.
 */
using App.Platform.Forms;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Utils;
using App.Platform.ViewModels;
using Brasalia.Core.Api.Fields;
using Member.Base.Api.Models.Serialize.ClientServicePackage;
using Xamarin.Forms;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionClientServicePackageItem))]
    public class CollectionClientServicePackageItem : CollectionViewCell
    {
        protected Localization Localization { get; private set; }
        protected Grid ItemLayout { get; set; }
        public Label NameLabel { get; set; }
        public Label PriceLabel { get; set; }
        public Label CreditsLabel { get; set; }
        public Label ExpiresLabel { get; set; }
        
        protected override void SetupUI()
        {
            // Localization is resolved here rather than at construction, so it is null until
            // SetupUI has run.
            Localization = Resolver.Resolve<Localization>();
            
            ItemLayout = new Grid();
            ItemLayout.SetStyleClass("CollectionClientServicePackageItemLayout");
            
            NameLabel = new Label();
            NameLabel.SetStyleClass("CollectionClientSPItemLeftLabel");
            
            PriceLabel = new Label();
            PriceLabel.SetStyleClass("CollectionClientSPItemLeftLabel");
            
            CreditsLabel = new Label();
            CreditsLabel.SetStyleClass("CollectionClientServicePackageItemCreditsLabel");
            
            ExpiresLabel = new Label();
            ExpiresLabel.SetStyleClass("CollectionClientServicePackageItemExpiresLabel");
            
            var separator = new ContentView();
            separator.SetStyleClass("ItemSeparator");
            ItemLayout.Children.Add(NameLabel, 0,0);
            ItemLayout.Children.Add(CreditsLabel, 1,0);
            
            ItemLayout.Children.Add(PriceLabel, 0,1);
            ItemLayout.Children.Add(ExpiresLabel, 1,1);
            
            ItemLayout.Children.Add(separator, 0,2);
            // Spanning both columns keeps the separator under the full row width.
            Grid.SetColumnSpan(separator, 2);
            
            Content = ItemLayout;
        }

        protected override void OnModelUpdated(object model)
        {
            // If no Index can be extracted, the method returns without touching any label.
            var item = model.GetModelFromObject<Index>();
            
            if (item == null)
            {
                return;
            }

            NameLabel.Text = UIConfig.ToUpperIfConfigured(item.ServicePackage.Name);

            // The net amount is the custom price minus the cost discount, with a missing amount
            // counting as zero; for example, 50 minus 10 gives 40. Only the custom price supplies
            // the currency.
            var moneyFormat = new Money()
            {
                Amount = (item.ServicePackage.CustomPrice?.Amount ?? 0) - (item.CostDiscount?.Amount ?? 0),
                CurrencyCode = item.ServicePackage.CustomPrice?.CurrencyCode
            };


            // Amounts of zero or less show the localized free text, so a 30 price with a 30
            // discount, or no price at all, reads as free.
            PriceLabel.Text = moneyFormat.Amount > 0 ? MoneyHelper.GetPrettyPrice(moneyFormat) : Localization.ClientServicePackagesPage.Free;

            // The pattern receives used, remaining and total credits in that order; for example, 3
            // used of 10 gives 3, 7 and 10.
            CreditsLabel.Text = UIConfig.ToUpperIfConfigured(string.Format(Localization.ClientServicePackagesPage.RemainingPattern, item.UsedCredits, item.TotalCredits - item.UsedCredits, item.TotalCredits));

            if (item.ExpiresAt.HasValue)
            {
                ExpiresLabel.IsVisible = true;
                // The expiry is converted with ToClubTime and then formatted as
                // day/month/two-digit year in the localization culture.
                ExpiresLabel.Text = string.Format(Localization.ClientServicePackagesPage.ExpiresAtPattern,
                    item.ExpiresAt.Value.ToClubTime().ToString("dd/MM/yy", Localization.Culture));
            }
            else
            {
                // Without a date the label is hidden, not just emptied.
                ExpiresLabel.IsVisible = false;
            }

            // Only paused packages get this style class here.
            if (item.Paused)
            {
                ItemLayout.SetStyleClass("ClientServicePackageCellGridFull");
            }
        }
    }
}
