/*
 * Shows the client's service packages as a non-selectable list with a book button that opens the
 * club schedule. SetupControls builds the template, grid and button, and SetupLayout only places
 * them, so it depends on SetupControls having run first. After the base load, OnPageLoaded
 * rebuilds the item source from ClientServicePackages, keeping only packages under 999 total
 * credits.
 */
using App.Platform.Commands;
using Xamarin.Forms;
using App.Platform.Ioc;
using Member.Base.Api.Models.Serialize.ClientServicePackage;
using Member.Base.Cells.CollectionCells;
using Member.Base.Pages.Schedule;
using Member.Base.Views;
using System.Collections.Generic;
using App.Platform.ViewModels;
using App.Platform.Forms.Helpers;

namespace Member.Frame.Pages.ServicePackage
{
    [Provides(typeof(Member.Base.Pages.ServicePackage.ClientServicePackagesPage))]
    public class ClientServicePackagesPage : Member.Base.Pages.ServicePackage.ClientServicePackagesPage
    {
        Grid _layoutPage;
        Button _bookButton;

        protected override bool UseSafeAreaOnPage => true;

        protected override void SetupControls()
        {
            base.SetupControls();

            // With selection off, taps do not highlight items; the template resolves a
            // CollectionClientServicePackageItem from the container for each cell.
            CollectionList.SelectionMode = SelectionMode.None;
            CollectionList.ItemTemplate = new DataTemplate(Resolver.Resolve<CollectionClientServicePackageItem>);

            _layoutPage = new Grid();
            NavigableElementHelper.SetStyleClass(_layoutPage, "PageLayout");

            _bookButton = new Button()
            {
                Text = "BOOK",
                CornerRadius = 25,
                Command = new AsyncCommand(async () =>
            {
                await NavigationService.NavigateToAsync<ClubSchedulePage>(true);
            })
            };
            NavigableElementHelper.SetStyleClass(_bookButton, "BookButton");
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();
            // Both children go into the grid's first cell, so the button is drawn over the list;
            // its placement within that cell comes from the BookButton style class.
            _layoutPage.Children.Add(CollectionList);
            _layoutPage.Children.Add(_bookButton);
            Content = _layoutPage;
        }

        protected override void SetupListViewHeader()
        {
            // Despite the method name, this sets a 70-unit empty footer, which gives the list
            // extra room after its last item.
            CollectionList.Footer = new BoxView
            {
                HeightRequest = 70,
            };
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            var cleanItems = new List<object>();

            foreach (var i in (ClientServicePackages))
            {
                // For example, a package with 998 credits is listed and one with 999 is dropped.
                if (i.TotalCredits < 999)
                {
                    cleanItems.Add(new ElementViewModel(i));
                }
            }

            ItemsSource = cleanItems;
        }

        protected override void SetupToolbar()
        {
        }
    }
}
