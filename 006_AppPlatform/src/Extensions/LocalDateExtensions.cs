/*
 * Moves a date back to the chosen first day of its week while keeping the time of day; a Wednesday
 * with Monday first steps back 2 days.
 */
using System;

namespace App.Platform.Extensions
{
    public static class LocalDateExtensions
    {
        public static int DaysInWeek = 7;

        public static DateTime GetStartDayOfWeek(this DateTime date, DayOfWeek firstDayOfWeek)
        {
            var delta = -((DaysInWeek + ((int)date.DayOfWeek - (int)firstDayOfWeek)) % DaysInWeek);
            return date.AddDays(delta);
        }
    }
}
