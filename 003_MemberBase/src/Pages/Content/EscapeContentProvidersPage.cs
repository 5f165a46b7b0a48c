/*
 * Lays out the provider list itself as a two-column grid of cells placed by absolute position
 * inside a scroll view, instead of using the base list's own display. The scroll view is hidden
 * while a load runs and shown afterwards. OnPageLoaded then reuses existing cells by index,
 * creates any that are missing and hides leftovers. SetupLayout replaces the base layout and needs
 * the ScrollView created in SetupControls. An optional footer is appended when one is registered.
 */
using System;
using System.Linq;
using App.Platform.Ioc;
using Member.Base.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Member.Base.Pages.Club;

namespace Member.Base.Pages.Content
{
    public class EscapeContentProvidersPage : ContentProvidersPage
    {
        /// <summary>
        /// Static, so the setting applies to every instance of the page.
        /// </summary>
        public static bool UseSquareCells = false;

        public AbsoluteLayout CollectionView { get; set; }
        public ScrollView ScrollView { get; set; }

        protected override void OnPageLoading()
        {
            base.OnPageLoading();

            ScrollView.IsVisible = false;
        }

        protected override void SetupControls()
        {
            base.SetupControls();

            CollectionView = new AbsoluteLayout();
            CollectionView.ClassId = "CollectionView";
            ScrollView = new ScrollView {Content = CollectionView, VerticalOptions = LayoutOptions.FillAndExpand};
        }

        /// <summary>
        /// Width is half the page width after one padding, less another padding: a 360-wide page
        /// with padding 15 gives 345 / 2 - 15 = 157.5. Non-square cells take 18% of the main
        /// display width, truncated, capped at 135; a width of 1080 gives 194, so 135.
        /// </summary>
        protected virtual Size CalculateCellSize(double cellPadding)
        {
            if (!UseSquareCells)
            {
                return new Size
                {
                    Width = (Width - cellPadding) / 2 - cellPadding,
                    Height = Math.Min((int) (DeviceDisplay.MainDisplayInfo.Width * 0.18), 135)
                };
            }

            return new Size
            {
                Width = (Width - cellPadding) / 2 - cellPadding,
                Height = (Width - cellPadding) / 2 - cellPadding
            };
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            ScrollView.IsVisible = true;

            // The two columns match the halving done in CalculateCellSize.
            var itemsInRow = 2;
            var cellMargin = 15;

            var cellSize = CalculateCellSize(cellMargin);

            var posCol = 0;
            var posRow = 0;

            var pos = 0;

            foreach (var item in ListView.ItemsSource)
            {
                // When a row is full, the column resets and the row advances.
                if (posCol == itemsInRow)
                {
                    posCol = 0;
                    posRow++;
                }

                EscapeContentProviderCell cell = null;


                // A new cell is positioned at margin + (cell size + margin) × index; column 1 with
                // width 157.5 starts at x = 15 + 172.5 = 187.5. Reused cells keep the rectangle
                // they were given when added.
                if (CollectionView.Children.Count <= pos)
                {
                    cell = Resolver.Resolve<EscapeContentProviderCell>();
                    cell.Command = new Command(obj => { OnItemTapped(obj); });
                    CollectionView.Children.Add(cell,
                        new Rectangle(cellMargin + (cellSize.Width + cellMargin) * posCol, cellMargin + (cellSize.Height + cellMargin) * posRow,
                            cellSize.Width,
                            cellSize.Height),
                        AbsoluteLayoutFlags.None);
                }
                else
                {
                    // An existing cell at this index is reused and shown again, in case an earlier
                    // load hid it.
                    cell = CollectionView.Children[pos] as EscapeContentProviderCell;
                    cell.IsVisible = true;
                }

                cell.OnModelUpdated(item);

                posCol++;
                pos++;
            }

            // Cells beyond the current item count, left over from a larger earlier load, are
            // hidden rather than removed.
            for (; pos < CollectionView.Children.Count; pos++)
            {
                CollectionView.Children[pos].IsVisible = false;
            }
        }

        protected override void SetupLayout()
        {
            ContentStackLayout = new StackLayout {Spacing = 0};
            ContentStackLayout.Children.Add(ScrollView);
            ContentStackLayout.Children.Add(ActivityIndicator);
            ContentStackLayout.Children.Add(PageLoadFailedView);

            Content = ContentStackLayout;
        }

        protected override void SetupBottomBar()
        {
            if (Resolver.IsRegistered<IEscapeContentProvidersPageFooter>())
            {
                // The footer goes last, below the failure view.
                ContentStackLayout.Children.Add(Resolver.Resolve<IEscapeContentProvidersPageFooter>() as View);
            }
        }
    }
}
