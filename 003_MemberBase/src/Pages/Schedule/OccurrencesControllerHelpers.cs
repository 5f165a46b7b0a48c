/*
 * Turns the outcome of an occurrence action into a modal alert on the calling page. Each extension
 * method reads the boolean flags on the response's Result. It picks one localized message for
 * them, then awaits the page's DisplayAlert with a localized Ok button. The warning helper may
 * show nothing, while the error helper always shows an alert. Both methods resolve the
 * Localization service from the container on each call, so it must be registered before either is
 * used.
 */
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Localization;
using Member.Base.Api.Controllers.Schedule;
using Member.Base.Pages.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Member.Base.Pages.Schedule
{
    public static class OccurrencesControllerHelpers
    {
        /// <summary>
        /// Shows at most one warning alert, always titled with the added-to-wait-list text, and
        /// completes without any UI when there is nothing to report.
        /// </summary>
        public static async Task DisplayWarningsForOccurenceResult(this BaseAsyncContentPageWithIntent<EmptyIntent> page, OccurrencesController.ActionResponse result)
        {

            // Any null along result, Result or Warnings ends the method silently. The flags below
            // are read from Result itself, so Warnings acts only as a gate here.
            if (result?.Result?.Warnings == null)
            {
                return;
            }

            var localization = Resolver.Resolve<Localization>();
            var warning = localization.OccurrencePage.AddedToWaitList;
            var message = string.Empty;

            // These first two checks stand alone, so ScheduleViolatedWarning overwrites
            // AlreadyBookedViolatedWarning when both are set.
            if (result.Result.AlreadyBookedViolatedWarning) { message = localization.OccurrencePage.AlreadyBookedViolatedWarning; }
            if (result.Result.ScheduleViolatedWarning) { message = localization.OccurrencePage.ScheduleViolatedWarning; }
            // From here on it is one else-if chain: only the first true flag in it takes effect,
            // and it overwrites either of the two above. For example, with
            // AlreadyBookedViolatedWarning and DailyBookingLimitViolatedWarning both set, the
            // daily-limit text is shown. With ClientAgeViolatedWarning also set, the age text wins
            // instead.
            if (result.Result.ClientAgeViolatedWarning) { message = localization.OccurrencePage.ClientAgeViolatedWarning; }
            else if (result.Result.DailyBookingLimitViolatedWarning) { message = localization.OccurrencePage.DailyBookingLimitViolatedWarning; }
            else if (result.Result.DailyBookingServiceLimitViolatedWarning) { message = localization.OccurrencePage.DailyBookingServiceLimitViolatedWarning; }
            else if (result.Result.AlreadyCancelledWarning) { message = localization.OccurrencePage.AlreadyCancelledWarning; }
            else if (result.Result.UnknownErrorWarning) { message = localization.OccurrencePage.UnknownErrorWarning; }
            else if (result.Result.DuplicatedBookingViolatedWarning) { message = localization.OccurrencePage.DuplicatedBookingViolatedWarning; }
            else if (result.Result.FutureBookingLimitViolatedWarning) { message = localization.OccurrencePage.FutureBookingLimitViolatedWarning; }
            else if (result.Result.FutureBookingServiceLimitViolatedWarning) { message = localization.OccurrencePage.FutureBookingServiceLimitViolatedWarning; }
            else if (result.Result.SpotUnavailableWarning) { message = localization.OccurrencePage.SpotUnavailableWarning; }
            else if (result.Result.WaitListLimitWarning) { message = localization.OccurrencePage.WaitListLimitWarning; }
            else if (result.Result.LocationClientsLimitExcessViolatedWarning) { message = localization.OccurrencePage.LocationClientsLimitExcessViolatedWarning; }
            else if (result.Result.LocationTrainersLimitExcessViolationWarning) { message = localization.OccurrencePage.LocationTrainersLimitExcessViolationWarning; }

            // No alert when no flag matched or the matched localized text is empty.
            if (string.IsNullOrEmpty(message)) { return; }

            await page.DisplayAlert(warning, message, localization.OccurrencePage.Ok);
        }

        /// <summary>
        /// Always shows exactly one alert for a failed booking, even with no response at all, so
        /// callers can use it as the single failure path.
        /// </summary>
        public static async Task DisplayAlertForErrorsInOccurenceResult(this BaseAsyncContentPageWithIntent<EmptyIntent> page, OccurrencesController.ActionResponse result)
        {
            var localization = Resolver.Resolve<Localization>();
            var error = localization.OccurrencePage.BookingFailed;
            var message = string.Empty;

            // A missing response or Result still produces an alert, with the booking-failed title
            // and an empty message.
            if (result?.Result == null)
            {
                await page.DisplayAlert(error, message, localization.OccurrencePage.Ok);
                return;
            }

            else
            {
                // Default for a present Result with no recognized flag: the generic can't-join
                // title and message.
                error = localization.OccurrencePage.CantJoin;
                message = localization.OccurrencePage.CantJoinMessage;
            }

            // Only this flag and AttendeesCountViolated change the title. If both are set, the
            // later attendees header replaces booking-failed.
            if (result.Result.ScheduleViolated)
            {
                error = localization.OccurrencePage.BookingFailed;
                message = localization.OccurrencePage.ScheduleViolatedMessage;
            }

            // Every check from here is an independent if, so the last true flag in source order
            // decides the message. For example, CreditsViolated together with WaitListLimit ends
            // with the wait-list-limit text.
            if (result.Result.CreditsViolated) { message = localization.OccurrencePage.CreditsViolatedMessage; }
           
            if (result.Result.CreditsCannotUsed) { message = localization.OccurrencePage.CreditsCannotUsedMessage; }
          
            // Sets both title and message. A later true flag still replaces the message but keeps
            // this header.
            if (result.Result.AttendeesCountViolated) 
            { 
                error = localization.OccurrencePage.AttendeesCountViolatedHeader; 
                message = localization.OccurrencePage.AttendeesCountViolatedMessage; 
            }
          
            if (result.Result.AlreadyBookedViolated) { message = localization.OccurrencePage.AlreadyBookedViolatedMessage; }
          
            if (result.Result.TimeFrameViolated) { message = localization.OccurrencePage.TimeFrameViolatedMessage; }
           
            if (result.Result.DailyBookingLimitViolated) { message = localization.OccurrencePage.DailyBookingLimitViolatedMessage; }
       
            if (result.Result.DailyBookingServiceLimitViolated) { message = localization.OccurrencePage.DailyBookingServiceLimitViolatedMessage; }
           
            if (result.Result.AlreadyCancelled) { message = localization.OccurrencePage.AlreadyCancelledMessage; }
            
            if (result.Result.UnknownError) { message = localization.OccurrencePage.UnknownErrorMessage; }
           
            if (result.Result.DuplicatedBookingViolated) { message = localization.OccurrencePage.DuplicatedBookingViolatedMessage; }
           
            if (result.Result.AlreadyRefunded) { message = localization.OccurrencePage.AlreadyRefundedMessage; }
           
            if (result.Result.FutureBookingLimitViolated) { message = localization.OccurrencePage.FutureBookingLimitViolatedMessage; }
           
            if (result.Result.FutureBookingServiceLimitViolated) { message = localization.OccurrencePage.FutureBookingServiceLimitViolatedMessage; }
           
            if (result.Result.ClientAgeViolated) { message = localization.OccurrencePage.ClientAgeViolatedMessage; }
          
            if (result.Result.StrikePeriodViolated) { message = localization.OccurrencePage.StrikePeriodViolatedMessage; }
            
            if (result.Result.SpotUnavailable) { message = localization.OccurrencePage.SpotUnavailableMessage; }
          
            if (result.Result.WaitListLimit) { message = localization.OccurrencePage.WaitListLimitMessage; }
           
            if (result.Result.WaitListNotEnabled) { message = localization.OccurrencePage.WaitListNotEnabledMessage; }
      
            if (result.Result.ClassHasAlreadyStartedViolation) { message = localization.OccurrencePage.ClassHasAlreadyStartedViolationMessage; }
           
            if (result.Result.LocationClientsLimitExcessViolated) { message = localization.OccurrencePage.LocationClientsLimitExcessViolatedMessage; }
           
            if (result.Result.LocationTrainersLimitExcessViolation) { message = localization.OccurrencePage.LocationTrainersLimitExcessViolationMessage; }
           
            if (result.Result.WaitingListConflicts) { message = localization.OccurrencePage.WaitingListConflictsMessage; }

            // Reached for every non-null Result, whatever combination of flags was set.
            await page.DisplayAlert(error, message, localization.OccurrencePage.Ok);
        }
    }
}
