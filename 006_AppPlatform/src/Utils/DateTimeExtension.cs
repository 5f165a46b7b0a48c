/*
 * Converts DateTime values between UTC and the zone held by the shared Clock singleton, which is
 * looked up on every call.
 */
using System;
using App.Platform.Ioc;

namespace App.Platform.Utils
{
	
	public static class DateTimeExtension
	{
		public static DateTime InZone(this DateTime dateTime, TimeZoneInfo zone)
		{
			// The source zone comes from the Kind: Utc and Local values convert from those zones,
			// and Unspecified is treated as local.
			return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(dateTime, zone.Id);
		}
		
		public static DateTime ToClubTime(this DateTime instant)
		{
			var clock = Resolver.Resolve<Clock>();
			return instant.InZone(clock.TimeZone);
		}

		public static DateTime AsUtc(this DateTime instant)
		{
			// Only the Kind changes; the ticks stay the same.
			return DateTime.SpecifyKind(instant, DateTimeKind.Utc);
		}
		
		public static DateTime ToUtc(this DateTime localDateTime)
		{
			var clock = Resolver.Resolve<Clock>();
			var timeZone = clock.TimeZone;
			if (localDateTime.Kind == DateTimeKind.Utc)
			{
				return localDateTime;
			}

			// Clearing the Kind makes a Local value count as wall time in the club zone, rather
			// than being rejected as a zone mismatch.
			return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(localDateTime, DateTimeKind.Unspecified), timeZone);
		}
	}
}
