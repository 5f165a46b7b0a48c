/*
 * Shows one day of club occurrences chosen in a week selector, with a bottom filter toolbar for
 * instructors, mood, duration, class type, favourites and location. The filter choices live in the
 * Selected lists. The toolbar's update callbacks overwrite them, and PrepareRequestMessageAsync
 * reads them to build the occurrences request. LoadPageAsync fetches service categories and tags
 * once, until all its requests succeed, and builds the option lists from them. SetupBottomBar
 * builds the location options and creates any Selected list that is still null.
 * PrepareRequestMessageAsync reads those lists without null checks, so it relies on SetupBottomBar
 * having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Platform.Api;
using App.Platform.Extensions;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Controls.BottomToolbars;
using App.Platform.Forms.Effects;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Services.DatabaseService;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using App.Platform.ViewModels;
using Brasalia.Core.Api.Models.Serialize.Tag;
using Member.Base;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Controllers.Users;
using Member.Base.Cells.CollectionCells;
using Member.Base.Helpers;
using Member.Base.Pages.Schedule;
using Member.Base.ViewModels.Views;
using Member.Base.Views.Filter;
using Brasalia.Core.Api.Models.Serialize.Location;
using Brasalia.Core.Api.Models.Serialize.ServiceCategory;


using Member.Base.Api.Models.ActivityCategories.Index;
using Member.Base.Api.Models.ServiceCategories.Index;
using Member.Base.Api.Models.Tags.Index;
using Member.Base.Api.Models.Trainers.Index;
using Xamarin.Forms;

namespace Member.Frame.Pages.Schedule
{
    [Provides(typeof(Base.Pages.Schedule.ClubSchedulePage))]
    public class ClubSchedulePage : Base.Pages.Schedule.ClubSchedulePage
    {
        List<RollerEntryItemValueViewModel> _activities;
        /// <summary>
        /// Option lists the filter rollers offer: _services, _moodTags and _durationTags are filled
        /// by LoadPageAsync, _locations by SetupBottomBar.
        /// </summary>
        List<RollerEntryItemValueViewModel> _services;
        List<RollerEntryItemValueViewModel> _moodTags;
        List<RollerEntryItemValueViewModel> _durationTags;
        List<RollerEntryItemValueViewModel> _locations;

        /// <summary>
        /// Current filter choices; each roller's update action replaces its list as a whole rather
        /// than editing it.
        /// </summary>
        List<RollerEntryItemValueViewModel> SelectedMood { get; set; }
        List<RollerEntryItemValueViewModel> SelectedDuration { get; set; }
        List<RollerEntryItemValueViewModel> SelectedServices { get; set; }
        /// <summary>
        /// Result of the latest instructor search, used as the instructor roller's items.
        /// </summary>
        List<RollerEntryItemValueViewModel> FoundTrainers { get; set; }
        List<RollerEntryItemValueViewModel> SelectedTrainers { get; set; }
        List<RollerEntryItemValueViewModel> SelectedLocations { get; set; }

        /// <summary>
        /// Belongs to the trainer search in flight; FindTrainers cancels it before starting
        /// another.
        /// </summary>
        CancellationTokenSource _ctsTrainer;

        public ClubSchedulePage(
            IRuntimeSettingsService runtimeSettings)
            : base(runtimeSettings)
        {
        }

        protected override void SetupControls()
        {
            // These category ids are preselected as class types in LoadPageAsync and are sent
            // whenever no class type is selected.
            DefaultServiceCategories = new long[] { 1, 2, 3, 5, 6, 10, 11, 19 };

            base.SetupControls();

            CollectionList.SetStyleClass(nameof(CollectionList));
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            if (Trainer != null)
            {
                // A trainer carried by the intent becomes the only instructor filter and replaces
                // any earlier instructor choice; the name is upper-cased to match the other roller
                // entries.
                SelectedTrainers = new List<RollerEntryItemValueViewModel>
                    {
                        new RollerEntryItemValueViewModel(Trainer)
                        {
                            Name = Trainer.Name.ToUpper(),
                            Id = Trainer.Id,
                            IsSelected = true
                        }
                    };
            }

            // Runs only when SetupBottomBar has already built _locations; otherwise the default
            // location is not preselected. Each matching entry is flagged IsSelected so the
            // location filter opens with it ticked, and the same objects become SelectedLocations
            // (so a second call, as a link's filters make, does not add them twice).
            if ((DefaultLocation != null) && (_locations != null))
            {
                SelectedLocations =
                     _locations.Where(x =>
                     {
                         if (DefaultLocation.Contains(x.Id))
                         {
                             x.IsSelected = true;
                             return true;
                         }

                         return false;
                     }).ToList();
            }
        }

        /// <summary>
        /// Limits the request to the chosen day and fills the filter fields from the Selected
        /// lists.
        /// </summary>
        protected override Member.Base.Api.Models.Occurrences.Index.Request PrepareRequestMessageAsync()
        {
            Member.Base.Api.Models.Occurrences.Index.Request request = base.PrepareRequestMessageAsync();

            var dtSince = WeekSelector.Day;
            // The end comes from the unclamped day start: a day beginning at 00:00:00 ends at
            // 23:59:59 of that day.
            var dtEnd = dtSince.AddHours(24).AddSeconds(-1);

            var clock = Resolver.Resolve<Clock>();
            // For today, the start moves to the current time so that occurrences already begun or
            // past are left out.
            if (dtSince < clock.Now)
            {
                dtSince = clock.Now;
            }

            request.UnifiedFilters.Since = dtSince.ToUtc();
            request.UnifiedFilters.Till = dtEnd.ToUtc();


            var locationIds = SelectedLocations.Select(x => x.Id).ToArray();

            // If any selected location entry has id -1, no location filter is sent at all,
            // whatever other locations are selected.
            if (locationIds.Contains(-1))
            {
                request.UnifiedFilters.LocationId = null;
            }
            else
            {
                request.UnifiedFilters.LocationId = RequestHelper.NullOrArray(locationIds);
            }

            // Mood and duration tags go into one ServiceTagIds list; mood ids [4] and duration ids
            // [9] give [4, 9].
            List<long> serviceTags = new List<long>();

            serviceTags.AddRange(SelectedMood.Select(x => x.Id));
            serviceTags.AddRange(SelectedDuration.Select(x => x.Id));

            request.UnifiedFilters.ServiceTagIds =
                RequestHelper.NullOrArray(serviceTags);

            request.UnifiedFilters.TrainerId =
                RequestHelper.NullOrArray(
                    SelectedTrainers.Select(
                        x => x.Id));

            // With no class type chosen, the default categories are sent instead of leaving the
            // category filter empty.
            request.UnifiedFilters.ServiceCategoryId =
                SelectedServices.Count == 0
                    ? DefaultServiceCategories
                    : RequestHelper.NullOrArray(
                        SelectedServices.Select(
                            x => x.Id));

            return request;
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            // Each row resolves its occurrence cell from the container and binds it with the base
            // page's bindings.
            CollectionList.ItemTemplate = new DataTemplate(() =>
            {
                var cell = Resolver.Resolve<CollectionOccurrenceCell>();

                cell?.SetBindings(ListCellBindings);

                return cell;
            }).WithSelectedBackgroundColor(Xamarin.Forms.Color.FromHex("#C0C0C0"));
            CollectionList.SelectionMode = SelectionMode.Single;
            // The list, the activity indicator and the bottom toolbar share the same grid cell, so
            // this spacer lets the last rows scroll clear of the toolbar.
            CollectionList.Footer = new BoxView {HeightRequest = 60};

            // Removes whatever layout the base built, then places the top bar and separator in row
            // 0 and stacks the three views in row 1, later ones drawn above earlier ones.
            PageLayout.Children.Clear();
            PageLayout.SetStyleClass(nameof(PageLayout));

            PageLayout.Children.Add(SetupTopBar());
            PageLayout.Children.Add(TopBarSeparator);
            PageLayout.Children.Add(CollectionList, 0, 1);
            PageLayout.Children.Add(ActivityIndicator, 0, 1);
            PageLayout.Children.Add(BottomToolbar, 0, 1);

            Content = PageLayout;
        }

        protected override View SetupTopBar()
        {
            // A new selector is made on each call; PrepareRequestMessageAsync reads its Day, and a
            // date change reloads the list.
            WeekSelector = new App.Platform.Forms.Controls.Schedule.WeekSelector();
            WeekSelector.OnDateChanged += day =>
                {
                    ReloadContent();
            };
            return WeekSelector;
        }

        protected override void BaseContentStackLayoutOnSizeChanged(object sender, EventArgs e)
        {
            if (Content is Layout<View> contentLayout)
            {
                // The list takes the height left under the week selector: 800 content height minus
                // a 120 selector gives 680.
                CollectionList.HeightRequest = contentLayout.Height - WeekSelector.Height;
            }
        }

        protected override void SetupToolbar()
        {

            // Builds a switcher between linked clients; with zero or one linked client no button
            // is added.
            var selectedItem = Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current;
            var items = Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.All;
            if (items == null || items.Count <= 1)
            {
                return;
            }

            var names = items.Select(x => x.Name).ToArray();
            // Array.IndexOf yields -1 when the current client's name is not among the names, so
            // the picker opens with nothing selected.
            var selectedIndex = Array.IndexOf<string>(names, selectedItem?.Name);

            // The picker is 1×1 and fully transparent; it exists only to be focused from the
            // button so the native selection dialog opens.
            var picker = new Picker()
            {
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 1,
                HeightRequest = 1,
                Margin = -1,
                Opacity = 0,
                ItemsSource = names,
                SelectedIndex = selectedIndex
            };


            var linkedClientsButton = new Button
            {
                Text = selectedItem?.Initials,
                Command = new Command(() =>
                {
                    // Focus is posted to the main thread because the command's handler may run
                    // outside it.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            picker.Focus();
                        });
                })
            };
            linkedClientsButton.SetStyleClass("LinkedClientsButton");


            ToolbarElements.Add(linkedClientsButton);


            // When the dialog closes, a different client becomes current and the content reloads;
            // choosing the same name changes nothing.
            picker.Unfocused += (sender, e) =>
            {
                var loginName = selectedItem?.Name;
                if (picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count)
                {
                    var s = items[picker.SelectedIndex];
                    if (s.Name != loginName)
                    {
                        linkedClientsButton.Text = s.Initials;
                        // The captured selectedItem is updated so the next close compares against
                        // the newly chosen client.
                        selectedItem = s;
                        Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current = selectedItem;
                        ReloadContent();
                    }
                }
            };

            // The hidden picker is added to the page layout; it has to be in the visual tree to
            // take focus.
            PageLayout.Children.Add(picker);
            

        }

        /// <summary>
        /// Loads the filter data before the base load, and only until it has loaded once
        /// successfully.
        /// </summary>
        protected override async Task LoadPageAsync()
        {
            if (!IsFiltersLoaded)
            {
                // The three requests run one after another. Activity categories are filtered by
                // the current service category (a null id if none is current), service categories
                // by the member-app flag, and tags by service entity, sorted by name.
                var responseActivityCategories = await
                    new ActivityCategoriesController().IndexAsync(new Member.Base.Api.Models.ActivityCategories.Index.Request
                    {
                        UnifiedFilters = new Member.Base.Api.Models.ActivityCategories.Index.Request.UnifiedFiltersHash
                        {
                            ServiceCategoryId =
                                Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current?.Id
                        }
                    });

                var responseServiceCategories = await
                                        new ServiceCategoriesController().IndexAsync(new Member.Base.Api.Models.ServiceCategories.Index.Request()
                                        {
                                            UnifiedFilters = new Member.Base.Api.Models.ServiceCategories.Index.Request.UnifiedFiltersHash()
                                            {
                                                ShowInMemberApp = true
                                            }
                                        });


                var responseTags = await new Member.Base.Api.Controllers.Tags.TagsController().IndexAsync(new Member.Base.Api.Models.Tags.Index.Request
                {
                    UnifiedFilters = new Member.Base.Api.Models.Tags.Index.Request.UnifiedFiltersHash
                    {
                        EntityType = Brasalia.Core.Api.Models.Serialize.Tag.TagEntityType.Service
                    },
                    UnifiedSorting = new Member.Base.Api.Models.Tags.Index.Request.UnifiedSortingHash()
                    {
                        Name = true
                    }
                });



                // Only when all three succeed are results stored and IsFiltersLoaded set; if any
                // fails, the next load requests all three again.
                if (responseActivityCategories.IsSuccessStatusCode &&
                    responseServiceCategories.IsSuccessStatusCode &&
                    responseTags.IsSuccessStatusCode)
                {
                    Resolver.Resolve<IRepository>().SaveAll(responseActivityCategories.ActivityCategories);
                    this.RuntimeSettings.ServiceCategories.All = responseServiceCategories.ServiceCategories;

                    // Mood and duration options are the service tags of two tag categories, with
                    // names upper-cased for the rollers.
                    var moods = TagsHelper.GetSpecificTagsByCategory(responseTags.Tags, 1);
                    var durations = TagsHelper.GetSpecificTagsByCategory(responseTags.Tags, 13);

                    _moodTags = moods.Select(x => new RollerEntryItemValueViewModel(x)
                    {
                        Id = x.Id,
                        Name = x.Name.ToUpper()
                    }).ToList();

                    _durationTags = durations.Select(x => new RollerEntryItemValueViewModel(x)
                    {
                        Id = x.Id,
                        Name = x.Name.ToUpper()
                    }).ToList();


                    // Each class type gets the colour its category id maps to in OccurrenceHelper.
                    _services = responseServiceCategories.ServiceCategories.Select(x => new RollerEntryItemValueViewModel(x)
                    {
                        Id = x.Id,
                        Name = x.Name.ToUpper(),
                        Background = OccurrenceHelper.GetServiceCategoryColor(x.Id)
                    }).ToList();

                    // The default categories become SelectedServices, so two loads that overlap
                    // don't send them twice.
                    if (DefaultServiceCategories != null && _services != null)
                    {
                        SelectedServices =
                            _services.Where(
                                x =>
                                    {
                                        if (DefaultServiceCategories.Contains(x.Id))
                                        {
                                            x.IsSelected = true;
                                            return true;
                                        }

                                        return false;
                                    }).ToList();


                    }
                    IsFiltersLoaded = true;
                }

                responseActivityCategories = null;
                responseServiceCategories = null;
            }

            // The base load runs in every case, whether or not the filter data loaded.
            await base.LoadPageAsync();
        }

        protected override async Task OnItemTapped(object item)
        {
            // Opens the tapped occurrence's page, passing its id and activity category id through
            // the page initializer.
            var model = ViewModelHelper.GetModelFromObject<Member.Base.Api.Models.Serialize.Occurrence.Index>(item);

            await NavigationService.NavigateToAsync<OccurrencePage>(page =>
            {
                page.ModelId = model.Id;
                page.ActivityCategoryId = model.ActivityCategoryId;
            });
        }

        protected override async Task NotEnoughCreditsHandler(Member.Base.Api.Models.Serialize.Occurrence.Index occurrence, Member.Base.Api.Models.Serialize.Occurrence.Action action)
        {
            var purchaseService = Resolver.Resolve<Member.Base.Services.PurchaseService>();
            // The success callback is set before the purchase starts. After a purchase it returns,
            // without animation, to the nearest schedule page and retries the action that lacked
            // credits.
            purchaseService.SuccessCallback = async order =>
                {
                    await
                        NavigationService.PopToAsync(page => page is Member.Base.Pages.Schedule.ClubSchedulePage, animated: false);
                    OnOccurrenceAction(occurrence, action);
                };
            await purchaseService.OneClickPurchase(occurrence.ServiceId, occurrence.TrainerId);
        }

        /// <summary>
        /// Searches instructors by text at the current location, among those not disabled and
        /// within the selected class types; returns null if the response is not successful.
        /// </summary>
        async Task<List<RollerEntryItemValueViewModel>> FindTrainers(string searchText)
        {
            if (_ctsTrainer == null)
            {
                _ctsTrainer = new CancellationTokenSource();
            }
            else
            {
                // The previous search's token is cancelled and replaced, so while typing only the
                // newest request stays live.
                _ctsTrainer.Cancel();
                _ctsTrainer = new CancellationTokenSource();
            }

            var request = new Member.Base.Api.Models.Trainers.Index.Request
            {
                UnifiedFilters = new Member.Base.Api.Models.Trainers.Index.Request.UnifiedFiltersHash
                {
                    Fulltext = searchText,
                    LocationIds = Resolver.Resolve<IRuntimeSettingsService>().Locations.Current.RealId,
                    Disabled = false,
                    ServiceCategoryId = RequestHelper.NullOrArray(
                        SelectedServices.Select(
                            x => x.Id))
                },
            };

            var response = await new TrainersController().IndexAsync(request, _ctsTrainer);

            return response.IsSuccessStatusCode
                ? response.Trainers.Select(x => new RollerEntryItemValueViewModel(x)
                {
                    Name = x.Name.ToUpper(),
                    Id = x.Id
                }).ToList()
                : null;
        }

        protected override void SetupBottomBar()
        {
            // The filter toolbar is resolved from the container; its item factories below are
            // lambdas that read the fields when the toolbar calls them, not when they are
            // registered.
            var toolbar = Resolver.Resolve<FilterBottomToolbar>();
            toolbar.ChangedCallback += () =>
                {
                    // Any filter change clears DefaultLocation, so later OnIntentSet calls no
                    // longer preselect it.
                    DefaultLocation = null;
                    ReloadContent();
                };

            // On completion, FilteringCompleted copies the chosen instructors into FoundTrainers,
            // so the roller reopens listing them.
            toolbar.Compleated += FilteringCompleted;

            toolbar.Effects.Clear();
            toolbar.Effects.Add(new BorderEffect()
            {
                HasShadow = true,
                BorderRadius = 20,
                BorderColor = Xamarin.Forms.Color.Black,
                BorderWidth = 1.5f
            });

            var runtimeSettings = Resolver.Resolve<IRuntimeSettingsService>();

            // If runtime settings hold no locations, the location roller gets an empty list.
            List<Brasalia.Core.Api.Models.Serialize.Location.Index> allLocations = new List<Brasalia.Core.Api.Models.Serialize.Location.Index>();

            if (runtimeSettings.Locations.All != null)
            {
                allLocations.AddRange(runtimeSettings.Locations.All);
            }


            _locations = allLocations.Select(x => new RollerEntryItemValueViewModel(x)
            {
                Id = x.Id,
                Name = x.Name.ToUpper()
            }).ToList();

            // Only missing lists are created, so selections made earlier, such as the intent's
            // trainer or the default class types, are kept.
            SelectedMood ??= new List<RollerEntryItemValueViewModel>();
            SelectedDuration ??= new List<RollerEntryItemValueViewModel>();
            SelectedServices ??= new List<RollerEntryItemValueViewModel>();
            SelectedTrainers ??= new List<RollerEntryItemValueViewModel>();
            SelectedLocations ??= new List<RollerEntryItemValueViewModel>();

            toolbar.WithTrainers(() =>
            {
                var item = new RollerEntryItem<RollerEntryItemValueViewModel>
                {
                    Title = "INSTRUCTORS",
                    SortPosition = 0,
                    LayoutOptions = LayoutOptions.Center,
                    SetItemsSource = FoundTrainers,
                    SetNamesSelector = OnNameSelector,
                    SetUpadateAction = obj =>
                    {
                        SelectedTrainers = obj;
                    }
                };
                // The roller starts with the current selection ticked; the same pattern is used
                // for each roller below.
                item.SelectedValues.AddRange(SelectedTrainers);
                return item;
            }, async search =>
            {
                // Each search result also becomes the roller's item source, held in FoundTrainers.
                FoundTrainers = await FindTrainers(search);
                return FoundTrainers;
            });

            toolbar.WithValues<RollerEntryItemValueViewModel>(() =>
            {
                var item = new RollerEntryItem<RollerEntryItemValueViewModel>
                {
                    Title = "MOOD",
                    SortPosition = 4,
                    LayoutOptions = LayoutOptions.Center,
                    SetItemsSource = _moodTags,
                    SetNamesSelector = OnNameSelector,
                    SetUpadateAction = obj =>
                    {
                        SelectedMood = obj;
                    }
                };
                item.SelectedValues.AddRange(SelectedMood);
                return item;
            }, () =>
            {
                return GetFilterItemView();
            });
            toolbar.WithValues<RollerEntryItemValueViewModel>(() =>
            {
                var item = new RollerEntryItem<RollerEntryItemValueViewModel>
                {
                    Title = "DURATION",
                    SortPosition = 2,
                    LayoutOptions = LayoutOptions.Center,
                    SetItemsSource = _durationTags,
                    SetNamesSelector = OnNameSelector,
                    SetUpadateAction = obj =>
                    {
                        SelectedDuration = obj;
                    }
                };
                item.SelectedValues.AddRange(SelectedDuration);
                return item;
            }, () =>
            {
                return GetFilterItemView();
            });
            toolbar.WithValues<RollerEntryItemValueViewModel>(() =>
            {
                var item = new RollerEntryItem<RollerEntryItemValueViewModel>
                {
                    Title = "CLASS TYPE",
                    SortPosition = 3,
                    LayoutOptions = LayoutOptions.Center,
                    SetItemsSource = _services,
                    SetNamesSelector = OnNameSelector,
                    SetUpadateAction = obj =>
                    {
                        SelectedServices = obj;
                    }
                };
                item.SelectedValues.AddRange(SelectedServices);
                return item;
            }, () =>
            {
                // Class type entries use a separate style class.
                return GetFilterItemView("WithValuesItemViewColored");
            });


            toolbar.WithFavourite(() => new RollerEntryItem<object>
            {
                SortPosition = 1,
                SelectedValue = ShowStarred ?? false,
                SetUpadateAction = v =>
                    {
                        // A false value clears the favourite filter to null; anything else turns
                        // it on. [false] gives null, [true] gives true, and an empty list also
                        // gives true, because a null first value is not false.
                        ShowStarred = v.FirstOrDefault() is false ? default(bool?) : true;
                    }
            });

            toolbar.WithValues<RollerEntryItemValueViewModel>(() =>
            {
                var item = new RollerEntryItem<RollerEntryItemValueViewModel>
                {
                    Title = Localization.FilterBottomToolbarPopup.Location,
                    SortPosition = 5,
                    LayoutOptions = LayoutOptions.Center,
                    SetItemsSource = _locations,
                    SetNamesSelector = OnNameSelector,
                    SetUpadateAction = obj =>
                    {
                        SelectedLocations = obj;
                    }
                };
                item.SelectedValues.AddRange(SelectedLocations);
                return item;
            }, () =>
            {
                return GetFilterItemView();
            });

            toolbar.Build();

            BottomToolbar = toolbar;
        }

        /// <summary>
        /// A filter entry view: a label bound to the entry's Name with an arrow image in the same
        /// grid cell, taking 90% of the flex container as its basis.
        /// </summary>
        View GetFilterItemView(string styleClass = "WithValuesItemView")
        {
            var grid = new Grid();

            var label = new ExtendedLabel();
            label.SetStyleClass(styleClass);
            label.SetBinding(Label.TextProperty, "Name");

            var icon = new Image();
            icon.SetStyleClass("WithValuesItemViewArrow");

            grid.Children.Add(label);
            grid.Children.Add(icon);

            FlexLayout.SetBasis(grid, new FlexBasis(0.9f, true));

            return grid;
        }

        /// <summary>
        /// Joins the selected names for display: ["YOGA", "PILATES"] becomes "YOGA, PILATES", and
        /// no selection gives an empty string.
        /// </summary>
        string OnNameSelector(List<object> objects)
        {
            var names = objects.Cast<RollerEntryItemValueViewModel>().Select(x => x.Name);

            if (!names.Any())
            {
                return string.Empty;
            }

            return String.Join(", ", names);
        }

        /// <summary>
        /// Called when filtering completes: the instructor roller's items become the chosen
        /// instructors rather than the last search result.
        /// </summary>
        void FilteringCompleted()
        {
            FoundTrainers = SelectedTrainers;
        }
    }
}
