// Stands in for the phone's page renderers: enables pages, sizes them to the screen and sends Appearing/Disappearing.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Stubs.Platform
{
    /// <summary>Follows which pages are on screen, as the renderers would.</summary>
    public class PageTracker
    {
        List<Page> _shown = new();
        VisualElement _focused;

        /// <summary>Gets what the app's code throws while pages come and go (an app would crash on it).</summary>
        public event Action<Exception> Error;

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
                Safely(page.SendDisappearing);
            foreach (var page in shown)
            {
                if (page.Bounds.Size != ScreenSize)
                    Safely(() => page.Layout(new Rectangle(Point.Zero, ScreenSize)));
                if (!old.Contains(page))
                    Safely(page.SendAppearing);
            }
            return changed;
        }

        /// <summary>Moves the focus, as touching a field or the app's Focus()/Unfocus() does (Focused / Unfocused).</summary>
        public void Focus(VisualElement element, bool focused)
        {
            if (focused && _focused != null && _focused != element)
                Focus(_focused, false);
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
            _focused = focused ? element : _focused == element ? null : _focused;
        }

        /// <summary>Gives the views of a page on screen their (stand-in) native views, so they measure, lay out and take focus.</summary>
        internal void Enable(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                if (child is VisualElement visual && child is not Page)
                {
                    if (!visual.IsPlatformEnabled)
                    {
                        visual.IsPlatformEnabled = true;
                        if (visual is App.Platform.Forms.Controls.VideoView video)
                            HeadlessVideo.Attach(video);
                        visual.FocusChangeRequested += (_, e) =>
                        {
                            Focus(visual, e.Focus);
                            e.Result = true;
                        };
                    }
                    Enable(child);
                }
        }

        /// <summary>Runs the app's code for one page; what it throws goes to <see cref="Error"/>, and the other pages go on.</summary>
        void Safely(Action action)
        {
            try { action(); }
            catch (Exception e) { Error?.Invoke(e); }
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
