/*
 * Holds the member app's user-facing text as a tree. A single root object has properties that are
 * either plain strings for shared controls or instances of nested classes, each grouping the
 * strings for one page, popup, alert or helper. Every member is a public auto-property with getter
 * and setter, except one field in the schedule section, and none has an initializer, so the whole
 * tree starts as nulls and only holds text once other code assigns it. Readers walk from the root,
 * as in SchedulePage.LinkedClientsSubmenu.Title, so any step along that path can be null. The
 * class extends the platform's localization type and adds storage only, with no methods or logic.
 */
using App.Platform.Localization;

using System.Collections.Generic;

namespace Member.Base
{
    /// <summary>
    /// The base type is written fully qualified because inside namespace Member.Base the simple
    /// name Localization binds to this class itself, since the enclosing namespace's types take
    /// precedence over the using directive, and a class cannot derive from itself.
    /// </summary>
    public class Localization : App.Platform.Localization.Localization
    {
        // Pages

        public SettingsPreferencesPageLocalization SettingsPreferencesPage { get; set; }
        /// <summary>
        /// Each page property holds a separate nested-class instance that is null until assigned,
        /// so reading a string such as SettingsPermissionsPage.Me throws NullReferenceException
        /// when the section is missing, rather than yielding a null string.
        /// </summary>
        public SettingsPermissionsPageLocalization SettingsPermissionsPage { get; set; }
        public PurchaseHelperLocalization PurchaseHelper { get; set; }
        public TransactionsHistoryPageLocalization TransactionsHistoryPage { get; set; }
        public SettingsEditBillingAddressPageLocalization SettingsEditBillingAddressPage { get; set; }
        public FinalCartPageLocalization FinalCartPage { get; set; }
        public SettingsBillingPageLocalization SettingsBillingPage { get; set; }
        public CartPageLocalization CartPage { get; set; }
        public ShopProductDetailPageLocalization ShopProductDetailPage { get; set; }
        public ShopProductsPageLocalization ShopProductsPage { get; set; }
        public ShopCategoriesPageLocalization ShopCategoriesPage { get; set; }
        public MenuPageLocalization MenuPage { get; set; }
        public WorkoutCategoriesPageLocalization WorkoutCategoriesPage { get; set; }
        public WorkoutsPageLocalization WorkoutsPage { get; set; }
        public WorkoutPageLocalization WorkoutPage { get; set; }
        public PreviewExercisesPageLocalization PreviewExercisesPage { get; set; }
        public WorkoutLandingPageLocalization WorkoutLandingPage { get; set; }
        public JoinPageLocalization JoinPage { get; set; }
        public AnnouncementsPageLocalization AnnouncementsPage { get; set; }
        public AnnouncementCategoriesPageLocalization AnnouncementCategoriesPage { get; set; }
        public ActivityCategoriesPageLocalization ActivityCategoriesPage { get; set; }
        public AnnouncementCategoryPageLocalization AnnouncementCategoryPage { get; set; }
        public TrainerActivitiesPageLocalization TrainerActivitiesPage { get; set; }
        public ServicesPageLocalization ServicesPage { get; set; }
        public ServicePageLocalization ServicePage { get; set; }
        public OccurrencePageLocalization OccurrencePage { get; set; }
        public RoomMapPageLocalization RoomMapPage { get; set; }
        public HomePageLocalization HomePage { get; set; }
        public SchedulePageLocalization SchedulePage { get; set; }
        public FeedbackPageLocalization FeedbackPage { get; set; }
        public SettingsPageLocalization SettingsPage { get; set; }
        public SettingsProfilePageLocalization SettingsProfilePage { get; set; }
        public ClubDirectoryLocalization ClubDirectory { get; set; }
        public CreditCardPageLocalization CreditCardPage { get; set; }
        public EditCreditCardPageLocalization EditCreditCardPage { get; set; }
        /// <summary>
        /// AlertLocalization comes from outside this class; its members are not declared here, so
        /// this entry is only a slot for one alert's text, kept at the root rather than inside a
        /// page section.
        /// </summary>
        public AlertLocalization NoBalanceAlert { get; set; }
        public ServicePackagesPageLocalization ServicePackagesPage { get; set; }
        public ServicePackagePageLocalization ServicePackagePage { get; set; }
        public ClientServicePackagePageLocalization ClientServicePackagePage { get; set; }
        public ClientServicePackagesPageLocalization ClientServicePackagesPage { get; set; }
        public TutorialPageLocalization TutorialPage { get; set; }
        public TrainersPageLocalization TrainersPage { get; set; }
        public TrainerPageLocalization TrainerPage { get; set; }
        public FacebookPageLocalization FacebookPage { get; set; }
        public TwitterPageLocalization TwitterPage { get; set; }
        public InstagramPageLocalization InstagramPage { get; set; }
        public BookTimeslotPageLocalization BookTimeslotPage { get; set; }
        public LocationsPageLocalization LocationsPage { get; set; }

        // Components

