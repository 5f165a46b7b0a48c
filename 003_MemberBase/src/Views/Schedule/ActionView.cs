/*
 * Renders the actions an occurrence allows as styled buttons and forwards a tap, with the
 * occurrence and the action, through ActionRequested. UpdateView clears the layout and rebuilds it
 * each time. While booking has not opened, it shows a countdown label instead, ticking once a
 * second; at zero the countdown marks the occurrence bookable, adds Join and rebuilds. Dispose and
 * UpdateView share the _countdown counter: bumping it makes any running timer stop on its next
 * tick. Locked disables the buttons already shown, and new buttons copy its current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Platform.Ioc;
using Member.Base.Api.Models.Serialize.Occurrence;
using Xamarin.Forms;
using OccurrenceAction = Member.Base.Api.Models.Serialize.Occurrence.Action;

namespace Member.Base.Views.Schedule
{
    /// <summary>
    /// One button per action the occurrence allows; a tap raises ActionRequested unless Locked.
    /// While booking has not opened yet it counts down and then offers Join.
    /// </summary>
    public class ActionView<T> : ContentView, IDisposable where T : class, IOccurrence
    {
        #region Translations

        /// <summary>
        /// Short button texts, for the swipe panel.
        /// </summary>
        public static Dictionary<OccurrenceAction, string> ShortTranslations
        {
            get
            {
                // Each read resolves Localization and builds a new dictionary, so it reflects
                // whatever Localization the resolver returns at that moment; Join and Precheck
                // share one text.
                var l = Resolver.Resolve<Localization>();
                return new Dictionary<OccurrenceAction, string>
                {
                    { OccurrenceAction.Join, l.Join },
                    { OccurrenceAction.Precheck, l.Join },
                    { OccurrenceAction.Cancel, l.OccurrencePage.Cancel },
                    { OccurrenceAction.Leave, l.Leave },
                    { OccurrenceAction.Decline, l.Decline },
                    { OccurrenceAction.LateCancel, l.LateCancel },
                    { OccurrenceAction.Wait, l.Wait }
                };
            }
        }

        /// <summary>
        /// Full button texts, for the occurrence page.
        /// </summary>
        public static Dictionary<OccurrenceAction, string> FullTranslations
        {
            get
            {
                // Same keys as ShortTranslations but longer texts: Join and Precheck both show
                // Book, and Leave and Wait name the wait list.
                var l = Resolver.Resolve<Localization>();
                return new Dictionary<OccurrenceAction, string>
                {
                    { OccurrenceAction.Join, l.Book },
                    { OccurrenceAction.Precheck, l.Book },
                    { OccurrenceAction.Cancel, l.OccurrencePage.Cancel },
                    { OccurrenceAction.Leave, l.LeaveWaitList },
                    { OccurrenceAction.Decline, l.Decline },
                    { OccurrenceAction.LateCancel, l.LateCancel },
                    { OccurrenceAction.Wait, l.JoinWaitList }
                };
            }
        }

        #endregion

        /// <summary>
        /// Raised with the occurrence the buttons were built from and the tapped action; it is not
        /// raised while Locked.
        /// </summary>
        public event Action<T, OccurrenceAction> ActionRequested;

        #region Locked

        private bool _locked;

        /// <summary>
        /// While true the buttons are disabled and taps are ignored.
        /// </summary>
        public bool Locked
        {
            get => _locked;
            // Setting it updates only the buttons now shown, and buttons built later copy the
            // value in UpdateView. The countdown label is not a Button, so it is left as it is.
            set
            {
                _locked = value;
                foreach (var button in _layout.Children.OfType<Button>())
                {
                    button.IsEnabled = !value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Holds either the action buttons or the countdown label, never both, because UpdateView
        /// clears it before adding either.
        /// </summary>
        private readonly StackLayout _layout;
        /// <summary>
        /// Starts with the short texts.
        /// </summary>
        private Dictionary<OccurrenceAction, string> _translations = ShortTranslations;
        /// <summary>
        /// Generation number of the countdown; a running timer stops once its snapshot no longer
        /// matches this value.
        /// </summary>
        private int _countdown;

        /// <summary>
        /// horizontal lays the buttons out in a row (page), else in a column (swipe panel).
        /// </summary>
        public ActionView(bool horizontal)
        {
            _layout = new StackLayout
            {
                StyleClass = new[] { "ActionViewStackLayout" },
                Orientation = horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical
            };
            Content = _layout;
        }

        /// <summary>
        /// The new texts apply at the next UpdateView; buttons already shown keep their old text.
        /// </summary>
        public void UpdateTranslations(Dictionary<OccurrenceAction, string> translations)
        {
            _translations = translations;
        }

        /// <summary>
        /// Rebuilds the buttons for the occurrence's current actions.
        /// </summary>
        public void UpdateView(T occurrence)
        {
            // Bumps the generation first, so a countdown started for an earlier occurrence stops
            // instead of rebuilding this view later.
            Dispose();
            _layout.Children.Clear();

            // A null occurrence leaves the view empty.
            if (occurrence == null)
            {
                return;
            }

            // A null SecondsUntilBookingOpen compares false here, so it goes straight to the
            // buttons.
            if (occurrence.SecondsUntilBookingOpen > 0)
            {
                StartCountdown(occurrence);
                return;
            }

            // Distinct drops repeated actions, so each action gets one button; a null Actions list
            // gives no buttons.
            foreach (var action in occurrence.Actions?.Distinct() ?? Enumerable.Empty<OccurrenceAction>())
            {
                // None is never shown as a button.
                if (action == OccurrenceAction.None)
                {
                    continue;
                }

                // The second style class is per action, for example ActionViewButtonJoin; an
                // action missing from the dictionary shows its enum name as the text.
                var button = new Button
                {
                    StyleClass = new[] { "ActionViewButton", "ActionViewButton" + action },
                    Text = _translations.TryGetValue(action, out var text) ? text : action.ToString(),
                    IsEnabled = !Locked
                };
                // The handler captures this occurrence and action, and checks Locked again at tap
                // time because the state may have changed after the button was made.
                button.Clicked += (s, e) =>
                {
                    if (!Locked)
                    {
                        ActionRequested?.Invoke(occurrence, action);
                    }
                };
                _layout.Children.Add(button);
            }
        }

        /// <summary>
        /// Shows the time left until booking opens, then offers Join.
        /// </summary>
        private void StartCountdown(T occurrence)
        {
            var label = new Label { StyleClass = new[] { "ActionViewCountdownLabel" } };
            var text = Resolver.Resolve<Localization>().OccurrencePage.BookingOpensIn;
            // The check in UpdateView guarantees a positive value here. TimeSpan prints as
            // hh:mm:ss, so 3725 seconds shows 01:02:05; more than a day adds a day part in front.
            label.Text = $"{text} {TimeSpan.FromSeconds(occurrence.SecondsUntilBookingOpen.Value)}";
            _layout.Children.Add(label);

            // Snapshot of the generation: once Dispose or UpdateView bumps _countdown, the
            // callback returns false and Device.StartTimer stops repeating.
            var countdown = _countdown;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (countdown != _countdown)
                {
                    return false;
                }

                // Counts down on the occurrence object itself, so anything else holding the same
                // object sees the new value.
                occurrence.SecondsUntilBookingOpen--;

                // At zero the occurrence is made bookable: the advance-booking limit is cleared,
                // the seconds are set to -1 so the next UpdateView skips the countdown, Join is
                // added and the view is rebuilt. If Join was already present, Distinct keeps a
                // single button; if Actions is null, no Join appears.
                if (occurrence.SecondsUntilBookingOpen <= 0)
                {
                    occurrence.RestrictToBookInAdvanceTimeInHours = null;
                    occurrence.SecondsUntilBookingOpen = -1;
                    occurrence.Actions?.Add(OccurrenceAction.Join);
                    UpdateView(occurrence);
                    return false;
                }

                label.Text = $"{text} {TimeSpan.FromSeconds(occurrence.SecondsUntilBookingOpen.Value)}";
                // Returning true keeps the one-second timer running.
                return true;
            });
        }

        /// <summary>
        /// Stops a running countdown.
        /// </summary>
        public void Dispose()
        {
            // Increments rather than resets, so every countdown started earlier sees a mismatch;
            // the view can still be rebuilt afterwards.
            _countdown++;
        }
    }
}
