// Stands in for the phone's renderers and display: what a person would see, as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using SkQrCodeImage = App.Platform.Forms.Controls.SkQrCodeImage;
using CookieWebView = App.Platform.Forms.Controls.CookieWebView;
using Xamarin.Forms;
using SwipeToView = App.Platform.Forms.SwipeToView;

namespace Stubs.Platform
{
    /// <summary>The screen as text: title, open menu, popups, dialog, then one numbered line per visible element.</summary>
    public class Screen
    {
        #region - Fields

        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> ItemViews = new();
        static readonly ConditionalWeakTable<View, DataTemplate> MadeFrom = new();

        readonly List<(string Header, List<ScreenLine> Lines)> _sections = new();
        bool _inPopup;
        PageTracker _pages;

        #endregion

        #region - Properties

        /// <summary>The visible page's title (or its type's name).</summary>
        public string Title { get; private set; }

        /// <summary>The visible page (innermost).</summary>
        public Page CurrentPage { get; private set; }

        /// <summary>The open alert, action sheet or prompt as text, or null.</summary>
        public string Dialog { get; private set; }

        /// <summary>All numbered lines, in the order shown.</summary>
        public IReadOnlyList<ScreenLine> Lines => _sections.SelectMany(s => s.Lines).ToList();

        /// <summary>The line with this number, or null.</summary>
        public ScreenLine this[int number] => Lines.FirstOrDefault(l => l.Number == number);

        #endregion

        #region - Public methods

        /// <summary>Reads the screen; call on the UI thread.</summary>
        public static Screen Capture(PageTracker pages, Dialogs dialogs)
        {
            var screen = new Screen { CurrentPage = pages.Visible, Dialog = dialogs.Describe(), _pages = pages };
            if (screen.CurrentPage == null)
            {
                screen.Title = "(no page)";
                return screen;
            }
            screen.Title = string.IsNullOrEmpty(screen.CurrentPage.Title) ? screen.CurrentPage.GetType().Name : screen.CurrentPage.Title;
            if (screen.CurrentPage.Navigation.ModalStack.Contains(screen.CurrentPage) || pages.Shown.Any(p => p.Navigation.ModalStack.Contains(p)))
                screen.Title += " (modal)";

            var menu = pages.Shown.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented)?.Flyout;
            if (menu != null)
                screen.WalkPage(menu, screen.AddSection("Menu"));
            var main = new List<ScreenLine>();
            foreach (var item in pages.Shown.Where(p => !IsInside(p, menu)).SelectMany(p => p.ToolbarItems))
                Add(main, "<" + item.Text + ">" + (item.IsEnabled ? "" : " (disabled)"), item,
                    item.IsEnabled ? () => ((IMenuItemController)item).Activate() : null, "toolbar ");
            screen.WalkPage(screen.CurrentPage, main);
            screen._sections.Add((null, main));

            var number = 1;
            foreach (var line in screen.Lines)
                line.Number = number++;
            return screen;
        }

        public override string ToString()
        {
            var text = new StringBuilder().AppendLine("== " + Title + " ==");
            foreach (var (header, lines) in _sections)
            {
                if (header == null && Dialog != null)
                    text.Append(Dialog);
                if (header != null)
                    text.AppendLine("-- " + header + " --");
                else if (_sections.Count > 1 || Dialog != null)
                    text.AppendLine("-- page --");
                foreach (var line in lines)
                    text.AppendLine(line.ToString());
            }
            return text.ToString();
        }

        #endregion

        #region - Private methods

        List<ScreenLine> AddSection(string header)
        {
            var lines = new List<ScreenLine>();
            _sections.Add((header, lines));
            return lines;
        }

        void WalkPage(Page page, List<ScreenLine> lines)
        {
            if (page is ContentPage content)
                Walk(content.Content, lines, null, "");
            else
                foreach (var child in ((IElementController)page).LogicalChildren.Where(c => c is not Page))
                    Walk(child, lines, null, "");
        }