        public string At { get; set; }
        /// <summary>
        /// The component strings are shared by several controls and are independent of same-named
        /// members in sections: this root Book, At and Join are distinct from OccurrencePage.At,
        /// RoomMapPage.At and TrainerPage.BookButton, so each must be set on its own.
        /// </summary>
        public string Book { get; set; }
        public string Decline { get; set; }
        public string LateCancel { get; set; }
        public string Wait { get; set; }
        public string Booked { get; set; }
        public string Join { get; set; }
        public string Leave { get; set; }
        public string Full { get; set; }
        public string WaitList { get; set; }
        public string LeaveWaitList { get; set; }
        public string JoinWaitList { get; set; }
        /// <summary>
        /// The plural and singular space-count texts are two separate values; nothing in this class
        /// chooses between them, so the code that shows a count decides which one applies.
        /// </summary>
        public string OccurrenceEmptySpacesPattern { get; set; }
        public string OccurrenceEmptySpacePattern { get; set; }
        public string OccurrenceOnWaitListPattern { get; set; }
        public string ProgressiveOccurrenceDatePattern { get; set; }

        /// <summary>
        /// AllText and MyText are plain root strings, unrelated to SchedulePage.AllButton or
        /// MyScheduleTitle, which carry their own values.
        /// </summary>
        public string AllText { get; set; }
        public string MyText { get; set; }
        public string Loading { get; set; }
        /// <summary>
        /// The tablet variant is a second, independent string; setting only
        /// NoAnnouncementCategories leaves NoAnnouncementCategoriesTablet null.
        /// </summary>
        public string NoAnnouncementCategories { get; set; }
        public string NoAnnouncementCategoriesTablet { get; set; }
        public string CreateNewCalendar { get; set; }
        public string SelectCalendar { get; set; }
        public string EnterCalendarName { get; set; }
        public string AddCalendarEventSuccessPattern { get; set; }

        /// <summary>
        /// Payment-method labels are split: these two live at the root while Cash, Wallet and
        /// CreateNewMandate live in PurchaseHelper, so a new method label could go in either place
        /// and readers must know which.
        /// </summary>
        public string PayByCreditCard { get; set; }
        public string PayByDirectDebit { get; set; }

        public string AppTutorial { get; set; }

        public string WebMyAccount { get; set; }

        /// <summary>
        /// Notifications and several later section types are sealed, so they cannot be subclassed,
        /// unlike most page sections above.
        /// </summary>
        public NotificationsLocalization Notifications { get; set; }
        public GenerateQRCodePageLocalization GenerateQRCodePage { get; set; }
        public SettingsWalletPageLocalization SettingsWalletPage { get; set; }
        public WalletPaymentPageLocalization WalletPaymentPage { get; set; }
        public PaymentPageLocalization PaymentPage { get; set; }
        /// <summary>
        /// The property name carries a Popup suffix while its type, FilterBottomToolbar, is the one
        /// nested type here without the Localization suffix; both names are used exactly as
        /// declared.
        /// </summary>
        public FilterBottomToolbar FilterBottomToolbarPopup { get; set; }
        /// <summary>
        /// The diary-delete and trainer-without-packages alerts sit at the root like NoBalanceAlert
        /// rather than in a page section.
        /// </summary>
        public AlertLocalization DiaryRecordDeleteAlert { get; set; }
        public AlertLocalization TrainerHasNoPackagesAlert { get; set; }
        public PreviewExercisePageLocalization PreviewExercisePage { get; set; }
        /// <summary>
        /// ContactUs is a lone string placed among section properties; it belongs to no section.
        /// </summary>
        public string ContactUs { get; set; }
        public CashPaymentPageLocalization CashPaymentPage { get; set; }
        public EZRunnerArrearsPageLocalization EZRunnerArrearsPage { get; set; }
        public RateSessionPopupLocalization RateSessionPopup { get; set; }

        // Subclasses

        public class SettingsPreferencesPageLocalization
        {
            /// <summary>
            /// The preference labels are plain strings; DefaultLocation here is unrelated to
            /// LocationsPage or FilterBottomToolbar.Location, which hold their own text.
            /// </summary>
            public string SubscribeCalendar { get; set; }
            public string PushNotifications { get; set; }
            public string LinkedClientEmails { get; set; }
            public string RedirectedTo { get; set; }
            public string DefaultLocation { get; set; }

        }
        public class SettingsPermissionsPageLocalization
        {
            public string WhoCanBookForPattern { get; set; }
            public string I { get; set; }
            public string Me { get; set; }
        }

        public class SettingsEditBillingAddressPageLocalization
        {
            /// <summary>
            /// One page carries both billing and shipping titles, while SettingsBillingPage has its
            /// own BillingAddress and ShippingAddress labels; the two sets are independent.
            /// </summary>
            public string BillingTitle { get; set; }

            public string ShippingTitle { get; set; }

            public string UseBillingAsShippingLabel { get; set; }

			/// <summary>
			/// Error, Ok and Success here are this page's own copies; OccurrencePage, SchedulePage,
			/// EditCreditCardPage and BookTimeslotPage each declare a separate Ok that must be
			/// filled separately.
			/// </summary>
			public string UnknownError { get; set; }

			public string Error { get; set; }

