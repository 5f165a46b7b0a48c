/*
 * Checks which alert title and message the booking-result helpers raise for each server error type
 * and for warnings, with no real screen. The constructor gives every string property of the
 * occurrence-page localization its own name as value. It then registers that localization and
 * services that return only empty values in a fresh resolver container, and subscribes to the page
 * alert signal so each alert is recorded in _alerts and answered at once. Each test calls
 * DisplayAlertForErrorsInOccurenceResult or DisplayWarningsForOccurenceResult on an AlertPage and
 * compares the recorded (title, message) pairs in order. Dispose drops the subscription before
 * restoring the previous container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using App.Platform.Forms.Pages;
using App.Platform.Services;
using App.Platform.Services.Navigation;
using App.Platform.Services.ResourceService;
using App.Platform.Utils;
using Member.Base;
using Member.Base.Api.Controllers.Schedule;
using Member.Base.Api.Models.Serialize.Occurrence;
using Member.Base.Pages.Schedule;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

using Error = Brasalia.Core.Api.Models.Serialize.Error.Index;
using ErrorType = Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum;

namespace Program.Tests.MemberBase
{
    /// <summary>
    /// OccurrencesControllerHelpers: which alert a member sees for each booking error and warning.
    /// Every localized text here is its own property name, so the alert names the text it used.
    /// </summary>
    [Collection("Resolver")]
    public class BookingMessagesTests : IDisposable
    {
        /// <summary>
        /// Handle returned by TestRegistrator.Use; disposing it puts back the registrator that was
        /// active before and rebuilds the resolver.
        /// </summary>
        private readonly IDisposable _container;

        /// <summary>
        /// A page with no content, needed only because the alert helpers are called on a page
        /// instance.
        /// </summary>
        private class AlertPage : BaseAsyncContentPageWithIntent<EmptyIntent>
        {
            /// <summary>
            /// As on a phone, the page is on screen, so its alerts are sent at once.
            /// </summary>
            public AlertPage()
            {
                // Without this flag Xamarin.Forms holds a page's alerts until the platform is
                // enabled, so no AlertSignalName message would be sent and _alerts would stay
                // empty.
                IsPlatformEnabled = true;
            }

            /// <summary>
            /// Left empty because the tests never look at the page's content.
            /// </summary>
            protected override void SetupUI()
            {
            }
        }

        /// <summary>
        /// Every alert raised during one test, in the order raised; xUnit builds a new class
        /// instance per test, so each test starts with an empty list.
        /// </summary>
        private readonly List<(string Title, string Message)> _alerts = new List<(string, string)>();

        public BookingMessagesTests()
        {
            var texts = new Localization.OccurrencePageLocalization();
            // Each string property gets its own name as value, e.g. CantJoin holds "CantJoin", so
            // the expected pairs in the tests are written as property names.
            foreach (var property in texts.GetType().GetProperties().Where(p => p.PropertyType == typeof(string)))
            {
                property.SetValue(texts, property.Name);
            }

            // Registration happens before any page is built, so the helpers resolve this
            // localization and the empty services from the new container.
            _container = TestRegistrator.Use(c =>
            {
                c.RegisterSingle(new Localization { OccurrencePage = texts });
                c.RegisterSingle(Fake<INavigationService>.Create());
                c.RegisterSingle(Fake<IDialogService>.Create());
                c.RegisterSingle(Fake<IDevice>.Create());
                c.RegisterSingle(Fake<IResourceDictionaryService>.Create());
            });

            // Clears any subscription this instance already holds before adding one, so each alert
            // is recorded once.
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                _alerts.Add((alert.Title, alert.Message));
                // Completing the alert's task is what lets the awaited helper return; without it
                // the await in each test would never finish.
                alert.SetResult(true);
            });
        }

        /// <summary>
        /// Wraps error and warning types in the response shape the helpers read; a null list stays
        /// null rather than empty, which lets the warnings test cover a response with no warnings
        /// list.
        /// </summary>
        private static OccurrencesController.ActionResponse Response(List<ErrorType> errors, List<ErrorType> warnings = null)
        {
            return new OccurrencesController.ActionResponse
            {
                Result = new Form
                {
                    Errors = errors?.Select(t => new Error { Type = t }).ToList(),
                    Warnings = warnings?.Select(t => new Error { Type = t }).ToList()
                }
            };
        }

        /// <summary>
        /// One row per error type; the title column shows that only the schedule and attendee-count
        /// errors use a title other than CantJoin.
        /// </summary>
        [Theory]
        [InlineData(ErrorType.OccurrenceBookingScheduleViolatedFromOtherBooking, "BookingFailed", "ScheduleViolatedMessage")]
        [InlineData(ErrorType.OccurrenceAttendeesCountViolated, "AttendeesCountViolatedHeader", "AttendeesCountViolatedMessage")]
        [InlineData(ErrorType.OccurrenceBookingCreditsViolated, "CantJoin", "CreditsViolatedMessage")]
        [InlineData(ErrorType.OccurrenceBookingServiceIsNotAllowForCreditSource, "CantJoin", "CreditsCannotUsedMessage")]
        [InlineData(ErrorType.OccurrenceBookingClientAlreadyBooked, "CantJoin", "AlreadyBookedViolatedMessage")]
        [InlineData(ErrorType.OccurrenceBookingTimeFrameViolated, "CantJoin", "TimeFrameViolatedMessage")]
        [InlineData(ErrorType.OccurrenceBookingDailyBookingLimitReached, "CantJoin", "DailyBookingLimitViolatedMessage")]
        [InlineData(ErrorType.OccurrenceBookingDailyBookingServiceLimitReached, "CantJoin", "DailyBookingServiceLimitViolatedMessage")]
        [InlineData(ErrorType.OccurrenceCancellingAlreadyCancelled, "CantJoin", "AlreadyCancelledMessage")]
        [InlineData(ErrorType.UnknownError, "CantJoin", "UnknownErrorMessage")]
        [InlineData(ErrorType.OccurrenceBookingDuplicatedBookingViolated, "CantJoin", "DuplicatedBookingViolatedMessage")]
        [InlineData(ErrorType.OccurrenceCancellingAlreadyRefunded, "CantJoin", "AlreadyRefundedMessage")]
        [InlineData(ErrorType.OccurrenceBookingFutureBookingLimitReached, "CantJoin", "FutureBookingLimitViolatedMessage")]
        [InlineData(ErrorType.OccurrenceBookingFutureBookingServiceLimitReached, "CantJoin", "FutureBookingServiceLimitViolatedMessage")]
        [InlineData(ErrorType.OccurrenceBookingClientAgeViolated, "CantJoin", "ClientAgeViolatedMessage")]
        [InlineData(ErrorType.OccurrenceBookingStrikePeriodViolated, "CantJoin", "StrikePeriodViolatedMessage")]
        [InlineData(ErrorType.OccurrenceBookingSpotUnavailable, "CantJoin", "SpotUnavailableMessage")]
        [InlineData(ErrorType.OccurrenceBookingWaitlistLimitReached, "CantJoin", "WaitListLimitMessage")]
        [InlineData(ErrorType.OccurrenceBookingWaitlistIsNotEnabled, "CantJoin", "WaitListNotEnabledMessage")]
        [InlineData(ErrorType.OccurrenceBookingAfterOccurrenceStartedTimePassed, "CantJoin", "ClassHasAlreadyStartedViolationMessage")]
        [InlineData(ErrorType.OccurrenceBookingLocationClientsLimitReached, "CantJoin", "LocationClientsLimitExcessViolatedMessage")]
        [InlineData(ErrorType.OccurrenceBookingLocationTrainersLimitExcessViolation, "CantJoin", "LocationTrainersLimitExcessViolationMessage")]
        [InlineData(ErrorType.OccurrenceBookingUserBookedMaxWaitlistItemsForOccurrence, "CantJoin", "WaitingListConflictsMessage")]
        public async Task Each_booking_error_shows_its_own_message(ErrorType error, string title, string message)
        {
            // A fresh page per row, and a one-element error list, so exactly one alert is
            // expected.
            await new AlertPage().DisplayAlertForErrorsInOccurenceResult(Response(new List<ErrorType> { error }));

            Assert.Equal(new[] { (title, message) }, _alerts);
        }

        [Fact]
        public async Task Unknown_or_missing_results_and_clashing_errors_fall_back_in_order()
        {
            var page = new AlertPage();

            // A null result is expected to give BookingFailed with an empty message, and an empty
            // error list the generic CantJoin text, matching the first two expected pairs.
            await page.DisplayAlertForErrorsInOccurenceResult(null);
            await page.DisplayAlertForErrorsInOccurenceResult(Response(new List<ErrorType>()));
            // The later check wins: credits first, then the spot.
            await page.DisplayAlertForErrorsInOccurenceResult(Response(new List<ErrorType>
            {
                ErrorType.OccurrenceBookingCreditsViolated,
                ErrorType.OccurrenceBookingSpotUnavailable
            }));

            Assert.Equal(new[]
            {
                ("BookingFailed", string.Empty),
                ("CantJoin", "CantJoinMessage"),
                ("CantJoin", "SpotUnavailableMessage")
            }, _alerts);
        }

        [Fact]
        public async Task A_warning_is_shown_under_the_wait_list_title_and_no_warning_shows_nothing()
        {
            var page = new AlertPage();

            // Only the warnings list is read here; each of these two calls is expected to give one
            // alert titled AddedToWaitList.
            await page.DisplayWarningsForOccurenceResult(Response(new List<ErrorType>(), new List<ErrorType> { ErrorType.OccurrenceBookingClientAgeViolated }));
            await page.DisplayWarningsForOccurenceResult(Response(new List<ErrorType>(), new List<ErrorType> { ErrorType.OccurrenceBookingSpotUnavailable }));
            // An empty warnings list and a null one (Response's default) are both expected to
            // raise nothing, so only two pairs are recorded.
            await page.DisplayWarningsForOccurenceResult(Response(new List<ErrorType>(), new List<ErrorType>()));
            await page.DisplayWarningsForOccurenceResult(Response(new List<ErrorType>()));

            Assert.Equal(new[]
            {
                ("AddedToWaitList", "ClientAgeViolatedWarning"),
                ("AddedToWaitList", "SpotUnavailableWarning")
            }, _alerts);
        }

        public void Dispose()
        {
            // The subscription is dropped before the container is restored, so alerts from later
            // tests are not added to this instance's list.
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            _container.Dispose();
        }
    }
}
