namespace App.Platform.Models.Settings
{
    /// <summary>
    /// The counters and button flags are stored as set here. This class applies no limits and no
    /// rules between them.
    /// </summary>
    public class RateMeSettings
    {
        /// <summary>
        /// Defines if user pressed Yes button
        /// </summary>
        public bool YesPressed { get; set; }

        /// <summary>
        /// Defines if user pressed Later button
        /// </summary>
        public bool LaterPressed { get; set; }

        /// <summary>
        /// Defines if user pressed No button
        /// </summary>
        public bool NoPressed { get; set; }

        /// <summary>
        ///  Total count of completed bookings
        /// </summary>
        public int BookingCount { get; set; }

        /// <summary>
        /// Total count of completed workouts
        /// </summary>
        public int WorkoutCount { get; set; }
    }
}