			public string Ok { get; set; }

			public string Success { get; set; }

			public string SuccessMessage { get; set; }
		}

        public class TransactionsHistoryPageLocalization
        {
            public string Title { get; set; }
            public string Quantity { get; set; }
            public string Total { get; set; }

            /// <summary>
            /// ReceiptTitle sits beside Title in the same history section, so the history list and
            /// a receipt view draw their headings from one object.
            /// </summary>
            public string ReceiptTitle { get; set; }
		}

        public class PurchaseHelperLocalization
        {
            /// <summary>
            /// The purchase helper is the one section whose name ends in Helper rather than Page or
            /// Popup; it holds labels for payment choices, not a page's text.
            /// </summary>
            public string CreateNewMandate { get; set; }
            public string Cash { get; set; }
            public string Wallet { get; set; }
        }

        public class FinalCartPageLocalization
        {
            /// <summary>
            /// The Buy and Subscribe pair recurs in WorkoutLandingPage, CreditCardPage (as
            /// BuyButtonText and SubscribeButton) and BookTimeslotPage, each as distinct properties
            /// with no shared value.
            /// </summary>
            public string Title { get; set; }

            public string SubTotal { get; set; }

            public string Shipping { get; set; }

            public string Total { get; set; }

            public string BuyButton { get; set; }

            public string SubscribeButton { get; set; }
        }

        public class SettingsBillingPageLocalization
        {
            public string Title { get; set; }

            public string BillingAddress { get; set; }

            public string ShippingAddress { get; set; }

            public string AllTransactionsButton { get; set; }
        }

        public class CartPageLocalization
        {
            /// <summary>
            /// EditMode and OverviewMode are two labels for the same cart page, kept alongside
            /// per-item price and quantity captions.
            /// </summary>
            public string EditMode { get; set; }

            public string OverviewMode { get; set; }

            public string ProceedAndPurchase { get; set; }

            public string ItemUnitPrice { get; set; }

            public string ItemQuantity { get; set; }

            public string ItemTotalPrice { get; set; }

            public string Title { get; set; }
        }

        public class ShopProductDetailPageLocalization
        {
            public string AddToCartButton { get; set; }

            public string DescriptionLabel { get; set; }

            public string AddedToCart { get; set; }
        }

        public class ShopProductsPageLocalization
        {
            /// <summary>
            /// This member is spelled SearhPlaceholder, here and in ShopCategoriesPage, while other
            /// sections use SearchPlaceholder; any lookup or binding by member name has to use the
            /// exact spelling of the section it targets.
            /// </summary>
            public string SearhPlaceholder { get; set; }
        }

        public class ShopCategoriesPageLocalization
        {
            public string Title { get; set; }

            public string SearhPlaceholder { get; set; }

            /// <summary>
            /// The four type-specific titles sit next to the general Title; choosing which one to
            /// show is up to the reading code, as nothing here links them.
            /// </summary>
            public string TitleProgram { get; set; }
            public string TitleVideo { get; set; }
            public string TitleMerchandise { get; set; }
            public string TitleWorkout { get; set; }

        }

        public class MenuPageLocalization
        {
            /// <summary>
            /// VersionLabelFormat is a single string; what it is combined with to form the version
            /// label is decided by its users.
            /// </summary>
            public string VersionLabelFormat { get; set; }
            public string SettingsButton { get; set; }
            public string LogoutButton { get; set; }
            public string MyDevelopmentButton { get; set; }
            /// <summary>
            /// FailedLoadData and Retry are menu-local texts, distinct from
            /// OccurrencePage.FailedToLoad and EZRunnerArrearsPage.FailedToLoadText.
            /// </summary>
            public string FailedLoadData { get; set; }
            public string Retry { get; set; }
        }

        public class WorkoutCategoriesPageLocalization
        {
            public string Title { get; set; }

            public string SearchPlaceholder { get; set; }
        }

        public class WorkoutsPageLocalization
        {
            public string Title { get; set; }
            public string SearchPlaceholder { get; set; }
            public string SearchDescription { get; set; }

        }

        /// <summary>
        /// The workout player's section is the largest of the workout sections; its Sets and Reps
        /// are separate from the same-named strings in PreviewExercisesPage.
        /// </summary>
        public class WorkoutPageLocalization
        {
            public string Note { get; set; }

            public string Title { get; set; }

            public string StartButton { get; set; }

            public string PauseButton { get; set; }

            public string StopButton { get; set; }

            public string SplitButton { get; set; }

            public string ResetButton { get; set; }

            public string ResumeButton { get; set; }

            public string LapLabel { get; set; }

            public string PrevExerciseButton { get; set; }

            public string NextExerciseButton { get; set; }

            public string MusicPickerTitle { get; set; }

            public string MusicPickerDone { get; set; }

            public string LearnExercice { get; set; }

            public string End { get; set; }

            /// <summary>
            /// Two time-remaining variants exist; setting only one leaves the other null, and which
            /// is shown is chosen outside this class.
            /// </summary>
            public string TimeRemainingPattern { get; set; }

            public string TimeRemainingPatternSimple { get; set; }

