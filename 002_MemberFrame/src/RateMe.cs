/*
 * Decides from the booking count when to ask for a rating: on every third booking, or on every
 * fifth once Later was pressed. Pressing Later also resets the count to 0.
 */
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base;

namespace Member.Frame
{
    [Provides(typeof(Base.RateMe), Singleton = true)]
    public class RateMe : Base.RateMe
    {
        protected override bool ShouldShowAlert()
        {
            if (Settings.LaterPressed)
            {
                return Settings.BookingCount % 5 == 0;
            }
            else
            {
                return Settings.BookingCount % 3 == 0;
            }
        }

        protected override void LaterButtonAction()
        {
            Settings.BookingCount = 0;
        }
    }
}
