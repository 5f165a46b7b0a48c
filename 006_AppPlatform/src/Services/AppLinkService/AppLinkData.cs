using System;

namespace App.Platform.Services.AppLinkService
{
    /// <summary>
    /// Defines data for which link we should handle
    /// </summary>
    public class AppLinkData
    {
        /// <summary>
        /// App link
        /// </summary>
        public Uri Link { get; set; }
        /// <summary>
        /// Title 
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Communication id
        /// </summary>
        public string CommunicationId { get; set; }
        /// <summary>
        /// Sent date
        /// </summary>
        public DateTime Date { get; set; }
    }
}