            public string SelectAnother { get; set; }

            public string NextPattern { get; set; }

            public string Exercises { get; set; }

            public string LastExercise { get; set; }

            public string Prepare { get; set; }

            public string Sets { get; set; }

            public string Reps { get; set; }

            public string Work { get; set; }

            public string Rest { get; set; }

            public string Pause { get; set; }

            public string Equipment { get; set; }

            public string Duration { get; set; }

            public string FinishedIn { get; set; }

            public string MusicTracks { get; set; }
            public string PreviewExercise { get; set; }

            public string Now { get; set; }

            public string Next { get; set; }

            public string Info { get; set; }
        }

        /// <summary>
        /// This class holds the exercise-list preview texts and differs by one letter from
        /// PreviewExercisePageLocalization further down, which is a different section with
        /// different members.
        /// </summary>
        public class PreviewExercisesPageLocalization
        {
            public string Title { get; set; }

            public string Time { get; set; }

            public string PrepTime { get; set; }

            public string WorkTime { get; set; }

            public string RestTime { get; set; }

            public string Sessions { get; set; }

            public string Cycles { get; set; }

            public string Sets { get; set; }

            public string Reps { get; set; }
            public string Weight { get; set; }
            public string NextExercise { get; set; }

            public string Kcals { get; set; }
            public string Notes { get; set; }

        }

        public class WorkoutLandingPageLocalization
        {
            public string Title { get; set; }

            public string StartButton { get; set; }

            public string BuyButton { get; set; }

            public string SubscribeButton { get; set; }
        }

        /// <summary>
        /// FailureAlert nests an AlertLocalization inside a page section, so reaching it is two
        /// nullable hops: JoinPage, then FailureAlert.
        /// </summary>
        public class JoinPageLocalization
        {
            public string FirstnamePlaceholder { get; set; }

            public string SurnamePlaceholder { get; set; }

            public string EmailPlaceholder { get; set; }

            public string JoinButtonText { get; set; }

            public string SignInButtonText { get; set; }

            public AlertLocalization FailureAlert { get; set; }

            public string SelectHomeLocationLabel { get; set; }

            public string CancelButton { get; set; }

            /// <summary>
            /// The join message is stored as two parts; how they are joined or what sits between
            /// them is left to the reading code.
            /// </summary>
            public string MessageFirstPart { get; set; }

            public string MessageSecondPart { get; set; }

            public string NameAndSurname { get; set; }

            public string Gender { get; set; }

            public string DateOfBirth { get; set; }

            public string HeightCm { get; set; }

            public string WeightKg { get; set; }

            public string MobileNumber { get; set; }

            public string TownCity { get; set; }

            public string PostCode { get; set; }

            public string Password { get; set; }

            public string ConfirmPassword { get; set; }

            public string InvalidPasswordError { get; set; }
        }

        /// <summary>
        /// The announcement, activity and service list sections share the Title, SearchPlaceholder
        /// and SearchDescription shape, but each is its own class, so a change to one does not
        /// carry over.
        /// </summary>
        public class AnnouncementsPageLocalization
        {
            public string Title { get; set; }

            public string SearchPlaceholder { get; set; }

            public string SearchDescription { get; set; }

        }

        public class AnnouncementCategoriesPageLocalization
        {
            public string Title { get; set; }

            public string SearchPlaceholder { get; set; }

        }

        public class ActivityCategoriesPageLocalization
        {
            public string Title { get; set; }

            public string SearchPlaceholder { get; set; }

            public string SearchDescription { get; set; }

        }

        public class AnnouncementCategoryPageLocalization
        {
            public string Title { get; set; }
        }

        public class ServicesPageLocalization
        {
            public string Title { get; set; }

            public string SearchPlaceholder { get; set; }

            public string SearchDescription { get; set; }

        }

        public class TrainerActivitiesPageLocalization
        {
            public string Title { get; set; }

            /// <summary>
            /// PersonalTitle is a second heading next to Title; FeedbackPage and
            /// ServicePackagesPage have the same pair, each independent.
            /// </summary>
            public string PersonalTitle { get; set; }

            public string SearchPlaceholder { get; set; }


        }

        public class ServicePageLocalization
        {
            public string Title { get; set; }

            public string BookButtonText { get; set; }

            /// <summary>
            /// DurationLabelFormat and GroupSizeLabelFormat also exist in OccurrencePage with
            /// separate values; Hours, Hour, Mins and Min are separate singular and plural unit
            /// words.
            /// </summary>
            public string DurationLabelFormat { get; set; }

            public string GroupSizeLabelFormat { get; set; }
            public string Hours { get; set; }
            public string Hour { get; set; }
            public string Mins { get; set; }
            public string Min { get; set; }
            public string Attendees { get; set; }
        }

        /// <summary>
        /// The occurrence section holds the booking-failure texts; most violation kinds have a
        /// Message string and some also have a matching Warning string further down.
        /// </summary>
        public class OccurrencePageLocalization
        {

            public string Title { get; set; }

            public string BookButtonText { get; set; }

            public string TimeLabelFormat { get; set; }

