/*
 * Rearranges the base service package row into a three-column grid of name, credits and expiry,
 * with a full-width line, and fills those labels from a client service package model. Credits read
 * "x1" for a single-credit package and otherwise use the localized remaining pattern.
 */
using System;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Utils;
using App.Platform.ViewModels;
using Member.Base.Api.Models.Serialize.ClientServicePackage;
using Index = Member.Base.Api.Models.Serialize.ClientServicePackage.Index;
using Xamarin.Forms;

namespace Member.Frame.Cells.CollectionCells
{
    [Provides(typeof(Member.Base.Cells.CollectionCells.CollectionClientServicePackageItem))]
    public class CollectionClientServicePackageItem : Member.Base.Cells.CollectionCells.CollectionClientServicePackageItem
    {
        protected override void SetupUI()
        {
            base.SetupUI();

            var layout = new Grid();
            layout.SetStyleClass("Frame" + nameof(CollectionClientServicePackageItem) + "Layout");

            var line = new BoxView();
            line.SetStyleClass("HorizontalLine");

            layout.Children.Add(NameLabel);
            layout.Children.Add(CreditsLabel, 1, 0);
            layout.Children.Add(ExpiresLabel, 2, 0);
            layout.Children.Add(line);
            // The line is added at row 0, column 0 and spanned over all three columns so it runs
            // the width of the row.
            Grid.SetColumnSpan(line, 3);

            Content = layout;
        }

        protected override void OnModelUpdated(object model)
        {
            var item = model.GetModelFromObject<Index>();
            if (item != null)
            {
                NameLabel.Text = item.ServicePackage.Name;
                // Example: 3 used out of 5 total passes 3 and 5 as the pattern's first two
                // arguments, while a total of exactly 1 skips the pattern and shows "x1".
                CreditsLabel.Text = item.TotalCredits == 1 ? "x1" : string.Format(Localization.ClientServicePackagesPage.RemainingPattern, item.UsedCredits, item.TotalCredits);
                // Cleared first so a reused cell does not keep an earlier item's expiry when
                // ExpiresAt is null.
                ExpiresLabel.Text = string.Empty;
                if (item.ExpiresAt != null)
                {
                    // The expiry is converted with ToClubTime before being formatted as
                    // day-month-two-digit-year in the localization culture.
                    ExpiresLabel.Text = string.Format(Localization.ClientServicePackagesPage.ExpiresAtPattern, item.ExpiresAt.Value.ToClubTime().ToString("dd-MM-yy", Localization.Culture));
                }
            }
        }
    }
}
