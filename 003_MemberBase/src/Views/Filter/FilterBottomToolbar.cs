/*
 * A rounded, shadowed bottom toolbar that shows a filter icon, a label and a hidden count badge,
 * and opens a filter popup when tapped. Callers chain the With… methods to register factory
 * delegates in EntryCreators, then call Build or Update to turn them into a list of entries sorted
 * by SortPosition. Each factory builds a fresh RollerEntryItem and wires its header and item
 * layouts so that a tap updates the entry's selection and fires ChangedCallback. On tap the popup
 * gets the callback, the sorted entries and the factories. If it closes with Ok, the badge shows
 * the number of applied filters and Compleated runs.
 */
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Controls.BottomToolbars;
using App.Platform.Forms.Effects;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Popups;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Expandable;
using Brasalia.Core.Api;
using Member.Base.Popups;
using Member.Base.ViewModels.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Forms;
using Client = Brasalia.Core.Api.Models.Serialize.Client;
using Index = Brasalia.Core.Api.Models.Serialize.Location.Index;
using Trainer = Member.Base.Api.Models.Serialize.Trainer;
using SearchBar = App.Platform.Forms.Controls.SearchBar;
using Label = Xamarin.Forms.Label;
using TextAlignment = Xamarin.Forms.TextAlignment;

namespace Member.Base.Views.Filter
{
    [Provides(typeof(FilterBottomToolbar))]
    public class FilterBottomToolbar : BaseBottomToolbar
    {
        /// <summary>
        /// Count badge; UpdateAppliedFilters shows it only when at least one filter is applied.
        /// </summary>
        private ExtendedLabel _badge;
        private TintImage filterIcon;
        private Label filterName;
        private FilterClassesPopup _popup;
        /// <summary>
        /// Sorted snapshot of the entries, built by Build or Update and handed to the popup on each
        /// tap; it stays null until one of them has run.
        /// </summary>
        private RollerEntryItem[] _defaultItems;

        /// <summary>
        /// Shared by every trainer search bar: each text change disposes the current timer and
        /// stores a new one here.
        /// </summary>
        protected MasterTimer SearchTimer;

        //Доступ к резолверу получаем один раз
        protected readonly Localization Localization;
        
        /// <summary>
        /// Guards Build so that only its first call creates the entries; Update ignores it and
        /// always rebuilds.
        /// </summary>
        private bool _init;

        /// <summary>
        /// Raised after any selection change in an entry layout; ClickedCommand also attaches a
        /// handler that forwards it to the open popup.
        /// </summary>
        public Action ChangedCallback { get; set; }
        public Action Compleated { get; set; }


        /// <summary>
        /// Factories rather than entries: each invocation yields a new RollerEntryItem, so Build,
        /// Update and RemoveItemByPosition all call every factory again.
        /// </summary>
        protected readonly List<Func<RollerEntryItem>> EntryCreators = new List<Func<RollerEntryItem>>();