            public string DurationLabelFormat { get; set; }

            public string GroupSizeLabelFormat { get; set; }

            public string NoFutureBooking { get; set; }

            public string ClickToBook { get; set; }

            public string FailedToLoad { get; set; }

            public string Warning { get; set; }

            public string Ok { get; set; }

            public string Cancel { get; set; }

            public string CantJoin { get; set; }

            public string CantJoinMessage { get; set; }

            public string With { get; set; }
            public string At { get; set; }

            /// <summary>
            /// Not every message has a warning twin: CreditsViolatedMessage,
            /// AlreadyRefundedMessage, StrikePeriodViolatedMessage and TimeFrameViolatedMessage
            /// have none, so adding a new violation means deciding which of the two to declare.
            /// </summary>
            public string ScheduleViolatedMessage { get; set; }

            public string CreditsViolatedMessage { get; set; }

            public string CreditsCannotUsedMessage { get; set; }

            public string BookingFailed { get; set; }

            public string NoBookingAvailable { get; set; }

            public string AddToCalendar { get; set; }

            public string BookingOpens { get; set; }

            public string BookingOpensIn { get; set; }

            public string BookingAvailableDateFormat { get; set; }

            public string AttendeesCountViolatedMessage { get; set; }
            public string AlreadyBookedViolatedMessage { get; set; }
            public string AlreadyCancelledMessage { get; set; }
            public string UnknownErrorMessage { get; set; }
            public string DuplicatedBookingViolatedMessage { get; set; }
            public string AlreadyRefundedMessage { get; set; }
            public string FutureBookingLimitViolatedMessage { get; set; }
            public string FutureBookingServiceLimitViolatedMessage { get; set; }
            public string ClientAgeViolatedMessage { get; set; }
            public string StrikePeriodViolatedMessage { get; set; }
            public string SpotUnavailableMessage { get; set; }
            public string WaitListLimitMessage { get; set; }
            public string WaitListNotEnabledMessage { get; set; }
            public string ClassHasAlreadyStartedViolationMessage { get; set; }
            public string LocationClientsLimitExcessViolatedMessage { get; set; }
            public string LocationTrainersLimitExcessViolationMessage { get; set; }
            public string DailyBookingLimitViolatedMessage { get; set; }
            public string DailyBookingServiceLimitViolatedMessage { get; set; }
            public string TimeFrameViolatedMessage { get; set; }
            /// <summary>
            /// The attendee-count violation pairs its message with a header string rather than a
            /// warning string.
            /// </summary>
            public string AttendeesCountViolatedHeader { get; set; }
            /// <summary>
            /// AddedToWaitList and the waiting-list message strings near the end are separate from
            /// the root WaitList, JoinWaitList and LeaveWaitList labels.
            /// </summary>
            public string AddedToWaitList { get; set; }
            public string AlreadyBookedViolatedWarning { get; set; }
            public string ScheduleViolatedWarning { get; set; }
            public string ClientAgeViolatedWarning { get; set; }
            public string DailyBookingLimitViolatedWarning { get; set; }
            public string AlreadyCancelledWarning { get; set; }
            public string UnknownErrorWarning { get; set; }
            public string DuplicatedBookingViolatedWarning { get; set; }
            public string FutureBookingLimitViolatedWarning { get; set; }
            public string SpotUnavailableWarning { get; set; }
            public string WaitListLimitWarning { get; set; }
            public string LocationTrainersLimitExcessViolationWarning { get; set; }
            public string LocationClientsLimitExcessViolatedWarning { get; set; }
            public string FutureBookingServiceLimitViolatedWarning { get; set; }
            public string DailyBookingServiceLimitViolatedWarning { get; set; }
            public string WaitingListConflictsMessage { get; set; }
            public string NumberInWaitingListMessage { get; set; }
        }

		/// <summary>
		/// The home section keeps BookClass beside BookClassCode and BookPT beside BookPTCode as
		/// four independent strings.
		/// </summary>
		public class HomePageLocalization
		{
			public string Title { get; set; }

			public string BookClass { get; set; }

			public string BookPT { get; set; }

			/// <summary>
			/// The ban text and ban-warning title are each a single pattern string;
			/// BanWarningMessage is a separate plain value.
			/// </summary>
			public string BanTextPattern { get; set; }
			public string BanWarningTitlePattern { get; set; }

			public string BanWarningMessage { get; set; }

			public string BookClassCode { get; set; }

			public string BookPTCode { get; set; }

			public string Welcome { get; set; }

			public string NothingToShow { get; set; }

			public string YourNextSession { get; set; }

			public string YourWeek { get; set; }

			public string Visits { get; set; }

			public string Classes { get; set; }

			public string ViewMyOblaTix { get; set; }

			public string Hello { get; set; }
		}

        public class RoomMapPageLocalization
        {
            public string Title { get; set; }

            public string At { get; set; }

            public string With { get; set; }

            public string Confirm { get; set; }
        }

        /// <summary>
        /// MyScheduleTitle and ClubScheduleTitle are two titles in one section; which one applies
        /// is chosen by the code reading them.
        /// </summary>
        public class SchedulePageLocalization
        {
            public string MyScheduleTitle { get; set; }

