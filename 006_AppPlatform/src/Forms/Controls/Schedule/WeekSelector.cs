/*
 * Shows seven day buttons for the Monday-based week around Day, with a button on each side that
 * shifts the selection by a week, and raises OnDateChanged with the selected date. Every
 * assignment to Day reruns UpdateView, which rebuilds the button texts, selection style and
 * commands, then sets arrow visibility and raises the event. A day click that lands in the past is
 * pulled forward to today, and so is a week shift unless AlwaysShowPrevButton is set. Such a
 * change sets Day twice and raises the event twice.
 */
using System;
using App.Platform.Utils;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using App.Platform.Extensions;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Localization;

namespace App.Platform.Forms.Controls.Schedule
{
	public class WeekSelector : Grid
	{
		public event Action<DateTime> OnDateChanged = a => { };
		public DateTime Day
		{
			get => _day;
			set
			{
				_day = value;
				UpdateView();
			}
		}

		public bool AlwaysShowPrevButton
		{
			get => _alwaysShowPrevButton;
			set 
			{ 
				_alwaysShowPrevButton = value; 
				ManageArrowVisibility();
			}
		}

		private Button _previousWeek;
		private Button _nextWeek;
		private Label _dateLabel;
		private Button[] _days;
		private DateTime _day;
		private bool _alwaysShowPrevButton;

		public  WeekSelector()
		{
			SetupUI();
		}

		private void SetupUI()
		{
			this.SetStyleClass("WeekSelectorGrid");
			
			_previousWeek = new Button { StyleClass = new[] { "WeekSelectorButtonPrevious" }, CommandParameter = -1};
			_nextWeek = new Button { StyleClass = new[] { "WeekSelectorButtonNext" }, CommandParameter = 1};
			_dateLabel = new Label { StyleClass = new[] { "WeekSelectorDayLabel" } };

			_days = new Button[]
			{
				new Button {StyleClass = new[] {"WeekSelectorDayButton"}},
				new Button {StyleClass = new[] {"WeekSelectorDayButton"}},
				new Button {StyleClass = new[] {"WeekSelectorDayButton"}},
				new Button {StyleClass = new[] {"WeekSelectorDayButton"}},
				new Button {StyleClass = new[] {"WeekSelectorDayButton"}},
				new Button {StyleClass = new[] {"WeekSelectorDayButton"}},
				new Button {StyleClass = new[] {"WeekSelectorDayButton"}}
			};

			// Column 0 holds the previous-week arrow, columns 1 to 7 hold the days in order, and
			// column 8 holds the next-week arrow.
			Children.Add(_previousWeek, 0, 0);
			Children.Add(_days[0],1 ,0);
			Children.Add(_days[1], 2, 0);
			Children.Add(_days[2], 3, 0);
			Children.Add(_days[3], 4, 0);
			Children.Add(_days[4], 5, 0);
			Children.Add(_days[5], 6, 0);
			Children.Add(_days[6], 7, 0);
			Children.Add(_nextWeek, 8, 0);

			// Assigning Day here runs the first UpdateView, so every control must be created
			// before this line.
			Day = DateTimeExtension.ToClubTime(DateTime.UtcNow).Date;
		}

		private void OnDayClick(object argument)
		{
			Day = (DateTime)argument;
			AdjustDateIfLessThenToday();
		}
		
		private void AdjustDateIfLessThenToday()
		{
			if (Day < Resolver.Resolve<Clock>().Today)
				Day = Resolver.Resolve<Clock>().Today;
		}

		private void OnShiftClick(object argument)
		{
			// The parameter is -1 or 1, so the same weekday moves by seven days. For example,
			// Wednesday the 12th becomes the 5th or the 19th.
			Day = _day.AddDays((int)argument * 7);
			if (!_alwaysShowPrevButton)
				AdjustDateIfLessThenToday();
		}

		private void UpdateView()
		{
			var firstDayOfWeek = DayOfWeek.Monday;
			// Buttons are filled from the week start that GetStartDayOfWeek returns for Monday, so
			// index 0 is that day.
			var monday = _day.GetStartDayOfWeek(firstDayOfWeek);
			
			for (int i = 0; i < 7; i++)
			{
				var day = monday.AddDays(i);
				var dayName = day.ToString("ddd", Resolver.Resolve<ILocalization>().Culture);
				// Uses up to the first two letters of the culture's short day name above the day
				// number.
				var text = dayName.Length > 0
					? string.Format("{0}\n{1}", dayName.Substring(0, Math.Min(2, dayName.Length)), day.Day)
					: string.Empty;

				_days[i].Text = text;

				// The comparison uses the full DateTime, so a button is marked selected only when
				// _day carries no time of day, as the dates assigned here do.
				if (_day == day)
					_days[i].AddStyleClass("WeekSelectorDayButtonSelected");
				else
					_days[i].DeleteStyleClass("WeekSelectorDayButtonSelected");

				// Commands are recreated on every update, and each day button carries its own date
				// as the parameter for OnDayClick.
				_days[i].Command = new Command(OnDayClick);
				_days[i].CommandParameter = day;
			}

			_previousWeek.Command = new Command(OnShiftClick);
			_nextWeek.Command = new Command(OnShiftClick);

			_dateLabel.Text = _day.ToString("dddd dd MMM yyyy", Resolver.Resolve<ILocalization>().Culture).ToUpper();

			ManageArrowVisibility();

			OnDateChanged(_day);
		}

		private void ManageArrowVisibility()
		{
			var firstDayOfWeek = DayOfWeek.Monday;
			// The next arrow hides once Day is 14 or more days after today. With today the 10th,
			// the 23rd still shows it and the 24th hides it. The previous arrow hides while Day
			// falls in today's week.
			_nextWeek.IsVisible = _alwaysShowPrevButton || Day.Date < DateTime.Today.AddDays(14).Date;
			_previousWeek.IsVisible = _alwaysShowPrevButton || _day.GetStartDayOfWeek(firstDayOfWeek) != DateTime.Today.GetStartDayOfWeek(firstDayOfWeek);
		}
	}
}
