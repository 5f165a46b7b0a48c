/*
 * Singleton that reports the current time in the configured zone. Now and Today read the system
 * UTC clock on every access.
 */
using System;
using App.Platform.Ioc;

namespace App.Platform.Utils
{
    [Provides(typeof(Clock), Singleton = true)]
    public class Clock
    {
        public DateTime Now => DateTime.UtcNow.ToClubTime();

        public DateTime Today => DateTime.UtcNow.ToClubTime().Date;

        private DateTime _origin = DateTime.UtcNow;
        private DateTime _originSetAt = DateTime.UtcNow;

        /// <summary>
        /// Defaults to UTC, and the DateTimeExtension conversions read it on each call.
        /// </summary>
        public TimeZoneInfo TimeZone { get; set; } = TimeZoneInfo.Utc;


        public void Set(DateTime origin)
        {
            _origin = origin;
            _originSetAt = DateTime.UtcNow;
        }
    }
}