        void Walk(Element element, List<ScreenLine> lines, Action tap, string indent)
        {
            if (element == null || element is VisualElement { IsVisible: false } || element is VisualElement { Opacity: <= 0, IsFocused: false })
                return;
            if (!_inPopup && IsPopup(element))
            {
                _inPopup = true;
                Walk(element, AddSection("popup " + element.GetType().Name), null, "");
                _inPopup = false;
                return;
            }

            var own = TapOf(element);
            tap = own ?? tap;
            var before = lines.Count;
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(text))
                        Add(lines, text, label, SpanTap(label) ?? tap, indent);
                    break;
                case Button button:
                    Add(lines, "<" + (string.IsNullOrEmpty(button.Text) && button.StyleClass?.Count > 0 ? "(" + button.StyleClass.Last() + ")" : button.Text) + ">" + (button.IsEnabled ? "" : " (disabled)"), button,
                        !button.IsEnabled ? null : button.InputTransparent ? tap : button.SendClicked, indent);
                    break;
                case ImageButton imageButton:
                    Add(lines, "<(image button)>", imageButton, imageButton.IsEnabled ? imageButton.SendClicked : null, indent);
                    break;
                case Entry entry:
                    // A password shows one asterisk per character, where Android's field shows
                    // dots.
                    Add(lines, Field(entry.Placeholder, entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text), entry, null, indent);
                    break;
                case Editor editor:
                    Add(lines, Field(editor.Placeholder, editor.Text), editor, null, indent);
                    break;
                case SearchBar search:
                    Add(lines, Field(search.Placeholder, search.Text), search, null, indent);
                    break;
                case Switch toggle:
                    Add(lines, "Switch: " + (toggle.IsToggled ? "on" : "off"), toggle, null, indent);
                    break;
                case CheckBox check:
                    Add(lines, check.IsChecked ? "[x]" : "[ ]", check, null, indent);
                    break;
                case Picker picker:
                    Add(lines, "{" + picker.Title + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "") + "}", picker, null, indent);
                    break;
                case DatePicker date:
                    Add(lines, "{date: " + date.Date.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format) + "}", date, null, indent);
                    break;
                case TimePicker time:
                    Add(lines, "{time: " + DateTime.Today.Add(time.Time).ToString(string.IsNullOrEmpty(time.Format) ? "t" : time.Format) + "}", time, null, indent);
                    break;
                case Stepper stepper:
                    Add(lines, "{value: " + stepper.Value + "}", stepper, null, indent);
                    break;
                case Slider slider:
                    Add(lines, "{value: " + slider.Value + "}", slider, null, indent);
                    break;
                case ActivityIndicator spinner:
                    if (spinner.IsRunning)
                        Add(lines, "(loading...)", spinner, null, indent);
                    break;
                case SkQrCodeImage qr:
                    Add(lines, string.IsNullOrEmpty(qr.QrCodeContent) ? "(no QR code)" : "(QR code: " + qr.QrCodeContent + ")", qr, null, indent);
                    break;
                case App.Platform.Forms.Controls.VideoView video:
                    Add(lines, video.Playback?.ToString() ?? "(video)", video, video.ShowControls && video.Playback is HeadlessVideo player ? player.PlayOrPause : null, indent);
                    break;
                case WebView web:
                    WalkWebView(web, lines, indent);
                    break;
                case SwipeToView swipe when swipe.TouchView != null:
                    WalkSwipe(swipe, lines, indent);
                    break;
                case ListView list:
                    WalkListView(list, lines, indent);
                    break;
                case CarouselView carousel:
                    WalkCarousel(carousel, lines, indent);
                    break;
                case ItemsView items:
                    WalkItemsView(items, lines, indent);
                    break;
                default:
                    foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                        Walk(child, lines, tap, indent);
                    break;
            }
            if (own != null && lines.Count == before)
            {
                var image = element as Image ?? ((IElementController)element).LogicalChildren.OfType<Image>().FirstOrDefault();
                Add(lines, image == null ? "(tap " + element.GetType().Name + ")"
                    : "(image button" + (image.StyleClass?.Count > 0 ? ": " + image.StyleClass.Last() : "") + ")", element, own, indent);
            }
        }

        /// <summary>
        /// The page's address (or, for a page given as HTML, the links in it), then each cookie the web view was given
        /// (its list on Android, else its container), with its value unescaped.
        /// </summary>
        static void WalkWebView(WebView web, List<ScreenLine> lines, string indent)
        {
            var source = web.Source switch
            {
                UrlWebViewSource url => ": " + url.Url,
                HtmlWebViewSource html => ": html" + string.Concat(Regex.Matches(html.Html ?? "", "href=\"([^\"]*)\"").Select(m => ", link " + m.Groups[1].Value)),
                _ => ""
            };
            // No page is loaded or drawn. Only the URL is listed, or for inline HTML each href the
            // pattern finds, and then the cookies.
            Add(lines, "(web page" + source + ")", web, null, indent);
            var cookies = (web as CookieWebView)?.CustomCookies ?? web.Cookies?.GetAllCookies().ToList() ?? new List<Cookie>();
            foreach (var cookie in cookies)
                Add(lines, $"cookie {cookie.Name}={Uri.UnescapeDataString(cookie.Value)} ({cookie.Domain}{cookie.Path})", web, null, indent + "  ");
        }

        /// <summary>
        /// A view that a finger taps or swipes (the touch layer over it): its contents tap as a whole; while its
        /// actions are hidden, each action shows as "&lt;text&gt; (swipe)", which swipes them in and taps that one.
        /// </summary>
        void WalkSwipe(SwipeToView swipe, List<ScreenLine> lines, string indent)
        {
            foreach (var child in ((IElementController)swipe).LogicalChildren.ToList())
                Walk(child, lines, swipe.TriggerTapped, indent);
            if (swipe.GetActionsView == null || Descendants(swipe).OfType<Button>().Any())
                return;
            foreach (var text in Descendants(swipe.GetActionsView()).OfType<Button>().Where(b => b.IsVisible).Select(b => b.Text).ToList())
                Add(lines, "<" + text + "> (swipe)", swipe, () =>
                {
                    swipe.TriggerSwiped();
                    Descendants(swipe).OfType<Button>().FirstOrDefault(b => b.Text == text && b.IsEnabled)?.SendClicked();
                }, indent);
        }

        static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));

        void WalkListView(ListView list, List<ScreenLine> lines, string indent)
        {
            WalkHeader(list.Header, list.HeaderTemplate, lines, indent);
            // Every row is listed at once, including rows a ListView on a device would only create
            // when they are scrolled into view; the text screen does not scroll.
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    if (group.HeaderContent != null)
                        WalkCell(group.HeaderContent, lines, null, indent);
                    for (var i = 0; i < group.Count; i++)
                    {
                        var (groupIndex, index, cell) = (g, i, group[i]);
                        WalkItem(lines, () => WalkCell(cell, lines, () => list.NotifyRowTapped(groupIndex, index, cell), indent));
                    }
                }
            }
            else
            {
                for (var i = 0; i < items.Count; i++)
                {
                    var (index, cell) = (i, items[i]);
                    WalkItem(lines, () => WalkCell(cell, lines, () => list.NotifyRowTapped(index, cell), indent));
                }
            }
            WalkHeader(list.Footer, list.FooterTemplate, lines, indent);
            if (list.IsRefreshing)
                Add(lines, "(refreshing...)", list, null, indent);
        }

        void WalkCell(Cell cell, List<ScreenLine> lines, Action tap, string indent)
        {
            tap = cell.IsEnabled ? tap : null;
            switch (cell)
            {
                case ViewCell view:
                    Walk(view.View, lines, tap, indent);
                    break;
                case TextCell text:
                    Add(lines, text.Text, cell, tap, indent);
                    if (!string.IsNullOrEmpty(text.Detail))
                        Add(lines, text.Detail, cell, tap, indent);
                    break;
                case SwitchCell toggle:
                    Add(lines, toggle.Text + " Switch: " + (toggle.On ? "on" : "off"), cell, tap, indent);
                    break;
                case EntryCell entry:
                    Add(lines, entry.Label + " " + Field(entry.Placeholder, entry.Text), cell, tap, indent);
                    break;
            }
        }

        void WalkItemsView(ItemsView view, List<ScreenLine> lines, string indent)
        {
            var structured = view as StructuredItemsView;
            WalkHeader(structured?.Header, structured?.HeaderTemplate, lines, indent);
            // Every item is walked, not only those a CollectionView would realize on screen. Null
            // items are dropped before the empty check, so a source holding only nulls shows the
            // empty view.
            var items = view.ItemsSource?.Cast<object>().Where(i => i != null).ToList() ?? new List<object>();
            if (items.Count == 0)
                WalkHeader(view.EmptyView, view.EmptyViewTemplate, lines, indent);
            var shown = new HashSet<object>();
            foreach (var item in items)
            {
                if (view is GroupableItemsView { IsGrouped: true } grouped && item is IEnumerable group)
                {
                    if (grouped.GroupHeaderTemplate != null)
                        Walk(Template(view, group, grouped.GroupHeaderTemplate, shown), lines, null, indent);
                    foreach (var inner in group.Cast<object>().Where(i => i != null))
                        WalkItem(lines, () => WalkTemplated(view, inner, lines, indent, shown));
                }
                else
                    WalkItem(lines, () => WalkTemplated(view, item, lines, indent, shown));
            }
            WalkHeader(structured?.Footer, structured?.FooterTemplate, lines, indent);
            if (ItemViews.TryGetValue(view, out var cache))
                foreach (var gone in cache.Keys.Where(k => !shown.Contains(k)).ToList())
                {
                    view.RemoveLogicalChild(cache[gone]);
                    cache.Remove(gone);
                }
        }

        void WalkCarousel(CarouselView carousel, List<ScreenLine> lines, string indent)
        {
            var items = carousel.ItemsSource?.Cast<object>().Where(i => i != null).ToList() ?? new List<object>();
            if (items.Count == 0)
            {
                WalkHeader(carousel.EmptyView, carousel.EmptyViewTemplate, lines, indent);
                return;
            }
            // Only the item at the current position is walked. A Position outside the list is
            // clamped, so Position 5 with 3 items shows the third item as "< 3/3 >".
            var position = Math.Clamp(carousel.Position, 0, items.Count - 1);
            Add(lines, $"< {position + 1}/{items.Count} >", carousel, null, indent);
            var shown = new HashSet<object>();
            // The renderer lays the item shown out at the carousel's size.
            if (carousel.ItemTemplate != null && carousel.Width > 0 && Template(carousel, items[position], carousel.ItemTemplate, shown) is { } view
                && view.Bounds.Size != carousel.Bounds.Size)
            {
                _pages.Enable(carousel);
                view.Layout(new Rectangle(0, 0, carousel.Width, carousel.Height));
            }
            WalkItem(lines, () => WalkTemplated(carousel, items[position], lines, indent, shown));
        }

        void WalkTemplated(ItemsView view, object item, List<ScreenLine> lines, string indent, HashSet<object> shown)
        {
            Action tap = null;
            if (view is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
                tap = () =>
                {
                    if (selectable.SelectionMode == SelectionMode.Single)
                        selectable.SelectedItem = item;
                    else if (!selectable.SelectedItems.Remove(item))
                        selectable.SelectedItems.Add(item);
                };
            if (view.ItemTemplate == null)
                Add(lines, item.ToString(), view, tap, indent);
            else
                Walk(Template(view, item, view.ItemTemplate, shown), lines, tap, indent);
        }

        /// <summary>The view made from the template for this item, kept while the item stays in the list.</summary>
        static View Template(ItemsView view, object item, DataTemplate template, HashSet<object> shown)
        {
            shown.Add(item);
            var cache = ItemViews.GetOrCreateValue(view);
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, view);
            // A replaced item whose selector now picks another template gets a new view, as a renderer makes one.
            if (cache.TryGetValue(item, out var made) && MadeFrom.TryGetValue(made, out var from) && from == template)
                return made;
            if (made != null)
                view.RemoveLogicalChild(made);
            var content = template.CreateContent();
            made = content as View ?? (content as ViewCell)?.View;
            if (made == null)
                return null;
            made.BindingContext = item;
            view.AddLogicalChild(made);
            cache[item] = made;
            MadeFrom.AddOrUpdate(made, template);
            return made;
        }

        /// <summary>A header, footer or empty view: a view, a template for an object, or text.</summary>
        void WalkHeader(object header, DataTemplate template, List<ScreenLine> lines, string indent)
        {
            if (header is View view)
                Walk(view, lines, null, indent);
            else if (template != null && header != null)
            {
                var content = template.CreateContent();
                var created = content as View ?? (content as ViewCell)?.View;
                if (created != null)
                {
                    created.BindingContext = header;
                    Walk(created, lines, null, indent);
                }
            }
            else if (header != null)
                Add(lines, header.ToString(), null, null, indent);
        }

        /// <summary>Walks one item of a list and marks its lines as one item.</summary>
        static void WalkItem(List<ScreenLine> lines, Action walk)
        {
            var start = lines.Count;
            walk();
            for (var i = start; i < lines.Count; i++)
                lines[i].Indent = (i == start ? "- " : "  ") + lines[i].Indent;
        }

        /// <summary>
        /// Where a display would show several lines, line breaks and the spaces around them become
        /// " / " here, so "Hello\n  world" gives the single line "Hello / world".
        /// </summary>
        static void Add(List<ScreenLine> lines, string text, Element element, Action tap, string indent) =>
            lines.Add(new ScreenLine { Text = Regex.Replace(text ?? "", @"\s*\n\s*", " / ").Trim(), Element = element, Tap = tap, Indent = indent });

        static string Field(string placeholder, string text) => "[" + placeholder + ": " + text + "]";

        static string LabelText(Label label)
        {
            var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            // HTML text loses all its tags and has its entities decoded, so formatting that comes
            // from tags leaves no trace in the line.
            if (label.TextType == TextType.Html && text != null)
                text = System.Net.WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", ""));
            return label.TextTransform switch
            {
                TextTransform.Uppercase => text?.ToUpperInvariant(),
                TextTransform.Lowercase => text?.ToLowerInvariant(),
                _ => text
            };
        }

        static Action TapOf(Element element)
        {
            if (element is not View view || !view.IsEnabled)
                return null;
            // Only single-tap recognizers fire from a line, and all of them fire at once; a
            // double-tap gesture, which a finger on a device could make, is never sent.
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1).ToList();
            return taps.Count == 0 ? null : () => taps.ForEach(t => t.SendTapped(view));
        }

        static Action SpanTap(Label label)
        {
            var taps = label.FormattedText?.Spans.SelectMany(s => s.GestureRecognizers).OfType<TapGestureRecognizer>().ToList();
            // A tap on the label fires only the first span's tap recognizer, wherever that span
            // sits, while on a device the span under the finger gets the tap.
            return taps == null || taps.Count == 0 ? null : () => taps[0].SendTapped(label);
        }

        static bool IsPopup(Element element)
        {
            for (var type = element.GetType(); type != null && type != typeof(View); type = type.BaseType)
                if (type.Name.Contains("popup", StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        static bool IsInside(Page page, Page container) =>
            container != null && (page == container || (page.Parent is Page parent && IsInside(parent, container)));

        #endregion
    }
}
