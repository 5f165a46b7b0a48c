/*
 * Shows the bookable time slots for one trainer activity or one service over a seven-day window,
 * grouped under day headers, and opens the booking page when a slot is tapped. The setup methods
 * build a period selector at the top, the list in the middle and a linked-client toolbar at the
 * bottom. Changing the week, pressing today or switching the linked client all reload the content.
 * LoadPageAsync fills TimeSlots from the appointments controller. OnPageLoaded then flattens
 * TimeSlots into header strings and slot view models. PeriodView is created during layout setup
 * and must exist before LoadPageAsync reads its date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Forms;
using App.Platform.Forms.Controls.Schedule;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using App.Platform.ViewModels;
using Brasalia.Core.Api.Models.Serialize.Client;
using Member.Base.Api.Controllers.Schedule;
using Member.Base.Api.Models;
using Member.Base.Api.Models.Appointments.TimeSlots;
using Member.Base.Api.Models.Serialize.Service;
using Member.Base.Api.Models.Serialize.TimeSlot;
using Member.Base.Api.Models.Serialize.TrainerActivity;
using Member.Base.Cells.CollectionCells;
using Member.Base.Headers;
using Member.Base.Views;
using Member.Base.Views.BottomToolbars;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Member.Base.Pages.Schedule
{
	[Provides(typeof(TimeslotsPage))]
	public class TimeslotsPage : AsyncBaseListViewPageWithIntent<EmptyIntent, CollectionTimeslotItem>
	{
		protected Grid PageLayout { get; set; }

		protected override bool UseCollectionView => true;
		protected BoxView TopBarSeparator { get; set; }

		protected List<Api.Models.Serialize.TimeSlot.Index> TimeSlots { get; set; }
		public PeriodView PeriodView { get; set; }
		public Api.Models.Serialize.TrainerActivity.Index TrainerActivity { get; set; }

		public Api.Models.Serialize.Service.Show Service { get; set; }

		/// <summary>
		/// Chooses a cell per list item: string items become day headers and anything else becomes
		/// a slot cell, matching the mixed list that OnPageLoaded builds.
		/// </summary>
		public class TemplateSelector : DataTemplateSelector
		{
			public DataTemplate TimeSlotTemplate { get; set; }
			public DataTemplate HeaderTemplate { get; set; } = new DataTemplate(Resolver.Resolve<CollectionTextHeader>);

			public TemplateSelector(DataTemplate timeSlotTemplate)
			{
				TimeSlotTemplate = timeSlotTemplate;
			}

			protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
			{
				if (item is string)
					return HeaderTemplate;
				return TimeSlotTemplate;
			}
		}

		public long? AppointmentId { get; set; }

		protected override void SetupControls()
		{
			base.SetupControls();
			TopBarSeparator = new BoxView();
			TopBarSeparator.SetStyleClass("HorizontalLineMain");
			TopBarSeparator.HeightRequest = 2;
			CollectionList.ItemTemplate = new TemplateSelector(new DataTemplate(Resolver.Resolve<CollectionTimeslotItem>));
		}

		protected override void SetupBottomBar()
		{
			// Changing the linked client on this toolbar reloads the list, so slots are fetched
			// for the newly selected client.
			BottomToolbar = (BaseBottomToolbar)new RollersBottomToolbar()
				.WithLinkedClients(ReloadContent)
				.Build();
		}

		protected override async Task OnItemTapped(object item)
		{
			// Items that don't resolve to a time slot model, such as header strings, are ignored.
			var timeslotIndex = ViewModelHelper.GetModelFromObject<Api.Models.Serialize.TimeSlot.Index>(item);

			if (timeslotIndex != null)
				await NavigationService.NavigateToAsync<Api.Models.Serialize.TimeSlot.Index, BookTimeslotPage>(timeslotIndex, true);
		}

		protected override void SetupLayout()
		{
			base.SetupLayout();
			PageLayout = new Grid { RowSpacing = 0 };
			PageLayout.RowDefinitions = new RowDefinitionCollection
			{
				new RowDefinition { Height = GridLength.Auto },
				new RowDefinition { Height = GridLength.Star },
				new RowDefinition { Height = GridLength.Auto },
			};

			// Added without a row, so the top bar lands in row 0, and the separator shares that
			// row.
			PageLayout.Children.Add(SetupTopBar());
			PageLayout.Children.Add(TopBarSeparator);

			PageLayout.Children.Add(CollectionList, 0, 1);
			// The activity indicator shares row 1 with the list, so it is drawn over the list
			// while loading.
			PageLayout.Children.Add(ActivityIndicator, 0, 1);

			if (BottomToolbar != null)
				PageLayout.Children.Add(BottomToolbar, 0, 2);

			Content = PageLayout;
		}

		protected override void SetupEmptyView()
		{
			base.SetupEmptyView();

			if (NothingToShowView is NothingToShowView nothingToShowView)
			{
				nothingToShowView.Label.Text = Localization.SchedulePage.NoOccurrencesText;
			}

			CollectionList.EmptyView = EmptyView;
		}

		protected virtual View SetupTopBar()
		{
			PeriodView = new PeriodView();
			PeriodView.CurrentWeekChanged += (sender, week) =>
			{
				ReloadContent();
			};

			PeriodView.TodayClicked += (sender) =>
			{
				ReloadContent();
			};

			return PeriodView;
		}

		protected void SwitchScheduleToLinkedClient(Brasalia.Core.Api.Models.Serialize.Client.Index client)
		{
			ReloadContent();
		}

		protected override async Task LoadPageAsync()
		{
			// The window runs from midnight of the current date to midnight seven days later. For
			// example, a current date of Monday 14:00 gives Monday 00:00 to the next Monday 00:00.
			var since = PeriodView.CurrentDate.Date;
			var till = PeriodView.CurrentDate.AddDays(7).Date;

			TimeSlots = null;
			// A trainer activity takes precedence over a service. If neither is set, TimeSlots
			// stays null and the page shows as empty.
			if (TrainerActivity != null)
			{
				var request = new Api.Models.Appointments.TimeSlots.Request
				{
					TrainerActivityId = TrainerActivity.Id,
					Since = since,
					Till = till,
					ClientId = Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current?.Id
			};
				var response = await new AppointmentsController()
					.TimeSlotsAsync(request);

				TimeSlots = response.TimeSlots;
			}
			else if(Service != null)
			{
				var request = new Api.Models.Appointments.TimeSlots.Request
				{
					ServiceId = Service.Id,
					LocationId = Resolver.Resolve<IRuntimeSettingsService>().Locations.Current.RealId,
					Since = since,
					Till = till,
					ClientId = Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current?.Id,
				};

				// Slots are sorted by start time so that the loop below can merge overlapping ones
				// in one pass.
				var orderedSlots = (await new AppointmentsController()
					.TimeSlotsAsync(request))?
					.TimeSlots?
					.OrderBy(x => x.Since);

				if (orderedSlots != null)
				{
					TimeSlots = new List<Api.Models.Serialize.TimeSlot.Index>();
					Api.Models.Serialize.TimeSlot.Index last = null;

					foreach (var x in orderedSlots)
					{
						// A new slot is started only when there is a gap after the previous one.
						// Overlapping or touching slots are folded into it instead. For example,
						// 9:00–10:00, 9:30–10:30 and 10:30–11:00 become one 9:00–11:00 slot, while
						// a later 12:00–13:00 slot starts a new one.
						if(last == null || last.Till < x.Since)
						{
							// Merged slots are new objects that carry only the times, the page's
							// service fields and the current location.
							last = new Api.Models.Serialize.TimeSlot.Index
							{
								Since = x.Since,
								Till = x.Till,
								TrainerActivity = new Api.Models.Serialize.TrainerActivity.Index
								{
									Service = new Api.Models.Serialize.Service.Index
									{
										Id = Service.Id,
										ServiceTitle = Service.ServiceTitle,
										DurationInHours = Service.DurationInHours,
										DurationInMinutes = Service.DurationInMinutes
									},
									Location = Resolver.Resolve<IRuntimeSettingsService>().Locations.Current
								}
							};
							TimeSlots.Add(last);
						} else if(x.Till > last.Till)
						{
							last.Till = x.Till;
						}
					}
				}
			}
		}
		protected override void OnIntentSet()
		{
			base.OnIntentSet();
			if (TrainerActivity != null)
			{
				Title = TrainerActivity.Service.ServiceTitle;
			}
			else if (Service != null)
			{
				Title = Service.ServiceTitle;
			}
		}

		protected override void OnPageLoaded()
		{
			base.OnPageLoaded();

			string lastGroupKey = null;
			var newItems = new List<object>();

			foreach (var day in TimeSlots ?? new List<Api.Models.Serialize.TimeSlot.Index>())
			{
				// A header is inserted whenever a slot's club-time day text differs from the
				// previous slot's. The headers therefore rely on the slots arriving in start
				// order.
				var groupKey = day.Since.ToClubTime().ToString(Localization.SchedulePage.HeaderFormat, Localization.Culture);

				if (groupKey != lastGroupKey)
				{
					newItems.Add(groupKey);
					lastGroupKey = groupKey;
				}

				newItems.Add(new ElementViewModel(day));
			}

			// An empty result sets the source to null rather than an empty list.
			ItemsSource = newItems.Count > 0 ? newItems : null;

			NothingToShowView.IsVisible = ItemsCollection.Count == 0;
		}

		public TimeslotsPage() { }
	}
}
