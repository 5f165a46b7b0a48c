// Stands in for the phone's page renderers: enables pages, sizes them to the screen and sends Appearing/Disappearing.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Stubs.Platform
{
    /// <summary>Follows which pages are on screen, as the renderers would.</summary>
    public class PageTracker
    {
        List<Page> _shown = new();

        /// <summary>The screen's size in device-independent units.</summary>
        public Size ScreenSize { get; set; } = new(412, 846);

        /// <summary>Pages on screen, outermost first (a container, then its current page).</summary>
        public IReadOnlyList<Page> Shown => _shown;

        /// <summary>The innermost page on screen.</summary>
        public Page Visible => _shown.LastOrDefault(p => p is not FlyoutPage && p is not IPageContainer<Page>) ?? _shown.LastOrDefault();

        /// <summary>Brings the renderers' view of the app up to date (on the UI thread); true if the pages on screen changed.</summary>
        public bool Sync(Application app)
        {
            var root = app?.MainPage;
            if (root == null)
                return false;
            foreach (var page in All(root).Concat(root.Navigation.ModalStack.SelectMany(All)))
                if (!page.IsPlatformEnabled)
                    page.IsPlatformEnabled = true;

            var shown = new List<Page>();
            AddShown(root.Navigation.ModalStack.LastOrDefault() ?? root, shown);
            foreach (var page in shown)
                Enable(page);
            var changed = !shown.SequenceEqual(_shown);
            var old = _shown;
            _shown = shown;
            foreach (var page in Enumerable.Reverse(old).Where(p => !shown.Contains(p)))
                page.SendDisappearing();
            foreach (var page in shown)
            {
                if (page.Bounds.Size != ScreenSize)
                    page.Layout(new Rectangle(Point.Zero, ScreenSize));
                if (!old.Contains(page))
                    page.SendAppearing();
            }
            return changed;
        }

        /// <summary>Gives the views of a page on screen their (stand-in) native views, so they measure and lay out.</summary>
        static void Enable(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
                if (child is VisualElement visual && child is not Page)
                {
                    if (!visual.IsPlatformEnabled)
                        visual.IsPlatformEnabled = true;
                    Enable(child);
                }
        }

        static IEnumerable<Page> All(Page page) =>
            new[] { page }.Concat(((IElementController)page).LogicalChildren.OfType<Page>().SelectMany(All));

        static void AddShown(Page page, List<Page> shown)
        {
            shown.Add(page);
            if (page is FlyoutPage flyout)
            {
                if (flyout.IsPresented && flyout.Flyout != null)
                    AddShown(flyout.Flyout, shown);
                if (flyout.Detail != null)
                    AddShown(flyout.Detail, shown);
            }
            else if (page is IPageContainer<Page> container && container.CurrentPage != null)
                AddShown(container.CurrentPage, shown);
        }
    }
}