            public string ClubScheduleTitle { get; set; }

            public string HeaderFormat { get; set; }

            public string NoOccurrencesText { get; set; }

            public string NoBookingsAlert { get; set; }

            public string LateCancelWarning { get; set; }

            public string AllButton { get; set; }

            public string AllInst { get; set; }

            public string AllTypes { get; set; }

            public string Warning { get; set; }

            public string Ok { get; set; }

            public string Cancel { get; set; }

            public string CantJoinTitle { get; set; }

            public string CantJoinMessage { get; set; }

            public string AllLocations { get; set; }
            public string Rate { get; set; }

            /// <summary>
            /// LinkedClientsSubmenu is a public field, not a property like every other member, so
            /// reflection or binding that only enumerates properties will not see it; it also
            /// starts null.
            /// </summary>
            public LinkedClientsSubmenuLocalization LinkedClientsSubmenu;

            /// <summary>
            /// Being declared inside SchedulePageLocalization, this type is reached as
            /// Localization.SchedulePageLocalization.LinkedClientsSubmenuLocalization from outside.
            /// </summary>
            public class LinkedClientsSubmenuLocalization
            {
                public string Title { get; set; }
                public string Close { get; set; }
            }
        }

        public class FeedbackPageLocalization
        {
            public string Title { get; set; }

            public string PersonalTitle { get; set; }

            public string SendButtonText { get; set; }

            public string TextAreaPlaceholder { get; set; }

            public string NoneAttachButtonText { get; set; }

            public string ImageAttachButtonText { get; set; }

            public string VideoAttachButtonText { get; set; }

            public string NoneAttachmentDescriptionText { get; set; }

            public string ImageAttachmentDescriptionText { get; set; }

            public string VideoAttachmentDescriptionText { get; set; }

            public string SuccessMessage { get; set; }

            public string Clear { get; set; }

            public string SendAMessage { get; set; }
        }

        /// <summary>
        /// The settings menu labels, such as Profile, Billing, Preferences and Permissions, are
        /// independent of the Title strings in the matching SettingsProfilePage,
        /// SettingsBillingPage and other sections.
        /// </summary>
        public class SettingsPageLocalization
        {
            public string Title { get; set; }

            public string LogOut { get; set; }

            public string Profile { get; set; }

            public string Billing { get; set; }

            public string ChangePassword { get; set; }

            public string Feedback { get; set; }

            public string Preferences { get; set; }

            public string Permissions { get; set; }

            public string MembershipInfo { get; set; }


        }

        /// <summary>
        /// Most fields here come as a Label and Placeholder pair, each a separate value; a field
        /// added to the form needs both declared.
        /// </summary>
        public class SettingsProfilePageLocalization
        {
            public string Title { get; set; }

            public string TitleLabel { get; set; }

            public string SexLabel { get; set; }

            public string DateOfBirthLabel { get; set; }

            public string MobileNumberLabel { get; set; }

            public string PhoneNumberLabel { get; set; }

            public string WorkNumberLabel { get; set; }

            public string Address1Label { get; set; }

            public string Address2Label { get; set; }

            public string Address3Label { get; set; }

            public string TownLabel { get; set; }

            public string PostcodeLabel { get; set; }

            public string CountryLabel { get; set; }

            public string NamePlaceholder { get; set; }

            public string NameLabel { get; set; }

            public string TitlePlaceholder { get; set; }

            public string MobileNumberPlaceholder { get; set; }

            public string PhoneNumberPlaceholder { get; set; }

            public string WorkNumberPlaceholder { get; set; }

            public string Address1Placeholder { get; set; }

            public string Address2Placeholder { get; set; }

            public string Address3Placeholder { get; set; }

            public string TownPlaceholder { get; set; }

            public string PostcodePlaceholder { get; set; }

            public string SaveButtonText { get; set; }

            /// <summary>
            /// Male, Female and NotDeclared are option texts for the sex choice, distinct from
            /// JoinPage.Gender, which is a field label.
            /// </summary>
            public string Male { get; set; }

            public string Female { get; set; }

            public string NotDeclared { get; set; }

            /// <summary>
            /// ErrorsLocalization is declared outside this class; BookTimeslotPage.Errors uses the
            /// same type but holds its own instance.
            /// </summary>
            public ErrorsLocalization Errors { get; set; }

            public string SuccessMessage { get; set; }

            public string LanguageLabel { get; set; }
        }

        /// <summary>
        /// The club directory has two levels, regions and clubs, each with its own title and search
        /// text.
        /// </summary>
        public class ClubDirectoryLocalization
        {
            public string RegionsTitle { get; set; }

            public string ClubsTitle { get; set; }

            public string SearchRegions { get; set; }

            public string SearchClubs { get; set; }

            public string ViewTimeTable { get; set; }

            public string AddressLabel { get; set; }

            public string TelephoneLabel { get; set; }

            public string OpeningHoursLabel { get; set; }

            public string OpenInGoogleMaps { get; set; }
        }

