namespace App.Platform.Localization
{
    /// <summary>
    /// Localization for Stopwatch Page
    /// </summary>
    public class StopwatchPageLocalization
    {
        /// <summary>
        /// Title
        /// </summary>
        public string Title { get; set; }
        
        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }
        
        /// <summary>
        /// Start
        /// </summary>
        public string Start { get; set; }
        
        /// <summary>
        /// Stop
        /// </summary>
        public string Stop { get; set; }
        
        /// <summary>
        /// Reset
        /// </summary>
        public string Reset { get; set; }
        
        /// <summary>
        /// Split
        /// </summary>
        public string Split { get; set; }
        
        /// <summary>
        /// Lap
        /// </summary>
        public string Lap { get; set; }
    }
}