        public FilterBottomToolbar()
        {
            Localization = Resolver.Resolve<Localization>();

            Effects.Add(new BorderEffect() { HasShadow = true, BorderRadius = 20 });

            filterIcon = new TintImage()
            {
                Source = "filter",
            };
            filterIcon.SetStyleClass("FilterBottomToolbarIcon");

            filterName = new Label()
            {
                Text = "FILTER",
            };
            filterName.SetStyleClass("FilterBottomToolbarLabel");

            _badge = new ExtendedLabel()
            {
                IsVisible = false,
            };
            _badge.SetStyleClass("FilterBottomToolbarBadge");

            Children.Add(filterIcon);
            Children.Add(filterName);
            Children.Add(_badge);

            // A tap anywhere on the toolbar runs ClickedCommand and opens the popup.
            GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new AsyncCommand(ClickedCommand)
            });
        }

        public void RemoveItemByPosition(int position)
        {
            // The position is known only after a factory has built its entry, so every factory is
            // invoked here just to read SortPosition. For example, position 3 matches the activity
            // category factory, which sets that value itself. ToArray copies the matches so that
            // the list can be changed while looping.
            foreach (var f in EntryCreators.Where(x => x.Invoke().SortPosition == position).ToArray())
                EntryCreators.Remove(f);

            // Rebuilds the sorted snapshot so the popup no longer gets the removed entries.
            Update();
        }

        public FilterBottomToolbar WithLocations()
        {
            // The settings object is read once here; the factory closures below keep it and change
            // its Current.
            Locations locations = Resolver.Resolve<IRuntimeSettingsService>().Locations;

            // The null location always comes first, so it is the first choice in the list.
            List<Index> filters = new List<Index>()
            {
                locations.NullLocation
            };

            if (locations.All != null)
                filters.AddRange(locations.All);

            EntryCreators.Add(() =>
            {
                RollerEntryItem<Index> entry = new RollerEntryItem<Index>()
                {
                    Title = Localization.FilterBottomToolbarPopup.Location,
                    SortPosition = 5,
                    SelectedValue = locations.Current,
                    SetItemsSource = filters.Where(x => x != null).ToList(),

                    SetNameSelector = v => v?.Name?.ToUpper(),
                    SetUpadateAction = obj =>
                    {
                        // The list selection becomes the current location; an empty selection sets
                        // it to null.
                        locations.Current = obj.FirstOrDefault();
                    }
                };


                entry.ItemHeaderLayout = () => new FilterItemView(entry, ChangedCallback);

                // Single-choice list: each item is a label from GetTemplateForSingle bound to the
                // shared items source.
                entry.ItemLayout = itemView =>
                {
                    StackLayout st = new StackLayout();
                    BindableLayout.SetItemsSource(st, entry.ItemsSource);
                    BindableLayout.SetItemTemplate(st, GetTemplateForSingle(entry, itemView));
                    return st;
                };
                return entry;
            });

            return this;
        }

        public FilterBottomToolbar WithLinkedClients()
        {
            LinkedClients locations = Resolver.Resolve<IRuntimeSettingsService>().LinkedClients;

            EntryCreators.Add(() =>
            {
                RollerEntryItem<Client.Index> entry = new RollerEntryItem<Client.Index>()
                {
                    Title = Localization.FilterBottomToolbarPopup.LinkedClients,
                    SortPosition = 4,
                    SelectedValue = locations.Current,
                    SetItemsSource = locations.All.ToList(),

                    SetNameSelector = v => v?.Name?.ToUpper(),
                    SetUpadateAction = obj =>
                    {
                        locations.Current = obj.FirstOrDefault();
                    }
                };


                entry.ItemHeaderLayout = () => new FilterItemView(entry, ChangedCallback);

                entry.ItemLayout = itemView =>
                {
                    StackLayout st = new StackLayout();
                    BindableLayout.SetItemsSource(st, entry.ItemsSource);
                    BindableLayout.SetItemTemplate(st, GetTemplateForSingle(entry, itemView));
                    return st;
                };
                return entry;
            });

            return this;
        }

        public virtual FilterBottomToolbar WithTrainers(
            Func<RollerEntryItem<Trainer.Index>> entryItemGetter,
            Func<string, Task<List<Trainer.Index>>> trainers)
        {
            EntryCreators.Add(() =>
            {
                // The caller's entry is used as is except for its title; its SortPosition, layouts
                // and the trainers search function are not applied here.
                RollerEntryItem<Trainer.Index> entry = entryItemGetter.Invoke();
                entry.Title = Localization.FilterBottomToolbarPopup.Trainer;

                return entry;
            });

            return this;
        }

        public virtual FilterBottomToolbar WithActivityCategories(Func<RollerEntryItem> entryItemGetter)
        {
            EntryCreators.Add(() =>
            {
                RollerEntryItem entry = entryItemGetter.Invoke();

                // The hard-coded 3 is what RemoveItemByPosition(3) matches to remove this entry.
                entry.SortPosition = 3;//Чтоб удалить ActivityCategory по сортировке, а не по позиции

                entry.ItemHeaderLayout = () => new FilterItemView(entry, ChangedCallback);

                entry.Title = Localization.FilterBottomToolbarPopup.ActivityCategory;

                entry.ItemLayout = itemView =>
                {
                    StackLayout st = new StackLayout();
                    BindableLayout.SetItemsSource(st, entry.ItemsSource);
                    BindableLayout.SetItemTemplate(st, GetTemplateForSingle(entry, itemView));
                    return st;
                };
                return entry;
            });

            return this;
        }

        public virtual FilterBottomToolbar WithFavourite(Func<RollerEntryItem> entryItemGetter)
        {
            EntryCreators.Add(() =>
            {
                RollerEntryItem entry = entryItemGetter.Invoke();

                entry.ItemHeaderLayout = () => new FilterItemView(entry, ChangedCallback);
                entry.Title = Localization.FilterBottomToolbarPopup.Favourites;
                // Marks the entry as a yes/no value; this factory sets no item layout, only the
                // header.
                entry.IsBoolValue = true;

                return entry;
            });

            return this;
        }

        public virtual FilterBottomToolbar WithValues<T>(
            Func<RollerEntryItem<T>> entryItemGetter,
            Func<View> itemTemplate = null
        ) where T : class
        {
            EntryCreators.Add(() =>
            {
                RollerEntryItem<T> entry = entryItemGetter.Invoke();

                // The default template is stored into the captured parameter on the first run, so
                // later runs of this factory reuse it.
                if (itemTemplate == null)
                    itemTemplate = () => GetMultipleFilterItemView();

                // Header text for a multi-selection is the comma-separated names from
                // OnNamesSelector.
                entry.SetNamesSelector = OnNamesSelector;
                entry.IsMultiSelection = true;

                entry.ItemHeaderLayout = () => new FilterItemView(entry, ChangedCallback);

                entry.ItemLayout = rootView =>
                {
                    // Wrapping flex layout; each item from GetMultipleFilterItemView takes 90% of
                    // a line, so in practice one item per row.
                    FlexLayout fl = new FlexLayout()
                    {
                        Wrap = FlexWrap.Wrap,
                        AlignItems = FlexAlignItems.Start
                    };

                    if (entry.LayoutOptions?.Alignment == LayoutAlignment.Center)
                        fl.JustifyContent = FlexJustify.Center;

                    BindableLayout.SetItemsSource(fl, entry.ItemsSource);
                    BindableLayout.SetItemTemplate(fl, new DataTemplate(() =>
                    {
                        View view = itemTemplate?.Invoke();

                        TapGestureRecognizer gesture = new TapGestureRecognizer()
                        {
                            Command = new Command<RollerEntryItemValueViewModel>(o =>
                            {
                                // Selection is toggled on the item view model on every tap, but it
                                // reaches the entry's SelectedValues and UpdateAction only when
                                // the layout sits inside an ExpandableView.
                                o.IsSelected = !o.IsSelected;

                                if (rootView is ExpandableView expandable)
                                {
                                    entry.OnChangeSelectedValues(o);
                                    entry.UpdateAction?.Invoke(entry.SelectedValues);
                                    entry.HeaderLayoutUpdateRequested?.Invoke();
                                }

                                ChangedCallback?.Invoke();
                            })
                        };

                        view.GestureRecognizers.Add(gesture);

                        // Binding the parameter to "." passes the item's own binding context, the
                        // tapped view model, into the command.
                        gesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                        return view;
                    }));

                    return fl;
                };

                return entry;
            });

            return this;
        }

        public virtual FilterBottomToolbar WithTrainers(
            Func<RollerEntryItem<RollerEntryItemValueViewModel>> entryItemGetter,
            Func<string, Task<List<RollerEntryItemValueViewModel>>> itemSource
        )
        {
            EntryCreators.Add(() =>
            {
                // Multi-select trainer entry whose header holds a search bar and the result list,
                // so results appear without expanding an item layout.
                RollerEntryItem<RollerEntryItemValueViewModel> entry = entryItemGetter.Invoke();

                entry.Title = Localization.FilterBottomToolbarPopup.Trainer;
                entry.IsMultiSelection = true;
                entry.ItemHeaderLayout = () =>
                {
                    Grid st = new Grid();
                    st.SetStyleClass("ItemHeaderLayoutTrainer");

                    Label leftText = new Label() { Text = entry.Title };

                    leftText.SetStyleClass("LeftText");
                    leftText.AddStyleClass("ItemHeaderLayoutTrainerTitle");

                    Label rightText = new Label();
                    rightText.SetStyleClass("RightText");
                    rightText.AddStyleClass("RightTextWhite");

                    BoxView indicator = new BoxView();
                    indicator.SetStyleClass("Indicator");
                    indicator.AddStyleClass("IndicatorWhite");

                    SearchBar searchBar = new SearchBar()
                    {
                        Placeholder = Localization.FilterBottomToolbarPopup.TrainerPlaceholder,
                    };

                    FlexLayout flexLayout = new FlexLayout()
                    {
                        Wrap = FlexWrap.Wrap,
                        AlignItems = FlexAlignItems.Start
                    };

                    if (entry.LayoutOptions?.Alignment == LayoutAlignment.Center)
                        flexLayout.JustifyContent = FlexJustify.Center;

                    // Searching runs through a timer restarted on each keystroke. Blank text
                    // empties the results, while one or two characters leave them unchanged: "ab"
                    // does nothing, "abc" awaits itemSource("abc").
                    searchBar.TextChanged += (sender, args) =>
                    {
                        SearchTimer?.Dispose();
                        SearchTimer = new MasterTimer(async t =>
                        {
                            if (string.IsNullOrWhiteSpace(args.NewTextValue))
                                entry.SetItemsSource = new List<RollerEntryItemValueViewModel>();
                            else if (args.NewTextValue.Length > 2)
                                entry.SetItemsSource = await itemSource(args.NewTextValue);

                            // The results list is rebound on the main thread, since Xamarin.Forms
                            // views must be changed there and the timer callback is not assumed to
                            // run on it.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                BindableLayout.SetItemsSource(flexLayout, entry.ItemsSource);
                            });
                        }, 300, -1);
                    };

                    // Cancelling clears both the results and the chosen trainers, then notifies
                    // the entry, the header and ChangedCallback, as a tap would.
                    searchBar.CancelCommand = new Command(() =>
                    {
                        entry.SetItemsSource = new List<RollerEntryItemValueViewModel>();
                        entry.SelectedValues.Clear();

                        entry.UpdateAction?.Invoke(entry.SelectedValues);
                        entry.HeaderLayoutUpdateRequested?.Invoke();
                        ChangedCallback?.Invoke();
                    });

                    BindableLayout.SetItemsSource(flexLayout, entry.ItemsSource);
                    BindableLayout.SetItemTemplate(flexLayout, new DataTemplate(() =>
                    {
                        View view = GetMultipleFilterItemView();

                        TapGestureRecognizer gesture = new TapGestureRecognizer()
                        {
                            Command = new Command<RollerEntryItemValueViewModel>(o =>
                            {
                                o.IsSelected = !o.IsSelected;

                                // Unlike WithValues, a tap here always updates SelectedValues and
                                // UpdateAction, with no ExpandableView check.
                                entry.OnChangeSelectedValues(o);
                                entry.UpdateAction?.Invoke(entry.SelectedValues);
                                entry.HeaderLayoutUpdateRequested?.Invoke();
                                ChangedCallback?.Invoke();
                            })
                        };

                        view.GestureRecognizers.Add(gesture);
                        gesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                        return view;
                    }));

                    st.Children.Add(leftText);
                    // Grid layout: the title is at row 0, column 0. The selected names and the
                    // indicator share row 0, column 1. The search bar is at row 1 and the results
                    // at row 2, both spanning two columns.
                    st.Children.Add(rightText, 1, 0);
                    st.Children.Add(indicator, 1, 0);
                    st.Children.Add(searchBar, 0, 1);
                    st.Children.Add(flexLayout, 0, 2);

                    Grid.SetColumnSpan(searchBar, 2);
                    Grid.SetColumnSpan(flexLayout, 2);

                    // Each header build adds this handler: the right text shows the joined names
                    // of the selection, and the indicator appears only when that text is not
                    // empty.
                    entry.HeaderLayoutUpdateRequested += (() =>
                    {
                        rightText.Text = entry.NamesSelector?.Invoke(entry.SelectedValues);
                        indicator.IsVisible = !string.IsNullOrEmpty(rightText.Text);
                    });

                    // Run once straight away so a header built with preselected trainers shows
                    // them.
                    entry.HeaderLayoutUpdateRequested?.Invoke();

                    return st;
                };

                return entry;
            });

            return this;
        }

        /// <summary>
        /// Builds the item template for single-choice lists: a label bound to Name that selects its
        /// item when tapped.
        /// </summary>
        protected Xamarin.Forms.DataTemplate GetTemplateForSingle(RollerEntryItem entry, View itemView)
        {
            return new DataTemplate(() =>
            {
                TapGestureRecognizer gesture = new TapGestureRecognizer()
                {
                    Command = new Command(o =>
                    {
                        // Outside an ExpandableView the tap changes no selection and only raises
                        // ChangedCallback.
                        if (itemView is ExpandableView expandable)
                        {
                            expandable.IsExpanded = false;

                            entry.SelectedValue = o;
                            // UpdateAction always takes a list, so the single value is wrapped in
                            // a one-element list.
                            entry.UpdateAction?.Invoke(new List<object>() { entry.SelectedValue });
                            entry.HeaderLayoutUpdateRequested?.Invoke();
                        }

                        ChangedCallback?.Invoke();
                    })
                };

                gesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                ExtendedLabel l = new ExtendedLabel();
                l.SetStyleClass("LocationItemView");
                // Binds to a property called Name on whatever the item is, so location, client and
                // category items all use this template.
                l.SetBinding(Label.TextProperty, nameof(Index.Name));
                l.GestureRecognizers.Add(gesture);

                return l;
            });
        }

        /// <summary>
        /// Casts each object to RollerEntryItemValueViewModel and joins the names. For example,
        /// selections named "YOGA" and "BOX" give "YOGA, BOX"; an empty selection gives an empty
        /// string.
        /// </summary>
        protected string OnNamesSelector(List<object> objects)
        {
            IEnumerable<string> names = objects.Cast<RollerEntryItemValueViewModel>().Select(x => x.Name);

            if (!names.Any())
                return string.Empty;

            return string.Join(", ", names);
        }

        private View GetMultipleFilterItemView(string styleClass = "WithValuesItemView")
        {
            Grid st = new Grid();

            ExtendedLabel label = new ExtendedLabel();
            label.SetStyleClass(styleClass);
            label.SetBinding(Label.TextProperty, nameof(RollerEntryItemValueViewModel.Name));

            Image image = new Image();
            image.SetStyleClass("WithValuesItemViewArrow");

            st.Children.Add(label);
            st.Children.Add(image);

            // Relative basis 0.9 gives the item 90% of the flex line's width.
            FlexLayout.SetBasis(st, new FlexBasis(0.9f, true));

            return st;
        }

        /// <summary>
        /// Нужно позвать вначале, для сортировки
        /// </summary>
        public void Build()
        {
            if (!_init)
            {
                _init = true;

                _defaultItems = EntryCreators.Select(i => i()).OrderBy(i => i.SortPosition).ToArray();
            }
        }

        /// <summary>
        /// Unlike Build, this always calls every factory again and replaces the snapshot, so
        /// entries added or removed after Build are included.
        /// </summary>
        public override void Update()
        {
            _defaultItems = EntryCreators.Select(i => i()).OrderBy(i => i.SortPosition).ToArray();
        }

        private async Task ClickedCommand()
        {
            // A popup is resolved on each tap and kept in _popup only while it is open.
            _popup = Resolver.Resolve<FilterClassesPopup>();

            // ChangedCallback is a multicast delegate. A single forwarding handler is kept
            // attached; it reads the _popup field when it runs and does nothing after a close.
            ChangedCallback -= ForwardFilterChanged;
            ChangedCallback += ForwardFilterChanged;

            // Needs Build or Update to have run first; otherwise _defaultItems is still null here.
            // The callback passed in already includes the forwarding handler.
            _popup.SetupLayout(ChangedCallback, _defaultItems);
            _popup.Update(EntryCreators);

            PopupResult resolve = await Resolver.Resolve<IDialogService>().PushPopup(_popup);

            // Only an Ok result updates the badge and raises Compleated; any other result leaves
            // the toolbar unchanged.
            if (resolve == PopupResult.Ok)
            {
                UpdateAppliedFilters(_popup.AppliedFilters);
                Compleated?.Invoke();
            }
            // Clearing the field after any close turns ForwardFilterChanged and Update(object)
            // into no-ops until the next tap.
            _popup = null;
        }

        private void ForwardFilterChanged() => _popup?.FilterChanged?.Invoke();

        /// <summary>
        /// Forwards an int count to the popup while it is open; any other argument, or a closed
        /// popup, is ignored.
        /// </summary>
        public override void Update(object obj)
        {
            if (_popup != null && obj is int count)
                _popup.Update(count);
        }

        private void UpdateAppliedFilters(int count)
        {
            // Text is set even for zero, but then the badge is hidden. For example, 2 shows "2"
            // and adds the black icon and label styles, while 0 hides the badge and removes those
            // styles.
            _badge.Text = count.ToString();

            if (count > 0)
            {
                _badge.IsVisible = true;
                filterIcon.AddStyleClass("FilterBottomToolbarIconBlack");
                filterName.AddStyleClass("FilterBottomToolbarLabelBlack");
            }
            else
            {
                _badge.IsVisible = false;
                filterIcon.DeleteStyleClass("FilterBottomToolbarIconBlack");
                filterName.DeleteStyleClass("FilterBottomToolbarLabelBlack");
            }
        }
    }
}