        /// <summary>
        /// The card checkout section holds button, alert, error and field-caption strings;
        /// CardNumber, ValidThru, ValidDate and ThreeDigitFrom are captions separate from
        /// EditCreditCardPage's texts.
        /// </summary>
        public class CreditCardPageLocalization
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public string BuyButtonText { get; set; }
            public string SubscribeButton { get; set; }
            public string CheckoutSuccessfullAlertTitle { get; set; }
            public string CheckoutSuccessfullAlertText { get; set; }
            public string ErrorFailedToCreateStripeToken { get; set; }
            public string ErrorDuringServicePackageCheckout { get; set; }

            /// <summary>
            /// The edit-card prompt has its own yes and no answers plus OkAnswer, none shared with
            /// EditCreditCardPage.Ok.
            /// </summary>
            public string EditCardMessage { get; set; }
            public string EditCardYes { get; set; }
            public string EditCardNo { get; set; }
            public string OkAnswer { get; set; }
            public string CardNumber { get; set; }
            public string ValidThru { get; set; }
            public string ChoosePaymentProvider { get; set; }
            public string ValidDate { get; set; }
            public string ThreeDigitFrom { get; set; }
        }

        public class EditCreditCardPageLocalization
        {
            public string Description { get; set; }
            public string UpdateButtonText { get; set; }
            public string UpdateSuccessfullAlertTitle { get; set; }
            public string UpdateSuccessfullAlertText { get; set; }
            public string Ok { get; set; }
            public string ErrorDuringUpate { get; set; }
        }

        /// <summary>
        /// TopupsTitle, BundlesTitle and SubscriptionsTitle are group headings in one list section;
        /// TopupPattern and SubscriptionPackage are separate values.
        /// </summary>
        public class ServicePackagesPageLocalization
        {
            public string Title { get; set; }
            public string PersonalTitle { get; set; }
            public string BottomTitle { get; set; }

            public string SearchPlaceholder { get; set; }

            public string SubscriptionPackage { get; set; }

            public string TopupPattern { get; set; }

            public string TopupsTitle { get; set; }

            public string BundlesTitle { get; set; }

            public string SubscriptionsTitle { get; set; }
        }

        public class ServicePackagePageLocalization
        {
            public string Title { get; set; }

            public string BuyButtonTitle { get; set; }

            public string SubscribeButtonTitle { get; set; }

            public string PriceLabelTitle { get; set; }

            public string ExpirationLabelTitle { get; set; }

            /// <summary>
            /// The day, week and month suffixes are three separate strings; picking one for an
            /// expiry period happens in the reading code.
            /// </summary>
            public string ExpirationDaysSuffix { get; set; }

            public string ExpirationWeeksSuffix { get; set; }

            public string ExpirationMonthsSuffix { get; set; }

            public string ErrorCantPayWithStripeError { get; set; }

            public string ErrorPurchaseAsyncFailed { get; set; }

            public string Subscribed { get; set; }

            public string PerWeek { get; set; }
        }

        /// <summary>
        /// The client package section repeats the expiry suffixes as its own properties but lacks
        /// the subscribe, error, Subscribed and PerWeek strings of ServicePackagePage.
        /// </summary>
        public class ClientServicePackagePageLocalization
        {
            public string Title { get; set; }

            public string BuyButtonTitle { get; set; }

            public string PriceLabelTitle { get; set; }

            public string ExpirationLabelTitle { get; set; }

            public string ExpirationDaysSuffix { get; set; }

            public string ExpirationWeeksSuffix { get; set; }

            public string ExpirationMonthsSuffix { get; set; }
        }

        public class ClientServicePackagesPageLocalization
        {
            public string Title { get; set; }
            public string BottomTitle { get; set; }
            public string HeaderFormat { get; set; }
            public string Free { get; set; }
            /// <summary>
            /// RemainingPattern and ExpiresAtPattern are single strings; their use with counts and
            /// dates is decided outside this class.
            /// </summary>
            public string RemainingPattern { get; set; }
            public string ExpiresAtPattern { get; set; }
		}


        /// <summary>
        /// One tutorial screen's title and text; the root never refers to this type directly, only
        /// through TutorialPageLocalization.Pages.
        /// </summary>
        public class TutorialPagePageLocalization
        {
            public string Title { get; set; }
            public string Text { get; set; }
        }

        public class TutorialPageLocalization
        {
            /// <summary>
            /// Screens are held in a List, which keeps element order, so reading by index gives
            /// them in the order they were added; the list is null until assigned, and an empty
            /// list yields no screens. This is the only member that uses
            /// System.Collections.Generic.
            /// </summary>
            public List<TutorialPagePageLocalization> Pages { get; set; }
        }

        public class TrainersPageLocalization
        {
            public string Title { get; set; }

            public string SearchPlaceholder { get; set; }
        }

        public class TrainerPageLocalization
        {
            public string FeedbackButton { get; set; }
            public string BookButton { get; set; }

            public string QualificationsTitle { get; set; }

            public string BiographyTitle { get; set; }

            public string BookingFlowCancelButton { get; set; }

            public string ServicePackagesButton { get; set; }
        }

