namespace App.Platform.Localization
{
    /// <summary>
    /// Localization for Schedule Page
    /// </summary>
    public class ScheduleLocalization
    {
        /// <summary>
        /// Today text
        /// </summary>
        public string TodayButtonText { get; set; }

        /// <summary>
        /// Week of text
        /// </summary>
        public string WeekOfText { get; set; }
    }
}
