/*
 * Shows one week at a time: a localized "week of" label sits between previous and next buttons,
 * with a button that jumps back to the current week. CurrentDate holds the week's first day.
 * Setting it from code, or through Advance or GetToToday, reruns UpdateView, which rewrites the
 * label and hides the previous button for weeks that do not start after today. Only button presses
 * raise CurrentWeekChanged or TodayClicked, and they do so after the view has been updated.
 */
using System;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LocalDateExtensions = App.Platform.Extensions.LocalDateExtensions;

namespace App.Platform.Forms.Controls.Schedule
{
	public class PeriodView : StackLayout
	{
		public DateTime CurrentDate
		{
			get => _currentDate;
			set
			{
				_currentDate = value;
				UpdateView();
			}
		}
		
		/// <summary>
		/// This is static, so every instance shares it. It is read only when the week is recomputed
		/// from today, in the constructor and in GetToToday.
		/// </summary>
		public static DayOfWeek FirstDayOfWeek { get; set; } = DayOfWeek.Monday;
		
		protected Button PreviousButton;
		protected Button NextButton;
		protected Label DateLabel;
		protected Button _todayButton;

		/// <summary>
		/// Both events start with an empty handler, so they can be raised without a null check.
		/// </summary>
		public event Action<PeriodView, DateTime> CurrentWeekChanged = (a, b) => { };
		public event Action<PeriodView> TodayClicked = (a) => { };
		private DateTime _currentDate;
		private bool _alwaysShowPrevButton;

		public bool AlwaysShowPrevButton
		{
			get => _alwaysShowPrevButton;
			set
			{
				_alwaysShowPrevButton = value; 
				UpdateView();
			}
		}
	
		/// <summary>
		/// The buttons and label must exist before CurrentDate is assigned, because its setter
		/// calls UpdateView, which writes to them.
		/// </summary>
		public PeriodView()
		{
			PreviousButton = new Button
			{
				CommandParameter = -1, 
				StyleClass = new[] { "PeriodViewButtonPreviousPeriod" },
			};
			
			NextButton = new Button
			{
				CommandParameter = 1,
				StyleClass = new[] { "PeriodViewButtonNextPeriod" },
			};
			
			DateLabel = new Label
			{
				StyleClass = new[] { "PeriodViewLabel" },
			};

			StyleClass = new[] { "PeriodView" };
			Orientation = StackOrientation.Horizontal;
			VerticalOptions = LayoutOptions.Center;
			
			SetupControls();
			var today = Resolver.Resolve<Clock>().Today;
			CurrentDate = LocalDateExtensions.GetStartDayOfWeek(today, FirstDayOfWeek);
		}

		private void SetupControls()
		{
			// Children are laid out horizontally in this order: previous, label, next, then the
			// today button added below.
			Children.Add(PreviousButton);
			Children.Add(DateLabel);
			Children.Add(NextButton);

			PreviousButton.Command = new Command<int>(Advance);
			NextButton.Command = new Command<int>(Advance);
			_todayButton = new Button
			{
				Command = new Command(GetToToday),
				Text = Resolver.Resolve<ILocalization>().Schedule.TodayButtonText,
				StyleClass = new[] { "PeriodViewButtonToday" },
			};
			Children.Add(_todayButton);
		}

		/// <summary>
		/// CommandParameter is -1 or 1, so each press moves by 7 days. For example, a week starting
		/// on the 10th goes to the 3rd or the 17th.
		/// </summary>
		private void Advance(int weeks)
		{
			CurrentDate = CurrentDate.AddDays(weeks * 7);
			CurrentWeekChanged(this, CurrentDate);
		}

		private void GetToToday()
		{
			var today = Resolver.Resolve<Clock>().Today;
			CurrentDate = LocalDateExtensions.GetStartDayOfWeek(today, FirstDayOfWeek);
			TodayClicked(this);
		}

		private void UpdateView()
		{
			DateLabel.Text = string.Format(Resolver.Resolve<ILocalization>().Schedule.WeekOfText, CurrentDate.ToString("dd/MM/yyyy", Resolver.Resolve<ILocalization>().Culture));

			// A week starting on or before today hides the previous button and adds the
			// PeriodViewToday class, unless AlwaysShowPrevButton is set. This week's first day,
			// for example, hides it.
			if (CurrentDate <= Resolver.Resolve<Clock>().Today && !_alwaysShowPrevButton)
			{
				StyleClass = new[] {"PeriodView", "PeriodViewToday"};
				PreviousButton.IsVisible = false;
			}
			else
			{
				StyleClass = new[] {"PeriodView"};
				PreviousButton.IsVisible = true;
				NavigableElementHelper.ReloadStyleClass(PreviousButton);
			}
		}
	}
}