        /// <summary>
        /// The Facebook, Twitter and Instagram sections each hold one Title and are separate
        /// classes, so each title is set on its own.
        /// </summary>
        public class FacebookPageLocalization
        {
            public string Title { get; set; }
        }

        public class TwitterPageLocalization
        {
            public string Title { get; set; }
        }

        public class InstagramPageLocalization
        {
            public string Title { get; set; }
        }

        /// <summary>
        /// The timeslot booking section combines plain strings with two alerts and an errors
        /// object; its Error and Ok strings are separate from the texts inside those alerts.
        /// </summary>
        public class BookTimeslotPageLocalization
        {
            public string BookButton { get; set; }

            public string BookButtonFindTrainers { get; set; }

            public string CancelButton { get; set; }

            public string BuyButton { get; set; }

            public string SubscribeButton { get; set; }

            public string Starts { get; set; }

            public string Ends { get; set; }

            public string Error { get; set; }

            public string ErrorMessagePattern { get; set; }

            public string Ok { get; set; }

            public AlertLocalization SuccessfullBookingAlert { get; set; }

            public AlertLocalization FailedBookingAlert { get; set; }

            public ErrorsLocalization Errors { get; set; }
        }

        public class LocationsPageLocalization
        {
            public string Title { get; set; }

            public string SearchPlaceholder { get; set; }
        }

        /// <summary>
        /// OneMustBeOn sits beside the Email and AppPush labels; how the on or off rule is enforced
        /// is left to the code using these strings.
        /// </summary>
        public sealed class NotificationsLocalization
        {
            public string Email { get; set; }
            public string AppPush { get; set; }
            public string OneMustBeOn { get; set; }
        }

        /// <summary>
        /// The QR page carries three AlertLocalization instances for device registration, each null
        /// until assigned, beside its plain strings.
        /// </summary>
        public sealed class GenerateQRCodePageLocalization
        {
            public string ClubAccess { get; set; }
            public string AlignYourQrCode { get; set; }
            public string SwipeLeftOrRight { get; set; }
            public string QrCodeWillRefreshPattern { get; set; }
            public AlertLocalization RegisterNewDeviceAlert { get; set; }
            public AlertLocalization DeviceNotRegisteredAlert { get; set; }
            public AlertLocalization DeviceRegistrationFailedAlert { get; set; }
        }

        /// <summary>
        /// The wallet settings strings named with Template are single values; what is inserted into
        /// them is decided by their users.
        /// </summary>
        public sealed class SettingsWalletPageLocalization
        {
            public string TitleTemplate { get; set; }
            public string HeaderTemplate { get; set; }
            public string BalanceTemplate { get; set; }
            public string BalanceWillExpireOn { get; set; }
            public string DefaultWalletTemplate { get; set; }
            public string Wallet { get; set; }
        }

        /// <summary>
        /// WalletPaymentPage and PaymentPage each declare a FailedToPurchaseAlert; they are
        /// distinct instances, so setting one does not set the other.
        /// </summary>
        public sealed class WalletPaymentPageLocalization
        {
            public string WalletBalance { get; set; }
            public string ValidUntil { get; set; }
            public string BalanceRemaining { get; set; }
            public string Description { get; set; }
            public AlertLocalization FailedToPurchaseAlert { get; set; }
        }

        public class PaymentPageLocalization
        {
            public AlertLocalization FailedToPurchaseAlert { get; set; }
        }

        /// <summary>
        /// The filter toolbar labels sit on the type held by the root's FilterBottomToolbarPopup
        /// property.
        /// </summary>
        public sealed class FilterBottomToolbar
        {
            public string Location { get; set; }
            public string Trainer { get; set; }
            public string TrainerPlaceholder { get; set; }
            public string ActivityCategory { get; set; }
            public string Favourites { get; set; }
            public string LinkedClients { get; set; }
        }

        /// <summary>
        /// Show and hide description are two separate labels; which one applies at a given moment
        /// is decided by the reading code.
        /// </summary>
        public class PreviewExercisePageLocalization
        {
            public string ShowDescription { get; set; }

            public string HideDescription { get; set; }

            public string ExerciseHistory { get; set; }

            public string TrackProgress { get; set; }
        }

        public class CashPaymentPageLocalization
        {
            public string Description { get; set; }
        }

        /// <summary>
        /// The name is used exactly as declared; the section holds just a title and a failed-load
        /// text.
        /// </summary>
        public class EZRunnerArrearsPageLocalization
        {
            public string Title { get; set; }

            public string FailedToLoadText { get; set; }
        }

        /// <summary>
        /// The rating popup's SubTitlePattern and HowWasPattern are single strings; LeaveFeedback
        /// and NoThanks are its two choice labels, unrelated to FeedbackPage's texts.
        /// </summary>
        public sealed class RateSessionPopupLocalization
        {
            public string RateYourSession { get; set; }
            public string SubTitlePattern { get; set; }
            public string HowWasPattern { get; set; }
            public string WriteAnOptionalComment { get; set; }
            public string LeaveFeedback { get; set; }
            public string NoThanks { get; set; }
        }
    }
}
