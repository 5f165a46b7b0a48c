/*
 * Extends the platform roller toolbar with fluent builders for location, trainer, service,
 * activity category, linked client, tag and region rollers. Each builder only queues a factory in
 * EntryCreators and returns the toolbar, so getters and runtime settings are read when the
 * factories run, not when the builder is called. Each roller type gets a fixed SortPosition from 0
 * to 6. The location, linked-client and tag rollers write a choice into the shared
 * IRuntimeSettingsService before calling onUpdate. The trainer, service and category rollers only
 * carry a command, and the region roller hands its choice to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using App.Platform.Forms.Controls.BottomToolbars;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Serialize.Location;
using static Brasalia.Core.Api.Tags;
using ActivityCategory = Member.Base.Api.Models.Serialize.ActivityCategory;
using Client = Brasalia.Core.Api.Models.Serialize.Client;
using Region = Brasalia.Core.Api.Models.Serialize.Region;
using Service = Member.Base.Api.Models.Serialize.Service;
using Trainer = Member.Base.Api.Models.Serialize.Trainer;
using Xamarin.Forms;
using Index = Brasalia.Core.Api.Models.Serialize.Location.Index;

namespace Member.Base.Views.BottomToolbars
{
    public class RollersBottomToolbar : App.Platform.Forms.Controls.BottomToolbars.RollersBottomToolbar
    {
        /// <summary>
        /// When isLocked is true, only the current location and its label are supplied, with no
        /// list or update action. isNullLocationAllowed decides whether the NullLocation entry may
        /// stay selected and may appear in the list.
        /// </summary>
        public RollersBottomToolbar WithLocations(bool isLocked, System.Action onUpdate = null, System.Func<Index, string> labelSelector = null, LayoutOptions? layoutOptions = null, bool isNullLocationAllowed = false)
        {
            EntryCreators.Add(() =>
            {
                var locations = Resolver.Resolve<IRuntimeSettingsService>().Locations;
                var item = new RollerEntryItem<Index>
                {
                    SortPosition = 0,
                    SelectedValue = locations.Current,
                    SetLabelSelector = labelSelector ?? ((v) => v?.NameCode),
                    LayoutOptions = layoutOptions
                };

                // Replaces a NullLocation selection that is not permitted. It tries the user's
                // home location, then the first known location, and falls back to NullLocation if
                // no locations exist. Current is updated too, so other readers of the settings see
                // the same choice.
                if (!isNullLocationAllowed && item.SelectedValue == locations.NullLocation && locations.Current == locations.NullLocation)
                {
                    locations.Current = locations.All?.FirstOrDefault(location => location.Id == Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUser.HomeLocationId) ?? locations.All?.FirstOrDefault() ?? locations.NullLocation;
                    item.SelectedValue = locations.Current;
                }

                if (!isLocked)
                {
                    var locs = new List<Index>();
                    if (locations.All != null)
                    {
                        locs.AddRange(locations.All);
                    }

                    // NullLocation is prepended only when there is a real choice. For example,
                    // locations A and B with the flag set give [NullLocation, A, B], while a
                    // single location gives just [A].
                    if (locs?.Count > 1 & isNullLocationAllowed)
                    {
                        locs.Insert(0, locations.NullLocation);
                    }

                    // Null entries are dropped here, so a null NullLocation never reaches the
                    // list.
                    item.SetItemsSource = locs.Where(x => x != null).ToList();
                    item.SetNameSelector = (v) => v?.Name;
                    item.NameSelectorBinding = "Name";
                    // Takes the first selected value; an empty selection sets Current to null.
                    item.SetUpadateAction = (v) =>
                    {
                        locations.Current = v.FirstOrDefault();
                        onUpdate?.Invoke();
                    };
                }

                return item;
            });

            return this;
        }

        /// <summary>
        /// Command-driven roller with no items list. getTrainer is called each time the factory
        /// runs, and a null trainer shows the SchedulePage.AllInst text.
        /// </summary>
        public RollersBottomToolbar WithTrainers(ICommand command, Func<Trainer.Index> getTrainer)
        {
            EntryCreators.Add(() => new RollerEntryItem<Trainer.Index>
            {
                SortPosition = 1,
                SelectedValue = getTrainer(),
                SetLabelSelector = (v) => v?.Initials ?? Resolver.Resolve<Localization>().SchedulePage.AllInst,
                Command = command
            }
            );

            return this;
        }

        /// <summary>
        /// Same pattern as the trainer roller, falling back to SchedulePage.AllTypes when
        /// getService returns null.
        /// </summary>
        public RollersBottomToolbar WithServices(ICommand command, Func<Service.Index> getService)
        {
            EntryCreators.Add(() => new RollerEntryItem<Service.Index>
            {
                SortPosition = 2,
                SelectedValue = getService(),
                SetLabelSelector = (v) => v?.ShortName ?? Resolver.Resolve<Localization>().SchedulePage.AllTypes,
                Command = command
            }
            );

            return this;
        }
        /// <summary>
        /// Shares the AllTypes fallback label with the service roller.
        /// </summary>
        public RollersBottomToolbar WithActivityCategories(ICommand command, Func<ActivityCategory.Index> getActivityCategory)
        {
            EntryCreators.Add(() => new RollerEntryItem<ActivityCategory.Index>
            {
                SortPosition = 3,
                SelectedValue = getActivityCategory(),
                SetLabelSelector = (v) => v?.ShortName ?? Resolver.Resolve<Localization>().SchedulePage.AllTypes,
                Command = command
            }
            );

            return this;
        }

        public RollersBottomToolbar WithLinkedClients(Action onUpdate = null)
        {
            EntryCreators.Add(() =>
            {
                // The items source is null when LinkedClients.All is null; otherwise null clients
                // are filtered out.
                var item = new RollerEntryItem<Client.Index>
                {
                    SortPosition = 4,
                    SelectedValue = Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current,
                    SetItemsSource = Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.All?.Where(x => x != null).ToList(),
                    SetNameSelector = (v) => v?.Name,
                    NameSelectorBinding = "Name",
                    SetLabelSelector = (v) => v?.Initials,
                    SetUpadateAction = (v) =>
                    {
                        // Stores the first selected client, or null for an empty selection, before
                        // notifying the caller.
                        Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current = v.FirstOrDefault();
                        onUpdate?.Invoke();
                    }
                };
                return item;
            });

            return this;
        }

        public RollersBottomToolbar WithTags(Action onUpdate = null)
        {
            EntryCreators.Add(() =>
            {
                // Tags are laid out CenterAndExpand, and both the label and the list show the tag
                // Name.
                var item = new RollerEntryItem<CombinedTag>
                {
                    LayoutOptions = LayoutOptions.CenterAndExpand,
                    SortPosition = 5,
                    SelectedValue = Resolver.Resolve<IRuntimeSettingsService>().Tags.Current,
                    SetItemsSource = Resolver.Resolve<IRuntimeSettingsService>().Tags.All.Where(x => x != null).ToList(),
                    SetNameSelector = (v) => v?.Name,
                    NameSelectorBinding = "Name",
                    SetLabelSelector = (v) => v?.Name,
                    SetUpadateAction = (v) =>
                    {
                        Resolver.Resolve<IRuntimeSettingsService>().Tags.Current = v.FirstOrDefault();
                        onUpdate?.Invoke();
                    }
                };

                return item;
            });

            return this;
        }

        /// <summary>
        /// Unlike the other list rollers, a region selection is not stored here. The first selected
        /// region, or null when none is selected, is passed to onUpdate, and applying it is left to
        /// that callback.
        /// </summary>
        public RollersBottomToolbar WithRegions(Action<Region.Index> onUpdate = null)
        {
            EntryCreators.Add(() =>
            {
                var item = new RollerEntryItem<Region.Index>
                {
                    LayoutOptions = LayoutOptions.CenterAndExpand,
                    SortPosition = 6,
                    SelectedValue = Resolver.Resolve<IRuntimeSettingsService>().Locations.CurrentRegion,
                    SetItemsSource = Resolver.Resolve<IRuntimeSettingsService>().Locations.Regions.Where(x => x != null).ToList(),
                    SetNameSelector = (v) => v?.Name,
                    NameSelectorBinding = "Name",
                    SetLabelSelector = (v) => v?.Name?.ToUpper(),
                    SetUpadateAction = (v) =>
                    {
                        onUpdate?.Invoke(v.FirstOrDefault());
                    }
                };

                return item;
            });

            return this;
        }
    }
}
